/*
 * A pachinko socket that pays its amount out to the player. Entering its trigger while falling in
 * pachinko dips time scale, turns the tower to face it and marks the player as in the socket.
 * After 50 trigger-stay calls, it records the win and starts the sender's effect. When the sender
 * finishes all items, FinishedTransaction is raised so the tower and stage can clean up.
 * Collisions play particles and a blink.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;

public class Socket : MonoBehaviour
{
    [SerializeField] private TextAdapter _textAdapter;
    [SerializeField] private AtoBSender _sender;
    [SerializeField] private MeshRenderer _renderer;
    [SerializeField] private ParticleSystem _landParticles;

    public static event Action FinishedTransaction;
    public static event Action StartedTransaction;
    public static event Action LandedInSocket;

    public int Amount = 100;
    private bool _didCollect;
    private bool _didLand;
    private int _stayScore;
    private bool _isBlinking;
    private void Start()
    {
        // Replaces the serialized sender with the one on this object, which must exist before
        // subscribing.
        _sender = GetComponent<AtoBSender>();
        _sender.FinishedAllItems += OnFinish;
    }

    private void OnFinish()
    {
        AnimationUtils.SafeInvoke(FinishedTransaction);
    }

    public void Set(int amount)
    {
        _sender.Count = amount;
        _textAdapter.text = amount.ToString("N0");
    }

    private void OnCollisionEnter(Collision col)
    {
        StartCoroutine(BlinkSequence());
        AnimationUtils.SafeInvoke(LandedInSocket);
        // Returns when time runs near normal speed, so SocketSlowMo runs only while time is
        // already scaled down.
        if (Time.timeScale > 0.9f) return;
        
        TimeManager.instance.SocketSlowMo();



    }
    private void OnTriggerEnter(Collider other)
    {
        // Lands only once, and only while the player is in pachinko.
        if (_didLand || !Player.instance.IsInPachinko) return;

        if (other.attachedRigidbody.velocity.y > 0f) return;

        // Time scale drops to 0.03 over 0.2 s, then after 0.3 s eases back to 1 over 1 s. Both
        // tweens ignore time scale, or they would slow themselves.
        LeanTween.value(gameObject, 1, 0.03f, 0.2f).setEaseOutExpo().setIgnoreTimeScale(true).setOnUpdate
        ((float val) => Time.timeScale = val).setOnComplete(() =>
            LeanTween.value(gameObject, Time.timeScale, 1, 1f).setEaseInOutSine().setIgnoreTimeScale(true).setDelay(0.3f).setOnUpdate
            ((float val) => Time.timeScale = val)
        );

        SegmentsCreator.instance.RotateToTransform(transform.parent);
        Player.instance.SetInSocket();
        _didLand = true;
    }
    private void OnTriggerStay(Collider other)
    {
        if (_didCollect) return;
        _stayScore++;

        // Equality fires the payout once, and _didCollect stops further counting.
        if (_stayScore == 50)
        {
            GameManager.instance.SetLastPachinkoWin(_sender.Count);
            _sender.StartFx();
            AnimationUtils.SafeInvoke(StartedTransaction);

            _didCollect = true;
        }
    }
    private IEnumerator BlinkSequence()
    {
        _landParticles.Play();
        // A bounce during a blink does not start another, which would keep white as its colour.
        if (_isBlinking) yield break;
        _isBlinking = true;
        var originalColor = _renderer.material.color;
        // Runs 20 white-then-original cycles of 0.08 s each, about 1.6 s of real time.
        for (int i = 0; i < 20; i++)
        {
            _renderer.material.color = Color.white;
            yield return new WaitForSecondsRealtime(0.04f);
            _renderer.material.color = originalColor;
            yield return new WaitForSecondsRealtime(0.04f);
        }

        _renderer.material.color = originalColor;
        _isBlinking = false;
    }
    private void OnDestroy()
    {
        _sender.FinishedAllItems -= OnFinish;
    }
}
