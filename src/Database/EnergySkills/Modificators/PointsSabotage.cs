namespace MW2.Database.EnergySkills.Modificators {

    using MW2.Gameplay;
    using UnityEngine;

    /// <summary>
    /// Destroys units inside the affected enemy points without sending any. The damage counts as
    /// modificator damage (no units lost by the caster, sabotage statistics), and the defence it
    /// meets can leave out the building shield, morale and smithies.
    /// </summary>
    public class PointsSabotage : SkillPointModificatorInfoBase {

        [Header("Damage")]
        public float unitsCount = 10f;

        [Header("Ignored defence")]
        public bool ignoreBuildingShield;
        public bool ignoreMorale;
        public bool ignoreSmithies;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsSabotage info;

            public bool ignoreBuildingShield => this.info.ignoreBuildingShield;
            public bool ignoreMorale => this.info.ignoreMorale;
            public bool ignoreSmithies => this.info.ignoreSmithies;

            public Modificator(PointsSabotage info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                var players = Battle.current.players;
                for (int i = 0; i < this.points.Count; ++i) {

                    var point = this.points[i];
                    // Allied points would be reinforced by the same call, so they are left alone.
                    if (players.InAlliance(point.GetOwner(), this.owner) == true) continue;

                    point.baseModule.InsideWithAdd(this.owner, this.info.unitsCount, 1f, null, this);

                }

                return true;

            }

        }

    }

}
