/*
 * Runs a boss that catches one unit at a time with its tongue and kills it at the midpoint of an
 * attack. It grows with each kill and, after a configured number of kills, explodes and resets
 * building upgrades to level 1. All mutable state lives in a ToadValue reached through values, so
 * CopyFrom can copy or restore it whole; the properties here only forward to it. Each AdvanceTick
 * runs the idle animation, the attack cycle, tongue drawing and the explosion countdown in that
 * order. The attached ToadVisualizer receives the matching animation, tongue and scale updates.
 */
using ME;
using MW2;
using MW2.Database;
using MW2.Database.Map;
using MW2.Extensions;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.UI.Gameplay.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Gameplay.Modules.Environment
{
  public class Toad : BossBase
  {
    /// <summary>
    /// Caps how many candidate ids FindTarget gathers before it picks one. It is also the starting
    /// capacity of ToadValue.targets.
    /// </summary>
    private const int maxTargets = 100;
    private readonly MapEnvironmentModule.Toad toadConfig;
    private ToadVisualizer toadVisualizer;
    /// <summary>
    /// Caches the unit for targetId. The getter refills it from the id, and the id is what is kept
    /// in the copied values.
    /// </summary>
    private Unit _target;

    public Toad.ToadValue toadValues => this.values as Toad.ToadValue;

    private float idleTimer
    {
      get => this.toadValues.idleTimer;
      set => this.toadValues.idleTimer = value;
    }

    private int unitsCount
    {
      get => this.toadValues.unitsCount;
      set => this.toadValues.unitsCount = value;
    }

    private float attackTimer
    {
      get => this.toadValues.attackTimer;
      set => this.toadValues.attackTimer = value;
    }

    private Unit target
    {
      get
      {
        if (this._target != null)
          return this._target;
        int targetId = this.toadValues.targetId;
        if (targetId == -1)
          return (Unit) null;
        this._target = Battle.current.units.GetUnitById(targetId);
        // When the id no longer resolves to a unit, the id is reset so that later reads return
        // null without another lookup.
        if (this._target == null)
          this.toadValues.targetId = -1;
        return this._target;
      }
      set
      {
        this._target = value;
        this.toadValues.targetId = value == null ? -1 : value.uniqueId;
      }
    }

    private Vector2 lastTargetPosition
    {
      get => this.toadValues.lastTargetPosition;
      set => this.toadValues.lastTargetPosition = value;
    }

    private float currentTongueVelocity
    {
      get => this.toadValues.currentTongueVelocity;
      set => this.toadValues.currentTongueVelocity = value;
    }

    private Toad.AttackState attackState
    {
      get => this.toadValues.attackState;
      set => this.toadValues.attackState = value;
    }

    private float tongueDuration
    {
      get => this.toadValues.tongueDuration;
      set => this.toadValues.tongueDuration = value;
    }

    private float explodeTimer
    {
      get => this.toadValues.explodeTimer;
      set => this.toadValues.explodeTimer = value;
    }

    private float explodeDelayTimer
    {
      get => this.toadValues.explodeDelayTimer;
      set => this.toadValues.explodeDelayTimer = value;
    }

    private bool isExploding => this.explodeTimer > 0f || this.explodeDelayTimer > 0f;

    private List<int> targets => this.toadValues.targets;

    public Toad(Module module, GameplayComponent root, MapEnvironmentModule.Toad toad)
      : base(module, root)
    {
      this.toadConfig = toad;
      // Replaces the base values with the type that toadValues casts to. Every forwarding property
      // reads through it.
      this.values = (BossBase.BossValueBase) new Toad.ToadValue();
    }

    public override void AdvanceTick(float deltaTime)
    {
      base.AdvanceTick(deltaTime);
      // UpdateAttack runs before UpdateTongue, so a target killed this tick is already cleared
      // when the tongue is drawn toward its last position.
      this.UpdateIdle(deltaTime);
      this.UpdateAttack(deltaTime);
      this.UpdateTongue();
      this.UpudateExplosion(deltaTime);
    }

    public ToadVisualizer GetToadVisualizer() => this.toadVisualizer;

    public void SetToadVisualizer(ToadVisualizer toadVisualizer)
    {
      this.toadVisualizer = toadVisualizer;
      if ((UnityEngine.Object) this.toadVisualizer == (UnityEngine.Object) null)
        return;
      // Scale and idle animation are applied as soon as a visualizer is attached, so it starts at
      // the size for the current kill count.
      this.UpdateUnits();
      this.toadVisualizer.Init(this);
      this.toadVisualizer.ChangeIdle();
      this.ResetIdleTimer();
    }

    private void ResetIdleTimer() => this.idleTimer = this.toadConfig.idleSwitchPeriod;

    private void UpdateTongue()
    {
      if (this.attackState != Toad.AttackState.Attacking)
        return;
      if (this.target != null)
        this.lastTargetPosition = this.target.position;
      // Progress peaks at 1 when attackTimer is at half the attack duration, and falls to 0 once
      // the timer is tongueDuration / 2 away from that point. With attackDuration 2 and
      // tongueDuration 0.5, attackTimer 1.1 gives offset 0.1 and t = 1 - 0.1 / 0.25 = 0.6, while
      // 1.5 gives t = 0.
      float offset = Mathf.Abs(this.toadConfig.attackDuration / 2f - this.attackTimer);
      float tongueDuration = this.tongueDuration / 2f;
      float t = 1f - Mathf.Min(offset, tongueDuration) / tongueDuration;
      this.toadVisualizer.SetTongueProgress(this.lastTargetPosition, t);
    }

    private void UpdateAttack(float deltaTime)
    {
      // Three phases share attackTimer. While it is non-negative, an attack or post-attack wait
      // counts down. Once it goes negative after an attack, the post-attack wait starts if one is
      // configured; otherwise a new target is sought. A new ToadValue has attackTimer 0 and
      // attackState Attacking, the enum's first value, so the first ticks pass through the
      // countdown and any post-attack wait before a target is looked for.
      if (this.attackTimer >= 0f)
      {
        this.attackTimer -= deltaTime;
        if (this.target != null && (double) this.attackTimer <= (double) this.toadConfig.attackDuration / 2.0)
        {
          Unit target = this.target;
          // The target is cleared before Kill, so the kill is not applied again on later ticks,
          // even when Kill reports failure.
          this.target = (Unit) null;
          // A failed kill returns at once, skipping the kill count and this tick's scale update.
          if (!target.Kill(PlayerStatistic.Key.UnitsKilledByBoss, true, false, false, UnitSoulDrawer.EffectType.None))
            return;
          ++this.unitsCount;
          if (this.unitsCount >= this.toadConfig.maxUnits)
          {
            // The count restarts before Explode, so the next UpdateUnits shrinks the toad back
            // toward minScale.
            this.unitsCount = 0;
            this.Explode();
          }
        }
        if (this.attackTimer > 0f)
          return;
        // Scale is refreshed only when a countdown ends, so growth shows after the attack rather
        // than at the kill.
        this.UpdateUnits();
      }
      else if (this.attackState == Toad.AttackState.Attacking && this.toadConfig.postAttackDuration > 0f)
      {
        this.attackTimer = this.toadConfig.postAttackDuration;
        this.attackState = Toad.AttackState.PostAttack;
        this.toadVisualizer.SetTongueProgress(this.lastTargetPosition, 0.0f);
      }
      else
      {
        // No new attack starts while exploding. The assignment inside the condition stores the
        // found target, or null, through the property.
        if (this.isExploding || (this.target = this.FindTarget()) == null)
          return;
        this.target.boss = this;
        this.attackState = Toad.AttackState.Attacking;
        this.attackTimer = this.toadConfig.attackDuration;
        this.toadVisualizer.ShowAttack();
        // The tongue must reach the target by the attack midpoint, so its speed is the distance
        // divided by half the duration, but never below the visualizer's tongueVelocity. With
        // distance 300, attackDuration 2 and tongueVelocity 500, the speed is 500 and
        // tongueDuration is 0.6. UpdateTongue halves that to 0.3 on each side of the midpoint.
        float magnitude = (((Component) this.toadVisualizer).transform.position.XY() - this.target.position).magnitude;
        this.currentTongueVelocity = magnitude / (this.toadConfig.attackDuration / 2f);
        this.currentTongueVelocity = Mathf.Max(this.currentTongueVelocity, this.toadVisualizer.tongueVelocity);
        this.tongueDuration = magnitude / this.currentTongueVelocity;
      }
    }

    private Unit FindTarget()
    {
      this.targets.Clear();
      float halfAttackDuration = this.toadConfig.attackDuration / 2f;
      for (UnitGroup unitGroup = Battle.current.units.groups.first; unitGroup != null; unitGroup = unitGroup.next)
      {
        for (Unit unit = unitGroup.units.first; unit != null; unit = unit.next)
        {
          // Skips units without flag 4 in zone, units already targeted, and units whose
          // timeToPoint is below half the attack duration, which is the moment of the kill.
          if (((byte) unit.zone & 4) == 0 || unit.targeted || unit.timeToPoint < halfAttackDuration)
            continue;
          this.targets.Add(unit.uniqueId);
          if (this.targets.Count >= maxTargets)
            return this.GetAndClearRandomUnitFromTargets();
        }
      }
      return this.GetAndClearRandomUnitFromTargets();
    }

    private Unit GetAndClearRandomUnitFromTargets()
    {
      int count = this.targets.Count;
      if (count == 0)
        return (Unit) null;
      // Picks one gathered id at random and empties the list, so no stale ids carry into the next
      // search.
      int id = this.targets[Random.GetInt(0, count)];
      this.targets.Clear();
      return Battle.current.units.GetUnitById(id);
    }

    private void UpdateIdle(float deltaTime)
    {
      if ((UnityEngine.Object) this.toadVisualizer == (UnityEngine.Object) null)
        return;
      this.idleTimer -= deltaTime;
      // When the timer drops below zero, it restarts at idleSwitchPeriod and a new idle variant is
      // chosen.
      if (this.idleTimer >= 0f)
        return;
      this.ResetIdleTimer();
      if ((UnityEngine.Object) this.toadVisualizer == (UnityEngine.Object) null)
        return;
      this.toadVisualizer.ChangeIdle();
    }

    private void UpdateUnits()
    {
      // The guard on maxUnits avoids dividing by zero. With 3 kills out of 10, the progress is
      // 0.3; the attack plus post-attack durations are passed as the duration.
      if (this.toadConfig.maxUnits <= 0 || (UnityEngine.Object) this.toadVisualizer == (UnityEngine.Object) null)
        return;
      this.toadVisualizer.SetScaleProgress((float) this.unitsCount / (float) this.toadConfig.maxUnits, this.toadConfig.postAttackDuration + this.toadConfig.attackDuration);
    }

    public void DiscardTarget(Unit unit)
    {
      this.target = (Unit) null;
      float halfAttackDuration = this.toadConfig.attackDuration / 2f;
      // Before the midpoint, only the target is dropped and the tongue keeps running toward the
      // last position. Past the midpoint, the timer is mirrored about it: with attackDuration 2,
      // an attackTimer of 0.4 becomes 1.6, which gives the same tongue progress in UpdateTongue.
      if (this.attackTimer >= halfAttackDuration)
        return;
      this.attackTimer = this.toadConfig.attackDuration - this.attackTimer;
    }

    private void Explode()
    {
      this.explodeDelayTimer = this.toadConfig.explodeDelay;
      this.explodeTimer = this.toadConfig.explosionDuration;
      // With no delay, the buildings are downgraded on the same tick and the delay branch in
      // UpudateExplosion is skipped.
      if (this.explodeDelayTimer <= 0f)
        this.Downgrade();
      this.toadVisualizer.Explode();
    }

    private void Downgrade()
    {
      List<PointInfo> points = Battle.current.gameplay.points;
      for (int index = 0; index < points.Count; ++index)
      {
        PointInfo pointInfo = points[index];
        // Each point whose base module is not at level 1 is reset to its owner's level-1 building
        // of the same type, and any running upgrade is stopped. Points with no such building are
        // left alone.
        if (pointInfo.baseModule.level != 1)
        {
          BuildingInfo buildingInfo = pointInfo.GetOwner().GetBuildingInfo(pointInfo.baseModule.type, 1);
          if (!((DatabaseItemBase) buildingInfo == (DatabaseItemBase) null))
          {
            pointInfo.baseModule.StopUpgrade(true);
            pointInfo.baseModule.SetBuildingInfo(buildingInfo, false);
          }
        }
      }
    }

    private void UpudateExplosion(float deltaTime)
    {
      if (!this.isExploding)
        return;
      if (this.explodeDelayTimer > 0f)
      {
        this.explodeDelayTimer -= deltaTime;
        if (this.explodeDelayTimer <= 0f)
        {
          // The overshoot carries into the explosion timer. With a delay of 0.05 and deltaTime
          // 0.1, the delay ends at -0.05, and explodeTimer is reduced by the remaining 0.05.
          deltaTime += this.explodeDelayTimer;
          this.Downgrade();
        }
        else
          return;
      }
      this.explodeTimer -= deltaTime;
    }

    public class ToadValue : BossBase.BossValueBase
    {
      public float idleTimer;
      public int unitsCount;
      public float attackTimer;
      /// <summary>
      /// -1 means there is no target.
      /// </summary>
      public int targetId;
      public Vector2 lastTargetPosition;
      public float currentTongueVelocity;
      public Toad.AttackState attackState;
      public float tongueDuration;
      public float explodeTimer;
      public float explodeDelayTimer;
      /// <summary>
      /// Preallocated at maxTargets, the most that FindTarget adds.
      /// </summary>
      public List<int> targets = new List<int>(maxTargets);

      public override BossBase.BossValueBase CreateInstance() => (BossBase.BossValueBase) new Toad.ToadValue();

      public override void CopyFrom(BossBase.BossValueBase value)
      {
        base.CopyFrom(value);
        Toad.ToadValue toadValue = value as Toad.ToadValue;
        this.idleTimer = toadValue.idleTimer;
        this.unitsCount = toadValue.unitsCount;
        this.attackTimer = toadValue.attackTimer;
        this.targetId = toadValue.targetId;
        this.lastTargetPosition = toadValue.lastTargetPosition;
        this.currentTongueVelocity = toadValue.currentTongueVelocity;
        this.attackState = toadValue.attackState;
        this.tongueDuration = toadValue.tongueDuration;
        this.explodeTimer = toadValue.explodeTimer;
        this.explodeDelayTimer = toadValue.explodeDelayTimer;
        // Copied into a new list, so the two instances never share one list.
        this.targets = new List<int>((IEnumerable<int>) toadValue.targets);
      }
    }

    public enum AttackState
    {
      Attacking,
      PostAttack,
    }
  }
}
