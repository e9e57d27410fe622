/*
 * Calls ShowHideValue with caught set to false on each held point, both when the skill is used and
 * when it ends. For a local non-bot owner, if the battle has an input module, deactivation also
 * removes the held points' view controllers from the owner's selection. OnUsed ends the skill
 * through its skill element. percent is exposed through all three units-count properties.
 */
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Database.Values;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;

namespace MW2.Database.EnergySkills.Modificators
{
    using UnityEngine;
    using UnityEngine.UI.Windows.Plugins.GameData;
    
    public class PointsHypnosis : SkillPointModificatorInfoBase, IModifiableUnitsCount
    {
        /// <summary>
        /// The header gives the range 0 to 100; the units-count properties read this through Get
        /// and write it through ForceSet.
        /// </summary>
        [Header("Percent [0-100]")]
        public GDFloat percent;

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) { }
            
            protected override bool Use()
            {
                if (!base.Use()) return false;
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    point.ShowHideValue(caught: false);
                }
                return true;
            }

            public override bool OnDeactivate()
            {
                // The base result is discarded; this override returns true in every case.
                base.OnDeactivate();
                
                var battle = Battle.current;
                // The selection is only touched for a local human owner and when the battle has
                // input.
                if (this.skillElement.owner.isLocalNotBot == true && battle.input != null)
                {
                    battle.input.ClearSelectedPoints(this.owner, this.points.Select(x => x.viewController));
                }
                
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    point.ShowHideValue(caught: false);
                }

                return true;
            }

            public void OnUsed()
            {
                this.skillElement.Deactivate(this);
            }
        }

        public float effectUnitsCount { get { return this.percent.Get(); } set { this.percent.ForceSet(value); } }
        public float effectUnitsCountFromValue { get { return this.percent.Get(); } set { this.percent.ForceSet(value); } }
        public float effectUnitsCountToValue { get { return this.percent.Get(); } set { this.percent.ForceSet(value); } }
    }
}
