namespace MW2.Gameplay.Modules.AI {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MW2.Database;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine;
    using Action = MW2.Database.Input.Action;

    /// <summary>
    /// The Bishop algorithm. Every analyzePeriod it defends a point that the others' units are
    /// coming to, upgrades or converts one point (at most one every upgradePeriod), attacks the
    /// point of the others that costs it the fewest units, and uses its skills.
    /// </summary>
    public class Bishop : Module.Bot {

        private readonly AIBishopComplexityInfo info;
        private float nextAnalyzeTime;
        private float nextUpgradeTime;
        private float lastAttackTime = float.NegativeInfinity;
        private float lastDefenseTime = float.NegativeInfinity;

        public Bishop(Battle battle, Player player, AIBishopComplexityInfo info) : base(battle, player, Algorithm.Bishop) {

            this.info = info;

        }

        public override void Update(float time) {

            if (time < this.info.firstActionDelay || time < this.nextAnalyzeTime) return;
            if (this.info.awaitForPlayerAction == true && this.HasHumanActed() == false) return;
            this.nextAnalyzeTime = time + this.info.analyzePeriod;

            if (time - this.lastDefenseTime >= this.info.defenseParameters.delayBetweenActions && this.Defend() == true) {

                this.lastDefenseTime = time;

            }
            if (time >= this.nextUpgradeTime && this.UpgradeOrConvert() == true) {

                this.nextUpgradeTime = time + this.info.upgradePeriod;

            }
            if (time - this.lastAttackTime >= this.info.attackParameters.delayBetweenActions && this.Attack() == true) {

                this.lastAttackTime = time;

            }
            this.UseSkills(this.info, time);

        }

        /// <summary>
        /// The units coming to a point of the bot, times increaseUnitsCoefficient, beyond its
        /// garrison and the help already on its way: the most such units that the sources cover.
        /// </summary>
        private bool Defend() {

            PointInfo target = null;
            List<PointInfo> from = null;
            List<int> counts = null;
            var bestNeed = 0;
            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                var point = points[i];
                if (this.IsOwn(point) == false) continue;
                var enemies = this.GetIncoming(point, false);
                if (enemies <= 0f) continue;

                var need = Mathf.CeilToInt(enemies * this.info.increaseUnitsCoefficient - point.GetValue() - this.GetIncoming(point, true));
                if (need <= bestNeed) continue;
                if (this.Plan(point, this.info.defenseParameters, t => need, out var planFrom, out var planCounts) == false) continue;

                target = point;
                from = planFrom;
                counts = planCounts;
                bestNeed = need;

            }

            if (target == null) return false;
            this.Send(from, counts, target);
            return true;

        }

        /// <summary>
        /// A point of the others needs its units when the bot's arrive times increaseUnitsCoefficient, plus
        /// additionalErrorPrecentPerSecond percent for each second of the way, plus
        /// additionalAttackCount, less the bot's units already on their way. With
        /// leaveLastPlayerPoint a player's last point is left to it; with maxAttackTargets only
        /// that many points are attacked at once.
        /// </summary>
        private bool Attack() {

            var attacked = new HashSet<PointInfo>();
            for (var group = this.battle.units.groups.first; group != null; group = group.next) {

                if (group.owner == this.player && this.IsTarget(group.toPoint) == true) attacked.Add(group.toPoint);

            }

            PointInfo target = null;
            List<PointInfo> from = null;
            List<int> counts = null;
            var bestNeed = int.MaxValue;
            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                var point = points[i];
                if (this.IsTarget(point) == false) continue;
                if (this.info.maxAttackTargets > 0 && attacked.Count >= this.info.maxAttackTargets && attacked.Contains(point) == false) continue;
                var owner = point.GetOwner();
                if (this.info.leaveLastPlayerPoint == true && owner != this.battle.players.neutral && owner.GetPointsCount() <= 1) continue;

                var underway = this.GetIncoming(point, true);
                Func<float, int> getNeed = t => Mathf.CeilToInt(this.GetValueAt(point, t) * this.info.increaseUnitsCoefficient * (1f + this.info.additionalErrorPrecentPerSecond / 100f * t) + this.info.additionalAttackCount - underway);
                if (getNeed(0f) <= 0) continue;
                if (this.Plan(point, this.info.attackParameters, getNeed, out var planFrom, out var planCounts) == false) continue;

                var need = planCounts.Sum();
                if (need >= bestNeed) continue;
                target = point;
                from = planFrom;
                counts = planCounts;
                bestNeed = need;

            }

