/*
 * Describes a hero slot skill card and manages a modified, loaded copy of its skill. OnLoad spawns
 * an instance from the referenced SkillData, applies each non-null mod in array order and then
 * loads it. OnLoadLate and OnUnload do nothing until that copy exists, and OnUnload recycles it
 * and clears the reference.
 */
using System;
using MW2.Database.EnergySkills;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
   [Serializable]
   public class HeroSlotSkillInfo : DatabaseServerMonoItemInfo<HeroSlotSkillInfo>, IProjectDependency {
      [Serializable]
      public class UpgradeDescription {

         public LocalizationKey keyCaption;
         public LocalizationKey keyValue;
         public LocalizationKey keyValueNoChange;
         public GDFloat gdValue;
         
      }
      
      [Header("Cards View")]
      public ResourceAuto cardBack;
      public ResourceAuto cardFront;

      [Header("Upgrade Parameters")]
      public UpgradeDescription[] upgradeDescriptions;
      
      public ResourceAuto skillResource;
      public MW2.Database.EnergySkills.SkillDataModificatorBase[] mods;

      public SkillData skill {
         get => this.skillResource.GetDirectRef<SkillData>();
      }

      private SkillData loadedSkill;

      public SkillData GetSkill() {
         // Falls back to the unmodified referenced skill before OnLoad or after OnUnload.
         if (this.loadedSkill == null) return this.skill;
         return this.loadedSkill;
      }
      
      public void OnLoad(Action callback = null) {
         this.loadedSkill = this.skill.Spawn();
         for (int i = 0; i < this.mods.Length; ++i) {
            var mod = this.mods[i];
            if (mod == null) continue;
            
            mod.Apply(this.loadedSkill);
         }
         
         // Mods are applied before the skill's own load, so the load sees the modified data.
         this.loadedSkill.OnLoad(callback);
      }

      public void OnLoadLate() {
         if (this.loadedSkill == null) return;

         this.loadedSkill.OnLoadLate();
      }

      public void OnUnload() {
         if (this.loadedSkill == null) return;
         this.loadedSkill.OnUnload();
         this.loadedSkill.Recycle();
         this.loadedSkill = null;
      }

   }

}
