namespace MW2.Gameplay.Modules.AI {

    using System.Collections.Generic;
    using System.Linq;
    using MW2.Database;
    using MW2.Gameplay.Modules.AI.Impl.AI6;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine;
    using Action = MW2.Database.Input.Action;

    /// <summary>
    /// The ChaseyLain algorithm (AI6 profiles). At each decision it ranks every point for
    /// defense, upgrade, relocation and attack (kept in pointInfos), then defends, attacks,
    /// upgrades and relocates by rank within the shared profile's limits, and uses its skills.
    /// </summary>
    public class ChaseyLain : Module.Bot {

        /// <summary>
        /// The ranks and needs of the last decision by point index; a point a kind of action does
        /// not concern keeps null there.
        /// </summary>
        public readonly Dictionary<int, AI6PointDebugInfo> pointInfos = new Dictionary<int, AI6PointDebugInfo>();

        private readonly AI6ComplexityInfo info;
        private readonly Dictionary<PointInfo, int> spare = new Dictionary<PointInfo, int>();
        private float nextDecisionTime = float.NaN;
        private int playerActions;

        public ChaseyLain(Battle battle, Player player, AI6ComplexityInfo info) : base(battle, player, Algorithm.ChaseyLain) {

            this.info = info;
            battle.gameplay.onMoveUnits.AddListener((from, to) => ++this.playerActions);

        }

        private AI6SharedComplexityInfo shared => this.info.shared;

        /// <summary>
        /// The first decision comes after a delay between minDelay and maxDelay, and each next one
        /// too; unless ignoreAverageActionTime, not sooner than the human's mean time between sends
        /// (up to maxDelay).
        /// </summary>
        public override void Update(float time) {

            if (float.IsNaN(this.nextDecisionTime) == true) this.nextDecisionTime = this.Range(this.shared.minDelay, this.shared.maxDelay);
            if (time < this.nextDecisionTime) return;
            var delay = this.Range(this.shared.minDelay, this.shared.maxDelay);
            if (this.shared.ignoreAverageActionTime == false && this.playerActions > 0) delay = Mathf.Max(delay, Mathf.Min(time / this.playerActions, this.shared.maxDelay));
            this.nextDecisionTime = time + delay;

            this.Rank(time);
            this.Defend();
            this.Attack();
            this.Upgrade();
            this.Relocate();
            this.UseSkills(this.info, time);

        }

        /// <summary>
        /// Units a point of the bot can give: the units no group takes out less the reserve,
        /// reserveUnitsForCounterAttackFactor times the units of the others' points within
        /// counterAttackScanRadiusFactor of the map's largest distance.
        /// </summary>
        private int GetSpare(PointInfo point) {

            var radius = this.info.counterAttackScanRadiusFactor * this.battle.gameplay.GetMaxDistanceBetweenPoints();
            var enemies = 0f;
            var points = this.battle.gameplay.points;
            for (int i = 0; i < points.Count; ++i) {

                var other = points[i];
                if (this.IsEnemy(other) == false || Vector2.Distance(other.GetPosition(), point.GetPosition()) > radius) continue;
                enemies += other.GetValue();

            }

            return this.GetAvailable(point) - Mathf.CeilToInt(this.shared.reserveUnitsForCounterAttackFactor * enemies);

        }

        private bool IsEnemy(PointInfo point) {

            return this.IsTarget(point) == true && point.GetOwner() != this.battle.players.neutral;

        }

        private void Rank(float time) {

            this.pointInfos.Clear();
            this.spare.Clear();
            var points = this.battle.gameplay.points;
            var maxDistance = Mathf.Max(1f, this.battle.gameplay.GetMaxDistanceBetweenPoints());
            var upgrading = points.Any(x => this.IsOwn(x) == true && x.baseModule.IsUpgrading() == true);
            for (int i = 0; i < points.Count; ++i) {

                if (this.IsOwn(points[i]) == true) this.spare.Add(points[i], this.GetSpare(points[i]));

            }

            for (int i = 0; i < points.Count; ++i) {

                var point = points[i];
                var rank = new AI6PointDebugInfo();
                if (this.IsOwn(point) == true) {

                    var enemies = this.GetIncoming(point, false);
                    if (enemies > 0f) {

                        var defenders = point.GetValue() + this.GetIncoming(point, true);
                        rank.defenseNeed = Mathf.CeilToInt(enemies - defenders);
                        rank.defenseRank = enemies / Mathf.Max(1f, defenders);

                    }

                    var next = this.player.GetBuildingInfo(point.baseModule.type, point.baseModule.level + 1);
                    if (time >= this.info.upgradeTimeout && (this.shared.limitOneUpgrade == false || upgrading == false) && enemies <= 0f &&
                        point.HasAllowFlag(PointInfo.AllowType.Upgrade) == true && this.CanUpgradeTo(point, next) == true) {

                        rank.upgradeNeed = next.GetBuildingCost(point);
                        rank.upgradeRank = (float)this.spare[point] / rank.upgradeNeed.Value;

                    }

                    var front = this.GetDistanceToEnemies(point);
                    if (float.IsPositiveInfinity(front) == false) rank.relocationRank = 1f - front / maxDistance;
                    if (enemies <= 0f && this.spare[point] == this.GetAvailable(point)) rank.relocationNeed = this.spare[point];

                } else if (this.IsTarget(point) == true && time >= this.info.GetAttackTimeout(point.index)) {

                    var distance = this.spare.Keys.Select(x => this.GetDistance(x, point)).DefaultIfEmpty(float.PositiveInfinity).Min();
                    if (float.IsPositiveInfinity(distance) == false) {

                        var factor = (1 + point.botPriority) * this.info.GetPointRankFactor(point.index, time);
                        if (point.baseModule.type == PointInfo.Type.Tower) factor *= this.info.towerRankFactor;
                        rank.attackRank = factor / (1f + this.info.attackDistanceFactor * distance / maxDistance);

                        var travel = distance / this.player.GetUnitsSpeed();
                        var growth = this.GetValueAt(point, travel) - point.GetValue();
                        rank.attackNeed = Mathf.CeilToInt(point.GetValue() + growth * this.shared.attackDistanceSafety + this.GetIncoming(point, false) - this.GetIncoming(point, true)) + 1;

                    }

                }
                this.pointInfos.Add(point.index, rank);

            }

        }

