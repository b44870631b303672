/*
 * Publishes the coin target point through a static instance set in Awake.
 */
using QuadeVo.AtoB;
using UnityEngine;

using Random = UnityEngine.Random;


public class AtoBReceiver : MonoBehaviour
{
    public static AtoBReceiver instance;
    public BesierPointInput CoinsInput;

    private void Awake()
    {
        instance = this;
    }
}
