/*
 * Moves a point along one spline of a route at the handler's velocity, keeps an optional visual
 * effect on that point, and calls the handler back every testPeriod seconds until the spline's end
 * is reached. All state lives in a Values object so it can be copied or cloned, and the public
 * properties are thin views over it. The main constructor fills Values, computes the starting
 * position and effect, seeds the random generator and registers the walker with the battle
 * environment. AdvanceTick then drives it each tick.
 */
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay;
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
   using Routes = Gameplay.Modules.Routes.Module;
   using static Battle;

   public class SplineWalker : IVisualEffectOwner {
      public class Values : ValuesBase {

         public int id;
         public float maxDuration;
         public long creationTick;
         public int effectOwnerId = -1;
         public Player owner;
         public bool direction;
         public Routes.Route route;
         public byte splineIndex;
         public ISplineWalkerHandler splineWalkerHandler;

         public float testTimer;
         public bool isDone;
         public float currentDistance;
         public int visualEffectHolderId = -1;
         public Vector2 position;
         public C5.C5Random random;

         public Values() {}

         /// <summary>
         /// Owner, route and handler references are shared, while random gets a new C5Random built
         /// from the other one, so the two copies do not share one instance.
         /// </summary>
         public void CopyFrom(Values other) {
            this.id                     = other.id;
            this.maxDuration            = other.maxDuration;
            this.creationTick           = other.creationTick;
            this.effectOwnerId          = other.effectOwnerId;
            this.owner                  = other.owner;
            this.direction              = other.direction;
            this.route                  = other.route;
            this.splineIndex            = other.splineIndex;
            this.splineWalkerHandler    = other.splineWalkerHandler;
            this.testTimer              = other.testTimer;
            this.isDone                 = other.isDone;
            this.currentDistance        = other.currentDistance;
            this.visualEffectHolderId   = other.visualEffectHolderId;
            this.position               = other.position;
            this.random                 = other.random != null ? new C5.C5Random(other.random) : null;
         }

         public Values Clone() {
            var clone = new Values();
            clone.CopyFrom(this);
            return clone;
         }

      }
      /// <summary>
      /// Values stores only the holder id, so a walker built from copied Values looks up the holder
      /// on first access. If the lookup fails, the id is set to -1 and later reads return null
      /// without searching.
      /// </summary>
      private VisualEffectHolder visualEffectHolder {
         get {
            if (this._visualEffectHolder != null) return this._visualEffectHolder;
            if (this.values.visualEffectHolderId < 0) return null;

            this._visualEffectHolder = Battle.current.visualEffects.GetHolderById(this.values.visualEffectHolderId);
            if (this._visualEffectHolder == null) {
               this.values.visualEffectHolderId = -1;
            }
            return this._visualEffectHolder;
         }
         // Keeps the id in Values in step with the cached holder.
         set {
            this._visualEffectHolder  = value;
            this.values.visualEffectHolderId = this._visualEffectHolder != null ? this._visualEffectHolder.id : -1;
         }
      }
      private VisualEffectHolder _visualEffectHolder;
      
      public readonly Values values = new Values();

      /// <summary>
      /// Adopts the given Values without creating an effect or registering with the environment.
      /// </summary>
      public SplineWalker(Values values) {
         this.values = values;
      }

      public SplineWalker(ISplineWalkerHandler splineWalkerHandler, Player sender, bool direction, Routes.Route route, byte splineIndex) {
         this.splineWalkerHandler   = splineWalkerHandler;
         this.player                = sender;
         this.direction             = direction;
         this.route                 = route;
         this.splineIndex           = splineIndex;
         this.creationTick          = Battle.current.GetTick();
         // Route length over velocity: 300 units at 50 per second gives 6 seconds, which also
         // becomes the effect duration.
         this.maxDuration           = route.GetLength() / splineWalkerHandler.velocity;
         // testTimer starts at zero, so this puts the first callback one testPeriod ahead.
         this.ResetTimer();
         
         this.CreateVisualEffect();
         
         // Addition binds before the shift, so creationTick 10 and splineIndex 2 give (10 + 1) <<
         // 2 = 44.
         var seed = this.creationTick + 1 << splineIndex;
         this.random = new C5.C5Random(seed);

         // Registration comes last, after all state is set.
         Battle.current.environment.AddSplineWalker(this);
      }

      public int id {
         get => this.values.id;
         set => this.values.id = value;
      }
      public float maxDuration {
         get => this.values.maxDuration;
         private set => this.values.maxDuration = value;
      }
      public long creationTick {
         get => this.values.creationTick;
         private set => this.values.creationTick = value;
      }

      public int effectOwnerId {
         get => this.values.effectOwnerId;
         set => this.values.effectOwnerId = value;
      }

      public Player player {
         get => this.values.owner;
         private set => this.values.owner = value;
      }
      public bool direction {
         get => this.values.direction;
         private set => this.values.direction = value;
      }
      public Routes.Route route {
         get => this.values.route;
         private set => this.values.route = value;
      }
      public float testTimer {
         get => this.values.testTimer;
         private set => this.values.testTimer = value;
      }
      public byte splineIndex {
         get => this.values.splineIndex;
         private set => this.values.splineIndex = value;
      }
      public ISplineWalkerHandler splineWalkerHandler {
         get => this.values.splineWalkerHandler;
         private set => this.values.splineWalkerHandler = value;
      }
      public float currentDistance {
         get => this.values.currentDistance;
         private set => this.values.currentDistance = value;
      }
      public Vector2 position {
         get => this.values.position;
         private set => this.values.position = value;
      }
      public bool isDone {
         get => this.values.isDone;
         private set => this.values.isDone = value;
      }

      public C5.C5Random random {
         get => this.values.random;
         private set => this.values.random = value;
      }

      /// <summary>
      /// Computes the starting position first, and starts no effect when the walker is already done
      /// or the handler has no effect source.
      /// </summary>
      private void CreateVisualEffect() {
         this.CalculateProgress();
         if (this.isDone == true) return;
         
         var vEffect = this.splineWalkerHandler.splineWalkerEffectSource;
         if (vEffect == null) return;
         
         this.visualEffectHolder             = Battle.current.visualEffects.StartVisualEffect(this, vEffect, this.position, this.maxDuration);
      }
      
      private void CalculateProgress() {
         var splineProgress = this.route.spline.GetProgress(0, this.currentDistance, this.direction);
         // Marks completion once and stops this owner's visual effects, but still computes the
         // position for this call.
         if (this.currentDistance >= this.route.spline.length && this.isDone == false) {
            this.isDone = true;
            Battle.current.visualEffects.StopVisualEffects(this);
         }

         // The spline result is multiplied by the gameplay scale to give the world position.
         var scale = Battle.current.GetRoot().GetGameplayScale();
         this.position = this.route.spline.InterpolateByDistance(
            this.currentDistance,
            splineProgress,
            this.splineIndex,
            this.direction,
            out _,
            out var _,
            out var _,
            out var _) * scale;
      }

      private void ResetTimer() {
         // Adds the period instead of assigning it, so any overshoot carries over: with testPeriod
         // 0.5, a timer at -0.1 becomes 0.4.
         this.testTimer += this.splineWalkerHandler.testPeriod;
      }

      public void AdvanceTick(float deltaTime) {
         // A finished walker neither moves nor calls the handler again.
         if (this.isDone == true) return;
         this.currentDistance += deltaTime * this.splineWalkerHandler.velocity;
         this.CalculateProgress();
         if (this.visualEffectHolder != null) {
            this.visualEffectHolder.position = this.position;
         }

         testTimer -= deltaTime;
         if (this.testTimer <= 0f) {
            this.ResetTimer();
            this.HandleWalker();
         }
      }
      
      private void HandleWalker() {
         if (this.splineWalkerHandler == null) return;
         this.splineWalkerHandler.HandleWalker(this);
      }
   }

}