        /// <summary>
        /// The straight distance to the nearest point of another player, or infinity.
        /// </summary>
        private float GetDistanceToEnemies(PointInfo point) {

            return this.battle.gameplay.points.Where(this.IsEnemy).Select(x => Vector2.Distance(x.GetPosition(), point.GetPosition())).DefaultIfEmpty(float.PositiveInfinity).Min();

        }

        /// <summary>
        /// Threatened points by rank, at most defenseLimitPerUpdate of them, with help that
        /// arrives within canDefendPointMinTimeFactor of the time the others' units need.
        /// </summary>
        private void Defend() {

            var defenses = 0;
            foreach (var item in this.pointInfos.Where(x => x.Value.defenseNeed > 0).OrderByDescending(x => x.Value.defenseRank).ThenBy(x => x.Key)) {

                if (defenses >= this.shared.defenseLimitPerUpdate) break;
                var point = this.battle.gameplay.GetPointInfo(item.Key);
                var maxTime = this.GetEnemyArrivalTime(point) * this.info.canDefendPointMinTimeFactor;
                if (this.Gather(point, item.Value.defenseNeed.Value, maxTime, true) == true) ++defenses;

            }

        }

        /// <summary>
        /// Points of the others by rank, at most attackLimitPerUpdate of them. With
        /// structuredAttacks several points send together; otherwise one point covers the need.
        /// </summary>
        private void Attack() {

            var attacks = 0;
            foreach (var item in this.pointInfos.Where(x => x.Value.attackNeed > 0).OrderByDescending(x => x.Value.attackRank).ThenBy(x => x.Key)) {

                if (attacks >= this.shared.attackLimitPerUpdate) break;
                var point = this.battle.gameplay.GetPointInfo(item.Key);
                if (this.Gather(point, item.Value.attackNeed.Value, float.PositiveInfinity, this.shared.structuredAttacks) == true) ++attacks;

            }

        }

        /// <summary>
        /// The point with the best upgrade rank that its spare units pay for.
        /// </summary>
        private void Upgrade() {

            var best = this.pointInfos.Where(x => x.Value.upgradeNeed != null && this.spare[this.battle.gameplay.GetPointInfo(x.Key)] >= x.Value.upgradeNeed).OrderByDescending(x => x.Value.upgradeRank).ThenBy(x => x.Key).Select(x => x.Key).DefaultIfEmpty(-1).First();
            if (best < 0) return;
            this.Upgrade(this.battle.gameplay.GetPointInfo(best), Action.UpgradeToNextLevel);

        }

        /// <summary>
        /// Points out of reach of the others' units send their units to the front: the bot's point
        /// with the best relocation rank, nearest the others.
        /// </summary>
        private void Relocate() {

            var front = this.pointInfos.Where(x => x.Value.relocationRank != null).OrderByDescending(x => x.Value.relocationRank).ThenBy(x => x.Key).Select(x => x.Key).DefaultIfEmpty(-1).First();
            if (front < 0) return;
            var target = this.battle.gameplay.GetPointInfo(front);
            foreach (var item in this.pointInfos.Where(x => x.Key != front && x.Value.relocationNeed >= this.info.GetMinGroupSize()).OrderBy(x => x.Key)) {

                var source = this.battle.gameplay.GetPointInfo(item.Key);
                var count = Mathf.Min(item.Value.relocationNeed.Value, this.spare[source]);
                if (count < this.info.GetMinGroupSize() || float.IsPositiveInfinity(this.GetDistance(source, target)) == true) continue;
                this.Send(new List<PointInfo> { source }, new List<int> { count }, target);

            }

        }

        /// <summary>
        /// Sends the need to the point from the bot's spare units, nearest first and no group
        /// below the minimal group size; true when they cover it.
        /// </summary>
        private bool Gather(PointInfo target, int need, float maxTime, bool several) {

            var minGroup = this.info.GetMinGroupSize();
            var sources = this.spare.Keys
                .Where(x => x != target && x.HasAllowFlag(PointInfo.AllowType.MoveUnitsOut) == true && this.spare[x] >= minGroup && this.GetTravelTime(x, target) <= maxTime)
                .OrderBy(x => this.GetTravelTime(x, target)).ThenBy(x => x.index).ToList();

            var from = new List<PointInfo>();
            var counts = new List<int>();
            var remaining = need;
            for (int i = 0; i < sources.Count && remaining > 0; ++i) {

                var count = Mathf.Min(this.spare[sources[i]], Mathf.Max(remaining, minGroup));
                if (several == false && count < remaining) continue;
                from.Add(sources[i]);
                counts.Add(count);
                remaining -= count;
                if (several == false) break;

            }

            if (remaining > 0) return false;
            for (int i = 0; i < from.Count; ++i) this.spare[from[i]] -= counts[i];
            this.Send(from, counts, target);
            return true;

        }

    }

}
