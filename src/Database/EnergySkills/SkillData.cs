/*
 * Serializable database entry for an energy skill. It holds the skill's type, duration, energy
 * cost, optional special cooldown, card art, drag tip, use sound and an ordered array of
 * SkillDataElement items. Create turns it into a runtime SkillItem for one player slot.
 * IsEnoughEnergy and GetReadyValue compare the asset against a player's energy or special
 * cooldown. Loading passes the sound state's load and each item's load to
 * ME.Utilities.CallInSequence with parallel set to false, then OnLoadLate forwards to every item,
 * and OnUnload releases the sound and items.
 */
using System.Linq;
using MW2.Extensions;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.PlayersModule;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine;
using MW2.Database;
using MW2.Managers;
using System;
using ME;
using MW2.Gameplay.Modules.AI;
using MW2.Database.Map;

namespace MW2.Database.EnergySkills {

    using MW2.Database.Skills;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules;
    using MW2.UI.Gameplay.Gameplay.Components;
    using static MW2.Gameplay.Modules.AI.AISkillAssistant;

    [System.Serializable]
    public class SkillData : DatabaseServerMonoItemInfo<SkillData>, IProjectDependency {

        [Header("Skill Info")]
        public GDEnum type;
        /// <summary>
        /// Duration shown in GetFullText; a value of 0 hides the time line.
        /// </summary>
        public float time;
        public SkillType botSkill = SkillType.None;
        public SkillType[] excludeSkillsTypes;
        public AffectType affectType = AffectType.None;
        
        [Header("Exclude Zones")]
        public ZoneType excludeZoneType = ZoneType.BlindZone;
        
        
        [Header("Cards View")]
        public ResourceAuto cardBack;
        public ResourceAuto cardFront;

        [Header("Cost")]
        public float energy;

        [Header("Special")]
        public bool isSpecial;
        /// <summary>
        /// Read only once, through cachedCooldown.
        /// </summary>
        public GDFloat cooldown;

        /// <summary>
        /// After the first read, later changes to the GDFloat are not seen by cachedCooldown.
        /// </summary>
        private float _cachedCooldown;
        private bool isCooldownCached;

        public float cachedCooldown {
            get { 
                if (this.isCooldownCached == false) {
                    this._cachedCooldown = this.cooldown.Get();
                    this.isCooldownCached = true;
                }
                return this._cachedCooldown;
            }
        }

        [Header("Tips")]
        public LocalizationKey keyTipOnDrag;

        public SkillDataElement[] items;

        public PlayersFilter sfxPlayersFilter;
        public AudioManager.State sfxOnUse;

        public void PrepareRangeEffectPool() {

            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].PrepareRangeEffectPool();
            }

        }

        /// <summary>
        /// Equal energy counts as enough.
        /// </summary>
        public bool IsEnoughEnergy(Player owner) {
            return this.energy <= owner.skillEnergy;
        }

        /// <summary>
        /// Special example: cooldown 10 and owner's specialSkillCooldown 4 give (10 − 4) / 10 =
        /// 0.6, with a player cooldown above 10 clamped to 0. Normal example: energy cost 4 and
        /// skillEnergy 2 give 0.5; this branch is not clamped, so more energy than cost gives a
        /// value above 1.
        /// </summary>
        public float GetReadyValue(Player owner) {
            if (this.isSpecial) {
                return Mathf.Max(0f, this.cachedCooldown - owner.specialSkillCooldown) / this.cachedCooldown;
            } else {
                return owner.skillEnergy / this.energy;
            }
        }

        public SkillItem Create(SkillsModule module, Player owner, int index, int slotIndex) {
            return new SkillItem(module, owner, this, index, slotIndex);
        }

        /// <summary>
        /// Builds rich text with {0} as the title, {1} as the description, {2} as the formatted
        /// time and {3} as the type label; an unrecognised type leaves the label empty.
        /// </summary>
        public string GetFullText(int size = 30) {

            string resultText = string.Empty;
            string typeText = string.Empty;
            if (this.type.Get<Type>() == Type.Active) typeText = "Active";
            if (this.type.Get<Type>() == Type.ActiveWithWorldPoint) typeText = "Active (with world point)";
            var newLine = System.Environment.NewLine;
            // When time is 0 only the time text is dropped; the newline after it stays, so the
            // layout keeps a blank line.
            resultText = "<color=white><size="+size.ToString()+">{0}</size></color>" + newLine + newLine +
                           "{1}" + newLine + newLine +
                           (this.time != 0 ? "<color=yellow>" + "Time: {2}" + "</color>" : string.Empty) + newLine +
                           "<color=cyan>" + "Type: {3}" + "</color>";

            return string.Format(resultText, this.title, this.description, TextComponent.FormatValue(this.time), typeText);

        }

        /// <summary>
        /// Values stored in the `type` GDEnum and read back with Get&lt;Type&gt;.
        /// </summary>
        public enum Type : byte {
            Active = 0,
            ActiveWithWorldPoint = 1,
        }

		public void OnLoad(System.Action callback) {

            ME.Utilities.CallInSequence(() => {

                // The outer callback is passed to the sound state's load, not invoked here
                // directly.
                this.sfxOnUse.OnLoad(callback);

            }, this.items, (item, c) => {

				item.OnLoad(c);

			}, parallel: false);

		}
        
        /// <summary>
        /// Forwards to every item after OnLoad.
        /// </summary>
        public void OnLoadLate() {

            for (int i = 0; i < this.items.Length; ++i) {
                
                this.items[i].OnLoadLate();
                
            }
            
		}

		public void OnUnload() {

            this.sfxOnUse.OnUnload();

            for (int i = 0; i < this.items.Length; ++i) {

                this.items[i].OnUnload();

            }

        }

    }
    
}
