/*
 * Base for modificators that carry visual effects, adding a serializable pairing of a player
 * visibility filter with an effect resource.
 */
using System;
using MW2.Gameplay.Modules;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills {
    
    public abstract class SkillVisualEffectModificatorBase : SkillDataModificatorBase {

        [Serializable]
        public class VisualEffectData {
            
            public PlayersModule.PlayersFilter visibleFilter;
            [ResourceParameters(ResourceBase.ControlType.None)]
            public ResourceAuto effectResource;

        }

    }

}