            if (target == null) return false;
            this.Send(from, counts, target);
            return true;

        }

        /// <summary>
        /// Sources are the bot's points with at least minCountPerBuilding units and
        /// minPercentToAction percent of their capacity, nearest first, at most
        /// maxBuildingsForAction of them (0: any). The plan holds only when they cover the need
        /// for the way of the farthest one.
        /// </summary>
        private bool Plan(PointInfo target, AIBishopComplexityInfo.AIActionParameters parameters, Func<float, int> getNeed, out List<PointInfo> from, out List<int> counts) {

            from = new List<PointInfo>();
            counts = new List<int>();
            var sources = this.battle.gameplay.points
                .Where(x => x != target && this.IsOwn(x) == true && x.HasAllowFlag(PointInfo.AllowType.MoveUnitsOut) == true)
                .Where(x => this.GetAvailable(x) >= parameters.minCountPerBuilding && x.GetValue() >= parameters.minPercentToAction / 100f * x.GetMaxValue())
                .Where(x => float.IsPositiveInfinity(this.GetTravelTime(x, target)) == false)
                .OrderBy(x => this.GetTravelTime(x, target));

            var total = 0;
            foreach (var source in sources) {

                if (parameters.maxBuildingsForAction > 0 && from.Count >= parameters.maxBuildingsForAction) break;
                from.Add(source);
                total += this.GetAvailable(source);

                var need = getNeed(this.GetTravelTime(source, target));
                if (total < need) continue;

                for (int i = 0; i < from.Count; ++i) {

                    var count = Mathf.Min(this.GetAvailable(from[i]), need);
                    counts.Add(count);
                    need -= count;

                }
                return true;

            }

            return false;

        }

        /// <summary>
        /// Upgrades the bot's point with the most units that can pay for its next level; else,
        /// unless disablePointsConvertation, converts such a point that is no house (and of no
        /// type in denitedToConvertPointTypes) to a house. Points under attack keep their units.
        /// </summary>
        private bool UpgradeOrConvert() {

            PointInfo upgrade = null;
            PointInfo convert = null;
            var house = this.player.GetBuildingInfo(PointInfo.Type.House, 1);
            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                var point = points[i];
                if (this.IsOwn(point) == false || point.baseModule.IsUpgrading() == true || point.baseModule.IsTargetedForAttack() == true) continue;

                var type = point.baseModule.type;
                if (point.HasAllowFlag(PointInfo.AllowType.Upgrade) == true && this.CanUpgradeTo(point, this.player.GetBuildingInfo(type, point.baseModule.level + 1)) == true) {

                    if (upgrade == null || point.GetValue() > upgrade.GetValue()) upgrade = point;

                }
                if (this.info.disablePointsConvertation == true || type == PointInfo.Type.House || (type & this.info.denitedToConvertPointTypes) != 0) continue;
                if (point.HasAllowFlag(PointInfo.AllowType.Convert) == true && this.CanUpgradeTo(point, house) == true) {

                    if (convert == null || point.GetValue() > convert.GetValue()) convert = point;

                }

            }

            if (upgrade != null) return this.Upgrade(upgrade, Action.UpgradeToNextLevel);
            if (convert != null) return this.Upgrade(convert, Action.ConvertToHouse);
            return false;

        }

    }

}
