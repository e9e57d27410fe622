/*
 * Keeps the battle state of one map point: its garrison count, owner, building type and level,
 * upgrade progress, fire effect and attack bookkeeping, and runs arrivals, combat, capture and
 * upgrades on that state. Almost every property reads or writes a Values record that the battle
 * state holds for the point's index, so a state restore changes what the module sees without
 * touching the module. Arriving units go through Inside. Allied arrivals add to the garrison;
 * hostile ones go to Attack and AttackResult_INTERNAL, which trade losses, morale, souls and
 * statistics, and Catch hands the point over once the garrison reaches zero. Upgrades start in
 * Upgrade_INTERNAL and finish in UpdateUpgrade, which AdvanceTick drives together with fire,
 * attack windows and mode timers. Update only refreshes the view and sound from flags that the
 * simulation steps set.
 */
namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    using C5;
    using MW2.Database;
    using MW2.Database.EnergySkills;
    using MW2.Database.EnergySkills.Modificators;
    using MW2.Database.Input;
    using MW2.Database.Map;
    using MW2.Extensions;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Modules.Mods;
    using MW2.Gameplay.Modules.Units;
    using MW2.Managers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Random = MW2.Gameplay.Modules.Random;

    /// <summary>
    /// Apart from the events, the mode limits, a few per-frame flags and startAttackValue, every
    /// property here forwards to the shared Values record rather than to a field of the module.
    /// </summary>
    public class BaseModule : PointInfo.Module
    {
        /// <summary>
        /// Holds the saved state of one point. The defaults 1, 0 and 1 for personalDefenceValue,
        /// suppressDefenseCoefficient and flyingTowerDefenseCoefficient leave the product in
        /// GetFullDefenseCoefficient unchanged, and a suppress of 0 makes its Lerp return that
        /// product as it is.
        /// </summary>
        public class Values : MW2.Extensions.ValuesBase
        {
            public float value;
            public int level;
            public float personalDefenceValue = 1;
            public float suppressDefenseCoefficient = 0;
            public float flyingTowerDefenseCoefficient = 1;
            public PointInfo.Type type;
            public BuildingInfo buildingInfo;
            public Player oldOwner;
            public Player owner;
            public int maxValueNeutral;
            public long lastCatchTick;
            public bool upgrading;
            public bool isUpgradeEffectShown;
            public float upgradingProgress;
            public float upgradingTime;
            public BuildingInfo upgradeResult;
            public Player upgradeResultOwner;
            public bool ignoreMoraleForUpgrade;
            public float firePercent;
            public float fireTimer;
            public bool isUnderAttack;
            public long lastAttackTick;
            public bool isDisabled;
            /// <summary>
            /// One entry per player, indexed by player.index; Init sizes it to the battle's player
            /// count, and AddAttacker, CheckAttacks and OnCatch index it directly, so it must be
            /// allocated before the first attack.
            /// </summary>
            public AttackData[] attackers;
            public SkillItem plagueSkillItem;
            public float dominationTimer;
            public float attackTimer;
            public float lostDefenders;
            /// <summary>
            /// Seed 1 is only the default; Init replaces it with a generator seeded from the point
            /// index plus one, so each point draws its soul positions from its own sequence.
            /// </summary>
            public C5Random randomGenerator = new C5Random(1);
            public sbyte weapon;
            public sbyte additionalSmithyLevel;
            public float plagueInsideTimer;
            public float lostAttackerSouls;
            public float lostDefenderSouls;
            public float aiAttackValue;
            public float aiDefenseValue;
            public float aiPotencialValue;
            public float aiMaxPotencialDamageValue;
            public float aiMaxPotencialDefenseValue;
            public float aiMinTimeToEnemies;
            public float aiMinTimeToAllies;

            /// <summary>
            /// Records whether one player is in an ongoing attack on this point and the tick of
            /// that player's last hit, so each engagement is counted once as a success or a
            /// failure.
            /// </summary>
            public class AttackData
            {
                public bool isAttacking;
                public long lastAttackTick;

                public AttackData()
                {

                }

                /// <summary>
                /// A null source leaves the defaults: not attacking and tick zero.
                /// </summary>
                public AttackData(AttackData data)
                {
                    if (data == null) return;

                    this.isAttacking = data.isAttacking;
                    this.lastAttackTick = data.lastAttackTick;
                }
            }

            /// <summary>
            /// Copies every field of the record. References such as owner, buildingInfo and
            /// plagueSkillItem are shared, while the attackers array is rebuilt with new AttackData
            /// objects so that the two records never change each other's attack flags.
            /// </summary>
            public void CopyFrom(Values values)
            {
                this.value = values.value;
                this.level = values.level;
                this.personalDefenceValue = values.personalDefenceValue;
                this.suppressDefenseCoefficient = values.suppressDefenseCoefficient;
                this.flyingTowerDefenseCoefficient = values.flyingTowerDefenseCoefficient;
                this.type = values.type;
                this.buildingInfo = values.buildingInfo;
                this.owner = values.owner;
                this.oldOwner = values.oldOwner;
                this.maxValueNeutral = values.maxValueNeutral;
                this.lastCatchTick = values.lastCatchTick;
                this.upgrading = values.upgrading;
                this.isUpgradeEffectShown = values.isUpgradeEffectShown;
                this.upgradingProgress = values.upgradingProgress;
                this.upgradingTime = values.upgradingTime;
                this.upgradeResult = values.upgradeResult;
                this.upgradeResultOwner = values.upgradeResultOwner;
                this.plagueSkillItem = values.plagueSkillItem;
                this.firePercent = values.firePercent;
                this.fireTimer = values.fireTimer;
                // Cleared first so that a source without attackers leaves null here rather than
                // the previous array.
                this.attackers = null;

                if (values.attackers != null)
                {
                    this.attackers = new AttackData[values.attackers.Length];
                    for (int i = 0; i < values.attackers.Length; ++i)
                    {
                        this.attackers[i] = new AttackData(values.attackers[i]);
                    }
                }

                this.isUnderAttack = values.isUnderAttack;
                this.lastAttackTick = values.lastAttackTick;
                this.dominationTimer = values.dominationTimer;
                this.isDisabled = values.isDisabled;
                this.attackTimer = values.attackTimer;
                this.lostDefenders = values.lostDefenders;
                this.plagueInsideTimer = values.plagueInsideTimer;
                this.ignoreMoraleForUpgrade = values.ignoreMoraleForUpgrade;
                this.weapon = values.weapon;
                this.additionalSmithyLevel = values.additionalSmithyLevel;
                this.lostAttackerSouls = values.lostAttackerSouls;
                this.lostDefenderSouls = values.lostDefenderSouls;
                this.aiAttackValue = values.aiAttackValue;
                this.aiDefenseValue = values.aiDefenseValue;
                this.aiPotencialValue = values.aiPotencialValue;
                this.aiMaxPotencialDamageValue = values.aiMaxPotencialDamageValue;
                this.aiMaxPotencialDefenseValue = values.aiMaxPotencialDefenseValue;
                this.aiMinTimeToEnemies = values.aiMinTimeToEnemies;
                this.aiMinTimeToAllies = values.aiMinTimeToAllies;
                // Copied through the generator's own CopyFrom instead of assigning the reference,
                // so this record keeps its own generator object.
                this.randomGenerator.CopyFrom(values.randomGenerator);
            }
        }
        
        /// <summary>
        /// Listeners are not saved state; Unload sets these to null.
        /// </summary>
        [NonSerialized] public OnChangedEvent onUpgradingBegin = new OnChangedEvent();
        [NonSerialized] public OnChangedEvent onUpgradingEnd = new OnChangedEvent();
        [NonSerialized] public OnChangedProgressEvent onUpgradingProgress = new OnChangedProgressEvent();
        [NonSerialized] public OnTypeChangedEvent onTypeChanged = new OnTypeChangedEvent();
        [NonSerialized] public OnChangedEvent onValueChanged = new OnChangedEvent();

        /// <summary>
        /// Read from the map configuration in Init and stored on the module, not in Values.
        /// </summary>
        public int maxDominationValue;
        public int startDominationValue;
        public int maxKingOfTheHillValue;
        public int startKingOfTheHillValue;

        /// <summary>
        /// Set during simulation by Attack and KillUnits and consumed by the next Update, so
        /// several hits in one frame give a single attack visual and sound.
        /// </summary>
        private bool attackTrigger;
        /// <summary>
        /// Set by the value setter whenever the garrison changes; Update then refreshes the view
        /// and raises onValueChanged once, however many changes happened.
        /// </summary>
        private bool isValueDirty;
        /// <summary>
        /// Three states: -1 means not yet computed this tick, 0 means false and 1 means true;
        /// AdvanceTick resets it to -1.
        /// </summary>
        private sbyte isTargetedForAttackCache = -1;

        public bool attackLog;

        /// <summary>
        /// Scratch list that SetBuildingInfo fills and clears again, so it holds no references
        /// between calls.
        /// </summary>
        private readonly List<PointsModificatorBase> pointModificators = new List<PointsModificatorBase>();

        /// <summary>
        /// Looked up in Battle.current's current state by point index on every access and never
        /// cached, which is why the module follows restored state automatically.
        /// </summary>
        public Values values
        {
            get { return Battle.current.currentState.points.Get(this.pointInfo.index).baseValues; }
        }

        /// <summary>
        /// Setting the owner first stores the new owner's current weapon on the point, then the
        /// owner, and for a cave point also gives the cave to the new owner and hides the surrender
        /// display. No events or statistics are raised here.
        /// </summary>
        public Player owner
        {
            get { return this.values.owner; }
            set
            {
                this.weapon = value.GetCurrentWeapon();
                this.values.owner = value;
                if (this.pointInfo.cave != null)
                {
                    this.pointInfo.cave.owner = value;
                    this.pointInfo.HideSurrender();
                }
            }
        }

        public Player oldOwner
        {
            get { return this.values.oldOwner; }
            set { this.values.oldOwner = value; }
        }

        /// <summary>
        /// Fractional soul counters; AttackResult_INTERNAL spawns their whole part and keeps the
        /// remainder for the next attack.
        /// </summary>
        private float lostAttackerSouls
        {
            get { return this.values.lostAttackerSouls; }
            set { this.values.lostAttackerSouls = value; }
        }

        private float lostDefenderSouls
        {
            get { return this.values.lostDefenderSouls; }
            set { this.values.lostDefenderSouls = value; }
        }

        public float aiAttackValue
        {
            get { return this.values.aiAttackValue; }
            set { this.values.aiAttackValue = value; }
        }

        public float aiDefenseValue
        {
            get { return this.values.aiDefenseValue; }
            set { this.values.aiDefenseValue = value; }
        }

        public float aiPotencialValue
        {
            get { return this.values.aiPotencialValue; }
            set { this.values.aiPotencialValue = value; }
        }

        public float aiMaxPotencialDamageValue
        {
            get { return this.values.aiMaxPotencialDamageValue; }
            set { this.values.aiMaxPotencialDamageValue = value; }
        }

        public float aiMaxPotencialDefenseValue
        {
            get { return this.values.aiMaxPotencialDefenseValue; }
            set { this.values.aiMaxPotencialDefenseValue = value; }
        }

        public float aiMinTimeToEnemies
        {
            get { return this.values.aiMinTimeToEnemies; }
            set { this.values.aiMinTimeToEnemies = value; }
        }

        public float aiMinTimeToAllies
        {
            get { return this.values.aiMinTimeToAllies; }
            set { this.values.aiMinTimeToAllies = value; }
        }

        public C5Random randomGenerator
        {
            get { return this.values.randomGenerator; }
            private set { this.values.randomGenerator = value; }
        }

        /// <summary>
        /// For a cave point, both read and write go to the cave's own value, so all points in one
        /// cave share a single garrison. Changes raise no event directly; they only set
        /// isValueDirty for the next Update.
        /// </summary>
        public float value
        {
            get
            {
                return (pointInfo.cave != null) ? pointInfo.cave.value : this.values.value;
            }
            set
            {
                float oldValue = 0;
                float delta = 0;
                // The delta is measured after the store so that it reflects exactly what was
                // written.
                if (pointInfo.cave != null)
                {
                    var caveValues = pointInfo.cave.values;
                    oldValue = caveValues.value;
                    caveValues.value = value;
                    delta = caveValues.value - oldValue;
                }
                else
                {
                    var baseValues = this.values;
                    oldValue = baseValues.value;
                    baseValues.value = value;
                    delta = baseValues.value - oldValue;
                }
                
                // A change of exactly zero, or a NaN delta, leaves the dirty flags as they are.
                if (delta > 0 ||
                   delta < 0)
                {
                    // Every point sharing this cave shows the same value, so every one of them is
                    // marked for a view refresh.
                    if (pointInfo.cave != null)
                    {
                        var list = this.GetBattle().gameplay.points;
                        for (int i = 0; i < list.Count; ++i)
                        {
                            var point = list[i];
                            if (point.cave != pointInfo.cave) continue;
                            point.baseModule.isValueDirty = true;
                        }
                    }
                    else
                    {
                        this.isValueDirty = true;
                    }
                }
            }
        }
        
        public int level
        {
            get { return this.values.level; }
            private set { this.values.level = value; }
        }
        
        public float attackTimer
        {
            get { return this.values.attackTimer; }
            private set { this.values.attackTimer = value; }
        }

        public float lostDefenders
        {
            get { return this.values.lostDefenders; }
            private set { this.values.lostDefenders = value; }
        }
        
        public float personalDefenceValue
        {
            get { return this.values.personalDefenceValue; }
            set { this.values.personalDefenceValue = value; }
        }

        public float suppressDefenseCoefficient
        {
            get { return this.values.suppressDefenseCoefficient; }
            set { this.values.suppressDefenseCoefficient = value; }
        }
        
        public float flyingTowerDefenseCoefficient
        {
            get { return this.values.flyingTowerDefenseCoefficient; }
            set { this.values.flyingTowerDefenseCoefficient = value; }
        }

        public sbyte weapon
        {
            get { return this.values.weapon; }
            set { this.values.weapon = value; }
        }

        public sbyte additionalSmithyLevel
        {
            get { return this.values.additionalSmithyLevel; }
            set { this.values.additionalSmithyLevel = value; }
        }

        /// <summary>
        /// Returns early when the type does not change. Otherwise the point is notified with the
        /// old and the new type before the store, and onTypeChanged receives the new type, because
        /// this.type already returns the stored value.
        /// </summary>
        public PointInfo.Type type
        {
            get { return this.values.type; }
            private set
            {
                if (this.type == value) return;

                this.pointInfo.OnTypeChanged(this.type, value);
                this.values.type = value;
                this.onTypeChanged.Invoke(this.pointInfo, this.type);
            }
        }

        /// <summary>
        /// A neutral point is capped by the limit that Init picked for the battle mode; an owned
        /// point by its building's parameters.
        /// </summary>
        public int maxValue
        {
            get
            {
                if (GetOwner() == GetBattle().players.neutral)
                    return this.values.maxValueNeutral;

                return buildingInfo.parameters.maxValue;
            }
        }
        
        public BuildingInfo buildingInfo
        {
            get { return values.buildingInfo; }
            set { values.buildingInfo = value; }
        }

        public BaseModule(PointInfo p)
            : base(p)
        {
        }

        /// <summary>
        /// Copies the mode limits, sets the start building through the owner so a mode building can
        /// replace it, and forces the visuals to jump to the new type and level. The start value
        /// follows a fixed priority: King of the Hill when the point is flagged for it and the
        /// battle has that win mode, else Domination on the same terms, else the normal start. A
        /// point flagged for both modes in a battle with both therefore uses the King of the Hill
        /// values.
        /// </summary>
        public void Init(MW2.Database.Map.MapPointsModule.PointInfo info)
        {
            var calcValues = info.GetCurrentValues();
            this.maxDominationValue = calcValues.maxDominationValue;
            this.startDominationValue = calcValues.startDominationValue;
            this.maxKingOfTheHillValue = calcValues.maxKingOfTheHillValue;
            this.startKingOfTheHillValue = calcValues.startKingOfTheHillValue;
            this.suppressDefenseCoefficient = 0f;

            // Goes through SetBuildingInfo, so on a Domination or King of the Hill point the
            // requested start type is replaced by the mode building.
            var startInfo = GetOwner().GetBuildingInfo(info.startType, info.startLevel);
            SetBuildingInfo(startInfo);

            pointInfo.viewController.visual.SetType(values.type, true);
            pointInfo.viewController.visual.SetLevel(values.level, true);

            if (info.isKingOfTheHillPoint && GetBattle().HasWinMode(ModType.KingOfTheHill))
            {
                this.value = calcValues.startKingOfTheHillValue;
                this.values.maxValueNeutral = calcValues.maxKingOfTheHillValue;
            }
            else if (info.isDominationPoint && GetBattle().HasWinMode(ModType.Domination))
            {
                this.value = calcValues.startDominationValue;
                this.values.maxValueNeutral = calcValues.maxDominationValue;
            } 
            else
            {
                this.value = calcValues.startValue;
                this.values.maxValueNeutral = calcValues.maxValueNeutral;
            }

            // One entry per player in the battle, matching the player.index lookups in AddAttacker
            // and OnCatch.
            this.values.attackers = new Values.AttackData[Battle.current.players.allPlayers.Length];
            for (int i = 0; i < this.values.attackers.Length; ++i)
                this.values.attackers[i] = new Values.AttackData();

            this.values.isDisabled = false;
            this.values.personalDefenceValue = 1f;
            // Point 0 gets seed 1, point 1 seed 2 and so on, so no two points share a seed.
            this.randomGenerator = new C5Random(pointInfo.index + 1);
        }

        /// <summary>
        /// After a restore the Values record is replaced, so the point and the event listeners are
        /// given the restored type and value again.
        /// </summary>
        public void OnAfterRestore()
        {
            this.pointInfo.OnAfterRestore();
            this.onTypeChanged.Invoke(this.pointInfo, this.type);
            this.onValueChanged.Invoke(this.owner, this.pointInfo);
        }

        /// <summary>
        /// Returns the owner's level 1 Domination building only for a point flagged as a domination
        /// point while the battle's winMode has the Domination bit set; otherwise null.
        /// </summary>
        public BuildingInfo GetDominationModeInfo()
        {
            if (this.pointInfo.isDominationPoint == false)
                return null;

            var battle = this.GetBattle();
            if (battle == null) return null;
            if (((byte)battle.parameters.common.winMode & (byte)ModType.Domination) == 0)
                return null;
            
            return this.GetOwner().GetBuildingInfo(PointInfo.Type.Domination, 1);
        }

        public BuildingInfo GetKingOfTheHillModeInfo()
        {
            if (this.pointInfo.isKingOfTheHillPoint == false)
                return null;

            var battle = this.GetBattle();
            if (battle == null) return null;
            if (((byte)battle.parameters.common.winMode & (byte)ModType.KingOfTheHill) == 0)
                return null;
            
            return this.GetOwner().GetBuildingInfo(PointInfo.Type.KingOfTheHill, 1);
        }

        /// <summary>
        /// Domination is checked before King of the Hill; when neither applies the argument comes
        /// back unchanged. On a domination point in a Domination battle, a request for a level 2
        /// House therefore still resolves to the level 1 Domination building.
        /// </summary>
        public BuildingInfo ExchangeBuildingInfoByMode(BuildingInfo buildingInfo)
        {
            return this.GetDominationModeInfo() ??
                   this.GetKingOfTheHillModeInfo() ??
                   buildingInfo;
        }

        /// <summary>
        /// Every building change passes through here, including capture, upgrade and level changes.
        /// The mode exchange happens before the comparison, so a request that resolves to the
        /// building already held counts as no change of building.
        /// </summary>
        public void SetBuildingInfo(BuildingInfo buildingInfo, bool immediatly = false)
        {
            buildingInfo = this.ExchangeBuildingInfoByMode(buildingInfo);

            var changedBuildingType = buildingInfo != this.buildingInfo;
            var prevBuildingInfo = this.buildingInfo;

            this.buildingInfo = buildingInfo;
            // A null building is stored, but type, level and view keep their previous values.
            if (this.buildingInfo == null) return;

            // The type and level are updated only when they differ, and after that the view is
            // always refreshed, even when nothing changed.
            if (this.type != this.buildingInfo.parameters.type)
            {
                this.pointInfo.OnTypeChanged(this.type, this.buildingInfo.parameters.type);
                this.type = this.buildingInfo.parameters.type;
            }

            if (this.level != this.buildingInfo.parameters.level)
            {
                this.level = this.buildingInfo.parameters.level;
            }

            // The immediatly flag is passed to the visual only; the stored state changes right
            // away in both cases.
            pointInfo.viewController.visual.SetType(values.type, immediatly);
            pointInfo.viewController.OnTypeChanged();
            pointInfo.viewController.visual.SetLevel(values.level, immediatly);
            pointInfo.viewController.OnLevelChanged(prevBuildingInfo != null ? prevBuildingInfo.parameters.level : 0, buildingInfo.parameters.level);
            pointInfo.viewController.visual.currenBuildingInfo = buildingInfo;
            
            // When the resolved building changed, the owner drops the old building's effect at
            // this position and gains the new one's, and each point modifier hears about the
            // change.
            if (changedBuildingType)
            {
                this.GetOwner().OnPointDeactivated(prevBuildingInfo, this.pointInfo.GetPosition());
                this.GetOwner().OnPointActivated(this.buildingInfo, this.pointInfo.GetPosition());
                // The scratch list is refilled for each change so that modifiers added since the
                // last call are included.
                this.pointInfo.GetModificators<PointsModificatorBase>(this.pointModificators);
                for (int i = 0; i < this.pointModificators.Count; ++i)
                {
                    this.pointModificators[i].OnBuildingInfoChanged(this.pointInfo, prevBuildingInfo, buildingInfo);
                }

                this.pointModificators.Clear();
            }
        }

        /// <summary>
        /// A real change of owner stops the skill modifiers running on the point, puts out the fire
        /// and restarts the domination timer from the configured timeout. In every case the
        /// building is then looked up again through the current owner for the same type and level.
        /// </summary>
        public override void OnOwnerChanged(Player oldOwner, Player newOwner)
        {
            if (newOwner != oldOwner)
            {
                this.GetBattle().skills.StopModificators(this.pointInfo);
                this.values.fireTimer = 0f;
                this.values.dominationTimer = GetBattle().parameters.common.dominationTimeout;
            }

            // Reads type and level from the stored state, so the point keeps its level across the
            // change and only the owner's own building for it is taken.
            var currentLevelBuildingInfo = this.GetOwner().GetBuildingInfo(this.type, this.level);
            SetBuildingInfo(currentLevelBuildingInfo);
        }

        /// <summary>
        /// Changes the building only; unlike IncreaseLevel and DecreaseLevel it does not move the
        /// owner's max units.
        /// </summary>
        public void SetLevel(int level)
        {
            var newBuildingInfo = this.GetOwner().GetBuildingInfo(this.type, level);
            SetBuildingInfo(newBuildingInfo);
        }

        /// <summary>
        /// Drops the event objects after the base unload so that listeners are no longer
        /// referenced.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            this.onUpgradingBegin = null;
            this.onUpgradingEnd = null;
            this.onUpgradingProgress = null;
            this.onTypeChanged = null;
            this.onValueChanged = null;
            this.onUpgradingBegin = null;
            this.onUpgradingBegin = null;
        }

        /// <summary>
        /// Takes whole units out of the garrison and returns how many were taken. A request of 10
        /// against a value of 7.6 returns 7 and leaves 0.6; a request of 3 returns 3 and leaves
        /// 4.6.
        /// </summary>
        public int Allocate(int count, bool decreaseUnits = true)
        {
            // An outmap point grants any request in full and its value is not changed.
            if (this.pointInfo.isOutmap == true)
                return count;

            // Only whole units can leave the point; the fraction stays.
            var totalCount = Mathf.FloorToInt(this.value);
            var returnValue = 0;

            if (count >= totalCount)
            {
                returnValue = totalCount;
            }
            else
            {
                returnValue = count;
            }

            // With decreaseUnits false this only reports how many units are available.
            if (decreaseUnits == true)
            {
                this.value -= returnValue;

                if (returnValue > 0)
                {
                    this.RecalcStartAttackValue();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Keeps firePercent as it was when units leave a burning point. With firePercent 0.5 and
        /// the value falling to 10, the start value becomes 20, so the next UpdateFire computes 10
        /// / 20 = 0.5 again.
        /// </summary>
        private void RecalcStartAttackValue()
        {
            if (this.values.fireTimer > 0f && this.values.firePercent > 0f)
            {
                this.startAttackValue = this.value / this.values.firePercent;
            }
        }

        public void Add(float count)
        {
            this.value += count;
        }

        /// <summary>
        /// Passes group -1 and sets both firstRow and lastRow, so one call runs a complete start
        /// and end of an attack.
        /// </summary>
        public void InsideWithAdd(Player attacker, float count, float unitAttackCoefficient = 1f, SkillItem plague = null, 
                                  PointsSabotage.Modificator sabotage = null, bool ignorePlayerDamage = false)
        {
            Inside(attacker, unitAttackCoefficient, -1, count, true, true, plague, sabotage, ignorePlayerDamage);
        }

        /// <summary>
        /// A disarmed unit is passed as ignorePlayerDamage, so its owner's damage coefficient is
        /// replaced by 1 in Attack.
        /// </summary>
        public void Inside(Unit unit, float count, bool firstRow, bool lastRow)
        {
            var attacker = unit.owner;
            var groupId = unit.GetGroupId();
            var unitAttackCoefficient = unit.attackCoefficient;

            this.Inside(attacker, unitAttackCoefficient, groupId, count, firstRow, lastRow, unit.plagueSkillItem, 
                        null, unit.isDisarmed);
        }

        /// <summary>
        /// Does nothing when no plague is given, when the point already holds one, or when no
        /// plague info exists for it. Otherwise each call resets the inside timer, and infection is
        /// possible only when at least waveTimeout passed since the last reset: with a 5 s timeout,
        /// an arrival 3 s after the previous one cannot infect and starts the wait again.
        /// </summary>
        public void ActivatePlague(SkillItem plague)
        {
            if (plague == null ||
                this.values.plagueSkillItem != null)
                return;

            var plagueInfo = Battle.current.gameplay.GetPlagueInfo(plague);
            if (plagueInfo == null)
                return;

            // Read before the reset; AdvanceTick adds deltaTime to it on every tick.
            var plagueTimer = this.values.plagueInsideTimer;
            this.values.plagueInsideTimer = 0f;

            if (plagueTimer < plagueInfo.waveTimeout)
            {
                this.values.plagueInsideTimer = 0f;
                return;
            }

            // Uses the battle's shared generator, not the point's own; a roll of 0 to 100 succeeds
            // at or below infectionChancePercent.
            var rand = Battle.current.random.GetFloat(0f, 100f);
            if (rand > plagueInfo.infectionChancePercent)
                return;

            plague.ActivateAt(this.pointInfo);
        }

        /// <summary>
        /// Handles one batch of units arriving at the point. Allies of the owner add to the
        /// garrison and may bring the plague. Enemies fight the garrison in Attack; when it is
        /// wiped out the point is caught by the attacker, and the units left over are run through
        /// this same method again against the new owner. Example: a garrison of 10 with an
        /// attack-to-defence ratio of 1 meets 15 units, so 10 die on each side, the point is caught
        /// and the remaining 5 go through the second call.
        /// </summary>
        public void Inside(Player attacker, float unitAttackCoefficient, int groupId, float count, bool firstRow, bool lastRow, SkillItem plague, 
                           PointsSabotage.Modificator sabotage, bool ignorePlayerDamage = false)
        {
            var battle = this.GetBattle();
            var owner = this.GetOwner();
            // The alliance check runs against the current owner, so after a capture the recursive
            // call sees the new owner.
            if (battle.players.InAlliance(owner, attacker) == true)
            {
                this.Add(count);
                this.ActivatePlague(plague);
                return;
            }
                    
            // Only the first batch of an attack sets the start value that the fire percent is
            // measured against.
            if (firstRow == true)
            {
                this.OnStartAttack(groupId);
            }

            var result = this.Attack(count, attacker, unitAttackCoefficient, out float remCount,
                                     sabotage, ignorePlayerDamage);
            // Attack returns true only when the garrison reached zero.
            if (result == true)
            {
                this.Catch(attacker);
                this.ActivatePlague(plague);

                if (lastRow == false)
                    this.OnEndAttack(groupId);

                // remCount is 0 when the attackers were exactly enough, in which case the second
                // call fights with no units.
                this.Inside(attacker, unitAttackCoefficient, groupId, remCount, firstRow, lastRow, plague, sabotage, ignorePlayerDamage);
            }

            if (lastRow == true)
            {
                this.OnEndAttack(groupId);
            }
        }

        /// <summary>
        /// The percent is a fraction: 0.25 of a value of 17 gives 4.
        /// </summary>
        public int GetPercent(float percent)
        {
            return Mathf.FloorToInt(this.value * percent);
        }

        /// <summary>
        /// Hands the move to the units module and reports success without checks of its own.
        /// </summary>
        public bool GoForSabotage(PointInfo other, int intValue, PointsSabotage.Modificator modificator)
        {
            this.GetBattle().units.GoForSabotage(this.pointInfo, other, intValue, modificator);

            return true;
        }

        /// <summary>
        /// Sends units from this point to another. It returns false when the move is not allowed:
        /// flags on either point, a graveyard target, a move inside one cave, the units module's
        /// test, or a war chains or deadlock modifier on this point. Otherwise it returns true,
        /// even when nothing could be sent.
        /// </summary>
        public bool Go(PointInfo other, int intValue, bool checkCount = true, Player defaultOwner = null)
        {
            if (this.pointInfo.HasAllowFlag(PointInfo.AllowType.MoveUnitsOut) == false)
                return false;

            if (other.HasAllowFlag(PointInfo.AllowType.MoveUnitsIn) == false)
                return false;

            if (other.baseModule.type == PointInfo.Type.Graveyard)
                return false;

            // Переходы внутри пещеры запрещены
            if (pointInfo.cave != null && pointInfo.cave == other.cave)
                return false;
            // The owner passed to the test is defaultOwner when one is given, otherwise the
            // point's owner.
            if (MW2.Gameplay.Modules.Units.Module.TestGoInternal(pointInfo, other, intValue, defaultOwner ?? this.owner) == false)
                return false;

            if (pointInfo.ContainsModificator<PointsWarChains.Modificator>(null))
                return false;

            if (pointInfo.ContainsModificator<PointsDeadLock.Modificator>(null))
                return false;

            var battle = this.GetBattle();
            // Without checkCount the requested number goes out unclamped.
            if (checkCount == true)
            {
                var totalValue = this.value;
                // A request of zero becomes one unit as long as at least one whole unit is
                // present.
                if (intValue == 0 &&
                    totalValue >= 1f)
                {
                    intValue = 1;
                }

                // A negative request, or zero on a point with less than one unit, ends here as a
                // success without moving anything.
                if (intValue <= 0)
                    return true;

                // The cast drops the fraction: a request of 9 from a value of 5.8 sends 5.
                intValue = Mathf.Min(intValue, (int)totalValue);
            }

            // The first unused teleport modifier takes the move only when it accepts the target
            // and its Use succeeds; otherwise the normal dispatch below runs.
            var teleport = this.pointInfo.GetFirstOrDefaultModificator<PointsTeleport.Modificator>(x => x.used == false);
            if (teleport != null &&
                teleport.TestPoint(other) == true &&
                teleport.Use(this.pointInfo, other, intValue) == true)
            {
                return true;
            }

            battle.units.Go(this.pointInfo, other, intValue, defaultOwner);

            return true;
        }

        /// <summary>
        /// Every hit refreshes the player's last attack tick, but the attack and defence counts
        /// grow only on the first hit of an engagement, when isAttacking changes from false to
        /// true.
        /// </summary>
        private void AddAttacker(Player player)
        {
            var data = this.values.attackers[player.index];
            data.lastAttackTick = this.GetBattle().GetTick();
            // The tick is stored before this return, so a running engagement keeps getting
            // extended by each new hit.
            if (data.isAttacking == true)
                return;

            data.isAttacking = true;
            this.GetOwner().stats.Add(PlayerStatistic.Key.DefenseCount, 1f);
            player.stats.Add(PlayerStatistic.Key.AttackCount, 1f);
        }

        /// <summary>
        /// Ends an engagement once a player has landed no hit for at least one second and records
        /// it as a failed attack and a successful defence. OnCatch clears the flag on capture, so a
        /// captured engagement is never also counted as failed here.
        /// </summary>
        private void CheckAttacks()
        {
            var tick = this.GetBattle().GetTick();
            for (int i = 0; i < this.values.attackers.Length; ++i)
            {
                var data = this.values.attackers[i];
                if (data.isAttacking == false)
                    continue;

                var player = this.GetBattle().players.allPlayers[i];
                
                // The elapsed ticks times the duration of one tick gives seconds since that
                // player's last hit.
                if ((tick - data.lastAttackTick) * MW2.Gameplay.Modules.Network.Module.ONE_TICK_TIME < 1f)
                {
                    continue;
                }
                
                data.isAttacking = false;
                player.stats.Add(PlayerStatistic.Key.AttackFailCount, 1f);
                this.GetOwner().stats.Add(PlayerStatistic.Key.DefenseSuccessCount, 1f);
            }
        }

        /// <summary>
        /// True when some unit with the show-target flag is heading for this point and is an enemy
        /// of its owner under the players module's relation filter.
        /// </summary>
        public bool IsTargetedByExploredEnemyUnits()
        {
            var battle = Battle.current;
            var playersMosule = battle.players;

            // Returns false at once when the Enemies filter holds between each local player and
            // this point's owner.
            if (playersMosule.LocalPlayersAll(x => playersMosule.CompareMyRelations(x, this.owner, PlayersModule.PlayersFilter.Enemies) == true) == true)
                return false;

            var groups = battle.units.groups;
            var group = groups.first;
            // Groups without any show-target unit are skipped without walking their units.
            while (group != null)
            {
                var g = @group;
                group = group.next;

                if (g.hasAnyUnitWithShowTargetFlag == false)
                    continue;

                var unit = g.units.first;
                while (unit != null)
                {
                    var u = unit;
                    unit = unit.next;

                    if (u.showTarget == false)
                        continue;

                    // The unit's target is taken from its route in the direction it moves, so
                    // units going the other way on the same route do not count.
                    var targetPoint = u.route.GetTo(u.direction);
                    if (targetPoint != this.pointInfo)
                        continue;

                    if (playersMosule.CompareMyRelations(this.owner, u.owner, PlayersModule.PlayersFilter.Enemies) == false)
                        continue;

                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// The first call in a tick computes the answer and stores it; later calls in the same tick
        /// reuse it until AdvanceTick resets the cache.
        /// </summary>
        public bool IsTargetedForAttack()
        {
            if (this.isTargetedForAttackCache == -1)
            {
                // CALCULATE
                var result = this.CalculateIsTargetedForAttack();
                // Stored as 0 or 1 so that -1 stays free to mean not computed.
                this.isTargetedForAttackCache = (sbyte)(result == false ? 0 : 1);
                return result;
            }

            return this.isTargetedForAttackCache != 0;
        }

        /// <summary>
        /// Only groups leaving or heading to this point are checked. A unit counts when its route
        /// leads to this point in its direction of travel and its owner is not allied with the
        /// point's owner.
        /// </summary>
        private bool CalculateIsTargetedForAttack()
        {
            var groups = Battle.current.units.groups;
            for (var group = groups.first; group != null; group = group.next)
            {
                // Groups that touch this point at neither end are skipped without walking their
                // units.
                if (group.fromPoint == this.pointInfo ||
                    group.toPoint == this.pointInfo)
                {
                    for (var unit = group.units.first; unit != null; unit = unit.next)
                    {
                        // A group that left this point can hold units moving back to it, which is
                        // why the direction of each unit is checked.
                        var to = unit.group.route.GetTo(unit.direction);
                        if (to == this.pointInfo &&
                            Battle.current.players.InAlliance(unit.owner, this.owner) == false)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Presentation only: it turns the flags set during simulation into at most one view
        /// refresh and one attack effect per frame.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (this.isValueDirty == true)
            {
                this.pointInfo.viewController.UpdateValue();
                this.onValueChanged.Invoke(this.owner, this.pointInfo);
                this.isValueDirty = false;
            }

            // The sound is taken from the point owner's race, so the owner at frame time picks it.
            if (this.attackTrigger == true)
            {
                this.pointInfo.viewController.visual.OnAttack();
                AudioManager.Play(this.GetOwner().race.audioPointAttackStart);
                this.attackTrigger = false;
            }
        }

        /// <summary>
        /// Runs the point's simulation step. The targeting cache is reset first, so that code
        /// calling IsTargetedForAttack later computes a fresh answer.
        /// </summary>
        public override void AdvanceTick(float deltaTime)
        {
            base.AdvanceTick(deltaTime);
            
            // Resetting here ties the cache's lifetime to exactly one tick.
            this.isTargetedForAttackCache = -1;
            this.values.plagueInsideTimer += deltaTime;

            this.UpdateUpgrade(deltaTime);
            this.UpdateFire(deltaTime);

            this.CheckAttacks();
            this.UpdateAttackTimer(deltaTime);

            // Neutral points do not run the domination timer or change King of the Hill scores.
            if (this.owner != this.GetBattle().players.neutral)
            {
                this.UpdateDominationTimeout(deltaTime);
                this.UpdateKingOfTheHillScore(deltaTime);
            }
        }

        /// <summary>
        /// Counts the domination timer down while the point is a domination point and the battle
        /// has that win mode; OnOwnerChanged restarts it from the configured timeout.
        /// </summary>
        private void UpdateDominationTimeout(float deltaTime)
        {
            if (this.pointInfo.isDominationPoint == false)
                return;

            if (((byte)this.GetBattle().parameters.common.winMode & (byte)ModType.Domination) == 0)
                return;

            // Once the timer reaches zero or below it stays there; a single step can overshoot, so
            // 0.05 minus a 0.1 step leaves -0.05.
            if (this.values.dominationTimer <= 0)
                return;

            this.values.dominationTimer -= deltaTime;
        }

        /// <summary>
        /// Lowers the owner's King of the Hill score by deltaTime times the configured velocity and
        /// stores it, floored at zero. In COOP battles the newly computed score is also written to
        /// every member of the owner's team.
        /// </summary>
        private void UpdateKingOfTheHillScore(float deltaTime)
        {
            if (this.pointInfo.isKingOfTheHillPoint == false)
                return;

            var common = this.GetBattle().parameters.common;
            if (((byte)common.winMode & (byte)ModType.KingOfTheHill) == 0)
                return;

            var data = this.owner;
            var score = data.kingOfTheHillScore;
            var prevScore = score;
            // With a velocity of 2 and a step of 0.5, a score of 100.5 drops to 99.5, which
            // crosses the 100 mark below.
            score -= (deltaTime * common.kingOfTheHillScoreVelocity);
            data.kingOfTheHillScore = Mathf.Max(score, 0f); 

            // The check uses the score before the floor, so the sound plays once, on the tick that
            // crosses from above 100 to 100 or below.
            if (prevScore > 100f &&
                score <= 100f)
            {
                AudioManager.Play(this.GetBattle().map.audio.kingOfTheHill100Points);
            }

            // The team sync below applies only in COOP mode.
            if (this.GetBattle().parameters.common.mode != Database.Map.Mode.COOP)
                return;

            var teams = this.GetBattle().players.teams;
            foreach (var team in teams)
            {
                var result = false;
                for (int i = 0; i < team.Length; ++i)
                {
                    if (team[i] == data)
                    {
                        result = true;
                        break;
                    }
                }

                if (result == false)
                    continue;

                // Any team that contains the owner receives the same value, which keeps the team
                // on one score.
                for (int i = 0; i < team.Length; ++i)
                {
                    team[i].kingOfTheHillScore = score;
                }
            }
        }

        /// <summary>
        /// Counts the fire timer down. While it runs, the start value only grows, so reinforcements
        /// raise the baseline, and firePercent is the garrison's share of it: 10 left of a start of
        /// 40 burns at 0.25.
        /// </summary>
        private void UpdateFire(float deltaTime)
        {
            this.values.fireTimer -= deltaTime;

            if (this.values.fireTimer > 0f)
            {
                // The larger of the current garrison and the earlier start value is kept, so
                // firePercent does not rise above 1 when units arrive.
                this.startAttackValue = Mathf.Max(this.value, this.startAttackValue);
                this.values.firePercent = this.value / this.startAttackValue;
                pointInfo.viewController.visual.PlayFire(this.values.firePercent);
            }
            else
            {
                // Stopped on every tick without fire and clamped at zero, so the timer never
                // carries a negative value into the next hit.
                pointInfo.viewController.visual.StopFire();
                this.values.fireTimer = 0f;
            }
        }

        /// <summary>
        /// Resets the attack window and the lost defender count, so RestoreLostUnits cannot give
        /// back units lost before the capture. Every point sharing the cave is caught together.
        /// </summary>
        public void Catch(Player newOwner)
        {
            this.attackTimer = 0f;
            this.lostDefenders = 0f;

            var battle = this.GetBattle();
            // A cave point hands over all points in the same cave at once, each running its own
            // OnCatch.
            if (this.pointInfo.cave != null)
            {
                var list = battle.gameplay.points;
                for (int i = 0; i < list.Count; ++i)
                {
                    var point = list[i];
                    if (point.cave != this.pointInfo.cave) continue;
                    point.baseModule.OnCatch(newOwner);
                }
            }
            else
            {
                this.OnCatch(newOwner);
            }
        }
        
        /// <summary>
        /// Applies a capture to this single point. The old owner loses the building's max units
        /// before the change of owner and the new owner gains them at the end, after any downgrade,
        /// so each side counts the building it really held. Morale, statistics, sounds, events and
        /// task notifications follow in between.
        /// </summary>
        public void OnCatch(Player newOwner)
        {
            var battle = this.GetBattle();
            var upgradeProhibitedTimeout = battle.parameters.buildings.pointRecatchLevelCooldown;

            this.values.firePercent = 1f;
            this.values.fireTimer = 0f;

            var oldOwner = this.GetOwner();

            // Taken from the building as it is now, before any downgrade below.
            oldOwner.SubtractMaxUnits(this.buildingInfo.parameters.maxValue);
            
            var castBuildingModificator = pointInfo.GetFirstOrDefaultModificator<PointsCastBuilding.Modificator>(null);
            if (castBuildingModificator != null)
            {
                castBuildingModificator.OnCaught(pointInfo);
            }

            var newOwnerStats = newOwner.stats;
            var maxPointsCount = newOwnerStats.Get(PlayerStatistic.Key.PointsCount);
            var newOwnerPointsCount = newOwner.GetPointsCount(this.pointInfo);
            newOwnerStats.Add(PlayerStatistic.Key.PointsCount, 1f);
            if (newOwnerPointsCount < maxPointsCount)
            {
                newOwnerStats.Set(PlayerStatistic.Key.LastPointsCountWhenEnemyPointCatched, newOwnerPointsCount);
            }

            this.SetOwner(newOwner);
            // Morale is taken from the building after SetOwner, and the catch reward depends on
            // whether the point was neutral or held by an enemy.
            oldOwner.SubtractMoralePoints(this.buildingInfo.parameters.moraleLostPoints);

            // Catching a neutral point pays moraleCatchNeutralPoints and catching an enemy point
            // pays moraleCatchEnemyPoints; the same amount goes into battle points.
            var grantedMorale = oldOwner == battle.players.neutral
                ? this.buildingInfo.parameters.moraleCatchNeutralPoints
                : this.buildingInfo.parameters.moraleCatchEnemyPoints;
            newOwner.AddMoralePoints(grantedMorale);
            newOwner.AddBattlePoints(grantedMorale);
            newOwnerStats.Add(PlayerStatistic.Key.PointsCatched, 1f);

            var oldOwnerStats = oldOwner.stats;
            oldOwnerStats.Add(PlayerStatistic.Key.PointsLost, 1f);
            oldOwnerStats.Substract(PlayerStatistic.Key.PointsCount, 1f);

            // A capture during a running engagement counts as a successful attack and a failed
            // defence, and the flag is cleared so CheckAttacks cannot also count a failure for it.
            var attackData = this.values.attackers[newOwner.index];
            if (attackData.isAttacking == true)
            {
                newOwner.stats.Add(PlayerStatistic.Key.AttackSuccessCount, 1f);
                oldOwner.stats.Add(PlayerStatistic.Key.DefenseFailCount, 1f);
                attackData.isAttacking = false;
            }

            oldOwner.OnPointDeactivated(this.buildingInfo, this.pointInfo.GetPosition());
            newOwner.OnPointActivated(this.buildingInfo, this.pointInfo.GetPosition());

            // Sounds are only for the local human player on each side.
            if (oldOwner.isLocalNotBot == true)
            {
                if (this.pointInfo.isDominationPoint == true)
                {
                    AudioManager.Play(newOwner.race.audioLostPointDomination);
                }

                if (this.buildingInfo.parameters.type == PointInfo.Type.Smithy)
                {
                    AudioManager.Play(AudioManager.StateKey.EventOurSmithyLost);
                    AudioManager.Play(newOwner.race.audioLostSmithy);
                }

                if (this.buildingInfo.parameters.type == PointInfo.Type.House)
                {
                    AudioManager.Play(newOwner.race.audioLostHouse);
                }

                if (this.buildingInfo.parameters.type == PointInfo.Type.Tower)
                {
                    AudioManager.Play(newOwner.race.audioLostTower);
                }
            }
            
            if (newOwner.isLocalNotBot == true)
            {
                if (this.buildingInfo.parameters.type == PointInfo.Type.Smithy)
                {
                    AudioManager.Play(AudioManager.StateKey.EventSmithyCaptured);
                    AudioManager.Play(newOwner.race.audioCatchSmithy);
                }

                if (this.buildingInfo.parameters.type == PointInfo.Type.House)
                {
                    AudioManager.Play(newOwner.race.audioCatchHouse);
                }

                if (this.buildingInfo.parameters.type == PointInfo.Type.Tower)
                {
                    AudioManager.Play(newOwner.race.audioCatchTower);
                }

                AudioManager.Play(AudioManager.StateKey.BuildingCatch);
            }
            
            // Raised with the old owner and before the upgrade is stopped, so listeners still see
            // any upgrade that was in progress.
            this.GetBattle().gameplay.onPointCatched.Invoke(oldOwner, this.pointInfo.viewController);
            
            // Any upgrade in progress is cancelled and marked as interrupted.
            this.StopUpgrade(true);
            
            // The building drops a step only when battle.time.IsPast reports that the recatch
            // cooldown has passed since the previous capture tick; a quick recapture keeps the
            // level.
            if (battle.time.IsPast(this.values.lastCatchTick, upgradeProhibitedTimeout) == true)
            {
                this.Downgrade();
            }
            
            // Added from the building after the possible downgrade.
            newOwner.AddMaxUnits(this.buildingInfo.parameters.maxValue);

            // Stored after the cooldown check, so the check above compares against the previous
            // capture.
            this.values.lastCatchTick = battle.GetTick();
            
            // Captured in a local so that the deferred task callback reports the building as it is
            // now, even if it changes before the delegate runs.
            var buildingInfo = this.buildingInfo;
            GetBattle().eventDelegate.AddDelegate(() =>
            {
                TasksManager.OnBuildingCatched(oldOwner, newOwner, buildingInfo);
            });
        }

        /// <summary>
        /// Cancels any running upgrade and moves the point one level up at once. The owner's max
        /// units swap from the old building's value to the new one's, and the owner gains the new
        /// building's upgrade morale and battle points.
        /// </summary>
        public void IncreaseLevel()
        {
            this.StopUpgrade(true);
            // Subtracted before the building changes, while values.buildingInfo is still the old
            // one.
            this.owner.SubtractMaxUnits(this.values.buildingInfo.parameters.maxValue);

            var nextLevelInfo = this.GetOwner().GetBuildingInfo(this.type, this.level + 1);
            this.SetBuildingInfo(nextLevelInfo);

            this.GetOwner().AddMoralePoints(this.buildingInfo.parameters.moraleUpgradePoints);
            this.GetOwner().AddBattlePoints(this.buildingInfo.parameters.moraleUpgradePoints);

            this.owner.AddMaxUnits(nextLevelInfo.parameters.maxValue);
        }

        /// <summary>
        /// Level 1 is the floor, and calling at level 1 leaves even a running upgrade untouched.
        /// Otherwise it mirrors IncreaseLevel without the morale reward.
        /// </summary>
        public void DecreaseLevel()
        {
            if (this.level == 1)
                return;

            this.StopUpgrade(true);
            this.owner.SubtractMaxUnits(this.values.buildingInfo.parameters.maxValue);

            var nextLevelInfo = this.GetOwner().GetBuildingInfo(this.type, this.level - 1);
            this.SetBuildingInfo(nextLevelInfo);
            
            this.owner.AddMaxUnits(nextLevelInfo.parameters.maxValue);
        }

        /// <summary>
        /// Looks in the owner's race building list, filtered by hero, skin and color, for the
        /// building whose parameters are the downgrade target. When none is found the point keeps
        /// its building.
        /// </summary>
        public void Downgrade()
        {
            var downgradeParameter = this.buildingInfo.parameters.GetDowngrade();
            var heroInfo = this.GetOwner().heroInfo;
            // FirstOrDefault means that only the first matching entry is used.
            var newBuilding = this.GetOwner().race.GetBuildingsList(heroInfo, this.GetOwner().skinIndex, this.GetOwner().info.color, x => AssetsInstanceMap.IsInstance(x.parameters, downgradeParameter)).FirstOrDefault();
            if (newBuilding != null)
            {
                this.owner.SubtractMaxUnits(downgradeParameter.maxValue);
                this.SetBuildingInfo(newBuilding);
                this.owner.AddMaxUnits(newBuilding.parameters.maxValue);
            }
        }

        public bool IsUpgrading()
        {
            return this.values.upgrading;
        }
        
        /// <summary>
        /// Answers whether a conversion action would change anything: ConvertToHouse on a House
        /// returns false. Every other action returns true.
        /// </summary>
        public bool CompareType(Database.Input.Action upgradeAction)
        {
            switch (upgradeAction)
            {
                case Database.Input.Action.ConvertToHouse:
                    {
                        return this.type != PointInfo.Type.House;
                    }
                case Database.Input.Action.ConvertToSmithy:
                    {
                        return this.type != PointInfo.Type.Smithy;
                    }
                case Database.Input.Action.ConvertToTower:
                    {
                        return this.type != PointInfo.Type.Tower;
                    }
            }

            return true;
        }

        public float GetUpgradingProgress()
        {
            return this.values.upgradingProgress;
        }

        /// <summary>
        /// When the owner has no building for the next level the lookup gives null and CanUpgradeTo
        /// returns false.
        /// </summary>
        public bool CanUpgradeToNextLevel()
        {
            var owner = this.GetOwner();
            var nextLevelInfo = owner.GetBuildingInfo(this.type, this.level + 1);
            
            return this.CanUpgradeTo(nextLevelInfo);
        }

        public bool CanUpgradeTo(BuildingInfo toInfo)
        {
            if (toInfo == null) 
                return false;
            
            var cost = toInfo.GetBuildingCost(this.pointInfo);
            return this.CanUpgradeTo(toInfo, cost);
        }

        /// <summary>
        /// Checks in order: no upgrade running, a current building, an owner with hero info, battle
        /// flags, the hero's upgrade list when requested, a cost and a time that are not negative,
        /// and a garrison large enough. With a cost of 30, a value of 29.5 fails.
        /// </summary>
        public bool CanUpgradeTo(BuildingInfo toInfo, int cost, bool checkInUpgradesList = true)
        {
            if (toInfo == null)
                return false;

            if (this.IsUpgrading() == true)
                return false;

            if (this.buildingInfo == null)
                return false;

            if (this.GetOwner() == null || this.GetOwner().heroInfo == null)
                return false;

            // Moving to the same type is a level upgrade, which only NoUpgrade blocks; the other
            // branches are conversions, each blocked by its own flag, and types without a flag are
            // not checked here.
            if (this.buildingInfo.parameters.type == toInfo.parameters.type)
            {
                if (this.GetBattle().ContainsFlag(BattleFlags.NoUpgrade) == true)
                    return false;
            }
            else if (toInfo.parameters.type == PointInfo.Type.House)
            {
                if (this.GetBattle().ContainsFlag(BattleFlags.NoConvertToHouse) == true)
                    return false;
            }
            else if (toInfo.parameters.type == PointInfo.Type.Tower)
            {
                if (this.GetBattle().ContainsFlag(BattleFlags.NoConvertToTower) == true)
                    return false;
            }
            else if (toInfo.parameters.type == PointInfo.Type.Smithy)
            {
                if (this.GetBattle().ContainsFlag(BattleFlags.NoConvertToSmithy) == true)
                    return false;
            }

            // Gift upgrades pass false here, so the list of the hero's allowed upgrades is skipped
            // for them.
            if (this.IsHeroUpdragable(toInfo, checkInUpgradesList) == false)
                return false;

            var needCount = cost;
            // Building time is divided by the owner's upgrade time coefficient, so a coefficient
            // of 2 halves a 10 s build to 5 s; the time only takes part in the negative check.
            var timeCost = toInfo.GetBuildingTime(this.pointInfo);
            var timeCoefficient = this.GetOwner().GetUpgradeTimeCoefficient();
            timeCost /= timeCoefficient;

            // A negative cost or time marks the target as not available.
            if (needCount < 0 || timeCost < 0.0f)
                return false;

            if (needCount > this.value)
                return false;

            return this.value >= cost;
        }

        /// <summary>
        /// The hero must exist; the upgrade list, taken from the current building's parameters, is
        /// checked only when asked.
        /// </summary>
        private bool IsHeroUpdragable(BuildingInfo toInfo, bool checkInUpgradesList)
        {
            var heroInfo = this.GetOwner().heroInfo;
            if (heroInfo == null)
            {
                return false;
            }

            if (checkInUpgradesList == true)
            {
                var paramsInfo = this.buildingInfo.parameters;
                var can = paramsInfo.CanUpgradeTo(toInfo.parameters, heroInfo);
                if (can == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the upgrade and then hands it to the point with its time and cost. Within one
        /// owner the normal cost and the upgrade list apply; for a different target owner the gift
        /// cost applies and the list is skipped. A true result means the request passed the checks
        /// and was handed on.
        /// </summary>
        public bool UpgradeTo(BuildingInfo toInfo, Player newOwner, bool useRPC = true)
        {
            if (toInfo == null)
                return false;

            //Затраты рассчитываются отдельно для захвата и отдельно для апгрейда
            var buildingCheck = true;
            var needCount = toInfo.GetBuildingCost(this.pointInfo);
            // A new owner different from the current one marks the upgrade as a gift.
            if (newOwner != this.GetOwner())
            {
                needCount = toInfo.GetBuildingGiftCost(this.pointInfo);
                buildingCheck = false;
            }


            if (this.CanUpgradeTo(toInfo, needCount, buildingCheck) == false)
                return false;

            var timeCost = toInfo.GetBuildingTime(this.pointInfo);

            this.pointInfo.Upgrade(toInfo, newOwner, timeCost, needCount, useRPC);
            //бесплатная конвертация
            var modificator = this.pointInfo.GetFirstOrDefaultModificator<PointsFastConvert.Modificator>(null);
            // A fast convert modifier on the point is deactivated by the upgrade that uses it.
            modificator?.skillElement.Deactivate(modificator);
            return true;
        }

        /// <summary>
        /// Starts an upgrade. Nothing happens while a cast building modifier is on the point,
        /// unless ignoreCastSkills is set. The cost used for the check is computed here, while the
        /// amount deducted is the needCount that was passed in. A time of zero or less finishes the
        /// upgrade within this same call.
        /// </summary>
        public void Upgrade_INTERNAL(BuildingInfo buildingInfo, Player newOwner, int needCount, float time, bool forced = false, bool ignoreMorale = false, bool ignoreCastSkills = false)
        {
            // A running building cast blocks every upgrade that does not explicitly ignore it.
            if (ignoreCastSkills == false && this.pointInfo.HasAnyModificator<PointsCastBuilding.Modificator>(null))
                return;

            var buildingCheck = true;
            var toCount = buildingInfo.GetBuildingCost(this.pointInfo);
            if (newOwner != this.GetOwner())
            {
                toCount = buildingInfo.GetBuildingGiftCost(this.pointInfo);
                buildingCheck = false;
            }

            // forced skips all checks of CanUpgradeTo, including the one against an upgrade
            // already running.
            if (forced == false &&
                this.CanUpgradeTo(buildingInfo, toCount, buildingCheck) == false)
            {
                return;
            }

            this.pointInfo.viewController.instantDespawnOnChangeView = false;

            var owner = this.GetOwner();
            // The cost leaves both the owner's unit total and this garrison, and the fire baseline
            // is rescaled so the fire percent stays the same.
            owner.SubtractUnits(needCount);
            this.value -= needCount;
            this.RecalcStartAttackValue();
            this.values.upgrading = true;
            this.values.isUpgradeEffectShown = true;
            this.values.upgradingProgress = 0;
            this.values.upgradingTime = time;
            this.values.upgradeResult = buildingInfo;
            this.values.upgradeResultOwner = newOwner;
            this.values.ignoreMoraleForUpgrade = ignoreMorale;

            this.pointInfo.viewController.OnStartUpgrade(needCount);
            this.onUpgradingBegin.Invoke(this.owner, this.pointInfo);
            this.GetBattle().gameplay.onPointUpgradeBegin.Invoke(this.pointInfo.viewController);

            if (newOwner.isLocalNotBot == true)
            {
                AudioManager.Play(newOwner.race.audioPointUpgradeBegin);
                AudioManager.Play(AudioManager.StateKey.BuildingUpgradeBegin);
            }

            this.GetBattle().gameplay.onPointConvertBegin.Invoke(this.pointInfo.viewController, this.type, this.values.upgradeResult.parameters.type);

            // An instant upgrade completes right away through a zero step of UpdateUpgrade.
            if (this.values.upgradingTime <= 0f)
            {
                this.UpdateUpgrade(0f);
            }
        }

        /// <summary>
        /// Advances a running upgrade and finishes it once progress reaches 1. Completion moves max
        /// units from the old building to the new one, transfers the point to the result owner if
        /// needed, counts the conversion, sets the result building and pays upgrade morale unless
        /// that was turned off for this upgrade.
        /// </summary>
        private void UpdateUpgrade(float deltaTime)
        {
            if (this.values.upgrading == true)
            {
                if (this.values.upgradingTime <= 0f)
                {
                    this.values.upgradingProgress = 1;
                }
                else
                {
                    // Progress is a fraction of the total time: a 10 s upgrade with 0.5 s steps
                    // gains 0.05 per tick and finishes after 20 ticks.
                    this.values.upgradingProgress += (deltaTime / this.values.upgradingTime);
                }

                if (this.values.isUpgradeEffectShown == true)
                {
                    // The effect ends early when the time left is at most half of
                    // pointUpgradeStopTime: at progress 0.9 of 10 s, 1 s is left, which stops it
                    // when that setting is 2.
                    var remainingUpgradeTime = this.values.upgradingTime * (1 - this.values.upgradingProgress);
                    if (remainingUpgradeTime <= GetBattle().parameters.effects.pointUpgradeStopTime / 2f)
                    {
                        this.StopUpgradeEffect();
                    }
                }
                
                this.onUpgradingProgress.Invoke(this.pointInfo, this.values.upgradingProgress);

                // Progress can go past 1 in the last step; any value of 1 or more completes the
                // upgrade.
                if (this.values.upgradingProgress >= 1f)
                {
                    var newOwner = this.values.upgradeResultOwner;
                    var oldOwner = this.GetOwner();
                    oldOwner.SubtractMaxUnits(this.values.buildingInfo.parameters.maxValue);

                    if (newOwner.isLocalNotBot == true)
                    {
                        AudioManager.Play(newOwner.race.audioPointUpgradeEnd);
                        AudioManager.Play(AudioManager.StateKey.BuildingUpgradeEnd);
                    }

                    // Ownership changes only for a gift upgrade; otherwise the owner stays.
                    if (oldOwner != newOwner)
                    {
                        this.SetOwner(newOwner);
                    }

                    this.GetBattle().gameplay.onPointConvertEnd.Invoke(this.pointInfo.viewController, this.type, this.values.upgradeResult.parameters.type);

                    this.GetOwner().stats.Add(PlayerStatistic.Key.PointsConverted, 1f);
                    // The type is compared before SetBuildingInfo below, so this tells a level
                    // upgrade from a conversion.
                    if (this.type == this.values.upgradeResult.parameters.type)
                    {
                        this.GetOwner().stats.Add(PlayerStatistic.Key.PointsUpgraded, 1f);
                    }
                    else
                    {
                        switch (this.values.upgradeResult.parameters.type)
                        {
                            case PointInfo.Type.House: this.GetOwner().stats.Add(PlayerStatistic.Key.PointsConvertedToHouse, 1f); break;
                            case PointInfo.Type.Tower: this.GetOwner().stats.Add(PlayerStatistic.Key.PointsConvertedToTower, 1f); break;
                            case PointInfo.Type.Smithy: this.GetOwner().stats.Add(PlayerStatistic.Key.PointsConvertedToSmithy, 1f); break;
                            case PointInfo.Type.Special1: this.GetOwner().stats.Add(PlayerStatistic.Key.PointsConvertedToSpecial1, 1f); break;
                        }
                    }

                    // Captured before the building changes, so the deferred task callback receives
                    // both the old and the new building.
                    var fromBuildingInfo = this.buildingInfo;
                    var toBuildingInfo = this.values.upgradeResult;
                    GetBattle().eventDelegate.AddDelegate(() =>
                    {
                        TasksManager.OnBuildingConverted(newOwner, fromBuildingInfo, toBuildingInfo);
                    });

                    this.SetBuildingInfo(this.values.upgradeResult);
                    newOwner.AddMaxUnits(this.values.buildingInfo.parameters.maxValue);
                    if (this.values.ignoreMoraleForUpgrade == false)
                    {
                        this.GetOwner().AddMoralePoints(this.buildingInfo.parameters.moraleUpgradePoints);
                        this.GetOwner().AddBattlePoints(this.buildingInfo.parameters.moraleUpgradePoints);
                    }

                    // Cleared here so that the next upgrade does not inherit the setting.
                    this.values.ignoreMoraleForUpgrade = false;
                    this.StopUpgrade(false);
                }
            }
        }

        /// <summary>
        /// Idempotent: the view is told only once per upgrade, whether the effect ended early in
        /// UpdateUpgrade or later.
        /// </summary>
        public void StopUpgradeEffect()
        {
            if (this.values.isUpgradeEffectShown == false)
                return;

            this.pointInfo.viewController.OnStopUpgradeEffect(false);
            this.values.isUpgradeEffectShown = false;
        }

        /// <summary>
        /// Clears the running flag and raises both end events whether or not an upgrade was
        /// running; interrupted is true for cancellations and false when an upgrade completed.
        /// </summary>
        public void StopUpgrade(bool interrupted)
        {
            this.values.upgrading = false;
            pointInfo.viewController.OnStopUpgrade();
            onUpgradingEnd.Invoke(owner, pointInfo);
            this.GetBattle().gameplay.onPointUpgradeEnd.Invoke(this.pointInfo.viewController, interrupted);
        }
        
        public class OnTypeChangedEvent : ME.Events.SimpleEvent<PointInfo, PointInfo.Type> { }
        public class OnChangedEvent : ME.Events.SimpleEvent<Player, PointInfo> { }
        public class OnChangedProgressEvent : ME.Events.SimpleEvent<PointInfo, float> { }

        /// <summary>
        /// Kept on the module, not in Values, so it is not part of the state that CopyFrom copies
        /// or a restore replaces.
        /// </summary>
        private float startAttackValue
        {
            get { return this._startAttackValue; }
            set { this._startAttackValue = value; }
        }

        [NonSerialized] private float _startAttackValue;

        /// <summary>
        /// Sets the baseline that firePercent is measured against. A point that is already burning
        /// keeps the larger of the current garrison and the earlier baseline; otherwise the current
        /// garrison becomes the baseline.
        /// </summary>
        public void OnStartAttack(int groupId)
        {
            if (this.values.fireTimer > 0f)
            {
                this.startAttackValue = Mathf.Max(this.value, this.startAttackValue);
            }
            else
            {
                this.startAttackValue = this.value;
            }    
        }

        public void OnEndAttack(int groupId)
        {
        }

        /// <summary>
        /// Removes units from the garrison outside combat and spawns soul effects for them.
        /// </summary>
        public void KillUnits(Player attacker, Player defender, int count, bool silentKill = false, PlayerStatistic.Key reason = PlayerStatistic.Key.UnitsDeadBySkills)
        {
            // Clamped to the whole units present: a request of 5 on a value of 3.7 kills 3, and no
            // request can go negative.
            count = Mathf.Clamp(count, 0, (int)this.value);
            if (count <= 0) 
                return;

            this.value -= count;

            var radius = this.GetSoulsRadius();
            var offset = this.GetPosition() + this.GetSoulsOffset();
            var battle = this.GetBattle();
            var radiusScale = this.GetSoulsRadiusScale();
            // The trigger is only added to, never cleared here, and is not set while restoring
            // asynchronously, so a restore plays no attack effects.
            if (Battle.current.isRestoringByAsync == false)
                this.attackTrigger |= silentKill == false;
            
            defender.OnUnitLost(count, reason, silentKill == false);

            // Integer halving with a floor of one: 3 kills give 1 soul, and 1 kill gives 0, which
            // is raised to 1.
            count /= 2;
            count = Mathf.Max(1, count);

            for (int i = 0; i < count; ++i)
            {
                battle.deaths.RegisterBuildingSoul(offset + Random.InsideUnitCircle(this.randomGenerator) * radius * radiusScale,
                                                        defender);
            }

            defender.stats.Add(reason, count);
        }

        /// <summary>
        /// Applies the results of one attack: the fire effect, morale, unit losses, soul effects
        /// and statistics. value is the garrison after the hit and startAttackValue is the baseline
        /// for the fire percent.
        /// </summary>
        private void AttackResult_INTERNAL(float value, float startAttackValue, Player defender, Player attacker, float attackerLost, float defenderLost, ModificatorBase sourceModificator)
        {
            defender.AddLastActionBuilding(this.pointInfo.index);
            
            // The start sound plays only when the point was not burning before this hit and no
            // asynchronous restore is running.
            if (this.values.fireTimer <= 0f)
            {
                if (Battle.current == null || Battle.current.isRestoringByAsync == false)
                    AudioManager.Play(defender.race.audioPointFireStart);
            }

            // Both sides are floored at 1, so a wiped garrison against a baseline of 20 burns at
            // 1/20 = 0.05 rather than 0, and a baseline of zero cannot divide by zero.
            value = Mathf.Max(value, 1f);
            startAttackValue = Mathf.Max(startAttackValue, 1f);

            var percent = value / startAttackValue;
            this.values.firePercent = percent;

            var battlePoints = Battle.current.parameters.buildings;
            // Each hit restarts the fire timer at its full duration.
            this.values.fireTimer = battlePoints.fireDuration;

            var coefficient = this.GetBattle().parameters.morale.unitsToPointsCoefficient;
            var battle = this.GetBattle();

            // The defender gains attackerLost times the units-to-points coefficient and the
            // attacker loses the same amount, so 10 lost attackers at a coefficient of 0.5 move 5
            // points.
            var defenderBuildingMoralePoints = attackerLost * coefficient;
            var defenderTotalMorale = defenderBuildingMoralePoints;

            defender.AddMoralePoints(defenderTotalMorale);
            defender.AddBattlePoints(defenderBuildingMoralePoints);

            attacker.SubtractMoralePoints(attackerLost * coefficient);

            var radius = this.GetSoulsRadius();
            var offset = this.GetPosition() + this.GetSoulsOffset();

            // Losses turn into souls at a fixed divider: 7 lost attackers with a divider of 2 give
            // 3.5, so 3 souls spawn and 0.5 carries into the next attack.
            this.lostAttackerSouls += attackerLost / battlePoints.attackerSouldDevider;
            this.lostDefenderSouls += defenderLost / battlePoints.defenderSouldDevider;

            attacker.OnUnitLost(attackerLost, PlayerStatistic.Key.UnitsDeadByAttack, true);
            defender.OnUnitLost(defenderLost, PlayerStatistic.Key.UnitsDeadByDefense, true);

            for (int i = 0; i < this.pointInfo.modificators.Count; ++i)
            {
                var modificator = this.pointInfo.modificators[i];
                modificator.OnUnitsLost(attackerLost, PlayerStatistic.Key.UnitsDeadByAttack);
                modificator.OnUnitsLost(defenderLost, PlayerStatistic.Key.UnitsDeadByDefense);
            }

            var radiusScale = this.GetSoulsRadiusScale();

            var gy = battle.gameplay.graveyard;
            // Souls go to the graveyard when one exists and accepts them; otherwise the battle's
            // death registry takes them.
            for (int i = 0; i < (int)this.lostAttackerSouls; ++i)
            {
                var pos = offset + Random.InsideUnitCircle(this.randomGenerator) * radius * radiusScale;
                
                // For defender souls the attacker is passed first, since the graveyard is called
                // with the attacker as well as the owner of the soul.
                if (gy == null ||
                    gy.graveyardModule.RegisterBuildingSoul(pos, attacker, attacker) == false)
                {
                    battle.deaths.RegisterBuildingSoul(pos, attacker);
                }
            }

            for (int i = 0; i < (int)this.lostDefenderSouls; ++i)
            {
                var pos = offset + Random.InsideUnitCircle(this.randomGenerator) * radius * radiusScale;
                if (gy == null ||
                    gy.graveyardModule.RegisterBuildingSoul(pos, attacker, defender) == false)
                {
                    battle.deaths.RegisterBuildingSoul(pos, defender);
                }
            }

            // Only the whole part was spawned, so that part is removed and the fraction stays.
            this.lostAttackerSouls -= (int)this.lostAttackerSouls;
            this.lostDefenderSouls -= (int)this.lostDefenderSouls;

            // Damage from a modifier counts as a skill kill and only defender losses are recorded;
            // direct attacks record both sides.
            if (sourceModificator == null)
            {
                attacker.stats.Add(PlayerStatistic.Key.UnitsDeadByAttack, attackerLost);
                defender.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerDefense, attackerLost);

                attacker.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerAttack, defenderLost);
                defender.stats.Add(PlayerStatistic.Key.UnitsDeadByDefense, defenderLost);
            }
            else
            {
                attacker.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerSkills, defenderLost);
                defender.stats.Add(PlayerStatistic.Key.UnitsDeadBySkills, defenderLost);
            }
        }

        /// <summary>
        /// Builds the defence multiplier from three factors: the owner's shield, the point's own
        /// defence and the flying tower value. The result is then pulled toward 1 by the suppress
        /// value, clamped to 0..1. A product of 2 with suppress 0.25 gives 2 + (1 − 2) × 0.25 =
        /// 1.75, and suppress 1 always gives exactly 1.
        /// </summary>
        public float GetFullDefenseCoefficient(PointsSabotage.Modificator sabotage = null)
        {
            // A neutral owner adds no shield of its own.
            var ownerShield = this.owner.info.isNeutral == false
                          ? this.owner.GetShieldCoefficient(sabotage, this.additionalSmithyLevel) * this.owner.pointsDefenseCoefficient
                          : 1f;

            var personalCoefficient = this.personalDefenceValue;
            // A sabotage that ignores building shields removes only the building's shield
            // coefficient; the personal value still applies.
            if (sabotage == null || sabotage.ignoreBuildingShield == false)
            {
                personalCoefficient *= this.buildingInfo.parameters.shieldCoefficient;
            }

            var flyingTowerCoefficient = this.flyingTowerDefenseCoefficient;
            
            var defenseCoefficient = ownerShield * personalCoefficient * flyingTowerCoefficient;
            
            var suppress = this.suppressDefenseCoefficient;
            suppress = Mathf.Clamp01(suppress);

            // Lerp toward 1 cancels the bonus of strong defences and also the penalty of weak
            // ones.
            defenseCoefficient = Mathf.Lerp(defenseCoefficient, 1f, suppress);

            return defenseCoefficient;
        }

        /// <summary>
        /// Computes the same multiplier as above for a given morale value, using the owner's shield
        /// percent for that morale. It has no sabotage case, so the building shield always applies.
        /// </summary>
        public float GetFullDefenseCoefficientForMorale(float morale)
        {
            var ownerShield = this.owner.info.isNeutral == false
                          ? this.owner.GetShieldPercent(morale, this.additionalSmithyLevel) * this.owner.pointsDefenseCoefficient
                          : 1f;

            var personalCoefficient = this.buildingInfo.parameters.shieldCoefficient * this.personalDefenceValue;
            
            var flyingTowerCoefficient = this.flyingTowerDefenseCoefficient;

            var defenseCoefficient = ownerShield * personalCoefficient * flyingTowerCoefficient;

            var suppress = this.suppressDefenseCoefficient;
            suppress = Mathf.Clamp01(suppress);

            defenseCoefficient = Mathf.Lerp(defenseCoefficient, 1f, suppress);

            return defenseCoefficient;
        }

        /// <summary>
        /// Fights count attackers against the garrison and returns true only when the garrison is
        /// wiped out. The attack-to-defence ratio turns units into losses. Example: a garrison of
        /// 12 with attack 1.5 against defence 3 gives a ratio of 0.5, so 24 attackers are needed.
        /// 30 attackers kill 12 defenders, lose 24 and leave remCount 6; 10 attackers kill 5 and
        /// leave 7.
        /// </summary>
        public bool Attack(float count, Player attacker, float unitAttackCoefficient, out float remCount, ModificatorBase sourceModificator, bool ignorePlayerDamage)
        {
            var zero = false;
            remCount = 0;

            if (Battle.current.isRestoringByAsync == false)
                this.attackTrigger = true;
            var sabotageModificator = sourceModificator as PointsSabotage.Modificator;
            var playerCoefficient = ignorePlayerDamage ? 1f : attacker.GetDamageCoefficient();
            // A sabotage attack ignores the player and unit coefficients and attacks at strength
            // 1.
            var totalAttack = sabotageModificator == null
                ? playerCoefficient * unitAttackCoefficient
                : 1f;
            var totalDefence = this.GetFullDefenseCoefficient(sabotageModificator);

            // The ratio is defender losses per attacker.
            var attackDevide = totalAttack / totalDefence;

            var remainingCount = count;

            float defenderLost = 0f;
            // On an invulnerable point nothing is taken from the garrison, every attacker counts
            // as lost and the attack never captures.
            var invulnerability = this.pointInfo.ContainsModificator<PointsInvulnerability.Modificator>(null);
            if (invulnerability == false)
            {
                // count2 is the number of attackers needed to wipe out the whole garrison.
                var count2 = this.value / attackDevide;
                if (count > count2)
                {
                    defenderLost = this.value;
                    remCount = count - count2;
                    remainingCount = count2;
                    this.value = 0;
                    zero = true;
                }
                else
                {
                    defenderLost = count * attackDevide;
                    this.value -= defenderLost;
                }

                // Losses within one second of the last hit add up, so RestoreLostUnits can give
                // back a whole series of hits; a new hit after the window starts a new total.
                if (this.attackTimer <= 0f)
                {
                    this.lostDefenders = defenderLost;
                }
                else
                {
                    this.lostDefenders += defenderLost;
                }

                this.attackTimer = 1f;
            }

            // Damage from a modifier costs the attacker no units and does not start an engagement
            // for statistics.
            if (sourceModificator != null)
            {
                remainingCount = 0;
            }
            else
            {
                this.AddAttacker(attacker);
            }

            var startAttackValue = this.startAttackValue;
            this.AttackResult_INTERNAL(this.value, startAttackValue, this.GetOwner(), attacker, remainingCount, defenderLost, sourceModificator);
            return zero; 
        }

        public override void OnRestart()
        {
            base.OnRestart();

            this.pointInfo.viewController.visual.OnRestart();
        }

        /// <summary>
        /// Runs down the one second window that Attack opens; RestoreLostUnits and Catch also end
        /// it by setting it to zero.
        /// </summary>
        private void UpdateAttackTimer(float deltaTime)
        {
            if (this.attackTimer <= 0f)
                return;

            this.attackTimer -= deltaTime;
        }

        /// <summary>
        /// Gives back a share of the recently lost defenders on a 0 to 100 scale: 20 lost at
        /// percent 25 adds 5. The total and the window are then cleared, so the same losses cannot
        /// be restored twice.
        /// </summary>
        public void RestoreLostUnits(float percent)
        {
            this.value += (this.lostDefenders * percent / 100f);
            this.attackTimer = 0f;
            this.lostDefenders = 0f;
        }
    }
}
