using System;

namespace Util
{
    /// <summary>
    /// Works out where a prestige ring animation starts: the level and the prestige within it
    /// before the change.
    /// </summary>
    public class CircleAnimationUtil
    {
        public struct Endings
        {
            public int prestige;
            public int level;
        }

        /// <summary>
        /// thresholds[level] is the prestige that fills that level's ring. Walks back over the
        /// change across level boundaries, staying within level 0 and the last level.
        /// </summary>
        public Endings CalculateEndings(int newPrestige, int newLevel, int prestigeChange, int[] thresholds)
        {
            int prestige = newPrestige - prestigeChange;
            int level = newLevel;
            while (prestige < 0 && level > 0)
            {
                level--;
                prestige += thresholds[level];
            }
            while (level < thresholds.Length - 1 && prestige >= thresholds[level])
            {
                prestige -= thresholds[level];
                level++;
            }
            return new Endings { prestige = Math.Max(prestige, 0), level = level };
        }
    }
}
