/*
 * Fires the level-up sequence the first time something enters this trigger. It starts each
 * sender's flight one frame apart and notifies LevelReached listeners. Then it slows time, shakes
 * the camera and plays particles, and _didCollect blocks any repeat.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class LevelUpReacher : MonoBehaviour
{
    [SerializeField]
    private AtoBSender[] _senders;

    public event System.Action LevelReached;

    [SerializeField]
    private ParticleSystem _levelUpParticles;

    private bool _didCollect;

    private void OnTriggerEnter(Collider other) {
        if (_didCollect) {
            return;
        }
        StartCoroutine(ChainTrigger());
        LevelReached.SafeInvoke();
        // Subscribers are dropped after this call, so each hears it at most once.
        LevelReached = null;

        TimeManager.instance.SlowMoAndBack();
        CameraController.instance.ShakeCanera(1f);
        if (_levelUpParticles != null) {
        _levelUpParticles.Play();

        }

        _didCollect = true;



    }

    IEnumerator ChainTrigger() {
        foreach (var sender in _senders) {
            sender.StartFx();
            yield return null;
        }
        // On a bonus stage the trigger goes once every sender has started.
        if (SegmentsCreator.instance.IsPachinkoLevel(LevelManager.CurrentLevel)) {
            Destroy(gameObject);    
        }
    }
}
