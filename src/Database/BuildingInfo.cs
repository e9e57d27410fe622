/*
 * Describes one building type as a database entry by resolving its parameters asset and icon
 * sprite through resource references. Gameplay queries (build limit, affordability, fog range,
 * cost, gift cost, build time) all read that parameters asset, and cost and time are adjusted by a
 * point's PointsFastConvert modificator when one is present. ResetToDefault fills a per-skill
 * cache of effect offsets, which GetVisualEffectOffset then reads. The load, late-load and unload
 * calls are passed straight to the parameters asset.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.Database
{
    using MW2.Gameplay.Modules.AI;
    using MW2.Gameplay.Modules.Gameplay;

    public class BuildingInfo : DatabaseItem<BuildingInfo>, IProjectDependency
    {
        /// <summary>
        /// Экземпляр настроек 
        /// </summary>
        [Header("Info")]
        public ResourceAuto parametersResource;

        /// <summary>
        /// Иконка найма
        /// </summary>
        [Header("Visual")]
        public ResourceAuto iconResource;

        /// <summary>
        /// Смещения для эффектов
        /// </summary>
        [Header("Effects")]
        public System.Collections.Generic.List<VisualEffectOffsetInfo> visualEffectOffsets = new System.Collections.Generic.List<VisualEffectOffsetInfo>();

        /// <summary>
        /// Each read calls GetDirectRef on parametersResource, and every query below goes through
        /// this property on each call.
        /// </summary>
        public BuildingParametersInfo parameters
        {
            get
            {
                return this.parametersResource.GetDirectRef<BuildingParametersInfo>();
            }
        }

        public Sprite icon
        {
            get
            {
                return this.iconResource.GetDirectRef<Sprite>();
            }
        }

        [System.Serializable]
        public class VisualEffectOffsetInfo
        {
            public AISkillAssistant.SkillType skillType;
            public Vector2 offset;

        }

        private readonly Cache<AISkillAssistant.SkillType, VisualEffectOffsetInfo> offsets = new Cache<AISkillAssistant.SkillType, VisualEffectOffsetInfo>();

        /// <summary>
        /// Enabled only when the player is still under the count limit and value covers cost; for
        /// example, value 100 with cost 120 gives false even with room to build.
        /// </summary>
        public bool IsEnabled(MW2.Gameplay.Player forPlayer, float value, int cost)
        {
            return this.CanBuildMaxCount(forPlayer) && value >= cost;
        }

        public bool CanBuildMaxCount(MW2.Gameplay.Player forPlayer)
        {
            // A negative max means no limit, so with max -1 this always returns true; with max 3,
            // a player who already has 3 buildings of this parameters type gets false.
            var max = this.parameters.maxCount.Get();
            if (max >= 0)
            {
                var count = forPlayer.GetBuildingsCount(this.parameters.type);
                if (count >= max) return false;
            }
            return true;
        }

        public int GetFowRange()
        {
            return this.parameters.fowRange;
        }

        /// <summary>
        /// Takes the base from parameters.cost; if the point carries a PointsFastConvert
        /// modificator, the first one found reworks the value, otherwise the base is returned
        /// unchanged.
        /// </summary>
        public int GetBuildingCost(PointInfo forPointInfo)
        {
            var mod = forPointInfo.GetFirstOrDefaultModificator<MW2.Database.EnergySkills.Modificators.PointsFastConvert.Modificator>();
            int value = this.parameters.cost.Get();
            return mod != null ? mod.ModifyBuildingCost(value) : value;
        }

        /// <summary>
        /// Same pattern as the cost, but it reads costGift and passes it through the modificator's
        /// gift-cost rule.
        /// </summary>
        public int GetBuildingGiftCost(PointInfo forPointInfo)
        {
            var mod = forPointInfo.GetFirstOrDefaultModificator<MW2.Database.EnergySkills.Modificators.PointsFastConvert.Modificator>();
            int value = this.parameters.costGift;
            return mod != null ? mod.ModifyGiftCost(value) : value;
        }

        /// <summary>
        /// Build time in seconds from parameters.buildingTime, shortened or lengthened only through
        /// the modificator's duration rule.
        /// </summary>
        public float GetBuildingTime(PointInfo forPointInfo)
        {
            var mod = forPointInfo.GetFirstOrDefaultModificator<MW2.Database.EnergySkills.Modificators.PointsFastConvert.Modificator>();
            float value = this.parameters.buildingTime;
            return mod != null ? mod.ModifyBuildingDuration(value) : value;
        }

        public override void ResetToDefault()
        {
            base.ResetToDefault();

            // The offsets cache is rebuilt from visualEffectOffsets, keyed by skillType, after the
            // base reset has run.
            this.offsets.Fill(this.visualEffectOffsets, (info, i) => info.skillType, (info, i) => info);
        }

        public Vector2 GetVisualEffectOffset(AISkillAssistant.SkillType skillType)
        {
            // Skill types with no entry in the cache fall back to Vector2.zero.
            var offset = this.offsets.GetValue(skillType);
            return offset != null ? offset.offset : Vector2.zero;
        }

        public void OnLoad(RaceInfo raceInfo, Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, System.Action callback)
        {
            // The completion callback is handed on, so the caller learns of the end of loading
            // from the parameters asset.
            this.parameters.OnLoad(raceInfo, players, heroInfo, skinIndex, callback);
        }

        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex)
        {
            this.parameters.OnLoadLate(mapInfo, heroInfo, skinIndex);
        }

        public void OnUnload()
        {
            this.parameters.OnUnload();
        }

        /// <summary>
        /// Orders buildings by parameter level; two buildings of equal level compare as equal.
        /// </summary>
        public class Comparer : System.Collections.Generic.IComparer<BuildingInfo>
        {

            public int Compare(BuildingInfo x, BuildingInfo y)
            {
                if (object.ReferenceEquals(x, y)) return 0;
                // A null on either side compares as equal rather than being sorted first or last.
                if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) return 0;
                return (x.parameters.level < y.parameters.level ? -1 : (x.parameters.level > y.parameters.level ? 1 : 0));
            }

            public int GetHashCode(BuildingInfo component)
            {
                if (object.ReferenceEquals(component, null)) return 0;
                // Adds the hash codes of type and level, so two entries with the same type and
                // level hash alike.
                return component.parameters.type.GetHashCode() + component.parameters.level.GetHashCode();
            }

        }
    }
}
