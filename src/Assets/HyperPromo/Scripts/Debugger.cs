/*
 * On start, shows the next promo at the position and size set in the inspector.
 */
using UnityEngine;

namespace Assets.HyperPromo.Scripts
{
    public class Debugger : MonoBehaviour
    {
        public Rect Size = new Rect(50, -50, 400, 300);

        void Start()
        {
            HyperPromoController.ShowPromo(Size, 400);
        }
    }
}
