/*
 * Holds the simulation state and rendering of one unit that walks a route spline between points.
 * All per-unit gameplay state lives in a nested Values object, which can be copied wholesale, and
 * Unit exposes it through wrapper properties; sprite and effect rects are separate caches that
 * SetupSprites, ChangeOwnerTo and AddHalo rebuild from the owner's data. Each tick Move advances
 * the distance along the route, applies freeze, stun, magnet, gravity, throw-back, wind and
 * short-way jumps, then computes position, zone, tower detection and alpha, and PrepareVisual
 * decides visibility and animation. Update then calls UpdateVisual to push the unit, weapon,
 * effect and shadow sprites to the module renderer and adds the unit's fog-of-war vision. Move
 * must therefore run before UpdateVisual in a tick, because Move clears isVisualReady and only
 * PrepareVisual sets it again.
 */
using System;
using System.Collections.Generic;
using ME;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Map;
using MW2.Extensions;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Environment;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Routes;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine;
using Rect = MW2.SpriteRender.Utilities.Rect;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Modules.Units {
/// <summary>
/// The state is split in two parts. Values holds what defines the unit in the simulation. The Rect
/// arrays and cached sizes below are derived from the owner and the battle parameters, so after
/// Values is replaced they have to be rebuilt through SetupSprites.
/// </summary>
public class Unit : IntrusiveList<Unit>.Item, MW2.Database.Skills.IModifiable {
    /// <summary>
    /// Plain state record for one unit. Every boolean is packed into unitFlags, so copying that
    /// single field in CopyFrom carries all the flag properties along with it.
    /// </summary>
    public class Values : IntrusiveList<Values>.Item {
        /// <summary>
        /// Each named flag occupies one bit, from bit 1 to bit 10; bit 0 is not assigned to any
        /// name. Each boolean property below reads and writes exactly one of these bits.
        /// </summary>
        [Flags]
        public enum UnitFlags : int {
            None = 0,
            Direction = 1 << 1,
            Targeted = 1 << 2,
            IsDetectedByEnemyTower = 1 << 3,
            NeedDowngrade = 1 << 4,
            NeedUpgrade = 1 << 5,
            Upgrading = 1 << 6,
            IsInBlindSpot = 1 << 7,
            ShowTarget = 1 << 8,
            IsDisarmed = 1 << 9,
            SkillSpecialFlag = 1 << 10,
        }

        public UnitFlags unitFlags;
        public int uniqueId;

        /// <summary>
        /// Sets or clears every bit in the mask together, so passing a combined mask changes all
        /// the named flags at once.
        /// </summary>
        private void SetFlag(UnitFlags flags, bool value) {
            if (value) {
                unitFlags |= flags;
            } else {
                unitFlags &= ~flags;
            }
        }

        /// <summary>
        /// Returns true when any bit of the mask is set, not only when all of them are. For
        /// example, GetFlags(Targeted | Upgrading) is true when only Targeted is set.
        /// </summary>
        public bool GetFlags(UnitFlags flags) {
            return (unitFlags & flags) != 0;
        }

        public bool direction {
            set { SetFlag(UnitFlags.Direction, value); }
            get { return GetFlags(UnitFlags.Direction); }
        }

        public bool targeted {
            set { SetFlag(UnitFlags.Targeted, value); }
            get { return GetFlags(UnitFlags.Targeted); }
        }

        public bool isDetectedByEnemyTower {
            set { SetFlag(UnitFlags.IsDetectedByEnemyTower, value); }
            get { return GetFlags(UnitFlags.IsDetectedByEnemyTower); }
        }

        public bool needDowngrade {
            set { SetFlag(UnitFlags.NeedDowngrade, value); }
            get { return GetFlags(UnitFlags.NeedDowngrade); }
        }

        public bool needUpgrade {
            set { SetFlag(UnitFlags.NeedUpgrade, value); }
            get { return GetFlags(UnitFlags.NeedUpgrade); }
        }

        public bool upgrading {
            set { SetFlag(UnitFlags.Upgrading, value); }
            get { return GetFlags(UnitFlags.Upgrading); }
        }

        public bool isInBlindSpot {
            set { SetFlag(UnitFlags.IsInBlindSpot, value); }
            get { return GetFlags(UnitFlags.IsInBlindSpot); }
        }

        public bool showTarget {
            set { SetFlag(UnitFlags.ShowTarget, value); }
            get { return GetFlags(UnitFlags.ShowTarget); }
        }

        public bool isDisarmed {
            set { SetFlag(UnitFlags.IsDisarmed, value); }
            get { return GetFlags(UnitFlags.IsDisarmed); }
        }

        public bool skillSpecialFlag {
            set { SetFlag(UnitFlags.SkillSpecialFlag, value); }
            get { return GetFlags(UnitFlags.SkillSpecialFlag); }
        }

        /// <summary>
        /// The speed-related coefficients start at 1 because Move multiplies or divides the speed
        /// by them, so 1 leaves the speed unchanged. scaleFactor multiplies both sprite sizes in
        /// Draw_INTERNAL.
        /// </summary>
        public float attackCoefficient = 1;
        public float speedCoefficient = 1;
        public float areaSpeedCoefficient = 1;
        public float freezeTimer;
        public int lastReverseSkillId = -1;
        public float scaleFactor = 1;
        public float invisibleTimer = -1;
        public int betrayalGardenSkillId = -1;
        public float skillSlowdownCoefficient = 1;
        public Vector2 position;
        public Vector2 prevPosition;
        public MW2.Database.EnergySkills.SkillItem plagueSkillItem;
        public Routes.Module.Route route;
        public short splineIndex;
        public float currentDistance;
        public sbyte weapon;
        public sbyte newWeapon;
        public sbyte actualAdditionalSmithyLevel;
        public sbyte additionalSmithyLevel;
        public float animationTimer;
        public float downgradeTimer;
        public float routeLength;
        public Player originOwner;
        public int positiveSkillsCount;
        public int negativeSkillsCount;
        public Map.ZoneType zone;
        public float zoneSlowdownCoefficient = 1;
        public float blindSpotSpeedCoefficient = 1;
        public UnitsInvisibility invisibilitySkill;
        public PointsShortWay shortWay;
        public Toad boss;
        public Magnet.MagnetInfo magnetInfo;
        public UnitsThrowBack throwBackSkill;
        public UnitsSacrifice sacrificerSkill;
        public UnitsGravity gravitySkill;
        public float specialSkillTimer;
        public UnitsCharge chargeInfo;
        public float shootTimer;
        public long spawnTick;
        public SkillModificatorInfoBase killerSkill;

        /// <summary>
        /// One effect type per offset slot. UpdateVisual draws slot 0 below the unit and slot 2
        /// above it, or slot 1 when slot 2 is None.
        /// </summary>
        public MW2.Database.SkillEffectInfo.EffectType[] skillEffect =
            new SkillEffectInfo.EffectType[SkillEffectInfo.OffsetsCount];

        public UnitsKillAura killAura;
        public float killAuraTimer;
        public float killAuraCollisionCheckCooldown;
        public float sandStormTimer;
        public float unitGravityTimer;

        public Values() {}

        /// <summary>
        /// Copies every field from the source, including the packed flags. skillEffect is copied
        /// element by element into this object's own array, so the two arrays stay separate; the
        /// source array must be at least as long as this one. magnetInfo goes through
        /// MagnetInfo.CopyFrom instead of a plain assignment.
        /// </summary>
        public void CopyFrom(Values values) {
            uniqueId = values.uniqueId;
            attackCoefficient = values.attackCoefficient;
            speedCoefficient = values.speedCoefficient;
            areaSpeedCoefficient = values.areaSpeedCoefficient;
            freezeTimer = values.freezeTimer;
            lastReverseSkillId = values.lastReverseSkillId;
            scaleFactor = values.scaleFactor;
            position = values.position;
            prevPosition = values.prevPosition;
            plagueSkillItem = values.plagueSkillItem;
            route = values.route;
            splineIndex = values.splineIndex;
            currentDistance = values.currentDistance;
            invisibleTimer = values.invisibleTimer;
            invisibilitySkill = values.invisibilitySkill;
            weapon = values.weapon;
            newWeapon = values.newWeapon;
            actualAdditionalSmithyLevel = values.actualAdditionalSmithyLevel;
            additionalSmithyLevel = values.additionalSmithyLevel;
            animationTimer = values.animationTimer;
            downgradeTimer = values.downgradeTimer;
            routeLength = values.routeLength;
            originOwner = values.originOwner;
            betrayalGardenSkillId = values.betrayalGardenSkillId;
            skillSlowdownCoefficient = values.skillSlowdownCoefficient;
            positiveSkillsCount = values.positiveSkillsCount;
            negativeSkillsCount = values.negativeSkillsCount;
            zone = values.zone;
            zoneSlowdownCoefficient = values.zoneSlowdownCoefficient;
            blindSpotSpeedCoefficient = values.blindSpotSpeedCoefficient;
            boss = values.boss;
            chargeInfo = values.chargeInfo;
            shootTimer = values.shootTimer;
            spawnTick = values.spawnTick;
            throwBackSkill = values.throwBackSkill;
            sacrificerSkill = values.sacrificerSkill;
            gravitySkill = values.gravitySkill;
            specialSkillTimer = values.specialSkillTimer;
            shortWay = values.shortWay;
            unitFlags = values.unitFlags;
            killerSkill = values.killerSkill;
            sandStormTimer = values.sandStormTimer;
            unitGravityTimer = values.unitGravityTimer;
            killAura = values.killAura;
            killAuraTimer = values.killAuraTimer;
            killAuraCollisionCheckCooldown = values.killAuraCollisionCheckCooldown;

            for (int i = 0; i < skillEffect.Length; i++) {
                skillEffect[i] = values.skillEffect[i];
            }
            Magnet.MagnetInfo.CopyFrom(ref magnetInfo, values.magnetInfo);
        }

        /// <summary>
        /// Releases the magnet state through the same MoveFrom helper that the Unit.magnetInfo
        /// setter uses, by moving null into it.
        /// </summary>
        public void OnDeallocate() {
            Magnet.MagnetInfo.MoveFrom(ref magnetInfo, null);
        }
    }

    /// <summary>
    /// The layers drawn for a unit, passed to Draw_INTERNAL for each draw call.
    /// </summary>
    public enum SpriteShifts : uint {
        Unit,
        Weapon,
        Shadow,
        BottomEffect,
        TopEffect,
    }

    /// <summary>
    /// Counts the enum members through reflection once, when the class is initialized; with the
    /// five members above this is 5.
    /// </summary>
    public static readonly ushort spriteShiftsCount = (ushort)((SpriteShifts[])Enum.GetValues(typeof(SpriteShifts))).Length;

    public int uniqueId {
        get { return values.uniqueId; }
        set { values.uniqueId = value; }
    }

    /// <summary>
    /// Every wrapper property reads and writes through this object, so it must be assigned before
    /// any of them is used. The spawning Init overload resets the existing Values in place and does
    /// not allocate a new one.
    /// </summary>
    public Values values;
    public UnitGroup group { get; private set; }
    /// <summary>
    /// Unit-wide sizes and take-off settings, copied from the battle parameters in SetupSprites.
    /// </summary>
    private float unitSize;
    private float flySize;
    private float weaponSize;
    private float flyHeight;
    private AnimationCurve takeOffCurve;
    private float takeOffDistance;
    /// <summary>
    /// Remaining distance divided by GetSpeed. For example, routeLength 100, currentDistance 40 and
    /// speed 20 give 3 seconds. While the unit is frozen GetSpeed returns 0, so float division
    /// gives positive infinity.
    /// </summary>
    public float timeToPoint => distanceToPoint / GetSpeed();
    public float distanceToPoint => routeLength - currentDistance;
    /// <summary>
    /// Effect rects cached per offset slot: one set for ground units and one set for each of the
    /// two flying frames. AddHalo fills them, and UpdateVisual indexes them by orientation.
    /// </summary>
    private readonly Rect[][] skillEffectRects = new Rect[SkillEffectInfo.OffsetsCount][];

    private readonly Rect[][] skillFlyEffectRects1 =
        new Rect[SkillEffectInfo.OffsetsCount][];

    private readonly Rect[][] skillFlyEffectRects2 =
        new Rect[SkillEffectInfo.OffsetsCount][];

    /// <summary>
    /// Per-orientation sprite sets for the current owner, refilled by ChangeOwnerTo.
    /// </summary>
    private Rect[] unitSpritesDowngrading;
    private Rect[] unitSprites;
    private Rect[] unitShadows;
    private Rect[] fly1Sprites;
    private Rect[] fly2Sprites;
    private Rect[] unitWeapons;
    /// <summary>
    /// A depth nudge of +0.01 or -0.01 per orientation. UpdateVisual adds it to the weapon's z
    /// value.
    /// </summary>
    private float[] unitWeaponsOrder;
    private Vector2[] unitWeaponsOffset;

    // range 0 to 1
    private float progress;

    [NonSerialized]
    [HideInInspector]
    private Module module;

    /// <summary>
    /// UnitInfo of the owner, taken in ChangeOwnerTo. It supplies the animations, the fog-of-war
    /// range and the downgrade hold duration, so it must be set before Update, PrepareVisual or
    /// Downgrade run.
    /// </summary>
    private UnitInfo info;

    /// <summary>
    /// Registers the instance with WeakReferenceInfo.
    /// </summary>
    public Unit() {
        WeakReferenceInfo.Register(this);
    }

    public Unit(Module module, ushort index, ushort id) : this() {
        this.module = module;
        
        WeakReferenceInfo.Register(this);
        SetupSprites();
    }

    /// <summary>
    /// Restore form of Init. It adopts the given Values when one is passed and otherwise keeps the
    /// current one. It then rebuilds the render caches, because those are not part of Values.
    /// </summary>
    public void Init(Module module, UnitGroup group, Values values = null) {
        this.module = module;
        this.group = group;
        if (values != null) {
            this.values = values;
        }
        SetupSprites();
    }

    /// <summary>
    /// Spawn form of Init. It resets the per-life fields of the existing Values so a reused unit
    /// does not carry over skills, timers or halos. The group is assigned first because owner,
    /// originOwner and the weapon lookup all read through it.
    /// </summary>
    public void Init(Module module, UnitGroup group, Routes.Module.Route route, short splineIndex, bool direction,
                     Player owner, float distance = 0) {
        this.module = module;
        unitFlags = Values.UnitFlags.None;
        this.group = group;
        // owner is derived from the group that was just assigned, so the original owner recorded
        // here is the owner of the new group.
        originOwner = this.owner;
        weapon = group.fromPoint.baseModule.weapon;
        newWeapon = weapon;
        animationTimer = 0;
        attackCoefficient = 1;
        speedCoefficient = 1;
        blindSpotSpeedCoefficient = 1;
        scaleFactor = 1;
        killAuraTimer = 0;
        killAuraCollisionCheckCooldown = 0;
        // The killAura setter adjusts group.killAuraCount on null/non-null transitions. Because
        // the group is already assigned at this point, any change to the count goes to the new
        // group.
        killAura = null;
        plagueSkillItem = null;
        magnetInfo = null;
        throwBackSkill = null;
        sacrificerSkill = null;
        shortWay = null;
        gravitySkill = null;
        invisibleTimer = 0;
        invisibilitySkill = null;
        this.route = route;
        this.splineIndex = splineIndex;
        this.direction = direction;
        currentDistance = distance;
        // The unit starts at the route endpoint selected by direction. Position and prevPosition
        // start equal, so the wind and soul code sees no displacement on the first tick.
        Vector2 startPosition = route.GetFrom(direction).GetPosition();
        prevPosition = startPosition;
        position = startPosition;
        boss = null;
        killerSkill = null;
        for (int i = 0; i < skillEffect.Length; i++) {
            skillEffect[i] = SkillEffectInfo.EffectType.None;
        }
        chargeInfo = null;
        shootTimer = 0;
        sandStormTimer = 0;
        // Negative infinity places the gravity timer below any finite value.
        unitGravityTimer = float.NegativeInfinity;
        // Recording the spawn tick lets GetUnitSprites alternate the flying frames from the unit's
        // own start.
        spawnTick = Battle.current.GetTick();
        SetupSprites();
    }

    /// <summary>
    /// Copies the sizes from the current battle's parameters and recomputes routeLength only when a
    /// route is set. It then reloads the owner sprites and replays the stored halos. ChangeOwnerTo
    /// does nothing while the unit has no owner.
    /// </summary>
    public void SetupSprites() {
        Battle battle = module.GetBattle();
        BattleParametersInfo parameters = battle.parameters;
        BattleParametersInfo.Units unitParameters = parameters.units;
        unitSize = unitParameters.unitSize;
        flySize = unitParameters.flyUnitSize;
        weaponSize = unitParameters.weaponSize;
        flyHeight = unitParameters.flyHeight;
        takeOffCurve = unitParameters.takeOffCurve;
        takeOffDistance = unitParameters.takeOffDistance;
        if (route != null) {
            routeLength = route.GetLength();
        }
        ChangeOwnerTo(owner);
        RestoreHalo();
    }

    public int GetGroupId() {
        return group.uniqueId;
    }

    public Vector2 position {
        get { return values.position; }
        set { values.position = value; }
    }

    public Vector2 prevPosition {
        get { return values.prevPosition; }
        set { values.prevPosition = value; }
    }

    public float attackCoefficient {
        get { return values.attackCoefficient; }
        set { values.attackCoefficient = value; }
    }

    public float speedCoefficient {
        get { return values.speedCoefficient; }
        set { values.speedCoefficient = value; }
    }

    public float areaSpeedCoefficient {
        get { return values.areaSpeedCoefficient; }
        set { values.areaSpeedCoefficient = value; }
    }

    public float freezeTimer {
        get { return values.freezeTimer; }
        set { values.freezeTimer = value; }
    }

    public int lastReverseSkillId {
        get { return values.lastReverseSkillId; }
        set { values.lastReverseSkillId = value; }
    }

    public float scaleFactor {
        get { return values.scaleFactor; }
        set { values.scaleFactor = value; }
    }

    public MW2.Database.EnergySkills.SkillItem plagueSkillItem {
        get { return values.plagueSkillItem; }
        set { values.plagueSkillItem = value; }
    }

    /// <summary>
    /// True whenever a plague skill item is attached.
    /// </summary>
    public bool plague => plagueSkillItem != null;

    public Routes.Module.Route route {
        get { return values.route; }
        set { values.route = value; }
    }

    public short splineIndex {
        get { return values.splineIndex; }
        set { values.splineIndex = value; }
    }

    public bool direction {
        get { return values.direction; }
        set { values.direction = value; }
    }

    public float currentDistance {
        get { return values.currentDistance; }
        set { values.currentDistance = value; }
    }

    /// <summary>
    /// The owner is always read from the group, so a unit without a group has a null owner.
    /// Changing the group's owner changes the unit's owner, while originOwner keeps the value
    /// captured at Init.
    /// </summary>
    public Player owner => group == null ? null : group.owner;

        public Player originOwner {
        get { return values.originOwner; }
        private set { values.originOwner = value; }
    }

    public int betrayalGardenSkillId {
        get { return values.betrayalGardenSkillId; }
        set { values.betrayalGardenSkillId = value; }
    }

    public float skillSlowdownCoefficient {
        get { return values.skillSlowdownCoefficient; }
        set { values.skillSlowdownCoefficient = value; }
    }

    /// <summary>
    /// Also reads true while a magnet is attached, even when the flag is clear. Setting the
    /// property to false clears only the flag.
    /// </summary>
    public bool targeted {
        get { return values.targeted || magnetInfo != null; }
        set { values.targeted = value; }
    }

    public float invisibleTimer {
        get { return values.invisibleTimer; }
        set { values.invisibleTimer = value; }
    }

    /// <summary>
    /// SetInvisible stores the duration in invisibleTimer and Move counts it down, so the unit
    /// counts as invisible only until the last fadeinDuration seconds. For example, a duration of 5
    /// with a fade-in of 1 gives 4 seconds of full invisibility.
    /// </summary>
    public bool invisible => invisibilitySkill != null && values.invisibleTimer > invisibilitySkill.fadeinDuration;

        public sbyte weapon {
        get { return values.weapon; }
        set { values.weapon = value; }
    }

    public sbyte newWeapon {
        get { return values.newWeapon; }
        set { values.newWeapon = value; }
    }

    public sbyte actualAdditionalSmithyLevel {
        get { return values.actualAdditionalSmithyLevel; }
        set { values.actualAdditionalSmithyLevel = value; }
    }

    public sbyte additionalSmithyLevel {
        get { return values.additionalSmithyLevel; }
        set { values.additionalSmithyLevel = value; }
    }

    /// <summary>
    /// Reads false while the unit is frozen, but the stored flag is kept, so the pending downgrade
    /// shows up again once the freeze ends.
    /// </summary>
    public bool needDowngrade {
        get { return values.needDowngrade && freezeTimer <= 0; }
        set { values.needDowngrade = value; }
    }

    /// <summary>
    /// Like needDowngrade, this is hidden while the unit is frozen and the stored flag is kept.
    /// </summary>
    public bool needUpgrade {
        get { return values.needUpgrade && freezeTimer <= 0; }
        set { values.needUpgrade = value; }
    }

    public bool upgrading {
        get { return values.upgrading; }
        set { values.upgrading = value; }
    }

    public float animationTimer {
        get { return values.animationTimer; }
        set { values.animationTimer = value; }
    }

    /// <summary>
    /// Reads 0 while disarmed, so GetUnitSprites keeps the regular sprite set and never switches to
    /// the downgrading one.
    /// </summary>
    public float downgradeTimer {
        get { return isDisarmed ? 0 : values.downgradeTimer; }
        set { values.downgradeTimer = value; }
    }

    public float routeLength {
        get { return values.routeLength; }
        private set { values.routeLength = value; }
    }

    public int positiveSkillsCount {
        get { return values.positiveSkillsCount; }
        set { values.positiveSkillsCount = value; }
    }

    public int negativeSkillsCount {
        get { return values.negativeSkillsCount; }
        set { values.negativeSkillsCount = value; }
    }

    /// <summary>
    /// Dereferences group, so it requires a group to be assigned.
    /// </summary>
    public bool isFake => group.isFake;

    public MW2.Database.SkillEffectInfo.EffectType[] skillEffect {
        get { return values.skillEffect; }
        set { values.skillEffect = value; }
    }

    public bool isDetectedByEnemyTower {
        get { return values.isDetectedByEnemyTower; }
        set { values.isDetectedByEnemyTower = value; }
    }

    public MW2.Database.Map.ZoneType zone {
        get { return values.zone; }
        private set { values.zone = value; }
    }

    public float zoneSlowdownCoefficient {
        get { return values.zoneSlowdownCoefficient; }
        private set { values.zoneSlowdownCoefficient = value; }
    }

    public bool isInBlindSpot {
        get { return values.isInBlindSpot; }
        set { values.isInBlindSpot = value; }
    }

    public bool showTarget {
        get { return values.showTarget; }
        set { values.showTarget = value; }
    }

    public float blindSpotSpeedCoefficient {
        get { return values.blindSpotSpeedCoefficient; }
        set { values.blindSpotSpeedCoefficient = value; }
    }

    public float shootTimer {
        get { return values.shootTimer; }
        set { values.shootTimer = value; }
    }

    public long spawnTick {
        get { return values.spawnTick; }
        set { values.spawnTick = value; }
    }

    public bool isDisarmed {
        get { return values.isDisarmed; }
        set { values.isDisarmed = value; }
    }

    public float killAuraTimer {
        get { return values.killAuraTimer; }
        set { values.killAuraTimer = value; }
    }

    public float killAuraCollisionCheckCooldown {
        get { return values.killAuraCollisionCheckCooldown; }
        set { values.killAuraCollisionCheckCooldown = value; }
    }

    public UnitsCharge chargeInfo {
        get { return values.chargeInfo; }
        set { values.chargeInfo = value; }
    }

    /// <summary>
    /// Обратите внимание, что killAuraCount в группе будет автоматически увеличен/уменьшен при установке значения.
    /// </summary>
    public UnitsKillAura killAura {
        get { return values.killAura; }
        set {
            if (values.killAura == null && value != null) {
                group.killAuraCount++;
            } else if (values.killAura != null && value == null) {
                group.killAuraCount--;
            }
            values.killAura = value;
        }
    }

    public UnitsInvisibility invisibilitySkill {
        get { return values.invisibilitySkill; }
        set { values.invisibilitySkill = value; }
    }

    /// <summary>
    /// Writes go through MagnetInfo.MoveFrom on the backing field instead of a plain assignment.
    /// </summary>
    public MW2.Database.EnergySkills.Modificators.Magnet.MagnetInfo magnetInfo {
        get { return values.magnetInfo; }
        set { Magnet.MagnetInfo.MoveFrom(ref values.magnetInfo, value); }
    }

    public UnitsThrowBack throwBackSkill {
        get { return values.throwBackSkill; }
        set { values.throwBackSkill = value; }
    }

    public UnitsSacrifice sacrificerSkill {
        get { return values.sacrificerSkill; }
        set { values.sacrificerSkill = value; }
    }

    public UnitsGravity gravitySkill {
        get { return values.gravitySkill; }
        set { values.gravitySkill = value; }
    }

    public float specialSkillTimer {
        get { return values.specialSkillTimer; }
        set { values.specialSkillTimer = value; }
    }

    public PointsShortWay shortWay {
        get { return values.shortWay; }
        set { values.shortWay = value; }
    }

    /// <summary>
    /// ThrowBack checks this and refuses to start while any of the three movement-overriding skills
    /// is active.
    /// </summary>
    public bool hasSpecialMoveSkill => magnetInfo != null || throwBackSkill != null || gravitySkill != null;
    /// <summary>
    /// The effective speed from the last Move. PrepareVisual multiplies it into the animation
    /// delta, so a frozen or stunned unit's animation pauses.
    /// </summary>
    private float speed;

    public bool skillSpecialFlag {
        get { return values.skillSpecialFlag; }
        set { values.skillSpecialFlag = value; }
    }

    public Values.UnitFlags unitFlags {
        get { return values.unitFlags; }
        set { values.unitFlags = value; }
    }

    public SkillModificatorInfoBase killerSkill {
        get { return values.killerSkill; }
        set { values.killerSkill = value; }
    }

    public float sandStormTimer {
        get { return values.sandStormTimer; }
        set { values.sandStormTimer = value; }
    }

    public float unitGravityTimer {
        get { return values.unitGravityTimer; }
        set { values.unitGravityTimer = value; }
    }

    /// <summary>
    /// Assigning a boss also marks the unit as targeted. Assigning null leaves the targeted flag as
    /// it was.
    /// </summary>
    public Toad boss {
        get { return values.boss; }
        set {
            values.boss = value;
            if (value != null) {
                targeted = true;
            }
        }
    }
    /// <summary>
    /// Mirrors the travelled distance so the unit stays at the same spot but now walks the route
    /// from the other end. For example, length 100 and distance 30 become distance 70 with the
    /// direction flipped.
    /// </summary>
    public void Reverse() {
        currentDistance = routeLength - currentDistance;
        direction = !direction;
    }

    /// <summary>
    /// A null argument is ignored. The sprite sets come from owner.GetUnitInfo(). For the main set,
    /// skeleton groups take priority over the disarmed chicken set, and the normal set is used
    /// otherwise. The downgrading and shadow sets switch to chicken variants only when disarmed.
    /// The weapon rects are rebuilt at the end.
    /// </summary>
    public void ChangeOwnerTo(Player newOwner) {
        if (newOwner == null) {
            return;
        }
        info = owner.GetUnitInfo();
        unitSprites = group.isSkeleton ? info.GetSkeletonRects() :
                      isDisarmed ? info.GetChickenRects() : info.GetSpriteRects();
        unitSpritesDowngrading = isDisarmed ? info.GetChickenRects() : info.GetSpriteRectsDowngrading();
        unitShadows = isDisarmed ? info.GetChickenshadowRects() : info.GetShadowRects();
        fly1Sprites = info.GetFly1Rects();
        fly2Sprites = info.GetFly2Rects();
        UpdateWeapon();
    }

    /// <summary>
    /// On a flying route the frame alternates with the parity of ticks since spawn. For example,
    /// spawnTick 10 and current tick 13 give 3 ticks, so frame 1 and fly2Sprites. If either flying
    /// set is missing, the ground set is returned with frame 0 and unitSize. On the ground the
    /// downgrading set is shown only while downgradeTimer is positive and the unit is not frozen.
    /// </summary>
    private Rect[] GetUnitSprites(out float size, out int frame) {
        size = unitSize;
        frame = 0;
        if (route.isFlying) {
            if (fly1Sprites == null || fly2Sprites == null) {
                return unitSprites;
            }
            long ticks = Battle.current.GetTick() - spawnTick;
            frame = (int)(ticks % 2);
            size = flySize;
            return frame == 0 ? fly1Sprites : fly2Sprites;
        }
        return downgradeTimer <= 0 || freezeTimer > 0 ? unitSprites : unitSpritesDowngrading;
    }

    private Rect[] GetShadowSprites() {
        return unitShadows;
    }

    /// <summary>
    /// Looks up the weapon at the base level plus the applied smithy bonus; for example, 2 plus 1
    /// looks up level 3. When the unit is disarmed or no items exist, the arrays are set to null,
    /// and UpdateVisual then skips the weapon. Otherwise the arrays are indexed by orientation in
    /// UpdateVisual, so the item count has to cover every orientation.
    /// </summary>
    public void UpdateWeapon() {
        WeaponInfo weaponInfo = owner.GetWeaponInfo((sbyte)(weapon + actualAdditionalSmithyLevel));

        if (isDisarmed || weaponInfo == null || weaponInfo.items.Length == 0) {
            unitWeapons = null;
            unitWeaponsOrder = null;
            unitWeaponsOffset = null;
            return;
        }

        WeaponInfo.Item[] items = weaponInfo.items;

        unitWeapons = new Rect[items.Length];
        unitWeaponsOrder = new float[items.Length];
        unitWeaponsOffset = new Vector2[items.Length];

        for (int i = 0; i < items.Length; i++) {
            unitWeapons[i] = weaponInfo.GetRect(i);
            unitWeaponsOffset[i] = items[i].offset;
            unitWeaponsOrder[i] = items[i].backward ? 0.01f : -0.01f;
        }
    }

    /// <summary>
    /// Replays every stored effect through AddHalo so the rect caches match skillEffect after a
    /// restore or an owner change. Slots holding None are skipped.
    /// </summary>
    public void RestoreHalo() {
        for (int i = 0; i < skillEffect.Length; i++) {
            AddHalo(skillEffect[i]);
        }
    }

    /// <summary>
    /// Scans the owner's SkillEffectInfo for items with this effect type. Each match writes the
    /// type into the slot given by that item's offset, so one type can fill several slots. The rect
    /// arrays are reallocated only when their length differs and are reused otherwise. Disarmed
    /// units get chicken rects for the ground set, while the flying rects stay the same. If no item
    /// matches, nothing is recorded.
    /// </summary>
    public void AddHalo(SkillEffectInfo.EffectType effectType) {
        if (effectType == SkillEffectInfo.EffectType.None) {
            return;
        }

        SkillEffectInfo skillEffectInfo = owner.GetSkillEffectInfo();

        for (int skillItemsIndex = 0; skillItemsIndex < skillEffectInfo.skillItems.Length; skillItemsIndex++) {
            SkillEffectInfo.SkillItem skillItem = skillEffectInfo.skillItems[skillItemsIndex];

            if (skillItem.effectType != effectType) {
                continue;
            }

            int offsetIndex = (int)skillItem.offset;
            skillEffect[offsetIndex] = effectType;

            if (skillEffectRects[offsetIndex] == null || skillEffectRects[offsetIndex].Length != skillItem.items.Length) {
                skillEffectRects[offsetIndex] = new Rect[skillItem.items.Length];
            }

            if (skillFlyEffectRects1[offsetIndex] == null ||
                skillFlyEffectRects1[offsetIndex].Length != skillItem.items.Length) {
                skillFlyEffectRects1[offsetIndex] = new Rect[skillItem.items.Length];
            }

            if (skillFlyEffectRects2[offsetIndex] == null ||
                skillFlyEffectRects2[offsetIndex].Length != skillItem.items.Length) {
                skillFlyEffectRects2[offsetIndex] = new Rect[skillItem.items.Length];
            }

            for (int skillItemRectsIndex = 0;
                 skillItemRectsIndex < skillItem.items.Length;
                 skillItemRectsIndex++) {
                skillEffectRects[offsetIndex][skillItemRectsIndex] = isDisarmed ?
                                                                         skillEffectInfo.GetChickenRect(skillItemsIndex,
                                                                                                       skillItemRectsIndex) :
                                                                         skillEffectInfo.GetRect(skillItemsIndex,
                                                                                                 skillItemRectsIndex);

                skillFlyEffectRects1[offsetIndex][skillItemRectsIndex] =
                    skillEffectInfo.GetFlyRect1(skillItemsIndex, skillItemRectsIndex);
                skillFlyEffectRects2[offsetIndex][skillItemRectsIndex] =
                    skillEffectInfo.GetFlyRect2(skillItemsIndex, skillItemRectsIndex);
            }
        }
    }

    /// <summary>
    /// Clears every slot holding this type. The cached rects stay in place but are not drawn,
    /// because UpdateVisual checks skillEffect first.
    /// </summary>
    public void RemoveHalo(SkillEffectInfo.EffectType effectType) {
        for (int i = 0; i < skillEffect.Length; i++) {
            if (skillEffect[i] != effectType) {
                continue;
            }
            skillEffect[i] = SkillEffectInfo.EffectType.None;
        }
    }

    /// <summary>
    /// Clears every slot except those whose type is in exclude; a null list clears all of them.
    /// </summary>
    public void ResetAllHalo(List<SkillEffectInfo.EffectType> exclude = null) {
        for (int i = 0; i < skillEffect.Length; i++) {
            if (exclude != null && exclude.Contains(skillEffect[i])) {
                continue;
            }
            skillEffect[i] = SkillEffectInfo.EffectType.None;
        }
    }

    private void LoadFreezeEffect() {
    }

    /// <summary>
    /// Fully invisible means invisible, not owned by the local non-bot player, and not spotted by
    /// an enemy tower. PrepareVisual returns right away in that case, so nothing is drawn.
    /// </summary>
    public bool isFullyInvisible => invisible && !owner.isLocalNotBot && !isDetectedByEnemyTower;

    /// <summary>
    /// Predicts the position after the given time without changing state. Remaining freeze time is
    /// used up first; for example, freeze 0.5 and time 2 leave 1.5 seconds of movement. The speed
    /// uses the same multipliers as Move. When the predicted progress reaches either end of the
    /// route it returns false with the current position. Flying routes add the full flyHeight
    /// rather than the take-off curve. The zone defaults to the current one and is then overwritten
    /// by the spline.
    /// </summary>
    public bool GetPositionInTime(float time, out Vector2 position, out Map.ZoneType zone) {
        zone = this.zone;

        if (freezeTimer > 0) {
            time -= freezeTimer;
            if (time <= 0) {
                position = this.position;
                return true;
            }
        }

        float speedMult = speedCoefficient / skillSlowdownCoefficient / zoneSlowdownCoefficient *
                          blindSpotSpeedCoefficient * group.groupSpeedCoefficient;

        float byTimeDistance = speedMult * owner.GetUnitsSpeed(isDisarmed) * time;
        float distanceBefore = currentDistance + byTimeDistance;
        float progress = route.spline.GetProgress(0, distanceBefore, direction);

        if (progress <= 0 || progress >= 1) {
            position = this.position;
            return false;
        }

        float alpha;
        int orientation;
        float shiftAngle;

        float gameplayScale = module.GetBattle().GetRoot().GetGameplayScale();
        Vector3 newPos =
            route.spline.InterpolateByDistance(distanceBefore, progress,
                                               splineIndex, direction, out alpha, out orientation, out zone,
                                               out shiftAngle, true) * gameplayScale;
        if (route.isFlying) {
            newPos.y += flyHeight;
        }
        position = newPos;
        return true;
    }

    /// <summary>
    /// Returns false without killing the unit when a kill aura is active, and leaves the outcome to
    /// the aura. Otherwise it triggers the sacrifice, releases the boss target, registers a soul
    /// unless noSoul is set, notifies the group, plays the death sounds and updates the owner's
    /// statistics. Returns true once the death has been processed.
    /// </summary>
    public bool Kill(PlayerStatistic.Key deathKey, bool noSoul = false, bool noDecrease = false, bool noPuff = false,
                     UnitSoulDrawer.EffectType effectType = UnitSoulDrawer.EffectType.None) {
        if (killAura != null) {
            killAura.AttemptToKill(this);
            return false;
        }

        if (sacrificerSkill != null) {
            sacrificerSkill.Sacrifice(this);
        }

        if (boss != null) {
            boss.DiscardTarget(this);
        }

        if (!noSoul) {
            Battle currentBattle = Battle.current;
            PointInfo spaceAreaSoul = currentBattle.gameplay.graveyard;
            // The graveyard point is tried first, and the battle-wide deaths registry is used when
            // there is no graveyard or it does not accept the soul. noPuff chooses a building soul
            // instead of a space-area soul.
            if (!noPuff) {
                if (spaceAreaSoul == null ||
                    !spaceAreaSoul.graveyardModule.RegisterSpaceAreaSoul(position, owner, position - prevPosition,
                                                                         effectType)) {
                    module.GetBattle().deaths.RegisterSpaceAreaSoul(position, owner, position - prevPosition, effectType);
                }
            } else if (spaceAreaSoul == null || !spaceAreaSoul.graveyardModule.RegisterBuildingSoul(position, owner, owner)) {
                module.GetBattle().deaths.RegisterBuildingSoul(position, owner, position - prevPosition);
            }
        }

        if (targeted && deathKey != PlayerStatistic.Key.UnitsDeadByTower &&
            deathKey != PlayerStatistic.Key.UnitsKilledByBoss) {
        }

        // Only the flag is cleared here. An attached magnet still makes targeted read true.
        targeted = false;
        group.OnKill(this);
        if (deathKey == PlayerStatistic.Key.UnitsDeadByTower) {
            AudioManager.Play(AudioManager.StateKey.UnitKilledByTower);
            AudioManager.Play(owner.race.audioUnitDeath);
        } else {
            AudioManager.Play(AudioManager.StateKey.UnitKilledByOther);
            AudioManager.Play(owner.race.audioUnitDeath);
        }

        // Neutral units and calls with noDecrease leave the owner's counts alone. A None key skips
        // the statistic but still reports the loss and subtracts the unit.
        if (!noDecrease && owner != module.GetBattle().players.neutral) {
            if (deathKey != PlayerStatistic.Key.None) {
                owner.stats.Add(deathKey);
            }
            owner.OnUnitLost(1, deathKey, true);
            owner.SubtractUnits(1);
        }
        return true;
    }

    public void SetAsTarget() {
        targeted = true;
    }

    /// <summary>
    /// Assigns the identifier and clears the targeted flag for a freshly spawned unit.
    /// </summary>
    public void Spawn(int uniqueId) {
        targeted = false;
        this.uniqueId = uniqueId;
    }

    /// <summary>
    /// Skips sprites with a non-positive size. The color is always white (1, 1, 1), and scaleFactor
    /// scales both dimensions. The shadow is drawn on layer 0 and everything else on layer 1.
    /// </summary>
    private void Draw_INTERNAL(SpriteShifts indexShift,
                               float x, float y, float z,
                               Rect sprite,
                               float angle,
                               float sizeX, float sizeY,
                               float alpha,
                               ushort layer) {
        if (sizeX > 0 && sizeY > 0) {
            module.render.AddData(sprite.sprite, x, y, z, 1, 1, 1,
                                  alpha,
                                  sizeX * scaleFactor,
                                  sizeY * scaleFactor, sprite.x, sprite.y, sprite.width, sprite.height,
                                  angle, layer);
        }
    }

    private bool UpdateDrawer() {
        if (isFullyInvisible) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Draws using the values cached by Move and PrepareVisual: pos, orientation, alpha, isFlying
    /// and the animation parameters. It returns right away unless PrepareVisual marked the unit
    /// ready in the same tick. The draw order is body, weapon, bottom effect from slot 0, shadow,
    /// then top effect.
    /// </summary>
    public void UpdateVisual(float deltaTime) {
        if (!isVisualReady) {
            return;
        }

        if (alpha <= 0) {
            return;
        }

        Vector3 localShadowPos = shadowPos;
        float angle = 0;
        Vector2 offset = Vector2.zero;
        float size = 0;
        int frame = 0;
        Rect sprite = GetUnitSprites(out size, out frame)[orientation];
        size *= group.scale;
        Rect shadowSprite = GetShadowSprites()[orientation];
        Rect weaponSprite = unitWeapons == null || isDisarmed ? Rect.Empty : unitWeapons[orientation];
        angle = unitWeaponsOrder == null ? angle : unitWeaponsOrder[orientation];
        offset = unitWeaponsOffset == null ? offset : unitWeaponsOffset[orientation];
        // Slot 2 overrides slot 1 for the top effect.
        int effectIndex = skillEffect[2] == SkillEffectInfo.EffectType.None ? 1 : 2;
        // PrepareVisual skips ApplyAnimation for flying units, so their shadow size comes from
        // GetShadowSize, and the offsets read below are the last values that ApplyAnimation
        // produced.
        float shadowSize = isFlying ? GetShadowSize(orientation) : currentAnimationParameters.shadowSize;
        float localAngle = currentAnimationParameters.angle;
        float freezeTargetTimer = freezeTimer;
        // During the last second of a freeze the body shakes. The PingPong term minus 0.005 stays
        // within ±0.005, and multiplied by 200 it stays within ±1, so the swing is at most
        // shakeTimer × 15 degrees. That approaches ±15 degrees just before the freeze ends.
        if (freezeTargetTimer > 0 && freezeTargetTimer <= 1) {
            float shakeTimer = 1 - freezeTargetTimer;
            float shakeFactor = Mathf.PingPong(shakeTimer + 0.005f, 0.01f) - 0.005f;
            localAngle += shakeTimer * Mathf.Deg2Rad * 15 * shakeFactor * 200;
        }

        if (gravitySkill != null) {
            localAngle = gravitySkill.GetAngle(this, localAngle);
        }

        Draw_INTERNAL(SpriteShifts.Unit, pos.x + currentAnimationParameters.offsetX,
                      pos.y + currentAnimationParameters.offsetY, pos.z, sprite,
                      localAngle, size, size, alpha, 1);
        if (!isDisarmed && unitWeaponsOrder != null) {
            // The weapon is still submitted while frozen, but with alpha 0.
            float weaponAlpha = freezeTimer > 0 ? 0 : alpha;
            Draw_INTERNAL(SpriteShifts.Weapon, pos.x + currentAnimationParameters.offsetX + offset.x,
                          pos.y + currentAnimationParameters.offsetY + currentAnimationParameters.weaponOffsetY +
                          offset.y, pos.z + angle, weaponSprite,
                          currentAnimationParameters.weaponAngle, weaponSize, weaponSize, weaponAlpha, 1);
        }
        if (skillEffect[0] != SkillEffectInfo.EffectType.None) {
            Vector2 effectOffset = Vector2.zero;
            // Flying units pick the effect frame that matches the body's current flying frame.
            Rect effectSprite = isFlying ? frame == 0 ? skillFlyEffectRects1[0][orientation] : skillFlyEffectRects2[0][orientation] : skillEffectRects[0][orientation];
            Draw_INTERNAL(SpriteShifts.BottomEffect,
                          pos.x + effectOffset.x + currentAnimationParameters.offsetX,
                          pos.y + effectOffset.y + currentAnimationParameters.offsetY,
                          pos.z + 0.01f, effectSprite,
                          currentAnimationParameters.angle, unitSize, unitSize, alpha,
                          1);
        }

        // The shadow length is unitSize times the animation shadow size times the battle's shadow
        // size. Its center is moved down by half the unit plus half that length, offset by a fixed
        // shift, and then rotated about the unit's foot point by an angle derived from the light
        // angle.
        float worldAngle = (module.GetBattle().shadows.GetLightAngle() - 180 + 5) * Mathf.Deg2Rad;
        shadowSize *= unitSize;
        float half = unitSize * 0.5f;
        float siz = shadowSize * module.GetBattle().shadows.GetShadowSize();
        float siz2 = siz * 0.5f;
        Vector3 position = pos;
        position.y -= half;
        localShadowPos.y -= half + siz2 - 45;
        localShadowPos = localShadowPos.RotateAround(position, worldAngle, Vector3.forward);
        localShadowPos.x += currentAnimationParameters.shadowOffsetX;
        localShadowPos.y += currentAnimationParameters.shadowOffsetY;
        Draw_INTERNAL(SpriteShifts.Shadow, localShadowPos.x, localShadowPos.y, localShadowPos.z + 0.02f,
                      shadowSprite, worldAngle, shadowSize, siz, alpha, 0);
        SkillEffectInfo.EffectType skillEffectTop = skillEffect[effectIndex];
        if (skillEffectTop != SkillEffectInfo.EffectType.None) {
            Vector2 effectOffset = Vector2.zero;
            Rect effectSprite = isFlying ? frame == 0 ? skillFlyEffectRects1[effectIndex][orientation] : skillFlyEffectRects2[effectIndex][orientation] : skillEffectRects[effectIndex][orientation];
            float effectAlpha = alpha;
            // In the last 0.3 seconds of a freeze the top effect fades out in proportion to the
            // time left; for example, 0.15 seconds left halves its alpha.
            if (freezeTargetTimer > 0 && freezeTargetTimer <= 0.3f) {
                effectAlpha *= Mathf.Lerp(0, 1, freezeTargetTimer / 0.3f);
            }
            Draw_INTERNAL(SpriteShifts.TopEffect,
                          pos.x + effectOffset.x + currentAnimationParameters.offsetX,
                          pos.y + effectOffset.y + currentAnimationParameters.offsetY,
                          pos.z - 0.01f, effectSprite,
                          localAngle, unitSize, unitSize, effectAlpha, 1);
        }
    }

    /// <summary>
    /// The flag is cleared on every call. Towers are scanned only when the unit is invisible or its
    /// group is fake. The scan covers the gameplay towers first, then the custom towers, and stops
    /// at the first enemy tower in range.
    /// </summary>
    private void CheckEnemyTowersDetection() {
        isDetectedByEnemyTower = false;
        if (!invisible && !group.isFake) {
            return;
        }

        Battle battle = Battle.current;

        List<PointInfo> towers = battle.gameplay.GetTowers();
        for (int i = 0; i < towers.Count; i++) {
            TowerModule towerModule = towers[i].towerModule;
            if (CheckEnemyTowersDetection(towerModule)) {
                isDetectedByEnemyTower = true;
                return;
            }
        }

        var customTowers = battle.towers.customTowers;
        for (int i = 0; i < customTowers.Count; i++) {
            ITowerModule towerModule = customTowers[i];
            if (CheckEnemyTowersDetection(towerModule)) {
                isDetectedByEnemyTower = true;
                return;
            }
        }
    }

    /// <summary>
    /// Allied towers never detect the unit. Otherwise the result depends on the range test at the
    /// unit's current position.
    /// </summary>
    private bool CheckEnemyTowersDetection(ITowerModule tower) {
        if (Battle.current.players.InAlliance(owner, tower.GetOwner())) {
            return false;
        }
        if (!TowerModule.IsPointInRange(tower, position, Vector2.zero, 1)) {
            return false;
        }
        isDetectedByEnemyTower = true;
        return true;
    }

    /// <summary>
    /// Multiplies alpha by the visibility factor that the fog of war reports for the owner at this
    /// position. Without a fog of war, alpha is unchanged.
    /// </summary>
    private float DetectFOW(float alpha) {
        if (Battle.current.fow != null) {
            Battle.current.fow.IsVisible(owner, position, out var resAlpha);
            alpha *= resAlpha;
        }

        return alpha;
    }

    /// <summary>
    /// Fades the unit out over the disappearDistance before the short-way jump point, and fades it
    /// back in over the same length after the landing point at routeLength − distance. For example,
    /// with distance 50, disappearDistance 10 and length 200, alpha is halved at 45 and again at
    /// 155. The route length comes from group.route.
    /// </summary>
    private float DetectShortWay(float alpha) {
        if (shortWay == null) {
            return alpha;
        }

        float routeLength = group.route.GetLength();

        float followDistance = currentDistance;
        float smoothBorder = shortWay.distance - shortWay.disappearDistance;
        if (followDistance >= smoothBorder && followDistance <= shortWay.distance) {
            followDistance -= smoothBorder;
            followDistance /= shortWay.disappearDistance;
            return alpha * (1 - followDistance);
        }

        float newDistanceBefore = routeLength - shortWay.distance;
        if (followDistance >= newDistanceBefore && followDistance <= newDistanceBefore + shortWay.disappearDistance) {
            followDistance -= newDistanceBefore;
            followDistance /= shortWay.disappearDistance;
            return alpha * followDistance;
        }

        return alpha;
    }

    /// <summary>
    /// While a magnet is attached the result is 1 whatever the input, which overrides the
    /// fog-of-war factor applied before it.
    /// </summary>
    private float DetectMagnet(float alpha) {
        if (magnetInfo == null) {
            return alpha;
        }
        return 1;
    }

    private float DetectRollBack(float alpha) {
        if (throwBackSkill == null) {
            return alpha;
        }
        return alpha * throwBackSkill.unitAlpha;
    }

    /// <summary>
    /// Allied or local viewers and replays see the unit at the skill's alphaValue; everyone else
    /// gets 0. Near the start of the countdown, the alpha blends from the visible value to the
    /// hidden one over fadeoutDuration. In the final fadeinDuration seconds it steps through
    /// fadeinSteps. For example, fade-in 1 with 4 steps gives 0.25 seconds per step; a timer of 0.6
    /// selects step 2, and x is 0.4.
    /// </summary>
    private float DetectInvisibility(float alpha) {
        if (invisibilitySkill == null) {
            return alpha;
        }

        float originalAlpha = alpha;

        Battle battle = Battle.current;
        bool showResult = group.inAllianceInLocalAnyPlayer;

        if (showResult || battle.HasMode(Battle.Mode.Replay)) {
            alpha *= invisibilitySkill.alphaValue;
        } else {
            alpha = 0;
        }

        if (invisibilitySkill.fadeoutDuration > 0 &&
            invisibleTimer + invisibilitySkill.fadeoutDuration > invisibilitySkill.invisibilityDuration) {
            float scale = (invisibilitySkill.invisibilityDuration - invisibleTimer) /
                         invisibilitySkill.fadeoutDuration;
            alpha = Mathf.Lerp(originalAlpha, alpha, scale);
        } else if (invisibleTimer <= invisibilitySkill.fadeinDuration && invisibilitySkill.fadeinSteps.Length > 0) {
            int stepCount = invisibilitySkill.fadeinSteps.Length;
            float stepDuration = invisibilitySkill.fadeinDuration / stepCount;
            int step = stepCount - (int)(invisibleTimer / stepDuration);
            step = Mathf.Clamp(step, 0, stepCount - 1);

            var x = Mathf.PingPong(invisibleTimer, stepDuration) / stepDuration;

            float stepAlpha = invisibilitySkill.fadeinSteps[step];

            alpha = Mathf.Lerp(alpha, stepAlpha, x);
        }

        return alpha;
    }

    /// <summary>
    /// xPos equals the distance to the nearer end of the route, min(current, length − current).
    /// With length 100 and takeOffDistance 20, a distance of 10 gives curve(0.5) × flyHeight, while
    /// 30 gives the full flyHeight.
    /// </summary>
    private float CalcHeight() {
        float halfDistance = routeLength / 2;
        float midDistance = Mathf.Abs(halfDistance - currentDistance);
        float xPos = halfDistance - midDistance;

        if (xPos >= takeOffDistance) {
            return flyHeight;
        }
        xPos /= takeOffDistance;

        float height = takeOffCurve.Evaluate(xPos);

        height *= flyHeight;

        return height;
    }

    /// <summary>
    /// Advances the magnet and reports whether it has finished; Move ends the unit's walk when it
    /// has.
    /// </summary>
    public bool UpdateMagnet(float deltaTime) {
        if (magnetInfo == null) {
            return false;
        }

        magnetInfo.AdvanceTick(deltaTime);
        return magnetInfo.isComplete;
    }

    /// <summary>
    /// Clears invisibility, plague, speed modifiers, freeze and all halos. ChangeOwnerTo then
    /// reloads the chicken sprites, and UpdateWeapon, called inside it, drops the weapon because
    /// the disarmed flag is now set.
    /// </summary>
    public void Disarm(float newAttackCoefficient = 1) {
        invisibleTimer = 0;
        invisibilitySkill = null;
        isDisarmed = true;
        plagueSkillItem = null;
        attackCoefficient = newAttackCoefficient;
        areaSpeedCoefficient = 1;
        speedCoefficient = 1;
        freezeTimer = 0;
        invisibleTimer = 0;
        ResetAllHalo(null);

        ChangeOwnerTo(owner);
    }

    /// <summary>
    /// Vision is added to the fog of war on every call, whether or not the unit was drawn.
    /// </summary>
    public void Update(float deltaTime) {
        UpdateVisual(deltaTime);
        if (Battle.current.fow != null) {
            Battle.current.fow.Add(owner, position, info.GetFowRange());
        }
    }

    /// <summary>
    /// additionalSmithyLevel works as a request that is consumed on each call. A difference from
    /// the applied level triggers an upgrade or downgrade and a weapon reload, and the request is
    /// then reset to 0. For example, requesting 1 with 0 applied upgrades the weapon; if nothing
    /// requests it again on the next tick, 0 is compared against 1 and the downgrade path runs.
    /// </summary>
    private void UpdateAdditionalSmithyLevel() {
        if (actualAdditionalSmithyLevel != additionalSmithyLevel) {
            if (additionalSmithyLevel > actualAdditionalSmithyLevel) {
                Upgrade(weapon);
            } else {
                Downgrade(weapon);
            }
            actualAdditionalSmithyLevel = additionalSmithyLevel;
            UpdateWeapon();
        }
        additionalSmithyLevel = 0;
    }

    /// <summary>
    /// Returns true when the walk is over, either because the magnet finished or because the end of
    /// the route was reached. Returns false otherwise, including when the distance goes negative,
    /// in which case the method exits before the position is updated. The order is: timers, magnet,
    /// speed, freeze or movement, per-tick resets, per-tick skills, arrival, group timing, and
    /// finally position, zone and visuals.
    /// </summary>
    public bool Move(float deltaTime, float distanceDelta, float unitSpeed) {
        isVisualReady = false;
        // When the countdown reaches zero the invisibility skill is dropped.
        if (invisibleTimer > 0) {
            invisibleTimer -= deltaTime;
            if (invisibleTimer <= 0) {
                invisibilitySkill = null;
            }
        }

        if (UpdateMagnet(deltaTime)) {
            return true;
        }

        // A stunned group gives speed 0. The area coefficient is consumed on each tick, so area
        // effects have to reapply it every tick.
        float speed = group.stunDuration > 0 ? 0 : speedCoefficient * areaSpeedCoefficient;
        areaSpeedCoefficient = 1;

        // A frozen unit does not move. When the freeze expires, one negative skill is taken off
        // the count and the Freeze halo is removed.
        if (freezeTimer > 0) {
            freezeTimer -= deltaTime;
            if (freezeTimer <= 0) {
                negativeSkillsCount--;
                RemoveHalo(SkillEffectInfo.EffectType.Freeze);
            }
            speed = 0;
        } else if (magnetInfo == null) {
            float previousDistance = currentDistance;
            // For example, speedCoefficient 1, area 1, skillSlowdown 2 and all other factors 1
            // give a multiplier of 0.5.
            float speedMult = speed / skillSlowdownCoefficient / zoneSlowdownCoefficient * blindSpotSpeedCoefficient * group.groupSpeedCoefficient;

            // A disarmed unit's multiplier is divided by the owner's speedPercent, but only when
            // that value is positive, so a zero value causes no division.
            if (isDisarmed) {
                float playerDisarmSpeedCoef = owner.speedPercent;
                if (playerDisarmSpeedCoef > 0)
                {
                    speedMult /= playerDisarmSpeedCoef;
                }
            }

            // Gravity takes over movement completely, and throw-back returns an adjusted
            // multiplier. Only the plain case adds wind, and wind is not scaled by speedMult; it
            // depends on last tick's displacement.
            if (gravitySkill != null) {
                gravitySkill.HandleUnit(this, deltaTime);
                speedMult = 0;
            } else if (throwBackSkill != null) {
                speedMult = throwBackSkill.HandleUnit(this, speedMult, deltaTime);
            }
            else {
                currentDistance += Battle.current.environment.GetWindMultiplier(position - prevPosition) * deltaTime;
            }
            currentDistance += distanceDelta * speedMult;

            // Crossing the short-way point jumps to the mirrored distance. The short way can be
            // used only once, and the group is told about it.
            if (shortWay != null && previousDistance < shortWay.distance && currentDistance >= shortWay.distance) {
                currentDistance = routeLength - shortWay.distance;
                shortWay = null;
                group.OnShortWayUsed();
            }

            if (this.currentDistance < 0) {
                return false;
            }

            // These slowdowns last one tick, so whatever sets them has to do so again every tick.
            skillSlowdownCoefficient = 1;
            blindSpotSpeedCoefficient = 1;
            UpdateShootTimer(deltaTime);
            UpdateKillAura(deltaTime);
            UpdateAdditionalSmithyLevel();

            // Arriving at the end releases the boss target and ends the walk.
            if (this.currentDistance >= routeLength) {
                if (boss != null) {
                    boss.DiscardTarget(this);
                }
                return true;
            }
            // Only units moving in the group's direction with positive speed update the group's
            // timing. For example, 60 remaining, unitSpeed 10 and a multiplier of 0.5 give 12
            // seconds.
            if (direction == group.direction && speed > 0) {
                float distanceToPoint = routeLength - this.currentDistance;
                float timeToPointLocal = distanceToPoint / (unitSpeed * speedMult);
                group.minTimeToTarget = Mathf.Min(timeToPointLocal, group.minTimeToTarget);
                group.maxTimeToTarget = Mathf.Max(timeToPointLocal, group.maxTimeToTarget);
                group.minDistanceToTarget = Mathf.Min(distanceToPoint, group.minDistanceToTarget);
            }
        }
        // Reset before the zone is sampled again below, in both the frozen and the moving branch.
        zoneSlowdownCoefficient = 1;
        progress = route.spline.GetProgress(0, currentDistance, direction);

        float alpha;
        int orientation;
        float shiftAngle;

        float gameplayScale = module.GetBattle().GetRoot().GetGameplayScale();
        Map.ZoneType currentZone;
        Vector2 localPos =
            route.spline.InterpolateByDistance(currentDistance, progress,
                                               (int)splineIndex, direction, out alpha, out orientation,
                                               out currentZone, out shiftAngle, true) * gameplayScale;
        bool isFlying = route.isFlying;
        float height = !isFlying ? 0 : CalcHeight();
        // A magnet replaces the spline position completely, while gravity replaces only the
        // height.
        if (magnetInfo != null) {
            localPos = magnetInfo.GetPosition();
        } else if (gravitySkill != null) {
            height = gravitySkill.GetHeight(this);
        }
        Vector2 groundPos = localPos;
        localPos.y += height;
        if (!isFlying) {
            // Ground units sample the zone at their raised position; flying units ignore zone
            // slowdown.
            zoneSlowdownCoefficient = Battle.current.map.zones.GetSlowdownCoefficient(localPos, out currentZone);
        } else {
            zoneSlowdownCoefficient = 1;
        }
        this.isFlying = isFlying;
        zone = currentZone;
        // The shadow stays on the ground with depth z equal to y. The body uses z = y − 2 ×
        // height, and the group shift is added to x, y and z.
        shadowPos = new Vector3(groundPos.x, groundPos.y, groundPos.y);
        Vector3 unitPos = new Vector3(localPos.x, localPos.y, localPos.y - (2 * height));
        unitPos += group.shiftPosition.XYY();
        // The previous position is kept for the wind direction and for the velocity of death
        // souls.
        prevPosition = position;
        position = new Vector2(unitPos.x, unitPos.y);
        pos = unitPos;
        CheckEnemyTowersDetection();
        // The spline alpha is combined with the group alpha here, and PrepareVisual refines it
        // further.
        this.alpha = alpha * group.alpha;
        this.speed = speed;
        this.orientation = orientation;
        PrepareVisual(deltaTime);

        return false;
    }

    /// <summary>
    /// Applies each alpha factor in turn and stops as soon as alpha reaches zero. isVisualReady is
    /// set only after every factor has passed. The fake-group multiplier applies to groups that are
    /// not enemies, or to units spotted by a tower.
    /// </summary>
    private void PrepareVisual(float deltaTime) {
        if (isFullyInvisible) {
            return;
        }

        alpha = DetectFOW(alpha);
        if (alpha <= 0) {
            return;
        }

        alpha = DetectMagnet(alpha);
        if (alpha <= 0) {
            return;
        }

        alpha = DetectInvisibility(alpha);
        if (alpha <= 0) {
            return;
        }

        alpha = DetectRollBack(alpha);
        if (alpha <= 0) {
            return;
        }

        alpha = DetectShortWay(alpha);
        if (alpha <= 0) {
            return;
        }

        if (!group.isMyEnemy || isDetectedByEnemyTower) {
            alpha *= group.fakeAlphaMultiplier;
        }
        if (alpha <= 0) {
            return;
        }

        isVisualReady = true;

        if (isFlying) {
            return;
        }

        // The animation is advanced by deltaTime × speed, so it pauses while the unit is frozen or
        // stunned.
        currentAnimationParameters = ApplyAnimation(deltaTime * speed, orientation);
    }

    private MW2.Database.UnitInfo.Animations.AnimationParameters currentAnimationParameters;
    private Vector3 pos;
    private bool isVisualReady;
    private bool isFlying;
    private int orientation;
    private float alpha;
    private Vector3 shadowPos;

    private MW2.Database.UnitInfo.Animations.AnimationParameters ApplyAnimation(float deltaTime, int orientation) {
        return info.animations.Apply(deltaTime, this, orientation);
    }

    private float GetShadowSize(int orientation) {
        return info.animations.GetShadowSize(this, orientation);
    }

    /// <summary>
    /// Ignores a target equal to the current weapon plus the pending bonus, and ignores a repeat of
    /// a pending downgrade to the same target. Otherwise it records the target, switches the flags
    /// to downgrade and starts the hold timer that shows the downgrading sprites.
    /// </summary>
    public void Downgrade(sbyte weapon) {
        if (weapon == this.weapon + additionalSmithyLevel) {
            return;
        }
        if (needDowngrade && weapon == newWeapon + additionalSmithyLevel) {
            return;
        }
        newWeapon = weapon;
        upgrading = false;
        needDowngrade = true;
        needUpgrade = false;
        downgradeTimer = info.holdDowngradeSpriteDuration;
        animationTimer = 0;
    }

    /// <summary>
    /// Mirrors Downgrade, but clears the hold timer so the downgrading sprites are not shown.
    /// </summary>
    public void Upgrade(sbyte weapon) {
        if (weapon == this.weapon + additionalSmithyLevel) {
            return;
        }
        if (needUpgrade && weapon == newWeapon + additionalSmithyLevel) {
            return;
        }
        newWeapon = weapon;
        upgrading = false;
        needUpgrade = true;
        needDowngrade = false;
        downgradeTimer = 0;
        animationTimer = 0;
    }

    /// <summary>
    /// Base speed × speedCoefficient × areaSpeedCoefficient ÷ zoneSlowdownCoefficient, or 0 while
    /// frozen. For example, 10 × 1 × 1 ÷ 2 gives 5.
    /// </summary>
    public float GetSpeed() {
        return freezeTimer > 0
                   ? 0
                   : (owner.GetUnitsSpeed(isDisarmed))* speedCoefficient* areaSpeedCoefficient /
                     zoneSlowdownCoefficient;
    }

    /// <summary>
    /// Clamps the predicted distance to the route and reuses the progress stored by the last Move.
    /// </summary>
    private Vector2 GetPosition(float timeOffset) {
        float speed = GetSpeed();

        float byTimeDistance = speed * timeOffset;
        float distanceBefore = Mathf.Clamp(currentDistance + byTimeDistance, 0, routeLength);
        return route.spline.InterpolateByDistance(distanceBefore, progress, splineIndex, direction, false);
    }

    /// <summary>
    /// Compares the time for something moving at metersPerSecond to cover the current gap against
    /// the unit's remaining walk time, with a half-second margin. For example, a gap of 10 at 20
    /// takes 0.5 seconds, and 30 remaining at speed 10 takes 3 seconds, so the result is true.
    /// </summary>
    public bool IsValidAfterTime(Vector2 startPosition, float metersPerSecond) {
        float distance = Vector2.Distance(startPosition, position);
        float restDistance = routeLength - currentDistance;

        var time1 = distance / metersPerSecond;
        var time2 = restDistance / GetSpeed();

        return time1 < time2 - 0.5f;
    }

    /// <summary>
    /// Fixed-point search for an intercept point. It predicts where the unit will be after the
    /// flight time, measures the new gap, and averages it with the previous estimate to damp
    /// oscillation. After 50 rounds it returns the last prediction.
    /// </summary>
    public Vector2 GetPositionWithTime(Vector2 startPosition, float metersPerSecond) {
        float distance = Vector2.Distance(startPosition, GetPosition(0));

        Vector2 newPosition = Vector2.zero;

        for (int i = 0; i < 50; i++) {
            newPosition = GetPosition(distance / metersPerSecond);
            float newDistance = Vector2.Distance(startPosition, newPosition);
            distance = Mathf.Lerp(newDistance, distance, 0.5f);
        }

        return newPosition;
    }

    public void TeleportTo(PointInfo point) {
    }

    /// <summary>
    /// Move counts the timer down and drops the skill when it reaches zero.
    /// </summary>
    public void SetInvisible(float duration, UnitsInvisibility invisibilitySkill) {
        this.invisibilitySkill = invisibilitySkill;
        invisibleTimer = duration;
    }

    public void DisableInvisible() {
        invisibilitySkill = null;
        invisibleTimer = 0;
    }

    public Vector2 GetEffectOffset(AISkillAssistant.SkillType skillType) {
        return Vector2.zero;
    }

    /// <summary>
    /// Only unit modificators have an effect. The aura halo is added, and when scaling is enabled
    /// the new scale is evaluated from the current scaleFactor.
    /// </summary>
    public void AddModificator(ModificatorBase modificator) {
        if (!(modificator.infoBase is SkillUnitsModificatorInfoBase unitModificatorInfo)) {
            return;
        }

        AddHalo(unitModificatorInfo.auraType);
        if (unitModificatorInfo.useScale) {
            scaleFactor = unitModificatorInfo.scale.Eval(scaleFactor);
        }
    }

    public void RemoveModificator(ModificatorBase modificator) { }

    public T GetFirstOrDefaultModificator<T>(Func<T, bool> predicate = null) where T:ModificatorBase {
        return null;
    }

    public bool HasAnyModificator<T>(Func<T, bool> predicate = null) where T:ModificatorBase {
        return false;
    }

    public void GetModificators<T>(List<T> target, Func<T, bool> predicate = null) where T:ModificatorBase { }

    public bool ContainsModificator<T>(Func<T, bool> predicate = null) where T:ModificatorBase {
        return false;
    }

    #region Delayed Init from Save-state

    public void OnAfterRestore() {
    }

    #endregion

    /// <summary>
    /// Once stored, the charge is driven every tick by UpdateShootTimer.
    /// </summary>
    public void Charge(UnitsCharge chargeInfo) {
        this.chargeInfo = chargeInfo;
    }

    /// <summary>
    /// shootTimer decreases only while it is positive. TryShoot is called on every tick regardless,
    /// and the decision to shoot is left to it.
    /// </summary>
    private void UpdateShootTimer(float deltaTime) {
        if (chargeInfo == null) {
            return;
        }

        if (shootTimer > 0) {
            shootTimer -= deltaTime;
        }
        chargeInfo.TryShoot(this);
    }

    /// <summary>
    /// The killAura setter increments the group's count when no aura was present before. The timers
    /// start from the aura's configured values.
    /// </summary>
    public void CreateKillAura(UnitsKillAura killAuraInfo) {
        killAura = killAuraInfo;
        killAuraTimer = killAuraInfo.killAuraDuration;
        killAuraCollisionCheckCooldown = killAuraInfo.killAuraCollisionCheckCooldown;
    }

    private void UpdateKillAura(float deltaTime) {
        if (killAura == null) {
            return;
        }
        killAura.AdvanceTick(this, deltaTime);
    }

    /// <summary>
    /// Ignored while a magnet, throw-back or gravity skill is already moving the unit. The skill's
    /// duration is stored in specialSkillTimer.
    /// </summary>
    public void ThrowBack(MW2.Database.EnergySkills.Modificators.UnitsThrowBack skill) {
        if (hasSpecialMoveSkill) {
            return;
        }
        throwBackSkill = skill;
        specialSkillTimer = skill.duration;
    }
}
}
