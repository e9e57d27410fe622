namespace MW2.Gameplay.Modules.AI {

    using System;
    using System.Collections.Generic;
    using MW2.Database;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;

    /// <summary>
    /// Holds the battle's bots: every bot player registers here with the map's algorithm when it
    /// is created. After the ticks of each frame, where human input lands, every local living bot
    /// decides on the battle state and plays through its player's commands (RPCs), so local
    /// battles, real matches and replays record and repeat them.
    /// </summary>
    [Serializable]
    public class Module : ModuleBase {

        /// <summary>
        /// One bot player and its algorithm; the helpers read the battle state as the algorithms
        /// need it. The generator is the bot's own (never the battle state's), seeded from the
        /// match's map and the player.
        /// </summary>
        public abstract class Bot {

            public readonly Player player;
            public readonly Algorithm algorithm;
            protected readonly Battle battle;
            protected readonly C5.C5Random random;

            protected Bot(Battle battle, Player player, Algorithm algorithm) {

                this.battle = battle;
                this.player = player;
                this.algorithm = algorithm;
                this.random = new C5.C5Random(battle.matchingResult.mapId * 100L + player.index);

            }

            /// <summary>
            /// Called once a frame while the bot plays; time is the battle time in seconds.
            /// </summary>
            public abstract void Update(float time);

            protected float Range(float min, float max) {

                return min + (float)this.random.NextDouble() * (max - min);

            }

            protected bool IsOwn(PointInfo point) {

                return point.GetOwner() == this.player;

            }

            protected bool IsTarget(PointInfo point) {

                return this.battle.players.InAlliance(this.player, point.GetOwner()) == false;

            }

            protected bool HasHumanActed() {

                var players = this.battle.players.players;
                for (int i = 0; i < players.Length; ++i) {

                    if (players[i].isBot == false && players[i].hasAnyActionComplete == true) return true;

                }

                return false;

            }

            /// <summary>
            /// The length of the open route between the points as units feel it, or infinity.
            /// </summary>
            protected float GetDistance(PointInfo from, PointInfo to) {

                bool direction;
                var route = this.battle.routes.FindUnlocked(from, to, out direction);
                return route == null ? float.PositiveInfinity : route.GetAILength();

            }

            /// <summary>
            /// Seconds the bot's units need from one point to the other, or infinity with no open
            /// route.
            /// </summary>
            protected float GetTravelTime(PointInfo from, PointInfo to) {

                return this.GetDistance(from, to) / this.player.GetUnitsSpeed();

            }

            /// <summary>
            /// The point's units after that many seconds of its production (a unit every
            /// increaseTime), at most its capacity.
            /// </summary>
            protected float GetValueAt(PointInfo point, float seconds) {

                var value = point.GetValue();
                var increaseTime = point.baseModule.buildingInfo.parameters.increaseTime;
                if (increaseTime <= 0f) return value;
                return Mathf.Max(value, Mathf.Min(value + seconds / increaseTime, point.GetMaxValue()));

            }

            /// <summary>
            /// Units on their way to the point: the bot's own (and its allies') or those of the
            /// others.
            /// </summary>
            protected float GetIncoming(PointInfo point, bool allied) {

                var result = 0f;
                for (var group = this.battle.units.groups.first; group != null; group = group.next) {

                    if (group.toPoint != point) continue;
                    if (this.battle.players.InAlliance(this.player, group.owner) != allied) continue;
                    result += group.progressCount;

                }

                return result;

            }

            /// <summary>
            /// Whole units of the point that no open group of the bot is still to take out.
            /// </summary>
            protected int GetAvailable(PointInfo point) {

                var result = Mathf.FloorToInt(point.GetValue());
                for (var group = this.battle.units.groups.first; group != null; group = group.next) {

                    if (group.closed == true || group.fromPoint != point || group.owner != this.player) continue;
                    result -= group.needCount - group.spawnedCount;

                }

                return result;

            }

            /// <summary>
            /// The point may become the building now without the units the bot already sends.
            /// </summary>
            protected bool CanUpgradeTo(PointInfo point, BuildingInfo toInfo) {

                if (toInfo == null || point.baseModule.CanUpgradeTo(toInfo) == false) return false;
                return this.GetAvailable(point) >= toInfo.GetBuildingCost(point);

            }

            /// <summary>
            /// The shortest time in which units of the others reach the point, or infinity.
            /// </summary>
            protected float GetEnemyArrivalTime(PointInfo point) {

                var result = float.PositiveInfinity;
                for (var group = this.battle.units.groups.first; group != null; group = group.next) {

                    if (group.toPoint != point || this.battle.players.InAlliance(this.player, group.owner) == true) continue;
                    result = Mathf.Min(result, group.minTimeToTarget);

                }

                return result;

            }

            /// <summary>
            /// Sends the counts from the sources to the target through the player's command.
            /// </summary>
            protected void Send(List<PointInfo> from, List<int> counts, PointInfo to) {

                var indexes = new List<int>();
                for (int i = 0; i < from.Count; ++i) indexes.Add(from[i].index);
                this.player.MoveUnits(indexes, new List<int>(counts), to.index);

            }

            protected bool Upgrade(PointInfo point, Database.Input.Action action) {

                return this.player.UpgradeBuildings(new List<Scene.Point> { point.viewController }, action);

            }

            /// <summary>
            /// With useSkills, a slot is usable once the battle time has passed its wait. The first
            /// usable skill with enough energy is used on a point: an enemy's point when it harms
            /// units, else the bot's point with the most units.
            /// </summary>
            protected bool UseSkills(AIComplexityInfo info, float time) {

                if (info.useSkills == false) return false;
                var waits = new[] { info.skillSlotAwaitDuration1, info.skillSlotAwaitDuration2, info.skillSlotAwaitDuration3, info.skillSlotAwaitDuration4 };
                for (int slot = 0; slot < waits.Length; ++slot) {

                    if (time < waits[slot] || this.player.IsSkillAllowed(slot) == false) continue;
                    var skillItem = this.battle.skills.FindItemBySlotIndex(this.player, slot);
                    if (skillItem == null || skillItem.CanBeActivated() == false) continue;

                    var harms = skillItem.skillData.affectType == AISkillAssistant.AffectType.Negative;
                    PointInfo target = null;
                    var points = this.battle.gameplay.points;
                    for (int i = 0; i < points.Count; ++i) {

                        var point = points[i];
                        if ((harms == true ? this.IsTarget(point) == true && point.GetOwner() != this.battle.players.neutral : this.IsOwn(point)) == false) continue;
                        if (target == null || point.GetValue() > target.GetValue()) target = point;

                    }
                    if (target == null) continue;

                    for (int i = 0; i < skillItem.skillData.items.Length; ++i) {

                        this.player.ActivateSkillElement(skillItem, i, target.GetPosition());

                    }
                    return true;

                }

                return false;

            }

        }

        /// <summary>
        /// Raised by tutorial bots when the next tutorial panel should be shown.
        /// </summary>
        [NonSerialized] public readonly ME.Events.SimpleEvent onShowNextTutorialPanel = new ME.Events.SimpleEvent();

        [NonSerialized] public readonly List<Bot> bots = new List<Bot>();

        public Module(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override ModuleGroup group => ModuleGroup.Gameplay;

        /// <summary>
        /// A player registers once; registering again replaces its algorithm. ChaseyLain needs the
        /// bot's AI6 profile; every other case plays Bishop, with the bot's Bishop profile or the
        /// profile's defaults.
        /// </summary>
        public void Register(Player player, Algorithm algorithm) {

            this.bots.RemoveAll(x => x.player == player);
            var ai6 = player.aiComplexityInfo as AI6ComplexityInfo;
            if (algorithm == Algorithm.ChaseyLain && ai6 != null && ai6.shared != null) {

                this.bots.Add(new ChaseyLain(this.battle, player, ai6));

            } else {

                var info = player.aiComplexityInfo as AIBishopComplexityInfo;
                this.bots.Add(new Bishop(this.battle, player, info != null ? info : ScriptableObject.CreateInstance<AIBishopComplexityInfo>()));

            }

        }

        /// <summary>
        /// Bots play only in a started battle that is not a replay, and in a real match only on
        /// the client that is the bot server.
        /// </summary>
        public override void Update(float deltaTime) {

            if (this.battle.status != Battle.Status.Started || this.battle.HasMode(Battle.Mode.Replay) == true) return;
            if (this.battle.matchingParameters.real == true && this.battle.matchingParameters.GetBotServer() == false) return;

            var time = this.battle.GetBattleTime();
            for (int i = 0; i < this.bots.Count; ++i) {

                var player = this.bots[i].player;
                if (player.isBot == false || player.isLocal == false || player.dead == true || player.ended == true) continue;
                this.bots[i].Update(time);
                if (Battle.current != this.battle) return;

            }

        }

        public override void OnUnload(Action callback) {

            this.bots.Clear();
            this.onShowNextTutorialPanel.RemoveAllListeners();

            base.OnUnload(callback);

        }

    }

}
