/*
 * Static score formulas. A match of n gives floor(n(n+1)/4) × 10, so 3 gives floor(3) × 10 = 30. A
 * level-up gives 1000 per level.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public static class ScoreLogic
    {
        public static int GetScoreFromMatch(int fishCount)
        {
            return Mathf.FloorToInt(fishCount * (fishCount + 1) / 4.0f) * 10;
        }

        public static int GetScoreFromLevelUp(int level)
        {
            return 1000 * level;
        }
    }
}
