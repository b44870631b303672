/*
 * Central sound hub. It subscribes in Awake to static events from Player, LevelManager,
 * AtoBSender, Socket, BonusLevelDeclarer and CoinsBumper, and removes every subscription in
 * OnDestroy. Short effects play on dedicated sources or as one-shots on the announcements source.
 * A coin-reward phase runs between LandedInSocket and FinishedTransaction: a looping coin sound
 * plays, and the per-coin arrival sounds are muted through the isRewarding flag. Several handlers
 * randomize pitch or pick a random clip, so repeated sounds vary.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour {
    [Header("Audio Sources")]
    [Space]
    [SerializeField]
    AudioSource _announcementsAudioSource;

    [SerializeField]
    AudioSource bumpAS;
    [SerializeField]
    AudioSource jumpAS;
    [SerializeField]
    AudioSource superJumpAS;
    [SerializeField]
    AudioSource[] redBumperAS;
    [SerializeField]
    AudioSource levelUpAS;
    [SerializeField]
    AudioSource coinsLoopAS;
    [SerializeField]
    AudioSource[] coinsArrivalAS;

    [Header("Audio Clips")]
    [Space]

    [SerializeField]
    float pitchIncrement = 0.12f;

    [SerializeField]
    private AudioClip[] _coinBumpMechanic;

    [SerializeField]
    AudioClip _pachinkoWhooshClip;
    [SerializeField]
    AudioClip _pachinkoStartClip;
    [SerializeField]
    AudioClip _pachinkoEndClip;

    [SerializeField]
    AudioClip _diedClip;

    /// <summary>
    /// Stores the scaled Time.time of the last arrival sound, used to throttle arrival sounds.
    /// </summary>
    float lastArrivalSoundTime;

    int badBumpersIndex = 0;
    int coinArrivedIndex = 0;

    // Use this for initialization
    void Start() {

    }

    void OnCoinsArrived(int amount) {
        if (isRewarding) {
            return;
        }
        // Allows at most one arrival sound per 0.05 s. Further coins arriving in that window are
        // silent.
        if (Time.time - lastArrivalSoundTime < 0.05f) {
            return;
        }
        // Picks a random arrival source each time, so an arrival sound can start on a source that
        // is still playing.
        coinArrivedIndex = Random.Range(0, coinsArrivalAS.Length);
        coinsArrivalAS[coinArrivedIndex].pitch = Random.Range(1f, 1.2f);
        coinsArrivalAS[coinArrivedIndex].Play();

        lastArrivalSoundTime = Time.time;
    }

    void Awake() {
        // Subscribing in Awake means the handlers are registered before any Start in the scene
        // runs.
        Player.Bump += OnBump;
        Player.RegularJump += OnJump;
        Player.DidSuperJump += OnSuperJump;
        Player.DidBadBump += OnBadBump;
        Player.PlayerDied += OnDied;
        LevelManager.LevelUp += OnLevelUp;
        AtoBSender.CoinsAdded += OnCoinsArrived;
        Socket.FinishedTransaction += OnFinishedReward;
        Socket.LandedInSocket += OnStartReward;
        BonusLevelDeclarer.BonusStart += OnPachinkoStart;
        BonusLevelDeclarer.BonusWhoosh += OnPachinkoWhoosh;
        CoinsBumper.CoinBump += OnCoinBump;
    }

    private void OnCoinBump(int amount, Vector3 position) {
        if (_coinBumpMechanic.Length == 0) {
            return;
        }
        _announcementsAudioSource.PlayOneShot(_coinBumpMechanic[Random.Range(0, _coinBumpMechanic.Length)]);
    }

    void OnPachinkoWhoosh() {
        if (_pachinkoWhooshClip == null) {
            return;
        }
        _announcementsAudioSource.PlayOneShot(_pachinkoWhooshClip);
    }

    void OnPachinkoStart() {
        if (_pachinkoStartClip == null) {
            return;
        }
        _announcementsAudioSource.PlayOneShot(_pachinkoStartClip);
    }

    void OnDied() {
        if (_diedClip == null) {
            return;
        }
        _announcementsAudioSource.PlayOneShot(_diedClip);
    }

    bool isRewarding;
    void OnStartReward() {
        isRewarding = true;
        // The loop starts at 0.65 volume, the same value the fade-out in OnFinishedReward starts
        // from.
        coinsLoopAS.volume = 0.65f;
        coinsLoopAS.Play();
        _announcementsAudioSource.PlayOneShot(_pachinkoEndClip);
    }

    void OnFinishedReward() {
        isRewarding = false;
        // The fade runs on unscaled time, so it still finishes and stops the loop during slow
        // motion or pause.
        LeanTween.value(coinsLoopAS.gameObject, 0.65f, 0, 0.5f)
            .setEaseInOutSine()
            .setOnUpdate(v => {
                coinsLoopAS.volume = v;
            })
            .setOnComplete(() => {
                coinsLoopAS.Stop();
            })
            .setIgnoreTimeScale(true);
    }

    void OnBump(int level) {
        // Float division gives level 0 a pitch of 1, level 2 a pitch of 1.5, and level 4 a pitch
        // of 2.
        bumpAS.pitch = 1 + level / 4.0f;
        bumpAS.Play();
    }

    void OnSuperJump() {
        superJumpAS.Play();
    }

    void OnJump() {
        jumpAS.Play();
    }

    void OnBadBump() {
        // Bad bumps rotate through the sources in order, with random pitch, so rapid hits do not
        // cut each other off.
        redBumperAS[badBumpersIndex].pitch = Random.Range(0.7f, 1.4f);
        redBumperAS[badBumpersIndex].Play();
        // With three sources, the index goes 0, 1, 2, then wraps back to 0.
        badBumpersIndex++;
        if (badBumpersIndex >= redBumperAS.Length) {
            badBumpersIndex = 0;
        }
    }

    void OnLevelUp(int level) {
        levelUpAS.Play();
    }


    void OnDestroy() {
        Player.Bump -= OnBump;
        Player.RegularJump -= OnJump;
        Player.DidSuperJump -= OnSuperJump;
        Player.DidBadBump -= OnBadBump;
        Player.PlayerDied -= OnDied;
        LevelManager.LevelUp -= OnLevelUp;
        AtoBSender.CoinsAdded -= OnCoinsArrived;
        Socket.FinishedTransaction -= OnFinishedReward;
        Socket.LandedInSocket -= OnStartReward;
        BonusLevelDeclarer.BonusStart -= OnPachinkoStart;
        BonusLevelDeclarer.BonusWhoosh -= OnPachinkoWhoosh;
        CoinsBumper.CoinBump -= OnCoinBump;
    }
}
