/*
 * Moves a point toward a target with an accelerating, optionally clamped velocity. A Magnet holds
 * the shared tuning data and a pool of MagnetInfo records. Each MagnetInfo tracks one pull:
 * SetTarget sets it up, AdvanceTick moves it forward and GetPosition reads it. Each record returns
 * to its magnet's pool when deallocated.
 */
using System;
using MW2.Extensions;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
   public class Magnet {
      [Serializable]
      public class MagnetData {

         public float startVelocity;
         public float acceleration = 500f;
         public float minVelocity = -1f;
         public float maxVelocity = -1f;

      }
      public readonly MagnetData magnetData;

      private ObjectPool<MagnetInfo> magnetInfoPool = new ObjectPool<MagnetInfo>(10);

      public Magnet(MagnetData magnetData) {
         this.magnetData = magnetData;
      }

      /// <summary>
      /// Drops the pool, after which Allocate and Deallocate can no longer be used on this magnet.
      /// </summary>
      public void Unload() {
         magnetInfoPool = null;
      }

      public MagnetInfo Allocate() {
         var info = this.magnetInfoPool.Allocate();
         info.magnet = this;
         return info;
      }

      public void Deallocate(MagnetInfo magnetInfo) {
         this.magnetInfoPool.Deallocate(magnetInfo);
      }

      public class MagnetInfo : IntrusiveList<MagnetInfo>.Item {
         public Magnet magnet;

         public PointInfo target;
         public Vector2 startPosition;
         public float distance;

         public float way;
         public float velocity;

         public MagnetInfo() {
            // Register this item to weak reference tracker
            ME.WeakReferenceInfo.Register(this);
         }

         public bool isComplete => this.way >= this.distance;

         /// <summary>
         /// The distance is fixed from the unit's position at this moment; velocity restarts at
         /// startVelocity and way at zero.
         /// </summary>
         public void SetTarget(Unit unit, PointInfo targetPoint) {
            this.target        = targetPoint;
            this.startPosition = unit.position;
            this.distance      = (targetPoint.position - this.startPosition).magnitude;
            this.velocity      = this.magnet.magnetData.startVelocity;
            this.way           = 0;
         }

         /// <summary>
         /// The clamps apply only when set above zero. With startVelocity 0, acceleration 500 and
         /// deltaTime 0.1, velocity becomes 50 and way 5, then 100 and 15, or 80 and 13 when
         /// maxVelocity is 80.
         /// </summary>
         public void AdvanceTick(float deltaTime) {
            this.velocity += this.magnet.magnetData.acceleration * deltaTime;
            if (this.magnet.magnetData.minVelocity > 0f) {
               this.velocity = Mathf.Max(this.velocity, this.magnet.magnetData.minVelocity);
            }
            if (this.magnet.magnetData.maxVelocity > 0f) {
               this.velocity = Mathf.Min(this.velocity, this.magnet.magnetData.maxVelocity);
            }
            this.way      += this.velocity * deltaTime;
         }

         public Vector2 GetPosition() {
            // Clamping way keeps the factor in 0..1, while the end point is read from target on
            // each call. A distance of 100 and a way of 25 give a quarter of the way.
            var timeValue = Mathf.Clamp(this.way, 0f, this.distance) / this.distance;
            return Vector2.Lerp(this.startPosition, this.target.position, timeValue);
         }

         /// <summary>
         /// Returns null when there is no magnet whose pool could supply the copy.
         /// </summary>
         public MagnetInfo Clone() {

            if (this.magnet == null) return null;
            var clone = this.magnet.Allocate();
            clone.target            = this.target;
            clone.startPosition     = this.startPosition;
            clone.distance          = this.distance;
            clone.way               = this.way;
            clone.velocity          = this.velocity;

            return clone;

         }

         public void Deallocate() {
            this.magnet.Deallocate(this);
         }

         /// <summary>
         /// Releases what dest held, then gives dest its own clone, so dest and src are released
         /// separately.
         /// </summary>
         public static void CopyFrom(ref MagnetInfo dest, MagnetInfo src) {
            if (dest != null) dest.Deallocate();
            if (src == null) {
               dest = null;
               return;
            }

            dest = src.Clone();
         }

         /// <summary>
         /// Takes src itself with no copy, so that one record is now owned through dest.
         /// </summary>
         public static void MoveFrom(ref MagnetInfo dest, MagnetInfo src) {
            if (dest != null) dest.Deallocate();
            dest = src;
         }

      }
   }
}
