/*
 * Small capability interfaces, each exposing one group of settable energy skill parameters, so a
 * caller can change that parameter through the interface alone without knowing the concrete type.
 * Duration, force and unit count each come as a current value plus a From and a To value; the
 * others hold a single value. Every member is a read-write property, so each implementer must
 * provide setters as well as getters.
 */
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills {

    public interface IModifiableEffectChance {

        float effectChance {get; set;}

    }

    public interface IModifiableEffectDuration {

        float effectDuration {get; set;}
        float effectDurationFromValue {get; set;}
        float effectDurationToValue {get; set;}

    }

    public interface IModifiableEffectForce {

        float effectForce {get; set;}
        float effectForceFromValue {get; set;}
        float effectForceToValue {get; set;}

    }

    public interface IModifiableEffectPositions {

        UnityEngine.Vector2[] modifiablePositions {get; set;}

    }

    public interface IModifiableEffectRange {

        float effectRange {get; set;}

    }

    public interface IModifiableItemLevel {

        int itemLevel {get; set;}

    }

    public interface IModifiableItemsCount {

        /// <summary>
        /// itemsCount is a float, unlike the int itemLevel, so it can hold fractional counts.
        /// </summary>
        float itemsCount {get; set;}

    }

    public interface IModifiableSpecialVisualEffect {
        
        ResourceAuto specialEffectResource {get; set;}
        
    }

    public interface IModifiableUnitsCount {

        float effectUnitsCount {get; set;}
        float effectUnitsCountFromValue {get; set;}
        float effectUnitsCountToValue {get; set;}

    }

    public interface IModifiableUnitsSpeed {

        float unitsEffectSpeed {get; set;}

    }
    
}
