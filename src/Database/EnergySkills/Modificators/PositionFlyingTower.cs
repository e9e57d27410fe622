/*
 * Places a temporary tower at the clicked position and raises the defence of nearby points. The
 * modificator implements ITowerModule. Use registers it with the battle's towers module and
 * applies the defence bonus, and OnDeactivate unregisters it and takes the bonus off. Each tick a
 * small state machine runs: the Attacking state fires one shot through the towers module, then a
 * cooldown based on shotsPerSecond leads back to Idle. The info class exposes range,
 * shotsPerSecond and additionalDefenseCoefficient through the effect-range, items-count and
 * effect-force interfaces.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PositionFlyingTower : SkillPlaceHolderModificatorInfoBase, IModifiableEffectRange, IModifiableItemsCount, IModifiableEffectForce
    {
        public class Modificator : ModificatorBase, ITowerModule
        {
            /// <summary>
            /// _attackingUnit caches the target. attackingUnitUniqueId keeps its id so the unit can
            /// be looked up again when the cache is empty; -1 means no target.
            /// </summary>
            private Unit _attackingUnit;
            private float fireCooldownTimer;
            /// <summary>
            /// Points whose flyingTowerDefenseCoefficient this modificator has raised, kept so the
            /// same amount can be taken off again.
            /// </summary>
            private List<PointInfo> defensedPoints = new List<PointInfo>();
            public readonly PositionFlyingTower info;
            private int attackingUnitUniqueId = -1;
            public bool isBlind { get; private set; }
            public TowerModule.State state { get; set; }
            public Vector2 attackPosition { get; set; }
            public Unit attackingUnit
            {
                get
                {
                    // Returns the cached unit if there is one. Otherwise it resolves the stored id
                    // through the units module. If no unit has that id any more, the id becomes
                    // -1, so later reads return null without a lookup.
                    if (_attackingUnit != null)
                    {
                        return _attackingUnit;
                    }

                    if (attackingUnitUniqueId < 0)
                    {
                        return null;
                    }

                    _attackingUnit = Battle.current.units.GetUnitById(attackingUnitUniqueId);
                    if (_attackingUnit == null)
                    {
                        attackingUnitUniqueId = -1;
                    }

                    return _attackingUnit;
                }
                set
                {
                    _attackingUnit = value;
                    // Keeps the cached unit and the id in step, including clearing both on null.
                    attackingUnitUniqueId = ((_attackingUnit != null) ? _attackingUnit.uniqueId : (-1));
                }
            }
            public IBulletCustomTarget customTarget
            {
                get
                {
                    // Always null; assignments are ignored.
                    return null;
                }
                set
                {
                }
            }
            /// <summary>
            /// The tower stands at the skill element's mouse position and follows that field.
            /// </summary>
            public Vector2 towerPosition => skillElement.mousePosition;
            public float rangeX { get; private set; }
            public float rangeY { get; private set; }
            public float fireMetersPerSecond => info.bulletVelocity;
            public PointInfo currentPointInfo => null;
            public BulletView bulletViewSource => info.bulletViewSource;
            public TowersModule.IBulletExplodeHandler explodeHandler => null;
            public float bulletGravity => info.bulletGravity;
            public int customId => uniqueId;
            /// <summary>
            /// The tower counts as disabled whenever the modificator is not in use.
            /// </summary>
            public bool isDisabled => !isUsed;
            public Modificator(PositionFlyingTower info)
                : base(info)
            {
                this.info = info;
                rangeX = this.info.range;
                // Ranges are fixed at construction. With range 200 and aspect ratio 0.5, rangeY is
                // 100. Later changes to info.range through effectRange do not reach an existing
                // modificator.
                rangeY = this.info.range * Battle.current.parameters.world.aspectRatio;
            }
            public Player GetOwner()
            {
                return owner;
            }
            /// <summary>
            /// Accepts any set of modifiable items.
            /// </summary>
            public override bool CheckModifiable(IEnumerable<IModifiable> modifiable)
            {
                return true;
            }
            public Vector2 GetFirePosition()
            {
                // Shots start at the tower position shifted by height along negative y, e.g.
                // height 100 at (400, 300) gives (400, 200).
                return skillElement.mousePosition + new Vector2(0f, 0f - info.height);
            }
            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator modificator))
                {
                    return null;
                }

                modificator.isBlind = isBlind;
                // Assigned through the property, so the clone gets both the cached unit and its
                // id.
                modificator.attackingUnit = attackingUnit;
                modificator.fireCooldownTimer = fireCooldownTimer;
                // A new list, though it holds the same point objects as this instance.
                modificator.defensedPoints = defensedPoints.ToList();
                return modificator;
            }
            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                UpdateTower(deltaTime);
            }
            private void UpdateTower(float deltaTime)
            {
                // This class never sets Attacking itself; it only moves from Attacking to
                // Recharging and then to Idle.
                if (state == TowerModule.State.Idle)
                {
                    return;
                }

                if (state == TowerModule.State.Attacking)
                {
                    Fire();
                    state = TowerModule.State.Recharging;
                    // Each Attacking tick fires one shot and adds 1 / shotsPerSecond of cooldown
                    // (0.5 at 2 shots per second), and the cooldown is reduced on that same tick.
                    // Adding instead of assigning carries over any value below zero, so a leftover
                    // of -0.02 becomes 0.48.
                    fireCooldownTimer += 1f / info.shotsPerSecond;
                }

                if (fireCooldownTimer <= 0f)
                {
                    // Idle is reached only on the tick after the cooldown has dropped to zero or
                    // below.
                    state = TowerModule.State.Idle;
                }
                else
                {
                    fireCooldownTimer -= deltaTime;
                }
            }
            private void Fire()
            {
                // With no target no shot is fired, but the state still moves to Recharging.
                if (!(attackingUnit == null))
                {
                    Battle.current.towers.Fire(this);
                }
            }
            protected override bool Use()
            {
                if (!base.Use())
                {
                    return false;
                }

                Battle.current.towers.AddCustomTowerModule(this);
                AddDefense();
                return true;
            }
            public override bool OnDeactivate()
            {
                Battle.current.towers.RemoveCustomTowerModule(this);
                RemoveDefense();
                return base.OnDeactivate();
            }
            private void AddDefense()
            {
                // Clearing first keeps repeated calls from stacking the bonus on the same points.
                RemoveDefense();
                if (!isUsed)
                {
                    return;
                }

                SkillPointsFilter skillPointsFilter = info.defenseFilter as SkillPointsFilter;
                if (skillPointsFilter == null)
                {
                    return;
                }

                // The defense filter chooses points around the tower position; entries that are
                // not PointInfo are skipped.
                List<IModifiable> points = skillPointsFilter.GetPoints(skillElement, skillElement.mousePosition);
                if (points == null)
                {
                    return;
                }

                for (int i = 0; i < points.Count; i++)
                {
                    PointInfo pointInfo = points[i] as PointInfo;
                    if (!(pointInfo == null))
                    {
                        pointInfo.baseModule.flyingTowerDefenseCoefficient += info.additionalDefenseCoefficient;
                        defensedPoints.Add(pointInfo);
                    }
                }
            }
            private void RemoveDefense()
            {
                for (int i = 0; i < defensedPoints.Count; i++)
                {
                    // Subtracts the current coefficient, so it cancels AddDefense exactly as long
                    // as additionalDefenseCoefficient still holds the value it had then.
                    defensedPoints[i].baseModule.flyingTowerDefenseCoefficient -= info.additionalDefenseCoefficient;
                }

                defensedPoints.Clear();
            }
        }
        public float bulletGravity;
        public BulletView bulletViewSource;
        public SkillFilterBase defenseFilter;
        /// <summary>
        /// Default range, shot rate, bullet speed, tower height and defence bonus; range, shot rate
        /// and bonus can also be reached through the interface properties below.
        /// </summary>
        public float range = 200f;
        public float shotsPerSecond = 1f;
        public float bulletVelocity = 300f;
        public float height = 100f;
        public float additionalDefenseCoefficient = 0.3f;
        public float effectRange
        {
            get
            {
                return range;
            }
            set
            {
                range = value;
            }
        }
        public float itemsCount
        {
            get
            {
                return shotsPerSecond;
            }
            set
            {
                shotsPerSecond = value;
            }
        }
        public float effectForce
        {
            get
            {
                return additionalDefenseCoefficient;
            }
            set
            {
                additionalDefenseCoefficient = value;
            }
        }
        /// <summary>
        /// The force range is fixed at 1 to 1, and both setters ignore their input.
        /// </summary>
        public float effectForceFromValue
        {
            get
            {
                return 1f;
            }
            set
            {
            }
        }
        public float effectForceToValue
        {
            get
            {
                return 1f;
            }
            set
            {
            }
        }
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
