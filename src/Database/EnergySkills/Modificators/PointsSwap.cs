/*
 * Swaps the first targeted point with a randomly chosen point whose building type matches a mask
 * and whose owner passes a relation filter. The two points exchange building info, owner and
 * value. Player skills on both points are cleared, and the swappable ones are recorded per owner.
 * Half a second after use, each recorded skill is restarted at the other point's position, so the
 * skills follow the buildings. An optional effect template is loaded, kept inactive and destroyed
 * on unload, in the same way as the other point skills with visual effects.
 */
namespace MW2.Database.EnergySkills.Modificators {

    using System.Collections.Generic;
    using System.Linq;
    using ME;
    using MW2.Database.Skills;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Gameplay;
    using static MW2.Gameplay.Modules.PlayersModule;
    using UnityEngine;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows;

    public class PointsSwap : SkillPointModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference {

        [Header("Additional visual effects")]
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto exchangedEffectResource;
        [System.NonSerialized]
        private ResourceAuto tempResource;

        /// <summary>
        /// Only points whose owner matches this relation to the casting player can be picked as the
        /// swap partner.
        /// </summary>
        public PlayersFilter exchangeOwner = PlayersFilter.Me;
        [BitMask(typeof(PointInfo.Type))]
        public PointInfo.Type exchangeType = PointInfo.Type.House | PointInfo.Type.Tower | PointInfo.Type.Smithy;

        public SkillVisualEffect exchangedEffectView { get; private set; }

        public PointsSwap() {
        }

        public ResourceBase GetResource() {

            return this.tempResource;

        }

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        /// <summary>
        /// Loads exchangedEffectResource in sequence, exposes the item being loaded through
        /// tempResource, instantiates the first loaded asset once as an inactive template, and runs
        /// base.OnLoad after the sequence finishes.
        /// </summary>
        public override void OnLoad(System.Action callback) {

            System.Action callback2 = () => {

                base.OnLoad(callback);

            };

            var index = 0;
            Utilities.CallInSequence(callback2, true, (item, next) => {

                this.tempResource = item;

                ++index;

                WindowSystemResources.LoadRefCounter(this,
                    (SkillVisualEffect asset) => {

                        if (index == 1 && this.exchangedEffectView == null) {

                            this.exchangedEffectView = Instantiator.Instantiate(asset, true);
                            this.exchangedEffectView.gameObject.SetActive(false);

                        }

                        this.tempResource = null;
                        next?.Invoke();

                    },
                    () => {

                        this.tempResource = null;
                        next?.Invoke();

                    }
                );

            }, this.exchangedEffectResource);

        }

        public override void OnLoadLate() {

            base.OnLoadLate();

            WindowSystemResources.Unload(this, this.exchangedEffectResource);

        }

        public override void OnUnload() {

            base.OnUnload();

            if (this.exchangedEffectView != null) {

                this.exchangedEffectView.ClearPool();
                Instantiator.Destroy(this.exchangedEffectView);

            }

            this.exchangedEffectView = null;

        }

