/*
 * Base Unity component for skill modificator settings. It holds VisualEffects entries, each with
 * up to three effect resources (range, per object and HUD) that are loaded in sequence into
 * inactive instances. OnLoad walks the entries one after another before calling back, OnLoadLate
 * calls Unload on their resources, and OnUnload destroys the instances. PrepareRangeEffectPool
 * relies on range views that are already loaded and on the current battle window. Subclasses
 * implement Create to build the runtime modificator.
 */
using System;
using MW2.Database.Skills;
using static MW2.Gameplay.Modules.PlayersModule;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using ME;
using MW2.Database.Values;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;

namespace MW2.Database.EnergySkills.Modificators
{
	[Serializable]
	public abstract class SkillModificatorInfoBase : MonoBehaviour, ISkillModificatorInfo
	{
		[Header("Visual Effects")]
		public VisualEffects[] visualEffects;

		[Serializable]
		public class VisualEffects : ILoadableObject, ILoadableResource, IResourceReference
		{
			/// <summary>
			/// These properties read direct references from the resources, which are separate from
			/// the view instances that OnLoad creates.
			/// </summary>
			public SkillVisualEffect rangeEffect { get { return this.rangeEffectResource.GetDirectRef<SkillVisualEffect>(); } }
			public SkillVisualEffect everyObjectEffect { get { return this.everyObjectEffectResource.GetDirectRef<SkillVisualEffect>(); } }
			public SkillVisualEffect hudEffect { get { return this.hudEffectResource.GetDirectRef<SkillVisualEffect>(); } }

			public PlayersFilter visibleFilter;

			[ResourceParameters(ResourceBase.ControlType.None)]
			public ResourceAuto rangeEffectResource;
			[ResourceParameters(ResourceBase.ControlType.None)]
			public ResourceAuto everyObjectEffectResource;
			[ResourceParameters(ResourceBase.ControlType.None)]
			public ResourceAuto hudEffectResource;
			
			[NonSerialized]
			private SkillVisualEffect rangeEffectView;
			[NonSerialized]
			private SkillVisualEffect everyObjectEffectView;
			[NonSerialized]
			private SkillVisualEffect hudEffectView;

			[Header("Activation delay")]
			public float useDelay;

			public SkillVisualEffect GetRangeEffectView()
			{
				return this.rangeEffectView;
			}

			public SkillVisualEffect GetEveryObjectEffectView()
			{
				return this.everyObjectEffectView;
			}

			public SkillVisualEffect GetHudEffectView()
			{
				return this.hudEffectView;
			}

			[NonSerialized]
			private ResourceAuto tempResource;

			public ResourceBase GetResource()
			{
				return this.tempResource;
			}

			/// <summary>
			/// index 1, 2 and 3 map to the range, per-object and HUD resources, in array order.
			/// </summary>
			public void OnLoad(Action callback)
			{
				var index = 0;
				ME.Utilities.CallInSequence<ResourceAuto>(callback, true, (item, c) => {

					index++;
					this.OnEffectLoad(item, index, c);

				}, new [] {this.rangeEffectResource, this.everyObjectEffectResource, this.hudEffectResource}
				);
			}

			private void OnEffectLoad(ResourceAuto item, int index, Action c)
			{
				this.tempResource = item;

				// On failure the view stays null and the sequence moves on to the next resource.
				WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, asset => {
					
					switch (index)
					{
						case 1:
							if (this.rangeEffectView == null)
							{
								this.rangeEffectView = this.CreateEffect(asset);
							}
							break;
						case 2:
							if (this.everyObjectEffectView == null)
							{
								this.everyObjectEffectView = this.CreateEffect(asset);
							}
							break;
						case 3:
							if (this.hudEffectView == null)
							{
								this.hudEffectView = this.CreateEffect(asset);
							}
							break;
					}

					this.tempResource = null;
					c?.Invoke();

				}, () => {
			
					this.tempResource = null;
					c?.Invoke();

				}, true);
			}

			/// <summary>
			/// Instances are kept inactive until an effect uses them.
			/// </summary>
			private SkillVisualEffect CreateEffect(SkillVisualEffect asset)
			{
				var view = Instantiator.Instantiate(asset, true);
				view.gameObject.SetActive(false);
				return view;
			}

			public void OnLoadLate()
			{
				WindowSystemResources.Unload(this, this.rangeEffectResource, false);
				WindowSystemResources.Unload(this, this.everyObjectEffectResource, false);
				WindowSystemResources.Unload(this, this.hudEffectResource, false);
			}

			/// <summary>
			/// Only the range view's pool is cleared; Destroy is called on all three views and each
			/// field is then reset to null.
			/// </summary>
			public void OnUnload()
			{
				var view = this.GetRangeEffectView();
				if (view != null) view.ClearPool();
				
				Instantiator.Destroy(this.rangeEffectView);
				this.rangeEffectView = null;
				Instantiator.Destroy(this.everyObjectEffectView);
				this.everyObjectEffectView = null;
				Instantiator.Destroy(this.hudEffectView);
				this.hudEffectView = null;
			}

			public void Validate()
			{
				
			}
			
		}

		public abstract ModificatorBase Create();

		[NonSerialized]
		public float additionalActivationDelay = -1f;

		/// <summary>
		/// Creates a pool of one instance for each loaded range effect, parented to the battle
		/// window; entries without a range view are skipped.
		/// </summary>
		public void PrepareRangeEffectPool()
		{
			var parent = Battle.current.GetRoot().GetWindow().transform;
			for (var i = 0; i < this.visualEffects.Length; i++)
			{
				var rangeEffect = this.visualEffects[i].GetRangeEffectView();
				if (rangeEffect == null) continue;

				rangeEffect.CreatePool(1, parent);
			}
		}

		public virtual void OnLoad(Action callback)
		{
			ME.Utilities.CallInSequence<VisualEffects>(callback, this.visualEffects, (visualEffect, c) => {

				visualEffect.OnLoad(c);

			}, false);
		}

		public virtual void OnLoadLate()
		{
			for (int i = 0; i < this.visualEffects.Length; ++i)
			{
				this.visualEffects[i].OnLoadLate();
			}
		}

		public virtual void OnUnload()
		{
			for (int i = 0; i < this.visualEffects.Length; ++i)
			{
				this.visualEffects[i].OnUnload();
			}
		}
		
		/// <summary>
		/// Returns whether Kill succeeded; subclasses can override it to change how a unit is
		/// killed.
		/// </summary>
		public virtual bool KillUnit(Unit unit)
		{
			return unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills, false, false, false, UnitSoulDrawer.EffectType.None);
		}
	}
}
