/*
 * Runs one group of units that travels along a single route in one direction, spawning rows of
 * units from a source point and moving them until they reach a target point. All persistent group
 * data sits in a Values object owned by a battle-state group, which lets it be copied and restored
 * apart from the live Unit objects. An Init overload binds the group to a state group, then
 * AdvanceTick runs once per simulation step: it spawns a new row whenever enough distance has been
 * covered, then moves every unit. Units that arrive are handed to their target and despawned. Live
 * units and their values sit in two parallel intrusive lists, and the add and remove methods keep
 * them in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Modificators;
using static MW2.Database.EnergySkills.Modificators.PointsSabotage;
using MW2.Extensions;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.Routes.Module;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MW2.Gameplay.Modules.Units {
  /// <summary>
  /// Each instance can itself be linked into an intrusive list of groups.
  /// </summary>
  public class UnitGroup : IntrusiveList<UnitGroup>.Item {
    /// <summary>
    /// Owning module, set by Init; used to spawn and despawn units and to keep the module-wide kill
    /// aura counter.
    /// </summary>
    [NonSerialized]
    [Serialization.SerializationLink]
    [HideInInspector]
    private Module module;

    /// <summary>
    /// Battle-state record whose values back almost every property below; assign it through
    /// stateGroup so values is rebound too.
    /// </summary>
    private BattleState.Groups.Group _stateGroup;
    /// <summary>
    /// Set by ChangeOwnerTo and used by the next Move to push the new owner onto each unit, then
    /// reset.
    /// </summary>
    private bool changeOwner;
    public IntrusiveList<Unit> units = new IntrusiveList<Unit>();

    /// <summary>
    /// Every property of this kind reads and writes through values, so it throws a
    /// NullReferenceException until a state group is bound.
    /// </summary>
    public int uniqueId {
      get { return values.uniqueId; }
      set { values.uniqueId = value; }
    }

    /// <summary>
    /// Note that GetTarget and HasTarget treat fromPoint as the destination when direction is true.
    /// </summary>
    public PointInfo fromPoint {
      get { return route.GetFrom(direction); }
    }

    public PointInfo toPoint {
      get { return route.GetTo(direction); }
    }

    public bool direction {
      get { return values.direction; }
      set { values.direction = value; }
    }

    public bool isFlying {
      get { return route.isFlying; }
    }

    public Route route {
      get { return values.route; }
      set { values.route = value; }
    }

    public int needCount {
      get { return values.needCount; }
      set { values.needCount = value; }
    }

    public int count {
      get { return values.count; }
      set { values.count = value; }
    }

    public int spawnedCount {
      get { return values.spawnedCount; }
      set { values.spawnedCount = value; }
    }

    public float scale {
      get { return values.scale; }
      set { values.scale = value; }
    }

    public float alpha {
      get { return values.alpha; }
      set { values.alpha = value; }
    }

    public Vector2 shiftPosition {
      get { return values.shiftPosition; }
      set { values.shiftPosition = value; }
    }

    public float lastRowDistance {
      get { return values.lastRowDistance; }
      set { values.lastRowDistance = value; }
    }

    /// <summary>
    /// The source point gets OnGroupClosed only on a false-to-true change; setting true twice
    /// notifies once, and reopening notifies nothing.
    /// </summary>
    public bool closed {
      get { return values.closed; }
      set {
        var onSetClosed = values.closed != value;
        values.closed = value;
        if (onSetClosed) {
          if (value) {
            this.fromPoint.OnGroupClosed(this);
          }
        }
      }
    }

    /// <summary>
    /// Recomputes the local-alliance flag through Battle.current, so an owner can only be set while
    /// a battle exists.
    /// </summary>
    public Player owner {
      get { return values.owner; }
      set {
        values.owner = value;
        inAllianceInLocalAnyPlayer = Battle.current.players.InAllianceWithAnyLocalPlayer(value);
      }
    }

    public bool isFake {
      get { return values.isFake; }
      set { values.isFake = value; }
    }

    public float fakeAlphaMultiplier {
      get { return values.fakeAlphaMultiplier; }
      set { values.fakeAlphaMultiplier = value; }
    }

    public float minFakeAlpha {
      get { return values.minFakeAlpha; }
      set { values.minFakeAlpha = value; }
    }

    public float maxFakeAlpha {
      get { return values.maxFakeAlpha; }
      set { values.maxFakeAlpha = value; }
    }

    public float fakeBlinkPeriod {
      get { return values.fakeBlinkPeriod; }
      set { values.fakeBlinkPeriod = value; }
    }

    public float fakeBlinkTimer {
      get { return values.fakeBlinkTimer; }
      set { values.fakeBlinkTimer = value; }
    }

    public bool isMyEnemy {
      get { return values.isMyEnemy; }
      set { values.isMyEnemy = value; }
    }

    public float groupSpeedCoefficient {
      get { return values.groupSpeedCoefficient; }
      set { values.groupSpeedCoefficient = value; }
    }

    public PointsShortWay shortWay {
      get { return values.shortWay; }
      set { values.shortWay = value; }
    }

    public bool hasAnyUnitWithShowTargetFlag {
      get { return values.hasAnyUnitWithshowTargetFlag; }
      set { values.hasAnyUnitWithshowTargetFlag = value; }
    }

    private bool firstInside {
      get { return values.firstInside; }
      set { values.firstInside = value; }
    }

    private bool ignoreOwner {
      get { return values.ignoreOwner; }
      set { values.ignoreOwner = value; }
    }

    public bool isSkeleton {
      get { return values.isSkeleton; }
      set { values.isSkeleton = value; }
    }

    public bool isExpandable {
      get { return values.isExpandable; }
      set { values.isExpandable = value; }
    }

    public bool inAllianceInLocalAnyPlayer {
      get { return values.inAllianceInLocalAnyPlayer; }
      private set { values.inAllianceInLocalAnyPlayer = value; }
    }

    /// <summary>
    /// Clamps to zero or above and changes the module counter only when the value crosses zero, so
    /// the module counts groups with any aura rather than stacks: 0→2 adds one, 2→3 adds nothing,
    /// 3→-1 stores 0 and subtracts one.
    /// </summary>
    public int killAuraCount {
      get { return values.killAuraCount; }
      set {
        var newValue = Mathf.Max(0, value);
        if (values.killAuraCount == 0 && newValue > 0) {
          this.module.killAuraGroupsCount += 1;
        } else if (values.killAuraCount > 0 && newValue == 0) {
          this.module.killAuraGroupsCount -= 1;
        }
        values.killAuraCount = newValue;
      }
    }


    /// <summary>
    /// Registers every new instance with WeakReferenceInfo.
    /// </summary>
    public UnitGroup() {
      WeakReferenceInfo.Register<UnitGroup>(this);
    }
    /// <summary>
    /// Gives the planned size while the group is still spawning and the living count once it is
    /// closed.
    /// </summary>
    public int progressCount {
      get { return !closed ? needCount : count; }
    }

    /// <summary>
    /// While open, averages living and planned counts, e.g. count 4 and needCount 10 give 7; once
    /// closed it is count.
    /// </summary>
    public int aiProgressCount {
      get { return !closed ? (count + needCount) / 2 : count; }
    }

    /// <summary>
    /// Rebinding also swaps values, so all properties switch to the new record at once; null
    /// unbinds them.
    /// </summary>
    public BattleState.Groups.Group stateGroup {
      get { return _stateGroup; }
      set {
        _stateGroup = value;
        values = _stateGroup != null ? _stateGroup.values : null;
      }
    }

    public Values values { get; private set; }

    public float minTimeToTarget {
      get { return values.minTimeToTarget; }
      set { values.minTimeToTarget = value; }
    }

    public float maxTimeToTarget {
      get { return values.maxTimeToTarget; }
      set { values.maxTimeToTarget = value; }
    }

    public float minDistanceToTarget {
      get { return values.minDistanceToTarget; }
      set { values.minDistanceToTarget = value; }
    }

    public float rowsOffset {
      get { return values.rowsOffset; }
      set { values.rowsOffset = value; }
    }

    public float stunDuration {
      get { return values.stunDuration; }
      set { values.stunDuration = value; }
    }

    /// <summary>
    /// Binds to a given state group and resets only the two minimum-to-target values to infinity,
    /// leaving every other stored value as the state group holds it.
    /// </summary>
    public void Init(Module module, BattleState.Groups.Group stateGroup) {
      this.module = module;
      this.stateGroup = stateGroup;
      this.minTimeToTarget = float.PositiveInfinity;
      this.minDistanceToTarget = float.PositiveInfinity;
    }

    /// <summary>
    /// Ignores the modificator and only marks the group as fake.
    /// </summary>
    public void SetSabotage(Modificator modificator) {
      isFake = true;
    }

    /// <summary>
    /// Reuses the state group already registered under uniqueId or allocates a fresh one, then
    /// fills in a full starting state.
    /// </summary>
    public void Init(Module module, int uniqueId, bool direction, Route route, int needCount, Player owner = null) {
      this.stateGroup = Battle.current.currentState.groups.GetByUniqueId(uniqueId);
      if (this.stateGroup == null) {
        this.stateGroup = Battle.current.currentState.groups.AllocateGroup();
      }
      this.module = module;
      this.uniqueId = uniqueId;
      this.direction = direction;
      this.fakeAlphaMultiplier = 1f;
      this.groupSpeedCoefficient = 1f;
      this.isExpandable = true;

      this.needCount = needCount;
      this.count = 0;

      this.shortWay = null;
      // route and direction must be set before anything reads fromPoint, since that property
      // resolves through both.
      this.route = route;

      // With no explicit owner the source point's owner is used; an explicit owner sets
      // ignoreOwner, so AdvanceTick will not close the group when the source changes hands.
      this.owner = owner ?? fromPoint.GetOwner();
      ignoreOwner = owner != null;

      rowsOffset = !isFlying ? this.module.GetBattle().parameters.units.rowsOffset : this.module.GetBattle().parameters.units.flyingRowsOffset;

      // Source point modificators get OnUnitsMoved before the spawn state below is reset.
      var modifs = fromPoint.modificators;
      for (var i = 0; i < modifs.Count; ++i) {
        if (!(modifs[i] is PointsModificatorBase m)) continue;
        m.OnUnitsMoved(this);
      }

      // Starting at a full rowsOffset makes the first row spawn on the first AdvanceTick.
      lastRowDistance = rowsOffset;
      // Going to false never calls OnGroupClosed.
      closed = false;
      changeOwner = false;
      firstInside = true;
      hasAnyUnitWithShowTargetFlag = false;
      this.minTimeToTarget = float.PositiveInfinity;
      minDistanceToTarget = float.PositiveInfinity;

      var pm = Battle.current.players;
      // The group counts as an enemy when the owner is allied with none of the local players.
      isMyEnemy = pm.LocalPlayersAll(x => !pm.InAlliance(this.owner, x));

      this.isSkeleton = this.fromPoint.baseModule.type == PointInfo.Type.Graveyard;

      this.alpha = 1f;
      this.scale = 1f;
      this.shiftPosition = Vector2.zero;
      this.killAuraCount = 0;
    }

    /// <summary>
    /// Returns the state group to the pool but keeps the references, so this group must not be used
    /// afterwards.
    /// </summary>
    public void ClearValues() {
      if (stateGroup == null) return;
      Battle.current.currentState.groups.DeallocateGroup(stateGroup);
    }

    public int GetUniqueId() {
      return uniqueId;
    }

    /// <summary>
    /// Caps the units still to spawn at the source point's value. Example: spawned 3, need 5, add
    /// 10 gives 15; with value 8, min(12, 8) + 3 = 11.
    /// </summary>
    public void AddNeedCount(int count) {
      needCount += count;
      needCount = Mathf.Min(needCount - spawnedCount, (int)fromPoint.baseModule.value) + spawnedCount;
    }

    public bool IsAlive() {
      return count > 0;
    }

    public bool IsClosed() {
      return closed;
    }

    public PointInfo GetTarget() {
      return !direction ? toPoint : fromPoint;
    }

    public bool HasTarget(PointInfo target) {
      return direction && fromPoint == target || !direction && toPoint == target;
    }

    public bool HasSource(PointInfo source) {
      return !direction && fromPoint == source || direction && toPoint == source;
    }

    /// <summary>
    /// Routes and owners are compared by index, not by reference.
    /// </summary>
    public bool HasRoute(Route route, bool direction) {
      return this.route.index == route.index && this.direction == direction;
    }

    public bool HasOwner(Player owner) {
      return this.owner.index == owner.index;
    }

    /// <summary>
    /// Despawns the units and optionally frees their values; only count is reset, and the units
    /// list and spawnedCount are left as they are.
    /// </summary>
    public void Clean(bool withValues = true) {
      module.DespawnUnits(units);
      if (withValues) module.DeallocateUnitValues(values.unitValues);
      count = 0;
    }

    /// <summary>
    /// Reads next before updating, so a unit may unlink itself during its own update.
    /// </summary>
    public void Update(float deltaTime) {
      if (Battle.current == null) return;
      if (Battle.current.status == Battle.Status.Paused || Battle.current.status == Battle.Status.Stopped) return;

      var u = units.first;
      while (u != null) {
        var unit = u;
        u = u.next;
        unit.Update(deltaTime);
      }
    }

    /// <summary>
    /// Adds one unit on a chosen lane at a chosen distance; raises count and spawnedCount but not
    /// needCount.
    /// </summary>
    public void AddUnit(short splineIndex, float distance = 0f) {
      var unit = module.SpawnUnitsWithValues(1);
      unit.Init(module, this, route, splineIndex, direction, owner, distance);
      values.unitValues.AddLast(unit.values);

      units.AddLast(unit);
      count += 1;
      spawnedCount += 1;
    }

    /// <summary>
    /// Per-step simulation: blink, stun countdown, row spawning while open, then movement. Example:
    /// deltaTime 0.1 at speed 3 gives distanceDelta 0.3.
    /// </summary>
    public void AdvanceTick(float deltaTime) {
      if (Battle.current == null) return;
      if (Battle.current.status == Battle.Status.Paused || Battle.current.status == Battle.Status.Stopped) return;

      UpdateFakeBlink(deltaTime);
      if (stunDuration > 0) {
        stunDuration -= deltaTime;
      }

      var subSplines = route.spline.subSplines.Length;
      var unitSpeed = owner.GetUnitsSpeed(false);
      var distanceDelta = deltaTime * unitSpeed;

      // A source that changed hands stops further spawning, unless the owner was forced at Init.
      if (!closed && !ignoreOwner && owner != fromPoint.GetOwner()) {
        closed = true;
      }

      if (!closed) {
        // Spawns at most one row per rowsOffset of travelled distance, one unit per lane
        // (subSplines).
        if (spawnedCount < needCount) {
          if (lastRowDistance >= rowsOffset) {
            var modifs = fromPoint.modificators;

            // The last row is trimmed: with 3 lanes, count 7 and needCount 8, the row asks for 1.
            var needCountForRow = count + subSplines <= needCount ? subSplines : needCount - count;
            // The point may grant fewer units than asked, and rowCount is what was granted; fake
            // groups pass false here.
            var rowCount = fromPoint.Allocate(needCountForRow, !isFake);

            var plagueSkillItem = fromPoint.baseModule.values.plagueSkillItem;

            // The spawned units come back as a chain, so next is read before AddLast relinks each
            // unit.
            var u = module.SpawnUnitsWithValues(rowCount);
            short index = 0;
            while (u != null) {
              var unit = u;
              u = u.next;
              unit.Init(module, this, route, index, direction, owner);
              PointsPlague.InitUnit(plagueSkillItem, unit);
              values.unitValues.AddLast(unit.values);
              ++index;

              if ((Object)shortWay != null) {
                // A short way with count 0 or less applies to every unit; otherwise only the first
                // count spawned units get it. Since index is raised first, spawnedCount + index is
                // the 1-based ordinal: with count 2 the first two units qualify and the third does
                // not.
                if (shortWay.count <= 0 || shortWay.count > 0 && spawnedCount + index <= shortWay.count) {
                  unit.shortWay = shortWay;
                }
              }

              units.AddLast(unit);

              for (var i = 0; i < modifs.Count; ++i) {
                if (!(modifs[i] is PointsModificatorBase m)) continue;
                m.OnUnitCreated(unit);
              }
            }

            count += rowCount;
            spawnedCount += rowCount;

            // Closes when the point granted less than asked, filled fewer lanes than exist, the
            // target count is met, or the source changed hands.
            if (rowCount < needCountForRow || rowCount < subSplines || count == needCount || !ignoreOwner && owner != fromPoint.GetOwner() ||
                spawnedCount >= needCount) closed = true;

            // Restarting the distance means the next row waits until the group has covered another
            // rowsOffset.
            lastRowDistance = 0;
          }
        }
        else closed = true;

        lastRowDistance += distanceDelta;
      }

      // Movement runs whether or not the group is closed.
      Move(deltaTime, distanceDelta, unitSpeed);
    }

    /// <summary>
    /// Fake groups blink. Example: period 0.5 and timer 0.7 give PingPong 0.3, t = 0.6, so alpha =
    /// 0.3 + 0.3 × 0.6 = 0.48.
    /// </summary>
    private void UpdateFakeBlink(float deltaTime) {
      if (isFake == false) {
        return;
      }

      fakeBlinkTimer += deltaTime;
      var val = Mathf.PingPong(fakeBlinkTimer, fakeBlinkPeriod);
      fakeAlphaMultiplier = Mathf.Lerp(minFakeAlpha, maxFakeAlpha, val / fakeBlinkPeriod);
    }

    /// <summary>
    /// Detaches a unit without despawning it and lowers all three counters, so a later InsertUnit
    /// into another group moves it with consistent totals.
    /// </summary>
    public void CutUnit(Unit unit) {
      units.Remove(unit);
      values.unitValues.Remove(unit.values);
      count -= 1;
      spawnedCount -= 1;
      needCount -= 1;
    }

    /// <summary>
    /// Mirror of CutUnit: raises all three counters and rebinds the unit to this group.
    /// </summary>
    public void InsertUnit(Unit unit) {
      units.AddLast(unit);
      values.unitValues.AddLast(unit.values);
      count += 1;
      spawnedCount += 1;
      needCount += 1;
      unit.Init(module, this, null);
    }

    /// <summary>
    /// Only count drops, so spawnedCount still includes the killed unit and spawning does not
    /// replace it.
    /// </summary>
    public void OnKill(Unit unit) {
      var values = unit.values;
      this.values.unitValues.Remove(values);
      units.Remove(unit);
      module.DespawnUnit(unit);
      module.DeallocateUnitValue(values);
      unit.values = null;
      count -= 1;
    }

    /// <summary>
    /// The units get the new owner at the next Move.
    /// </summary>
    public void ChangeOwnerTo(Player newOwner) {
      changeOwner = true;
      owner = newOwner;
    }

    /// <summary>
    /// minTimeToTarget is reset to infinity at the start of each pass.
    /// </summary>
    private void Move(float deltaTime, float distanceDelta, float unitSpeed) {
      minTimeToTarget = float.PositiveInfinity;

      var useKillerSkills = false;
      var u = units.first;
      while (u != null) {
        var unit = u;
        u = u.next;
        if (changeOwner) unit.ChangeOwnerTo(owner);
        // A true result means the unit arrived. Its destination is the magnet target if it has
        // one, otherwise its route end. Fake units arrive without being delivered.
        if (unit.Move(deltaTime, distanceDelta, unitSpeed)) {
          if (!isFake) {
            var m = unit.magnetInfo;
            var target = m == null ? unit.route.GetTo(unit.direction) : m.target;
            // Passes one unit, whether this is the group's first arrival, and whether it is the
            // last living unit.
            target.Inside(unit, 1, firstInside, count - 1 <= 0);
          }

          units.Remove(unit);
          count -= 1;
          values.unitValues.Remove(unit.values);
          module.DeallocateUnitValue(unit.values);
          module.DespawnUnit(unit);
          unit.values = null;
          firstInside = false;
        } else {
          // Only units still travelling can trigger killer skills.
          useKillerSkills |= unit.killerSkill != null;
        }
      }

      if (useKillerSkills) UseKillerSkills();
      changeOwner = false;
    }

    /// <summary>
    /// Killer units are copied into a pooled list first, so iteration does not depend on the live
    /// list if KillUnit alters it.
    /// </summary>
    private void UseKillerSkills() {
      var killerUnits = ListPool<Unit>.Get();
      killerUnits.Clear();
      for (Unit u = units.first; u != null; u = u.next) {
        if (u.killerSkill != null) killerUnits.Add(u);
      }
      for (int i = 0; i < killerUnits.Count; i++) {
        killerUnits[i].killerSkill.KillUnit(killerUnits[i]);
      }
      
      killerUnits.Clear();
      ListPool<Unit>.Release(killerUnits);
    }

    public Unit GetUnitById(int id) {
      // -1 stands for no unit; otherwise it is a linear search by uniqueId.
      if (id == -1) return null;
      return units.FirstOrDefault(x => x.uniqueId == id);
    }

    /// <summary>
    /// Rebuilds a live unit for each stored unit value; counts are untouched because they live in
    /// values.
    /// </summary>
    public void RestoreUnits() {
      for (var value = values.unitValues.first; value != null; value = value.next) {
        var unit = module.SpawnUnit();
        unit.Init(module, this, value);
        units.AddLast(unit);
      }
    }

    /// <summary>
    /// Despawns units but keeps their values in values.unitValues, so RestoreUnits can rebuild
    /// them.
    /// </summary>
    public void RemoveUnits() {
      for (var unit = units.first; unit != null;) {
        var next = unit.next;
        units.Remove(unit);
        module.DespawnUnit(unit);
        unit.values = null;
        unit = next;
      }
    }

    public void OnRemove() {
      StopShortWay();
    }

    /// <summary>
    /// Stops the short way only once no unit still carries it.
    /// </summary>
    public void OnShortWayUsed() {
      if ((Object)shortWay == null) return;

      for (var unit = units.first; unit != null; unit = unit.next) {
        if ((Object)unit.shortWay != null) return;
      }

      StopShortWay();
    }

    private void StopShortWay() {
      // The matching modificator must be looked up before shortWay is cleared, since the lookup
      // compares against it.
      var m = fromPoint.GetFirstOrDefaultModificator<PointsShortWay.Modificator>(x => x.infoBase == shortWay);
      shortWay = null;
      if (m == null) return;
      m.Stop();
    }

    /// <summary>
    /// Example: damage coefficient 1.5 times aiProgressCount 7 gives 10.5.
    /// </summary>
    public float GetAiDamageValue() {
      return owner.GetDamageCoefficient() * aiProgressCount;
    }

    /// <summary>
    /// Plain data record for the group, held by the battle state so it can be copied apart from
    /// live units.
    /// </summary>
    public class Values : ValuesBase {
      public int uniqueId;
      public bool direction;
      public Route route;

      public int needCount;

      public bool isExpandable;
      public int count;
      public int spawnedCount;
      public float lastRowDistance;
      public bool closed;
      public Player owner;

      public bool ignoreOwner;
      public bool isFake;
      public float fakeAlphaMultiplier = 1;
      public float minFakeAlpha = 0.3f;
      public float maxFakeAlpha = 0.6f;
      public float fakeBlinkPeriod = 0.5f;
      public float fakeBlinkTimer;
      public IntrusiveList<Unit.Values> unitValues = new IntrusiveList<Unit.Values>();
      public bool isMyEnemy;
      public float maxTimeToTarget;

      public int sabotage = -1;
      public bool firstInside = true;

      public float minDistanceToTarget = float.PositiveInfinity;
      public float minTimeToTarget = float.PositiveInfinity;
      public bool hasAnyUnitWithshowTargetFlag;
      public float groupSpeedCoefficient = 1;
      public PointsShortWay shortWay;
      public bool isSkeleton;

      public float rowsOffset;
      public bool inAllianceInLocalAnyPlayer;
      public float stunDuration;
      public int killAuraCount;
      public float scale = 1;
      public float alpha = 1;
      public Vector2 shiftPosition;

      /// <summary>
      /// Copies field by field; route, owner and shortWay stay shared references, while unit values
      /// are copied into fresh entries.
      /// </summary>
      public void CopyFrom(Values values) {
        uniqueId = values.uniqueId;
        direction = values.direction;
        needCount = values.needCount;
        count = values.count;
        spawnedCount = values.spawnedCount;
        lastRowDistance = values.lastRowDistance;
        closed = values.closed;
        owner = values.owner;
        ignoreOwner = values.ignoreOwner;
        isFake = values.isFake;
        fakeAlphaMultiplier = values.fakeAlphaMultiplier;
        minFakeAlpha = values.minFakeAlpha;
        maxFakeAlpha = values.maxFakeAlpha;
        fakeBlinkPeriod = values.fakeBlinkPeriod;
        fakeBlinkTimer = values.fakeBlinkTimer;
        route = values.route;
        sabotage = values.sabotage;
        firstInside = values.firstInside;
        isMyEnemy = values.isMyEnemy;
        minTimeToTarget = values.minTimeToTarget;
        maxTimeToTarget = values.maxTimeToTarget;
        groupSpeedCoefficient = values.groupSpeedCoefficient;
        hasAnyUnitWithshowTargetFlag = values.hasAnyUnitWithshowTargetFlag;
        shortWay = values.shortWay;
        isSkeleton = values.isSkeleton;
        rowsOffset = values.rowsOffset;
        isExpandable = values.isExpandable;
        inAllianceInLocalAnyPlayer = values.inAllianceInLocalAnyPlayer;
        stunDuration = values.stunDuration;
        scale = values.scale;
        alpha = values.alpha;
        shiftPosition = values.shiftPosition;
        killAuraCount = values.killAuraCount;
        CopyUnitValues(values);
      }

      private void CopyUnitValues(Values values) {
        // Frees this record's existing unit values first, so repeated copies do not pile up
        // entries.
        Battle.current.units.DeallocateUnitValues(this.unitValues);
        for (var o = values.unitValues.first; o != null; o = o.next) {
          var v = Battle.current.units.AllocateUnitValues(1);
          v.CopyFrom(o);
          unitValues.AddLast(v);
        }
      }
    }
  }
}
