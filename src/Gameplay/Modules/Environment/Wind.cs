/*
 * Alternates a map's wind between idle periods and blows. The timers, force and direction indices
 * are stored in the environment module's values rather than in this object. The constructor starts
 * an idle period. Each AdvanceTick counts the idle timer down, starts a blow with a random
 * duration and strength when it runs out, and returns to idle when the blow timer runs out.
 * GetWindMultiplier reports how much the current force lies along a given direction, and returns
 * zero between blows.
 */
using MW2;
using MW2.Database.Map;
using MW2.Extensions;
using MW2.Managers;
using System;
using UnityEngine;

namespace MW2.Gameplay.Modules.Environment
{
  public class Wind
  {
    public readonly MapEnvironmentModule.Wind parameters;
    public readonly MW2.Gameplay.Modules.Environment.Module environment;

    public Wind.Values values => this.environment.values.wind;

    public Vector2 force
    {
      get => this.values.force;
      private set => this.values.force = value;
    }

    public float blowTimer
    {
      get => this.values.blowTimer;
      private set => this.values.blowTimer = value;
    }

    public float idleTimer
    {
      get => this.values.idleTimer;
      private set => this.values.idleTimer = value;
    }

    public int visualDirectionIndex
    {
      get => this.values.visualDirectionIndex;
      private set => this.values.visualDirectionIndex = value;
    }

    public int activeDirectionIndex
    {
      get => this.values.activeDirectionIndex;
      private set => this.values.activeDirectionIndex = value;
    }

    public Wind(MW2.Gameplay.Modules.Environment.Module module, MapEnvironmentModule.Wind wind)
    {
      this.environment = module;
      this.parameters = wind;
      this.SetupIdleTime();
    }

    private void SetupIdleTime()
    {
      // When advanceTick is set, the idle length comes from the battle's random source. Otherwise
      // the midpoint of the range is used, so 4 and 8 give 6.
      if (Battle.current.advanceTick)
        this.idleTimer = Battle.current.random.GetFloat(this.parameters.minIdleDuration, this.parameters.maxIdleDuration);
      else
        this.idleTimer = (this.parameters.minIdleDuration + this.parameters.maxIdleDuration) / 2f;
      // -1 marks the idle state for readers such as WinIndicator.
      this.visualDirectionIndex = -1;
    }

    private void SetupBlow()
    {
      this.blowTimer = Battle.current.random.GetFloat(this.parameters.minBlowDuration, this.parameters.maxBlowDuration);
      // The direction steps through eight 45-degree positions in turn and wraps after 7. Index 2
      // gives an angle of π / 2 and a force of (c, 0); index 0 gives (0, c).
      this.activeDirectionIndex = (this.activeDirectionIndex + 1) % 8;
      float angle = (float) System.Math.PI * this.activeDirectionIndex / 4f;
      this.visualDirectionIndex = this.activeDirectionIndex;
      float forceCoefficient = Battle.current.random.GetFloat(this.parameters.minWindForceCoeffecient, this.parameters.maxWindForceCoeffecient);
      float forceX = forceCoefficient * Mathf.Sin(angle);
      float forceY = forceCoefficient * Mathf.Cos(angle);
      this.force = new Vector2(forceX, forceY);
      AudioManager.Play(this.parameters.sfxOnActivate);
    }

    public void AdvanceTick(float deltaTime)
    {
      if (!this.parameters.isEnabled)
        return;
      this.UpdateWind(deltaTime);
    }

    private void UpdateWind(float deltaTime)
    {
      if (this.idleTimer > 0f)
      {
        this.idleTimer -= deltaTime;
        if (this.idleTimer > 0f)
          return;
        this.SetupBlow();
      }
      else
      {
        // This branch is reached when idleTimer is at or below zero. A blowTimer at or below zero
        // means no blow is running.
        if (this.blowTimer <= 0f)
          return;
        this.blowTimer -= deltaTime;
        if (this.blowTimer > 0f)
          return;
        this.SetupIdleTime();
      }
    }

    public float GetWindMultiplier(Vector2 unitDirection)
    {
      if (this.blowTimer <= 0f)
        return 0.0f;
      // Only the direction is normalized, so the result scales with the force. With force (0, 3),
      // a direction of (0, 5) gives 3, the opposite direction gives -3, and a perpendicular one
      // gives 0.
      return Vector2.Dot(unitDirection.normalized, this.force);
    }

    public class Values : ValuesBase
    {
      public Vector2 force;
      public float blowTimer;
      public float idleTimer;
      public int visualDirectionIndex;
      public int activeDirectionIndex;

      public void CopyFrom(Wind.Values values)
      {
        this.force = values.force;
        this.blowTimer = values.blowTimer;
        this.idleTimer = values.idleTimer;
        this.visualDirectionIndex = values.visualDirectionIndex;
        this.activeDirectionIndex = values.activeDirectionIndex;
      }
    }
  }
}
