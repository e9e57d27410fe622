/*
 * Moves units from a source point to a destination point in two timed phases. In the grab phase
 * units are drained from the source at a steady rate. In the fill phase the collected units are
 * added to the destination. The info class holds the settings and two effect resources, and Create
 * builds a Modificator for each activation. Nothing moves until Use is called; AdvanceTick then
 * runs grab, a short pause and fill, and deactivates the modificator once all three report done.
 * If both durations are zero or less, the whole move happens inside Use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database.Skills;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.GameData;

namespace MW2.Database.EnergySkills.Modificators
{
	using Filters;
	using Gameplay;
	using Gameplay.Modules.Gameplay;

	[Serializable]
	public class PointsTeleport : SkillPointModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference
	{
		/// <summary>
		/// Inactive instance created by OnLoad from sourcePointEffectResource; it stays null if
		/// loading fails, and Use shows it on the source point only when it is non-null.
		/// </summary>
		public SkillVisualEffect sourcePointEffectView { get; private set; }
		[Header("Additional visual effects")]
		[ResourceParameters(ResourceBase.ControlType.None)]
		public ResourceAuto sourcePointEffectResource;
		/// <summary>
		/// Inactive instance created by OnLoad; StartFilling moves the modificator onto the
		/// destination point only when this is non-null.
		/// </summary>
		public SkillVisualEffect destinationPointEffectView { get; private set; }
		[ResourceParameters(ResourceBase.ControlType.None)]
		public ResourceAuto destinationPointEffectResource;
		
		[Header("Parameters")]
		public GDBool selectPoint;
		public GDBool removeIfUsedWrong;
		/// <summary>
		/// When true, GetUnitsCount takes movePercent percent of the source value and ignores the
		/// count passed to Use.
		/// </summary>
		public GDBool useMovePercent;
		public GDFloat movePercent;
		/// <summary>
		/// Seconds to drain the source; zero or less grabs everything at once inside Use.
		/// </summary>
		public GDFloat grabUnitsDuration;
		/// <summary>
		/// Seconds to fill the destination; zero or less adds all collected units at once.
		/// </summary>
		public GDFloat fillUnitsDuration;
		/// <summary>
		/// Modificator casts this to SkillPointsFilter; any other type leaves its filter null, and
		/// TestPoint then rejects every point.
		/// </summary>
		public SkillFilterBase targetFilter;
		
		public class Modificator : PointsModificatorBase
		{
			public readonly SkillPointsFilter filter;

			public PointsTeleport info { get; private set; }

			public bool used { get; private set; }
			public float grabTimer { get; private set; }
			public float grabToFillAwaitTimer { get; private set; }
			public float fillTimer { get; private set; }
			public float grabVelocity { get; private set; }
			public float fillVelocity { get; private set; }

			public PointInfo sourcePoint { get; private set; }
			public PointInfo destinationPoint { get; private set; }
			public float unitsCount { get; private set; }

			public float collectedCount { get; private set; }
			/// <summary>
			/// Fractional grabbed units; only whole units are allocated from the source, and the
			/// remainder carries over to the next tick.
			/// </summary>
			private float collectedAccumulator;

			public bool isGrabComplete { get; private set; }
			public bool isFilling { get; private set; }

			/// <summary>
			/// Owner of the source at the time of Use; if the owner changes during grab, grab ends
			/// early and filling starts.
			/// </summary>
			private Player pointOwner;

			public Modificator(PointsTeleport info) : base(info)
			{
				this.info = info;
				this.filter = this.info.targetFilter as SkillPointsFilter;
			}

			/// <summary>
			/// Swapping is allowed only until the grab phase completes.
			/// </summary>
			public override bool canBeSwapped
			{
				get
				{
					return this.isGrabComplete == false;
				}
			}

			/// <summary>
			/// Once Use has run, a point can no longer destroy this modificator.
			/// </summary>
			public override bool canBeDestroyedByPoint
			{
				get
				{
					if (base.canBeDestroyedByPoint == false) return false;
				
					return this.used == false;
				}
			}

			public override bool OnActivate(IEnumerable<IModifiable> modifiable)
			{
				// Pause of 0.1 seconds between the end of grab and the start of fill;
				// UpdateGrabToFillDelay counts it down.
				this.grabToFillAwaitTimer = 0.1f;

				return base.OnActivate(modifiable);
			}

			/// <summary>
			/// Resets the timers, computes the amount to move through GetUnitsCount and records the
			/// source owner; always returns true.
			/// </summary>
			public bool Use(PointInfo source, PointInfo destination, int intValue)
			{
				this.used = true;
				this.grabTimer = this.info.grabUnitsDuration.Get();
				this.fillTimer = this.info.fillUnitsDuration.Get();
				this.unitsCount = this.GetUnitsCount(source, intValue);
				this.pointOwner = source.GetOwner();

				if (this.grabTimer + this.fillTimer <= 0f)
				{
					// Instant move
					intValue = source.Allocate((int)this.unitsCount, true);
					destination.baseModule.Add(intValue);
					
					this.skillElement.Deactivate(this);
				}
				else
				{
					this.sourcePoint = source;
					this.destinationPoint = destination;
				
					// With no grab time, collectedCount is filled at once, and UpdateGrab marks
					// grab complete on the first tick.
					if (this.grabTimer <= 0f)
					{
						// Stop visual effects
						this.StopVisualEffects();
					
						// Instant grab units
						this.collectedCount = source.Allocate((int)this.unitsCount, true);
					}
					else
					{
						if (this.info.sourcePointEffectView != null)
						{
							StartVisualEffects(new[] { this.sourcePoint }, this.info.sourcePointEffectView);
						}
						
						// Calculate velocity
						this.grabVelocity = this.unitsCount / this.grabTimer;
					}

					// When fillTimer is zero or less, fillVelocity stays unset and StartFilling
					// adds everything at once.
					if (this.fillTimer > 0f)
					{
						// Calculate velocity
						this.fillVelocity = this.unitsCount / this.fillTimer;
					}
				}

				return true;
			}

			/// <summary>
			/// Returns true while the pause is still running, which makes AdvanceTick wait; it is
			/// reached only after grab reports done.
			/// </summary>
			private bool UpdateGrabToFillDelay(float deltaTime)
			{
				if (this.grabToFillAwaitTimer <= 0f) return false;
				this.grabToFillAwaitTimer -= deltaTime;
				return true;
			}
			
			/// <summary>
			/// Each phase returns true while it needs more ticks. On the tick where grab ends by
			/// its timer it still returns true, so the pause begins on the next tick.
			/// </summary>
			public override void AdvanceTick(float deltaTime)
			{
				base.AdvanceTick(deltaTime);

				if (this.used == false) return;
				
				if (this.UpdateGrab(deltaTime) == true) return;
				if (this.UpdateGrabToFillDelay(deltaTime) == true) return;
				if (this.UpdateFill(deltaTime) == true) return;
				
				// Deactivate
				this.skillElement.Deactivate(this);
			}

			/// <summary>
			/// Grab and fill pass checkExclude as false to the filter.
			/// </summary>
			public bool TestPoint(PointInfo point, bool checkExclude = true)
			{
				if (this.filter == null) return false;
				return this.filter.TestPoint(point, this.skillElement.owner, this.skillElement, checkExclude);
			}

			private bool UpdateGrab(float deltaTime)
			{
				if (this.isGrabComplete == true) return false;

				if (this.grabTimer <= 0f || this.unitsCount <= 0f)
				{
					this.isGrabComplete = true;
					return false;
				}

				if (this.sourcePoint.GetOwner() != this.pointOwner)
				{
					// pointOwner has changed, so need to fill destination point & deactivate skill
					this.isGrabComplete = true;
					this.StartFilling();
					
					return false;
				}
				if (this.TestPoint(this.destinationPoint, false) == false)
				{
					// destination point is not suitable, deactivate skill
					this.skillElement.Deactivate(this);
					return false;
				}
				
				// Decrement time
				this.grabTimer -= deltaTime;

				// Example: at 10 units per second and a deltaTime of 0.25, 2.5 is accumulated, 2
				// units are allocated and 0.5 is carried over.
				var unitsToGrab = Mathf.Min(deltaTime * this.grabVelocity, this.unitsCount);
				this.collectedAccumulator += unitsToGrab;

				if (this.collectedAccumulator >= 1f)
				{
					var realUnitsToGrab = (int)this.collectedAccumulator;
					this.collectedAccumulator -= realUnitsToGrab;

					var allocated = this.sourcePoint.Allocate(realUnitsToGrab, true);
					this.collectedCount += allocated;
					
					// unitsCount shrinks by the amount actually allocated, so it tracks what
					// remains to grab.
					this.unitsCount -= allocated;
				}
				
				if (this.grabTimer <= 0f)
				{
					// Start filling immediately
					this.StartFilling();

					return true;
				}

				return this.grabTimer > 0f;
			}
			
			/// <summary>
			/// If there is no fill time, the collected units go straight to the destination and the
			/// modificator deactivates. Otherwise, when a destination effect exists, the
			/// modificator moves from the source to the destination point, or merges into one
			/// already filling there. No caller in this class reads the return value.
			/// </summary>
			private bool StartFilling()
			{
				this.StopVisualEffects();

				if (this.fillTimer <= 0f)
				{
					this.destinationPoint.baseModule.Add(this.collectedCount);
					
					// Deactivate
					this.skillElement.Deactivate(this);
					return true;
				}
				
				// Start filling
				if (this.info.destinationPointEffectView != null)
				{
					this.OnRemoveFromPoint(this.sourcePoint); // Remove from points
					this.points.Remove(this.sourcePoint); // Prevent updating sourcePoint effects which is already released
					
					var fillingModificator = this.destinationPoint.GetFirstOrDefaultModificator<Modificator>(x => x.isFilling == true);
					if (fillingModificator != null)
					{
						// Add this modificator data to target filling point
						var newCollectedCount = fillingModificator.collectedCount + this.collectedCount;
						var newFillTimer = fillingModificator.fillTimer + this.fillTimer;
						var newVelocity = newCollectedCount / newFillTimer;

						fillingModificator.collectedCount = newCollectedCount;
						fillingModificator.fillTimer = newFillTimer;
						fillingModificator.fillVelocity = newVelocity;
						
						// Remove current modificator
						this.skillElement.Deactivate(this);
					}
					else
					{
						this.isFilling = true;
						this.StartVisualEffects(new[] { this.destinationPoint }, this.info.destinationPointEffectView);
						
						this.OnAddToPoint(this.destinationPoint); // Add to points
						this.points.Add(this.destinationPoint); // Add to existing points list
					}
				}
				
				return false;
			}

			/// <summary>
			/// Returns false once the fill time or collectedCount reaches zero. Each tick adds
			/// velocity times deltaTime, capped at what remains; unlike grab, fractional amounts
			/// are added directly.
			/// </summary>
			private bool UpdateFill(float deltaTime)
			{
				if (this.fillTimer <= 0f || this.collectedCount <= 0f) return false;
				
				if (this.TestPoint(this.destinationPoint, false) == false)
				{
					// destination point is not suitable, deactivate skill
					this.skillElement.Deactivate(this);
					return true;
				}
				
				if (this.fillTimer > 0f)
				{
					// Decrement time
					this.fillTimer -= deltaTime;

					// Example: at 10 units per second and a deltaTime of 0.1, 1 unit is added.
					var unitsToFill = Mathf.Min(this.fillVelocity * deltaTime, this.collectedCount);
					this.collectedCount -= unitsToFill;

					this.destinationPoint.baseModule.Add(unitsToFill);
					
					return true;
				}

				return false;
				
			}
			
			/// <summary>
			/// Copies every runtime field, including the references to both points and the recorded
			/// owner, so the clone continues the same move.
			/// </summary>
			public override ModificatorBase Clone()
			{
				var modificator = base.Clone() as Modificator;
				if (modificator == null) return null;

				modificator.info = this.info;
				
				modificator.used = this.used;
				modificator.grabTimer = this.grabTimer;
				modificator.fillTimer = this.fillTimer;
				modificator.grabVelocity = this.grabVelocity;
				modificator.fillVelocity = this.fillVelocity;
				modificator.sourcePoint = this.sourcePoint;
				modificator.destinationPoint = this.destinationPoint;
				modificator.unitsCount = this.unitsCount;
				modificator.collectedCount = this.collectedCount;
				modificator.collectedAccumulator = this.collectedAccumulator;
				modificator.isGrabComplete = this.isGrabComplete;
				modificator.isFilling = this.isFilling;
				modificator.pointOwner = this.pointOwner;
				modificator.grabToFillAwaitTimer = this.grabToFillAwaitTimer;
				
				return modificator;
			}

			/// <summary>
			/// Example: a value of 50 at 30 percent gives 15, and 7 at 50 percent truncates to 3.
			/// The Min keeps percentages above 100 from exceeding the point's value.
			/// </summary>
			public int GetUnitsCount(PointInfo pointInfo, int intValue)
			{
				if (this.info.useMovePercent.Get() == false) return intValue;
				
				intValue = (int)(pointInfo.GetValue() * this.info.movePercent.Get() / 100f);
				intValue = Mathf.Min(intValue, (int)pointInfo.GetValue());
				
				return intValue;
			}
		}

		public override ModificatorBase Create()
		{
			return new Modificator(this);
		}
		
		[NonSerialized]
		private ResourceAuto tempResource;

		/// <summary>
		/// Loads the source effect and then the destination effect in sequence. index counts the
		/// items, so case 1 is the source and case 2 is the destination. The base OnLoad runs after
		/// both have finished.
		/// </summary>
		public override void OnLoad(Action callback)
		{
			Action onAssetsLoaded = () => {
				base.OnLoad(callback);
			};

			var index = 0;
			ME.Utilities.CallInSequence<ResourceAuto>(onAssetsLoaded, true, (item, c) => {

				this.tempResource = item;

				index++;
				WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, asset => {

					switch (index)
					{
						case 1:
							// An instance that already exists is kept, so repeated loads do not
							// create a second one.
							if (this.sourcePointEffectView == null)
							{
								this.sourcePointEffectView = Instantiator.Instantiate(asset, true);
								this.sourcePointEffectView.gameObject.SetActive(false);
							}
							break;
						case 2:
							if (this.destinationPointEffectView == null)
							{
								this.destinationPointEffectView = Instantiator.Instantiate(asset, true);
								this.destinationPointEffectView.gameObject.SetActive(false);
							}
							break;
					}

					this.tempResource = null;
					c?.Invoke();

				}, () => {
			
					this.tempResource = null;
					c?.Invoke();

				}, true);
				
			},
			new [] { this.sourcePointEffectResource, this.destinationPointEffectResource }
			);
		}

		/// <summary>
		/// Clears the pools and destroys both instances, then nulls them so the next OnLoad creates
		/// them again.
		/// </summary>
		public override void OnUnload()
		{
			base.OnUnload();

			if (this.sourcePointEffectView != null)
			{
				this.sourcePointEffectView.ClearPool();
				Instantiator.Destroy(this.sourcePointEffectView);
			}
			if (this.destinationPointEffectView != null)
			{
				this.destinationPointEffectView.ClearPool();
				Instantiator.Destroy(this.destinationPointEffectView);
			}
			
			this.sourcePointEffectView = null;
			this.destinationPointEffectView = null;
		}

		/// <summary>
		/// Calls Unload on both effect resources after loading; the instances created in OnLoad are
		/// kept.
		/// </summary>
		public override void OnLoadLate()
		{
			base.OnLoadLate();
			
			WindowSystemResources.Unload(this, this.sourcePointEffectResource, false);
			WindowSystemResources.Unload(this, this.destinationPointEffectResource, false);
		}

		public void Validate()
		{
			
		}

		/// <summary>
		/// Returns the resource currently being loaded, and null between loads.
		/// </summary>
		public ResourceBase GetResource()
		{
			return this.tempResource;
		}
	}
}
