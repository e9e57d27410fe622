/*
 * Contract for an object that skills can modify: it reports its current and previous position and
 * an effect offset per skill type, and holds ModificatorBase instances that can be added, removed
 * and queried by type and an optional predicate.
 */
using System;
using System.Collections.Generic;
using MW2.Database.EnergySkills.Modificators;

namespace MW2.Database.Skills {

    public interface IModifiable {

        UnityEngine.Vector2 position {get;}
        UnityEngine.Vector2 prevPosition {get;}

        UnityEngine.Vector2 GetEffectOffset(MW2.Gameplay.Modules.AI.AISkillAssistant.SkillType skillType);

        void AddModificator(ModificatorBase modificator);
        void RemoveModificator(ModificatorBase modificator);

        T GetFirstOrDefaultModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase;
        bool HasAnyModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase;
        /// <summary>
        /// Writes matches into a list the caller supplies, so the caller owns that list and can
        /// reuse it.
        /// </summary>
        void GetModificators<T>(List<T> target, Func<T, bool> predicate = null) where T : ModificatorBase;
        bool ContainsModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase;

        void OnAfterRestore();

    }

}
