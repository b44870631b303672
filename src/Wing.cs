/*
 * Flaps the object endlessly while it is enabled. It rotates to +_degrees over _duration, then
 * snaps back to -_degrees in a third of that time, and repeats. The angles are multiplied by
 * localScale.x, so a mirrored wing flaps the opposite way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wing : MonoBehaviour {
    [SerializeField]
    private float _duration = 1;
    [SerializeField]
    private float _degrees = 20;
    [SerializeField]
    private AnimationCurve _movementCurve;

    // Use this for initialization
    void Start () {
	
	}

    private void OnEnable() {
        StartCoroutine(AnimateRotation());
    }

    // Update is called once per frame
    void Update () {
		
	}

    IEnumerator AnimateRotation() {
        // With _degrees 20 and a scale x of -1, the wing goes to -20 and then back to +20.
        LeanTween.rotateZ(gameObject,_degrees * transform.localScale.x, _duration ).setEaseInOutSine();

        yield return new WaitForSeconds(_duration);

        LeanTween.rotateZ(gameObject, -_degrees * transform.localScale.x, _duration / 3).setEaseInCirc();

        yield return new WaitForSeconds(_duration / 3);

        // Each pass starts a fresh coroutine, which keeps the loop going until coroutines are
        // stopped.
        StartCoroutine(AnimateRotation());
    }

    void OnDestroy() {
        StopAllCoroutines();
    }

    private void OnDisable() {
        // Stopping here ends the loop; OnEnable starts a new one when the object is enabled again.
        StopAllCoroutines();

    }
}
