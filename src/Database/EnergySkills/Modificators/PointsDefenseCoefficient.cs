/*
 * Scales the personal defence value of each point the skill holds while the skill is active. Use
 * runs the configured FloatWithPercentValue over every point's base module. OnDeactivate runs its
 * EvalReverse over the same points before the base deactivation, so the value only comes back if
 * both pass over the same points list. The effectForce properties pass straight through to that
 * value's value, fromValue and toValue fields.
 */
using MW2.Database.Values;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    using MW2.Database.Skills;
    using MW2.Gameplay.Modules;

    [System.Serializable]
    public class PointsDefenseCoefficient : SkillPointModificatorInfoBase, IModifiableEffectForce
    {
        public FloatWithPercentValue value = new FloatWithPercentValue();

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public Modificator(PointsDefenseCoefficient info) : base(info)
            {
                this.info = info;
            }

            /// <summary>
            /// Hides the base info with the concrete settings type; Clone copies it onto the copy
            /// explicitly so both refer to the same settings object.
            /// </summary>
            public new PointsDefenseCoefficient info
            {
                get; private set;
            }

            protected override bool Use()
            {
                if (!base.Use()) return false;
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    var baseModule = point.baseModule;
                    // Each application feeds the current value back in, so a point held by two
                    // such modificators gets the evaluation applied twice.
                    baseModule.personalDefenceValue = this.info.value.Eval(baseModule.personalDefenceValue);
                }

                return true;
            }

            public override bool OnDeactivate()
            {
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    var baseModule = point.baseModule;
                    baseModule.personalDefenceValue = this.info.value.EvalReverse(baseModule.personalDefenceValue);
                }

                return base.OnDeactivate();
            }

            public override ModificatorBase Clone()
            {
                var copy = base.Clone() as PointsDefenseCoefficient.Modificator;
                if (copy == null) return null;
                copy.info = this.info;
                return copy;
            }
        }

        public float effectForce { get { return this.value.value; } set { this.value.value = value; } }
        public float effectForceFromValue { get { return this.value.fromValue; } set { this.value.fromValue = value; } }
        public float effectForceToValue { get { return this.value.toValue; } set { this.value.toValue = value; } }
    }
}
