/*
 * Emits burst particles in response to static Player and CoinsBumper events. The burst size scales
 * with the kind of event. For a super jump, the continuous emission rate is raised for one second.
 * Subscriptions made in Start are removed in OnDestroy. Each handler does nothing when no particle
 * system is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterParticles : MonoBehaviour {
    [SerializeField]
    private ParticleSystem _particlesOnBump;
    [SerializeField]
    private int _emitOnBump = 20;
    ParticleSystem.MainModule _bumpParticlesMainModule;
    [SerializeField]
    private int particlesRateNormal = 5;
    [SerializeField]
    private int particlesRateSuperJump = 50;

    void Start() {
        Player.Bump += OnBump;
        Player.DidBadBump += OnBadBump;
        Player.DidSuperJump += OnSuperJump;
        Player.RegularJump += OnRegularJump;
        CoinsBumper.CoinBump += OnCoinsBump;
        if (_particlesOnBump != null) {
            _bumpParticlesMainModule = _particlesOnBump.main;
            // Simulating in the segment creator's space makes emitted particles follow that
            // transform instead of world space.
            _bumpParticlesMainModule.customSimulationSpace = SegmentsCreator.instance.transform;
        }
    }

    private void OnCoinsBump(int coins, Vector3 position) {
        if (_particlesOnBump == null) {
            return;
        }
        // Integer arithmetic: with _emitOnBump 20, three coins emit 20*3/6 = 10 particles and one
        // coin emits 3.
        _particlesOnBump.Emit(_emitOnBump * coins / 6);
    }

    void OnRegularJump() {
        if (_particlesOnBump == null) {
            return;
        }
        _particlesOnBump.Emit(_emitOnBump / 2);
    }

    void OnSuperJump() {
        if (_particlesOnBump == null) {
            return;
        }
        StartCoroutine(SuperJumpParticles());
    }

    private IEnumerator SuperJumpParticles() {
        // The emission module is a handle onto the live system, so setting its rate changes the
        // running particle system directly.
        var emission = _particlesOnBump.emission;
        emission.rateOverTime = particlesRateSuperJump;
        yield return new WaitForSeconds(1);

        // After one second, the rate is set to particlesRateNormal, not back to whatever value it
        // had before.
        emission.rateOverTime = particlesRateNormal;
    }

    void OnBadBump() {
        if (_particlesOnBump == null) {
            return;
        }
        _particlesOnBump.Emit(_emitOnBump * 3);
    }

    void OnBump(int bonusLevel) {
        if (bonusLevel == 0) {
            OnRegularJump();
            return;
        }
        if (_particlesOnBump == null) {
            return;
        }
        // Level 0 is sent to OnRegularJump before this division, so it never divides by zero. With
        // 20 particles, level 2 emits 10 and level 3 emits 6 (integer division).
        _particlesOnBump.Emit(_emitOnBump / bonusLevel);
    }

    void OnDestroy() {
        Player.Bump -= OnBump;
        Player.DidBadBump -= OnBadBump;
        Player.DidSuperJump -= OnSuperJump;
        Player.RegularJump -= OnRegularJump;
        CoinsBumper.CoinBump -= OnCoinsBump;
    }
}
