/*
 * Runs a pole-jump round on top of HyperGame. Start subscribes to player, level, continue-screen,
 * coin and transaction events, and OnHyperDestroy removes the same handlers. Each bump adds points
 * scaled by level and combo, updates the score and combo labels, and spawns a floating score. A
 * level-up past the saved best level is stored, sent to analytics and raises the stored skill. On
 * death, after a short delay, the player gets either the continue screen (once per round) or the
 * game-over screen, which lowers skill and reports the round.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Lobby;
using Assets.Scripts.UI;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameManager : HyperGame<JumpPoleData, JumpPoleConfig>
    {
        /// <summary>
        /// Assigned in Start, so it is null for any code that runs earlier.
        /// </summary>
        public static GameManager instance;
        [SerializeField] private TextAdapter _scoreText;
        [SerializeField] private TextAdapter _comboText;
        [SerializeField] private LevelManager _levelManager;
        [SerializeField] private Player _player;
        [SerializeField] private GameOverScreen _gameOverScreen;
        [SerializeField] private GameObject instantScorePrefab;
        [SerializeField] private Transform pole;
        [SerializeField] private ContinueScreen _continueScreen;
        [SerializeField] private ResumeCountdown _resumeCountdown;
        [SerializeField] private TextAdapter _coinsAmontAdapter;
        [SerializeField] private UIScaler _UIscaler;
        [SerializeField] private DoubleBonusPopup _doubleBonusPopup;

        private Assets.Game.Scripts.UI.HitScaler _comboTextHitAnim;

        [Header("Adaptive Gameplay")]
        [SerializeField] private int _foulScore = 25;
        /// <summary>
        /// Skill gained for each new best level; the stored skill is capped at 200.
        /// </summary>
        [SerializeField] private int _passScore = 25;

        /// <summary>
        /// Set once the player has used a continue; a second death then goes straight to game over.
        /// </summary>
        private bool _didContinue;

        /// <summary>
        /// The best level from saved progress, copied in Start.
        /// </summary>
        public static int SavedLevel;
        private IEnumerator stopComboCor;
        /// <summary>
        /// The Time.time after which StopCombo may fade the combo label; each combo bump pushes it
        /// forward.
        /// </summary>
        private float timeToStopCombo;

        private float _roundStartTime;
        private int _levelsPassed;
        private int _roundStartLevel;

        public static System.Action<int> CoinsChanged;

        /// <summary>
        /// The prize stored by SetLastPachinkoWin and shown in the double-bonus popup when
        /// Socket.FinishedTransaction fires.
        /// </summary>
        private int _lastPachinkoWin;

        #region unity callbacks

        private void Start()
        {
            LevelManager.LevelUp += OnLevelUp;
            Player.Bump += OnBump;
            Player.PlayerDied += EndGame;
            ContinueScreen.Continue += OnContinue;
            AtoBSender.CoinsAdded += OnCoinReceived;
            CollectionScreen.CoinsChanged += RefreshCoins;
            Socket.FinishedTransaction += OnFinishedPachinko;
            SavedLevel = Progression.Level;
            SetScore(0);

            _comboTextHitAnim = _comboText.GetComponent<Assets.Game.Scripts.UI.HitScaler>();

            // The combo label starts fully transparent until the first combo.
            var color = _comboText.color;
            color.a = 0;
            _comboText.color = color;

            instance = this;
            SharedUi.instance.ShowBackButtonInGame = false;
            stopComboCor = StopCombo();

            // N0 formats with group separators and no decimals; for example, 12345 becomes 12,345
            // in an English culture.
            _coinsAmontAdapter.text = Progression.Currency.ToString("N0");

            SetNewRound();
        }

        #endregion

        #region record playthrough

        private void SetNewRound()
        {
            // Uses real time since startup, so time spent paused with timeScale 0 still counts
            // toward the round duration reported in GameOver.
            _roundStartTime = Time.realtimeSinceStartup;
            _levelsPassed = 0;
            // The level at round start, sent with the round-end analytics.
            _roundStartLevel = Progression.Level;
            print("Setting new round");
        }

        #endregion

        #region coins

        private void RefreshCoins()
        {
            AnimationUtils.SafeInvoke(CoinsChanged, Progression.Currency);
        }

        public void OnCoinReceived(int amount = 1)
        {
            // Adds the coins through the base game, then raises CoinsChanged with the new total.
            AddToCurrency(amount);
            AnimationUtils.SafeInvoke(CoinsChanged, Progression.Currency);
        }

        public void SetLastPachinkoWin(int prize)
        {
            _lastPachinkoWin = prize;
        }

        private void OnFinishedPachinko()
        {
            Debug.Log("双倍");
            _doubleBonusPopup.Show(_lastPachinkoWin);
        }

        #endregion

        public void OnBump(int comboLevel)
        {
            //level multiplier when bumping
            int pointsGained = (9+LevelManager.CurrentLevel)*(comboLevel+1);
            // Points = (9 + level) × (combo + 1). For example, level 3 with combo 2 gives 12 × 3 =
            // 36.
            IncreaseScore(pointsGained);

            _scoreText.text = FinalScore.ToString("N0");

            UpdateComboLevelText(comboLevel);
            CreateInstantScore(pointsGained);
        }

        private void UpdateComboLevelText(int comboLevel)
        {
            // Combo 0 leaves the label untouched but still starts StopCombo below, which may fade
            // it.
            if (comboLevel > 0)
            {
                var color = _comboText.color;
                color.a = 1;
                _comboText.color = color;
                // Falls back to the English word when no localization manager exists.
                var bonus = LocalizationManager.instance != null? LocalizationManager.instance.GetLocalizedValue("Bonus") : "Bonus";
                // The shown multiplier is combo + 1, the same factor used for points, so combo 2
                // shows X3.
                _comboText.text = bonus +" X" + (comboLevel + 1).ToString("N0");

                if (_comboTextHitAnim != null)
                {
                    _comboTextHitAnim.Hit(1f);
                }

                // This 0.4 s window is shorter than StopCombo's 0.5 s wait. Another combo bump
                // during the wait pushes the time past the check, so the label stays visible.
                timeToStopCombo = Time.time + 0.4f;
            }

            // Each bump starts its own check; any check that runs after the window has passed
            // fades the label.
            StartCoroutine(StopCombo());
        }

        private IEnumerator StopCombo()
        {
            // Waits in real time, so timeScale does not affect it.
            yield return new WaitForSecondsRealtime(0.5f);
            if (timeToStopCombo < Time.time)
            {
                GenericAnimations.FadeText(_comboText, 0f, 0.4f);
            }
        }

        private void OnLevelUp(int level)
        {
            Debug.Log("升级");
            // Counted for every level-up, including levels already reached in earlier play.
            _levelsPassed++;
            //if best level already achieved, no extra points or highscore
            if (level <= Progression.Level)
            {
                return;
            }

            // A new best level is saved and reported at once, then skill rises.
            Progression.Level = level;
            PlayerProgression.SavePlayerProgress(Progression);
            AnalyticsManager.SendLevelUpEvent(Progression.Level);
            
            IncreaseSkillScore();
        }

        public void HideComboText()
        {
            GenericAnimations.FadeText(_comboText, 0f, 0.4f);
            // The text is cleared right away, so the fade runs on an empty label.
            _comboText.text = "";
        }

        #region debug

        public void DebugLevelChange(int change)
        {
            // Debug helper: shifts the saved level, saves it, and reloads the scene so the change
            // applies.
            Progression.Level += change;
            PlayerProgression.SavePlayerProgress(Progression);
            MonoSingleton<SharedUi>.instance.ReloadGameScene();
        }

        #endregion

        protected override void OnHyperScoreChanged(int newScore)
        {
            base.OnHyperScoreChanged(newScore);
            _scoreText.text = newScore.ToString("N0");
        }

        protected override void OnHyperDestroy()
        {
            base.OnHyperDestroy();
            // Removes each handler added in Start, so the static events stop calling into this
            // destroyed manager.
            LevelManager.LevelUp -= OnLevelUp;
            Player.Bump -= OnBump;
            Player.PlayerDied -= EndGame;
            ContinueScreen.Continue -= OnContinue;
            AtoBSender.CoinsAdded -= OnCoinReceived;
            CollectionScreen.CoinsChanged -= RefreshCoins;
            Socket.FinishedTransaction -= OnFinishedPachinko;
        }


        #region scoring

        private void CreateInstantScore(int givenScore)
        {
            // Parented to this manager and placed at the player, one unit along -z.
            var go = Instantiate(instantScorePrefab.gameObject, transform);
            var instantScoreDisplay = go.GetComponent<InstantScoreDisplay>();
            go.transform.position = _player.transform.position + Vector3.back;
            instantScoreDisplay.Show(givenScore.ToString("N0"));
        }

        #endregion

        #region death

        private void EndGame()
        {
            // The UI scales out at once, while the end screen waits 0.4 s of real time.
            StartCoroutine(DelayedEndGame());
            _UIscaler.ScaleOut();
        }

        private IEnumerator DelayedEndGame()
        {
            yield return new WaitForSecondsRealtime(0.4f);

            // The first death in a round offers the continue screen; after a continue, death ends
            // the game.
            if (!_didContinue)
            {
                _continueScreen.Show(FinalScore, Progression.HighScore);
            }
            else
            {
                GameOver();
            }
        }

        public void OnContinue(bool success)
        {
            print("On continue, success " + success);
            // A declined or failed continue ends the game.
            if (success)
            {
                _continueScreen.gameObject.SetActive(false);
                _gameOverScreen.gameObject.SetActive(false);

                //wait until "resume" countdown is finished to actually start moving again
                _player.Continue();
                _resumeCountdown.StartCountdown();

                CharacterSqueeze.instance.Reset();
                _UIscaler.ScaleToNormal();
                // Marks the single continue as used for the rest of the round.
                _didContinue = true;
            }
            else
            {
                GameOver();
            }

        }

        private void GameOver()
        {
            _continueScreen.gameObject.SetActive(false);
            _gameOverScreen.Show(FinalScore, Progression.HighScore);
            SDK.showInters();
            // Duration in real seconds since SetNewRound.
            var roundDurationInSecs = Time.realtimeSinceStartup - _roundStartTime;
            AnalyticsManager.SendRoundEndEvent(FinalScore, _roundStartLevel, _levelsPassed, roundDurationInSecs, LevelManager.instance.GetLevelProgression(), _didContinue);
            
            // Every game over costs _foulScore skill.
            DecreaseSkillScore();
        }

        /// <summary>
        /// Empty override, and base.OnHyperHighScoreRecord is not called.
        /// </summary>
        protected override void OnHyperHighScoreRecord(int newHighScore)
        {
            
        }

        private void DecreaseSkillScore()
        {
            // For example, skill 10 minus 25 gives -15, which is clamped to 0.
            Progression.PlayerSkill -= _foulScore;
            if (Progression.PlayerSkill < 0)
            {
                Progression.PlayerSkill = 0;
            }

            PlayerProgression.SavePlayerProgress(Progression);
        }
        
        private void IncreaseSkillScore()
        {
            // For example, skill 190 plus 25 gives 215, which is clamped to 200.
            Progression.PlayerSkill += _passScore;
            if (Progression.PlayerSkill > 200)
            {
                Progression.PlayerSkill = 200;
            }

            PlayerProgression.SavePlayerProgress(Progression);
        }

        #endregion
    }
}
