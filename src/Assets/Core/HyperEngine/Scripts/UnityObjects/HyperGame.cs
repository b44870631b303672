using Assets.Core.HyperEngine.Scripts.Engine.Config;

namespace Assets.Core.HyperEngine.Scripts.UnityObjects
{
    /// <summary>
    /// Base of the game manager: the round score, the high score and the currency, the last two
    /// kept in the player's progress.
    /// </summary>
    public abstract class HyperGame<TData, TConfig> : HyperBehaviour<TConfig> where TConfig : BaseGameConfiguration
    {
        protected int FinalScore { get; private set; }

        /// <summary>
        /// The round starts at 0.
        /// </summary>
        protected override void OnHyperAwake()
        {
            FinalScore = 0;
        }

        protected override void OnHyperDestroy()
        {
        }

        protected void SetScore(int score)
        {
            FinalScore = score;
            OnHyperScoreChanged(score);
        }

        protected void IncreaseScore(int amount)
        {
            SetScore(FinalScore + amount);
        }

        protected void AddToCurrency(int amount)
        {
            Progression.Currency += amount;
            PlayerProgression.SavePlayerProgress(Progression);
        }

        /// <summary>
        /// A score above the high score becomes the new high score: saved, then passed to
        /// OnHyperHighScoreRecord. Overrides call the base.
        /// </summary>
        protected virtual void OnHyperScoreChanged(int newScore)
        {
            if (newScore <= Progression.HighScore)
            {
                return;
            }

            Progression.HighScore = newScore;
            PlayerProgression.SavePlayerProgress(Progression);
            OnHyperHighScoreRecord(newScore);
        }

        protected abstract void OnHyperHighScoreRecord(int newHighScore);
    }
}