        public void Validate() {
            
        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsSwap info;

            private PointInfo source = null;
            private PointInfo target = null;
            /// <summary>
            /// Seeded from the battle tick in the constructor; Clone copies its state so the
            /// clone's random draws match the original's.
            /// </summary>
            private C5.C5Random random;

            /// <summary>
            /// Skills taken off the source point, grouped by the player who cast them.
            /// </summary>
            private readonly SimpleDictionary<Player, List<SkillData>> sourceSkills = new SimpleDictionary<Player, List<SkillData>>(4);
            private readonly SimpleDictionary<Player, List<SkillData>> targetSkills = new SimpleDictionary<Player, List<SkillData>>(4);
            /// <summary>
            /// Delay between the swap and restarting the recorded skills; it counts down once and
            /// then stays at or below zero.
            /// </summary>
            private float awaitTimer = 0.5f;

            public Modificator(PointsSwap info) : base(info) {
                this.info = info;
                this.random = new C5.C5Random(Battle.current.GetTick());
            }

            public override ModificatorBase Clone() {

                var modificator = base.Clone() as Modificator;
                if (modificator == null) return null;

                modificator.awaitTimer = this.awaitTimer;
                modificator.source = this.source;
                modificator.target = this.target;
                modificator.random.CopyFrom(this.random);
                modificator.sourceSkills.Clear();
                modificator.targetSkills.Clear();
                // The clone gets new dictionary entries, but each per-player List is the same
                // instance the original holds.
                for (int i = 0; i < this.sourceSkills.Count; ++i) modificator.sourceSkills[this.sourceSkills.GetKeyAt(i)] = this.sourceSkills.GetValueAt(i);
                for (int i = 0; i < this.targetSkills.Count; ++i) modificator.targetSkills[this.targetSkills.GetKeyAt(i)] = this.targetSkills.GetValueAt(i);

                return modificator;

            }

            protected override bool Use() {

                if (base.Use() == false) return false;
                // Only the first targeted point is swapped.
                if (this.points.Count > 0) this.Swap(this.points[0]);

                return true;

            }

            public override bool OnDeactivate() {

                this.sourceSkills.Clear();
                this.targetSkills.Clear();

                return base.OnDeactivate();

            }

            public override void AdvanceTick(float deltaTime) {

                base.AdvanceTick(deltaTime);
                if (this.isUsed == false) return;

                // ActivateSkills fires only on the tick that takes the timer from above zero to
                // zero or below. For example, 0.5 with 0.2-second ticks goes 0.3, 0.1, -0.1 and
                // fires on the third tick.
                if (this.awaitTimer <= 0f) return;
                this.awaitTimer -= deltaTime;
                if (this.awaitTimer > 0f) return;

                this.ActivateSkills();

            }

            private void ActivateSkills() {

                var battle = Battle.current;

                for (int i = 0; i < this.sourceSkills.Count; ++i) {

                    var player = this.sourceSkills.GetKeyAt(i);
                    var skills = this.sourceSkills.GetValueAt(i);

                    for (int j = 0; j < skills.Count; ++j) {

                        var skill = skills[j];
                        // Skills taken from the source are restarted for their original caster at
                        // the target's position, and target skills at the source's position.
                        battle.skills.StartSkillForPlayer(player, this.target.GetPosition(), skill);

                    }

                }

                for (int i = 0; i < this.targetSkills.Count; ++i) {

                    var player = this.targetSkills.GetKeyAt(i);
                    var skills = this.targetSkills.GetValueAt(i);

                    for (int j = 0; j < skills.Count; ++j) {

                        var skill = skills[j];
                        battle.skills.StartSkillForPlayer(player, this.source.GetPosition(), skill);

                    }

                }

            }

            private void Swap(PointInfo point) {

                if (this.points == null) return;

                var battle = Battle.current;
                var players = battle.players;

                var list = battle.gameplay.points.Where(x => {

                    const bool forward = true;
                    // The type test keeps only the low byte of the masked value. The owner test
                    // requires CompareMyRelations to return true for exchangeOwner relative to the
                    // caster.
                    return (byte)(x.baseModule.type & this.info.exchangeType) != 0 && players.CompareMyRelations(this.owner, x.GetOwner(), this.info.exchangeOwner) == forward;

                }).ToList();

                if (list.Count == 0) return;

                // The partner is drawn with this modificator's own random generator, not a shared
                // one.
                var ind = MW2.Gameplay.Modules.Random.GetInt(0, list.Count, this.random);

                this.target = list[ind];
                this.source = point;

                this.sourceSkills.Clear();
                this.targetSkills.Clear();

                var modificators = point.modificators;
                for (int i = 0; i < modificators.Count; ++i) {

                    var modificator = modificators[i];
                    // Modificators whose skill slot index is negative are skipped: they stay on
                    // the point and are neither deactivated nor recorded.
                    if (modificator.skillElement.skillItem.slotIndex < 0) continue;

                    // Modificators that cannot be swapped are removed outright, and their skills
                    // do not come back after the delay.
                    if (modificator.canBeSwapped == false) {

                        modificator.skillElement.Deactivate(modificator);
                        continue;

                    }

                    var owner = modificator.owner;
                    var skill = modificator.skillElement.skillItem.skillData;

                    // Several skills from the same player collect in one list under that player's
                    // key.
                    if (this.sourceSkills.TryGetValue(owner, out var skills) == false) skills = new List<SkillData>();
                    skills.Add(skill);
                    this.sourceSkills[owner] = skills;

                    modificator.skillElement.Deactivate(modificator);

                }

                modificators = this.target.modificators;
                for (int i = 0; i < modificators.Count; ++i) {

                    var modificator = modificators[i];
                    if (modificator.skillElement.skillItem.slotIndex < 0) continue;

                    if (modificator.canBeSwapped == false) {

                        modificator.skillElement.Deactivate(modificator);
                        continue;

                    }

                    var owner = modificator.owner;
                    var skill = modificator.skillElement.skillItem.skillData;

                    if (this.targetSkills.TryGetValue(owner, out var skills) == false) skills = new List<SkillData>();
                    skills.Add(skill);
                    this.targetSkills[owner] = skills;

                    modificator.skillElement.Deactivate(modificator);

                }

                {

                    // All building infos, owners and values are read before either point changes,
                    // so each side receives the other's original state. sourceOwner is the owner
                    // the source point takes, which is the target's current owner.
                    var sourceInfo = point.baseModule.buildingInfo;
                    var targetInfo = this.target.baseModule.buildingInfo;
                    var sourceOwner = this.target.GetOwner();
                    var targetOwner = point.GetOwner();
                    var targetValue = this.target.baseModule.value;
                    var sourceValue = point.baseModule.value;

                    // Any upgrade in progress on either point is stopped before the buildings are
                    // exchanged.
                    point.baseModule.StopUpgrade(true);
                    this.target.baseModule.StopUpgrade(true);

                    point.baseModule.value = targetValue;
                    this.target.baseModule.value = sourceValue;

                    point.baseModule.SetBuildingInfo(targetInfo);
                    point.baseModule.SetOwner(sourceOwner);

                    this.target.baseModule.SetBuildingInfo(sourceInfo);
                    this.target.baseModule.SetOwner(targetOwner);

                    // The exchange effect plays only on the chosen partner point.
                    if (this.info.exchangedEffectView != null) this.StartVisualEffects(new PointInfo[] { this.target }, this.info.exchangedEffectView);

                    this.target.showValueFlag |= PointInfo.ValueState.BuildingChange;
                    this.source.showValueFlag |= PointInfo.ValueState.BuildingChange;

                }


            }

        }

    }

}
