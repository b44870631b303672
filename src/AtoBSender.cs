/*
 * Launches an A-to-B item flight from this object. StartFx builds a Bézier segment from two input
 * points and hands it to the scene's AtoBFxController along with completion callbacks. Each
 * finished item raises the static CoinsAdded with 1. When all items finish, it raises
 * FinishedAllItems, fires the animator trigger and can destroy the object.
 */
using System;
using QuadeVo.AtoB;
using UnityEngine;

using Random = UnityEngine.Random;


public class AtoBSender : MonoBehaviour
{
    [SerializeField]
    private BodyType _type;

    public int Count;

    [SerializeField]
    private MotionPresetScriptable _motionPreset;

    [SerializeField]
    private BesierPointInput _inputPointA;

    [SerializeField]
    private BesierPointInput _inputPointB;

    [SerializeField] 
    private bool _reverse;

    [SerializeField]
    private Animator _anim;

    [SerializeField]
    private string _trigger;
    
    [SerializeField]
    private AtoBFxController _controller;

    [SerializeField]
    private Camera overrideCamera;
    
    private BezierSegment _segment;

    [SerializeField] 
    private bool _destroyWhenDone;
    
    [SerializeField]
    private bool _startOnCollision;

    private void Start() 
    {
       // Replaces any serialized controller with the first one found in the scene.
       _controller = FindObjectOfType<AtoBFxController>();   
    }

    public void StartFx() {
        // Coin flights always end at the receiver's coin input, overriding the serialized point B.
        if (_type == BodyType.Coins) {
            _inputPointB = AtoBReceiver.instance.CoinsInput;

        }
        _segment = AtoBUtiles.CalculateSegment(_inputPointA, _inputPointB, overrideCamera == null ? _controller.MainCamera : overrideCamera, _controller.DistanceFromCamera);
       
       _controller.StartAtoB(Count, _type.ToString(), _segment, _motionPreset.Data, _reverse, OnCompleteItem, OnCompleteAllItems);
    }

    public static event Action<int> CoinsAdded;
    
    public event Action FinishedAllItems;

    public void OnCompleteItem()
    {
        CoinsAdded.SafeInvoke(1);
    }

    public void OnCompleteAllItems()
    {
        FinishedAllItems.SafeInvoke();
        if (_anim != null)
        {
            _anim.SetTrigger(_trigger);
        }

        if (_destroyWhenDone)
        {
            Destroy(gameObject, 0.2f);
        }
    }
}
