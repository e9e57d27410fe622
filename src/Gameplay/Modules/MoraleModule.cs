/*
 * Loads the first MoraleInfo record when loading begins and exposes morale level lookups over it.
 * Most lookups delegate straight to that record. The shield, damage and speed getters return 1 for
 * a null level.
 */
using System;
using MW2.Database;
using MW2.Database.Managers;

namespace MW2.Gameplay.Modules
{
    [Serializable]
    public class MoraleModule : ModuleBase
    {
        /// <summary>
        /// Set in OnLoadBegin. Only GetLevelFromPoints checks it for null; the other lookups
        /// require loading to have begun.
        /// </summary>
        private MoraleInfo info;

        public MoraleModule()
        {
        }

        public MoraleModule(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root) : base(battle, root)
        {
        }

        public int levelsCount
        {
            get { return info.levelsCount; }
        }

        public override void OnLoadBegin(Action callback)
        {
            // Fetched before base.OnLoadBegin continues the load chain with callback.
            info = DatabaseManager.GetFilteredFirst<MoraleInfo>(null);

            base.OnLoadBegin(callback);
        }

        public MoraleInfo.Level GetLevelFromPoints(float points)
        {
            // Returns null if info is not loaded yet. Callers can pass that result to the getters
            // below, which then return 1.
            return info == null ? null : info.GetLevelFromPoints(points);
        }

        public int GetLevelIndexFromPoints(float points, out float currentLevelProgress)
        {
            return info.GetLevelIndexFromPoints(points, out currentLevelProgress);
        }

        public float GetMoralePointsFromLevel(float level)
        {
            return info.GetMoralePointsFromLevel(level);
        }

        public MoraleInfo.Level GetLevelInfo(int level)
        {
            return info.GetLevelInfo(level);
        }

        public float GetPointsForLevel(float level)
        {
            return info.GetPointsForLevel(level);
        }

        public float GetShieldPercent(MoraleInfo.Level level)
        {
            // A null level gives 1; otherwise the result is the level's stored shieldPercent
            // value.
            if (level == null)
            {
                return 1f;
            }

            return level.shieldPercent.Get();
        }

        public float GetDamagePercent(MoraleInfo.Level level)
        {
            // Same rule as the shield getter: null level gives 1.
            if (level == null)
            {
                return 1f;
            }

            return level.damagePercent.Get();
        }

        public float GetSpeedPercent(MoraleInfo.Level level)
        {
            // Same rule: null level gives 1, else the level's speedPercent value.
            if (level == null)
            {
                return 1f;
            }

            return level.speedPercent.Get();
        }

        public int GetLevelIndex(MoraleInfo.Level level)
        {
            return info.GetLevelIndex(level);
        }
    }
}
