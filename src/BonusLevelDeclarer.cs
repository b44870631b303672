/*
 * Drives the bonus-level intro. Show fires the animator's "Start" trigger, fades the rotator
 * sprite in from transparent over 0.4 s, raises BonusWhoosh and starts DelayedStop. After
 * _rotatorDuration seconds, DelayedStop fades the rotator out over one second and then deactivates
 * it. BonusTitleArrived raises BonusStart on its own, whenever something else calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BonusLevelDeclarer : MonoBehaviour {
    [SerializeField]
    private float _rotatorDuration = 3;
    [SerializeField]
    private SpriteRenderer _rotatorRenderer;
    [SerializeField]
    private Animator _animator;

    public static event Action BonusWhoosh;

    public static event Action BonusStart;
    // Use this for initialization
    void Start()
    {
    }

    public void Show() {
        _animator.SetTrigger("Start");
        var color = _rotatorRenderer.color;
        // Alpha is zeroed before the object is activated, so the fade-in starts from invisible.
        color.a = 0;
        _rotatorRenderer.color = color;
        _rotatorRenderer.gameObject.SetActive(true);
        GenericAnimations.FadeSpriteRenderer(_rotatorRenderer, 1, 0.4f);

        StartCoroutine(DelayedStop());
        AnimationUtils.SafeInvoke(BonusWhoosh);
    }

    public void BonusTitleArrived() {
        AnimationUtils.SafeInvoke(BonusStart);
    }

    IEnumerator DelayedStop() {
        yield return new WaitForSeconds(_rotatorDuration);

        GenericAnimations.FadeSpriteRenderer(_rotatorRenderer, 0, 1);
        // The wait is longer than the 1 s fade-out, so the object is switched off only once it is
        // fully transparent.
        yield return new WaitForSeconds(1.1f);
        
        _rotatorRenderer.gameObject.SetActive(false);
    }
}
