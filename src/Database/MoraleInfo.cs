/*
 * Morale configuration kept as an array of levels, each with a points threshold, point-decay
 * settings and damage, shield and speed percentages. Lookups convert between a level number, a
 * fractional level and a points total. GetPointsForLevel and GetMoralePointsFromLevel interpolate
 * between the thresholds of neighbouring levels. GetLevelFromPoints and GetLevelIndexFromPoints
 * scan upward for the first threshold above the points and step back one, which gives sensible
 * answers only while thresholds rise with the index.
 */
namespace MW2.Database {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.GameData;
    using MW2.Managers;

    public class MoraleInfo : DatabaseItem<MoraleInfo> {

        [System.Serializable]
        public class Level {

            [Header("Base")]
            public GDFloat requiredPoints;

            [Header("Points")]
            public GDFloat subtractPointsTime;
            public GDInt subtractPointsValue;
            public GDFloat subtractCooldown;

            [Header("Values")]
            public GDFloat damagePercent;
            public GDFloat shieldPercent;
            public GDFloat speedPercent;

        }

        public Level[] levels = null;
        
        public int levelsCount {
            get {
                return (this.levels != null ? this.levels.Length : 0);
            }
        }

        public override void ResetToDefault() {}

        public Level GetLevelInfo(int level) {
            // With no levels the upper bound becomes -1, so this lookup needs at least one level;
            // otherwise out-of-range levels are pinned to the first or last entry.
            level = Mathf.Clamp(level, 0, this.levelsCount - 1);
            return this.levels[level];
        }

        public float GetPointsForLevel(float level) {
            level = Mathf.Clamp(level, 0f, this.levelsCount - 1);
            var floor = (int)level;
            // The last level has no next entry to blend toward, so its threshold is returned as
            // is.
            if (floor == this.levelsCount - 1) return this.levels[floor].requiredPoints.Get();
            // Fractional part picks the blend, e.g. level 1.25 with thresholds 100 at index 1 and
            // 200 at index 2 gives floor 1, f 0.25 and 125 points.
            var f = level - floor;
            return Mathf.Lerp(this.levels[floor].requiredPoints.Get(), this.levels[floor + 1].requiredPoints.Get(), f);
        }

        public Level GetLevelFromPoints(float points) {
            Level result = null;
            // Returns the highest level whose threshold is not above the points: thresholds 0,
            // 100, 250 and 150 points stop at index 2 and step back to level 1. Points past every
            // threshold leave the last level, points below the first give null.
            for (var i = 0; i < this.levelsCount; ++i) {
                result = this.levels[i];
                if (points < result.requiredPoints.Get()) {
                    --i;
                    if (i >= 0) {
                        result = this.levels[i];
                    } else {
                        result = null;
                    }
                    break;
                }
            }
            return result;
        }

        public int GetLevelIndex(Level level) {
            for (int i = 0; i < this.levels.Length; i++) {
                if (this.levels[i] == level) return i;
            }
            // A level not found in the array reports 0, the same as the first level.
            return 0;
        }

        public float GetMoralePointsFromLevel(float level) {
            int levelInt = (int)level;
            if (levelInt >= (this.levels.Length - 1)) return this.levels[this.levels.Length - 1].requiredPoints.Get();
            // Negative levels fall back to index 0, and Mathf.Lerp clamps the negative fraction to
            // 0, so they return the first threshold.
            levelInt = Mathf.Max(0, levelInt);
            return Mathf.Lerp(this.levels[levelInt].requiredPoints.Get(), this.levels[levelInt + 1].requiredPoints.Get(), level - levelInt);
        }

        /// <summary>
        /// Returns -1 with progress as a share of the first threshold when points are below it, and
        /// levelsCount with progress 0 when points reach every threshold. Example: thresholds 0,
        /// 100, 250 and 175 points give index 1 and progress 1 - 75 / 150 = 0.5.
        /// </summary>
        public int GetLevelIndexFromPoints(float points, out float currentLevelProgress) {
            currentLevelProgress = 0f;
            MoraleInfo.Level result = null;
            var levelIndex = 0;
            for (; levelIndex < this.levelsCount; ++levelIndex) {
                result = this.levels[levelIndex];
                if (points < result.requiredPoints.Get()) {
                    --levelIndex;
                    if (levelIndex < 0) {
                        currentLevelProgress = points / result.requiredPoints.Get();
                    } else {
                        MoraleInfo.Level prevLevel = this.levels[levelIndex];
                        currentLevelProgress = 1f - (result.requiredPoints.Get() - points) / (result.requiredPoints.Get() - prevLevel.requiredPoints.Get());
                    }
                    break;
                }
            }
            return levelIndex;
        }

    }

}
