/*
 * Fades the attached Image's alpha from a given value down to zero through the static instance set
 * in Awake; Flash works only after Start has cached the Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELBELIA.Motion
{
    [RequireComponent(typeof(Image))]
    public class Flasher : MonoBehaviour
    {
        public static Flasher instance;

        Image _image;

        void Awake()
        {
            instance = this;
        }

        public static void Flash (float amount, float duration = 0.35f)
        {     
            Color color = instance._image.color;

            // Stops any running flash on this object so two fades don't fight over the alpha.
            LeanTween.cancel (instance.gameObject);
            LeanTween.value (instance._image.gameObject, amount, 0, duration)
                .setEase (LeanTweenType.easeInCubic)
                .setOnUpdate ((float val) => {
                    // Color is a struct, so alpha is set on the local copy and then assigned back
                    // to the Image.
                    color.a = val;
                    instance._image.color = color;
                }).setIgnoreTimeScale (true);
        }

        void Start ()
        {
            _image = GetComponent<Image> ();
        }
    }

}
