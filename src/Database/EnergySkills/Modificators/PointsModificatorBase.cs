using System.Collections.Generic;
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    /// <summary>
    /// Base for modificators that target map points. It stores point indices so that clones resolve
    /// points lazily through Battle.current, registers itself on every point while active and
    /// offers the hooks the gameplay code calls on the modificators of a point.
    /// </summary>
    public abstract class PointsModificatorBase : ModificatorBase {
        private List<int> pointIds = new List<int>();
        private List<PointInfo> _points;
        public PointsModificatorBase(SkillModificatorInfoBase infoBase) : base(infoBase) { }

        /// <summary>
        /// Null when the info is not a point info (some point modificators come from unit infos);
        /// such modificators have no aura, no custom animations and no autoselect.
        /// </summary>
        private SkillPointModificatorInfoBase pointInfoBase => this.infoBase as SkillPointModificatorInfoBase;

        public List<PointInfo> points {
            get {
                if (this._points != null) return this._points;
                this._points = new List<PointInfo>();
                for (var i = 0; i < this.pointIds.Count; i++) {
                    var point = Battle.current.gameplay.GetPointInfo(this.pointIds[i]);
                    if (point != null) this._points.Add(point);
                }
                return this._points;
            }
            private set {
                this._points = value ?? new List<PointInfo>();
                this.pointIds = this._points.Select(x => x.index).ToList();
            }
        }

        public override bool hasHalo {
            get {
                var info = this.pointInfoBase;
                return info != null && info.useAura;
            }
        }

        public override Color haloColor {
            get {
                var info = this.pointInfoBase;
                return info != null ? info.auraColor : base.haloColor;
            }
        }

        /// <summary>
        /// False when the info says so; then a change of the point (its owner or its type) does not
        /// end this modificator.
        /// </summary>
        public virtual bool canBeDestroyedByPoint {
            get {
                var info = this.pointInfoBase;
                return info == null || info.cantBeDestroyedByPoint == false;
            }
        }

        public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
            // Targets are set before base activation so that base logic and overrides can read
            // points.
            this.points = modifiable != null ? modifiable.OfType<PointInfo>().ToList() : null;
            if (base.OnActivate(modifiable) == false) return false;
            var points = this.points;
            for (var i = 0; i < points.Count; i++) this.OnAddToPoint(points[i]);
            this.StartVisualEffects(points);
            return true;
        }

        protected override bool Use() {
            if (base.Use() == false) return false;
            var info = this.pointInfoBase;
            var input = Battle.current.input;
            if (info != null && info.autoselectPoints == true && input != null && this.owner.isLocalNotBot == true) {
                input.SelectPointsByModificator(this);
            }
            return true;
        }

        /// <summary>
        /// The points stay in the list after deactivation, so overrides may still read them after
        /// calling this.
        /// </summary>
        public override bool OnDeactivate() {
            var points = this.points;
            for (var i = 0; i < points.Count; i++) {
                var point = points[i];
                this.OnRemoveFromPoint(point);
                this.OnPointDeactivated(point);
            }
            var input = Battle.current.input;
            var element = this.skillElement;
            if (input != null && element != null && element.owner.isLocalNotBot == true) input.OnPointSkillDeactivated(this);
            return base.OnDeactivate();
        }

        public override ModificatorBase Clone() {
            var item = base.Clone() as PointsModificatorBase;
            if (item == null) return null;
            // Only the ids are copied, which leaves the clone's _points null so it resolves its
            // own PointInfo objects. Overrides may add or remove points directly, so the ids are
            // read from the list when it exists.
            item.pointIds = this._points != null ? this._points.Select(x => x.index).ToList() : new List<int>(this.pointIds);
            return item;
        }

        /// <summary>
        /// Ends this modificator because something happened to one of its points (owner change,
        /// type change, another skill). The whole modificator ends, so every override that undoes
        /// its effect per point in OnDeactivate undoes it on all points.
        /// </summary>
        public virtual void DeactivateByPoint(PointInfo point) {
            if (this.isDeactivated == true || this.points.Contains(point) == false) return;
            var element = this.skillElement;
            if (element != null) {
                element.Deactivate(this);
            } else {
                this.OnDeactivate();
            }
        }

        /// <summary>
        /// Called for each point once this modificator no longer acts on it.
        /// </summary>
        protected virtual void OnPointDeactivated(PointInfo point) { }

        protected void OnAddToPoint(PointInfo point) {
            point.AddModificator(this);
            this.SetCustomAnimationsForPoint(point, true, false);
        }

        protected void OnRemoveFromPoint(PointInfo point) {
            point.RemoveModificator(this);
            this.SetCustomAnimationsForPoint(point, false, false);
        }

        /// <summary>
        /// Sets the animator attributes of the point's view listed for activation or deactivation.
        /// restore is true when a new view takes over a running effect; it is passed to each
        /// restore attribute so the view can jump to the state instead of playing the transition.
        /// </summary>
        public void SetCustomAnimationsForPoint(PointInfo point, bool activation, bool restore) {
            var info = this.pointInfoBase;
            if (info == null) return;
            var list = activation == true ? info.animationsOnActivation : info.animationsOnDeactivation;
            if (list == null || point.viewController == null) return;
            var visual = point.viewController.visual;
            for (var i = 0; i < list.Length; i++) {
                var item = list[i];
                if (string.IsNullOrEmpty(item.restoreAttributeName) == false) visual.SetCustomAnimationBooleanValue(item.restoreAttributeName, restore);
                if (string.IsNullOrEmpty(item.attributeName) == false) visual.SetCustomAnimation(item.attributeName, item.attributeValue);
            }
        }

        /// <summary>
        /// A point that becomes another type of building ends the modificator, unless the change
        /// comes from a skill (PointInfo.ignoreSkillDeactivation) or the info forbids it.
        /// </summary>
        public virtual void OnTypeChanged(PointInfo point, PointInfo.Type oldType, PointInfo.Type newType) {
            if (oldType == newType || point.ignoreSkillDeactivation == true || this.canBeDestroyedByPoint == false) return;
            this.DeactivateByPoint(point);
        }

        public virtual void OnBuildingInfoChanged(PointInfo point, BuildingInfo oldInfo, BuildingInfo newInfo) { }

        /// <summary>
        /// A group has just left one of the points.
        /// </summary>
        public virtual void OnUnitsMoved(UnitGroup group) { }

        /// <summary>
        /// A group that left one of the points has stopped taking units.
        /// </summary>
        public virtual void OnGroupClosed(UnitGroup group) { }

        /// <summary>
        /// A unit has been spawned from one of the points.
        /// </summary>
        public virtual void OnUnitCreated(Unit unit) { }

        /// <summary>
        /// Returning false stops a move of units out of one of the points.
        /// </summary>
        public virtual bool OnPreUnitsMovedFrom(PointInfo from, PointInfo to, int count, Player sender = null) {
            return true;
        }

        /// <summary>
        /// Returning false stops a move of units into one of the points.
        /// </summary>
        public virtual bool OnPreUnitsMovedTo(PointInfo from, PointInfo to, int count, Player sender = null) {
            return true;
        }

    }
}
