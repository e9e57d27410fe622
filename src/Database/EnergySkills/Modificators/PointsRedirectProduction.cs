namespace MW2.Database.EnergySkills.Modificators {

    using MW2.Gameplay.Modules.Gameplay;

    /// <summary>
    /// Once used, a part of what every building of the caster produces goes to the affected
    /// points instead (HouseModule.ProduceUnits asks the owner's redirect modificator).
    /// </summary>
    public class PointsRedirectProduction : SkillPointModificatorInfoBase {

        /// <summary>
        /// Share of the production that is redirected, from 0 to 100.
        /// </summary>
        public float redirectPercent = 100f;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsRedirectProduction info;

            public Modificator(PointsRedirectProduction info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                // One redirect per player; a newer one replaces the older.
                this.owner.redirectProductionModificator = this;

                return true;

            }

            public override bool OnDeactivate() {

                var element = this.skillElement;
                if (element != null && element.owner.redirectProductionModificator == this) element.owner.redirectProductionModificator = null;

                return base.OnDeactivate();

            }

            /// <summary>
            /// Returns what stays at the producing point. The rest is shared evenly among the
            /// affected points that the producing point's owner still holds; a point that is one of
            /// them keeps all it produces.
            /// </summary>
            public float RedirectProduction(PointInfo point, float count) {

                if (this.isUsed == false || count <= 0f) return count;

                var owner = point.GetOwner();
                var targets = 0;
                for (int i = 0; i < this.points.Count; ++i) {

                    var target = this.points[i];
                    if (target == point) return count;
                    if (target.GetOwner() == owner) ++targets;

                }
                if (targets == 0) return count;

                var redirected = count * this.info.redirectPercent / 100f;
                var share = redirected / targets;
                for (int i = 0; i < this.points.Count; ++i) {

                    var target = this.points[i];
                    if (target.GetOwner() == owner) target.baseModule.Add(share);

                }

                return count - redirected;

            }

        }

    }

}
