/*
 * Tracks one stage of a skill during a battle: its activation and deactivation conditions, the
 * modificators it applies to targets, and its cursor and highlight visual effects. All mutable
 * state lives in the MessagePack-serializable Values object, and the properties forward to it, so
 * a snapshot can be copied with CopyFrom or swapped in with Init(Values). The constructor builds
 * conditions from the data element, and then Init or InitAt registers the element with the skills
 * module. AdvanceTick drives conditions and modificators; conditions report back through
 * OnConditionChanged, which calls Activate or Deactivate. Those either run OnActivate or
 * OnDeactivate directly or hand the request to the owner, depending on the control type. OnUnload
 * drops every reference, so no other call may follow it.
 */
using System.Collections.Generic;
using System.Linq;
using ME;
using MessagePack;
using MW2.Database.EnergySkills.Conditions;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.VisualEffects;
using MW2.Managers;
using MW2.UI.Gameplay.Gameplay.Components;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.EventSystems;
using System;

namespace MW2.Database.EnergySkills
{
	public class SkillElement : IVisualEffectOwner
	{
		/// <summary>
		/// Serializable snapshot of every piece of element state that must survive copying or
		/// restoring. Fields that are not in it, such as the cached skill item and the mouse effect
		/// holder, are rebuilt from it.
		/// </summary>
		[MessagePackObject]
		public class Values : ValuesBase
		{
			[Key(0)] public int skillItemId = -1;
			[Key(1)] public SkillDataElement element;
			[Key(2)] public SkillModifyCondition[] activateConditions;
			[Key(3)] public SkillModifyCondition[] deactivateConditions;
			[Key(4)] public List<ModificatorBase> modificators = new List<ModificatorBase>();
			[Key(5)] public Vector2 mousePosition;
			[Key(6)] public bool isActivated;
			[Key(7)] public bool isComplete;
			[Key(8)] public bool isCancelled;
			[Key(9)] public float time;
			[Key(10)] public float prevTime;
			[Key(11)] public int uniqueId = -1;
			/// <summary>
			/// Infinity means no bounded duration. CalcMaxDurationTime lowers it only when every
			/// deactivation condition is a timeout.
			/// </summary>
			[Key(12)] public float maxDutarion = float.PositiveInfinity;
			[Key(13)] public long creationTick;
			[Key(14)] public int index;
			[Key(15)] public bool areActivationConditionsReady;
			[Key(16)] public bool isActivatedByTouch;
			[Key(17)] public int effectOwnerId;
			[Key(18)] public SkillVisualEffect mouseCursorEffect;
			[Key(19)] public SkillVisualEffect onHilightEveryObjectEffect;
			[Key(20)] public bool ignoreConditions;

			/// <summary>
			/// Scalar fields and references to the data element and effect views are assigned
			/// directly, so both snapshots share them. Modificators and conditions are cloned, so
			/// each snapshot advances its own instances. The modificator list is cleared and
			/// refilled rather than replaced, so this object keeps its own list instance.
			/// </summary>
			public void CopyFrom(Values values)
			{
				element = values.element;
				skillItemId = values.skillItemId;
				mousePosition = values.mousePosition;
				isActivated = values.isActivated;
				isComplete = values.isComplete;
				isCancelled = values.isCancelled;
				time = values.time;
				prevTime = values.prevTime;
				uniqueId = values.uniqueId;
				maxDutarion = values.maxDutarion;
				creationTick = values.creationTick;
				index = values.index;
				areActivationConditionsReady = values.areActivationConditionsReady;
				isActivatedByTouch = values.isActivatedByTouch;
				effectOwnerId = values.effectOwnerId;
				mouseCursorEffect = values.mouseCursorEffect;
				onHilightEveryObjectEffect = values.onHilightEveryObjectEffect;
				ignoreConditions = values.ignoreConditions;

				modificators.Clear();
				for (int i = 0; i < values.modificators.Count; i++)
				{
					var modificator = values.modificators[i].Clone();
					modificators.Add(modificator);
				}

				// A null condition array in the source stays null here instead of becoming empty.
				activateConditions = values.activateConditions == null
					? null
					: values.activateConditions.Select(x => x.Clone()).ToArray();
				deactivateConditions = values.deactivateConditions == null
					? null
					: values.deactivateConditions.Select(x => x.Clone()).ToArray();
			}
		}

		public Values values = new Values();

		/// <summary>
		/// Cache only; values.skillItemId is the authoritative link, and the getter re-resolves the
		/// cache when they disagree.
		/// </summary>
		SkillItem _skillItem;
		/// <summary>
		/// Set by Init(Values). AdvanceTick uses it to rebuild the cursor and highlight effects
		/// once, after the battle leaves restoring.
		/// </summary>
		bool hasBeenRestored;
		/// <summary>
		/// Set when a local owner's active element gets a map-click condition change. It forces
		/// deactivation to go through the owner even when deactivationControl is 0, and
		/// OnConditionChanged clears it afterwards.
		/// </summary>
		bool useRemoteDeactivation;
		
		/// <summary>
		/// Creates one fresh condition per info entry of the data element. The deactivation
		/// conditions must exist before CalcMaxDurationTime runs, because it reads them. Needs
		/// Battle.current for the creation tick.
		/// </summary>
		public SkillElement(SkillDataElement element)
		{
			WeakReferenceInfo.Register(this);
			effectOwnerId = -1;
			this.element = element;
			activateConditions = new SkillModifyCondition[this.element.activateConditionsInfo.Length];
			for (int i = 0; i < this.element.activateConditionsInfo.Length; i++)
			{
				activateConditions[i] = this.element.activateConditionsInfo[i].Create();
			}
			deactivateConditions = new SkillModifyCondition[this.element.deactivateConditionsInfo.Length];
			for (int i = 0; i < this.element.deactivateConditionsInfo.Length; i++)
			{
				deactivateConditions[i] = this.element.deactivateConditionsInfo[i].Create();
			}
			creationTick = Battle.current.GetTick();
			CalcMaxDurationTime();
		}

		public SkillDataElement element { get { return values.element; } private set { values.element = value; } }
		/// <summary>
		/// Looks the item up by id when the cache is empty or belongs to another id, for example
		/// after Init(Values) swapped in a snapshot. A failed lookup resets the id to -1, so later
		/// calls return null without searching again.
		/// </summary>
		public SkillItem skillItem
		{
			get
			{
				if (values.skillItemId < 0)
					return null;

				if (_skillItem == null || _skillItem.uniqueId != values.skillItemId)
				{
					_skillItem = Battle.current.skills.GetSkillItem(values.skillItemId);

					if (_skillItem == null)
						values.skillItemId = -1;
				}

				return _skillItem;
			}
			private set
			{
				_skillItem = value;
				values.skillItemId = value != null ? value.uniqueId : -1;
			}
		}

		public SkillModifyCondition[] activateConditions { get { return values.activateConditions; } private set { values.activateConditions = value; } }
		public SkillModifyCondition[] deactivateConditions { get { return values.deactivateConditions; } private set { values.deactivateConditions = value; } }

		public List<ModificatorBase> modificators { get { return values.modificators; } private set { values.modificators = value; } }

		public Vector2 mousePosition { get { return values.mousePosition; } private set { values.mousePosition = value; } }
		/// <summary>
		/// Depends on skillItem resolving; with no item this access fails.
		/// </summary>
		public Player owner { get { return skillItem.owner; } }
		public bool isActivated { get { return values.isActivated; } private set { values.isActivated = value; } }
		public bool isComplete { get { return values.isComplete; } private set { values.isComplete = value; } }
		public bool isCancelled { get { return values.isCancelled; } private set { values.isCancelled = value; } }
		public float time { get { return values.time; } private set { values.time = value; } }
		public float prevTime { get { return values.prevTime; } private set { values.prevTime = value; } }
		public int uniqueId { get { return values.uniqueId; } private set { values.uniqueId = value; } }
		public int index { get { return values.index; } private set { values.index = value; } }
		public float maxDuration { get { return values.maxDutarion; } private set { values.maxDutarion = value; } }
		public long creationTick { get { return values.creationTick; } private set { values.creationTick = value; } }
		public int effectOwnerId { get { return values.effectOwnerId; } set { values.effectOwnerId = value; } }

		public Player player { get { return owner; } }
		public bool areActivationConditionsReady { get { return values.areActivationConditionsReady; } private set { values.areActivationConditionsReady = value; } }
		public bool isActivatedByTouch { get { return values.isActivatedByTouch; } set { values.isActivatedByTouch = value; } }
		public bool ignoreConditions { get { return values.ignoreConditions; } set { values.ignoreConditions = value; } }
		public float maxDurationByDeactivation { get { return element.maxDurationByDeactivation; } }

		SkillVisualEffect mouseCursorEffect { get { return values.mouseCursorEffect; } set { values.mouseCursorEffect = value; } }
		SkillVisualEffect onHilightEveryObjectEffect { get { return values.onHilightEveryObjectEffect; } set { values.onHilightEveryObjectEffect = value; } }
		
		/// <summary>
		/// Picks the first visual effects entry whose showEffectFor matches. In replay the owner's
		/// relation is tested against the owner itself; otherwise it is tested against any local
		/// player. With no match, both effect fields keep their current values.
		/// </summary>
		void InitElementEffects()
		{
			Battle battle = Battle.current;
			PlayersModule playersModule = battle.players;

			var visualEffectInfo = default(SkillDataElement.VisualEffectsInfo);
			if (battle.HasMode(Battle.Mode.Replay))
			{
				visualEffectInfo = element.visualEffects.FirstOrDefault(x =>
				{
					var myRelation = true;
					return playersModule.CompareMyRelations(owner, owner, x.showEffectFor) == myRelation;
				});
			}
			else
			{
				visualEffectInfo = element.visualEffects.FirstOrDefault(x =>
				{
					var myRelation = true;
					return playersModule.CompareMyRelationsToAnyLocal(owner, x.showEffectFor) == myRelation;
				});
			}

			if (visualEffectInfo == null)
			{
				return;
			}

			mouseCursorEffect = visualEffectInfo.GetMouseCursorEffectView();
			onHilightEveryObjectEffect = visualEffectInfo.GetOnHilightEveryObjectEffectView();
		}

		/// <summary>
		/// Bounds the duration only when every deactivation condition is a timeout; the first
		/// non-timeout condition returns with infinity. With All, the longest timeout wins; with
		/// Any, the shortest. Example: timeouts 2 and 5 give 5 under All and 2 under Any. An empty
		/// condition array gives 0 under All and infinity under Any.
		/// </summary>
		void CalcMaxDurationTime()
		{
			maxDuration = float.PositiveInfinity;

			var selfMaxTimeout = 0f;
			var selfMinTimeout = float.PositiveInfinity;

			for (var i = 0; i < deactivateConditions.Length; i++)
			{
				var conditionTimeOut = deactivateConditions[i].conditionInfo as SkillModificatorConditionTimeout;

				if (conditionTimeOut == null)
					return;

				selfMaxTimeout = Mathf.Max(selfMaxTimeout, conditionTimeOut.time);
				selfMinTimeout = Mathf.Min(selfMinTimeout, conditionTimeOut.time);
			}

			switch (element.deactivateIf)
			{
				case SkillDataElement.ConditionType.All:
					{
						maxDuration = selfMaxTimeout;
						break;
					}
				case SkillDataElement.ConditionType.Any:
					{
						maxDuration = selfMinTimeout;
						break;
					}
			}
		}

		/// <summary>
		/// Restores a snapshot. The current modificators are unregistered before the swap, because
		/// the modificators property reads from values and would point at the new set afterwards.
		/// The element keeps the uniqueId stored in the snapshot, and the registration return value
		/// is ignored.
		/// </summary>
		public void Init(SkillElement.Values values)
		{
			if (modificators != null)
			{
				for (var i = 0; i < modificators.Count; i++)
				{
					modificators[i].Unregister();
				}
			}

			this.values = values;
			Battle.current.skills.RegisterSkillElement(this);

			if (modificators != null)
			{
				for (var i = 0; i < modificators.Count; i++)
				{
					modificators[i].Register();
				}
			}

			hasBeenRestored = true;
		}

		/// <summary>
		/// Sets up the element and activates it at once on a single target. It skips condition
		/// checks, energy spending and the used-skill event. Effect views are resolved before
		/// ActivateAt, because CreateCursorEffect reads mouseCursorEffect.
		/// </summary>
		public void InitAt(SkillItem skillItem, int idx, IModifiable modifiable)
		{
			this.skillItem = skillItem;
			uniqueId = Battle.current.skills.RegisterSkillElement(this);
			index = idx;
			InitConditions();
			InitElementEffects();
			ActivateAt(modifiable);
		}

		/// <summary>
		/// Normal setup path. It registers for a new uniqueId, resolves the effect views, pre-pools
		/// five highlight effects, captures the owner's current pointer position and binds the
		/// conditions to this element.
		/// </summary>
		public void Init(SkillItem skillItem, int idx)
		{
			this.skillItem = skillItem;
			uniqueId = Battle.current.skills.RegisterSkillElement(this);
			index = idx;
			InitElementEffects();
			//init spawned one time effect pool
			if (onHilightEveryObjectEffect != null)
				onHilightEveryObjectEffect.CreatePool(5, Battle.current.GetRoot().GetWindow().transform);

			if (Battle.current != null && Battle.current.input != null)
			{
				mousePosition = Battle.current.input.GetMouseMovePosition(owner);
			}
			InitConditions();
		}

		void InitConditions()
		{
			for (var i = 0; i < activateConditions.Length; i++)
			{
				activateConditions[i].Init(this);
			}

			for (var i = 0; i < deactivateConditions.Length; i++)
			{
				deactivateConditions[i].Init(this);
			}
		}

		/// <summary>
		/// A completed or cancelled element does nothing. Conditions and modificators tick even
		/// before activation, but time only advances while active, and prevTime keeps the previous
		/// value so the last step can be read.
		/// </summary>
		public void AdvanceTick(float deltaTime)
		{
			if (isComplete || isCancelled)
				return;

			UpdateConditions(deltaTime);
			UpdateModificators(deltaTime);

			if (!isActivated)
				return;

			// Runs once after a restore finishes. Clearing mouseEffect makes CreateCursorEffect
			// search the module's holders again, because the holder reference is not part of the
			// snapshot.
			if (!Battle.current.isRestoring && hasBeenRestored && skillItem != null)
			{
				mouseEffect = null;
				CreateCursorEffect();
				HilightObjects();
				hasBeenRestored = false;
			}

			prevTime = time;
			time += deltaTime;
		}

		/// <summary>
		/// Per-frame update of whichever condition set is current. Unlike UpdateConditions, it does
		/// not check ignoreConditions or isComplete.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (isCancelled)
				return;

			var conditions = isActivated ? deactivateConditions : activateConditions;

			if (conditions == null)
				return;

			for (var i = 0; i < conditions.Length; i++)
			{
				var condition = conditions[i];
				condition.Update(deltaTime);
			}
		}

		/// <summary>
		/// The optional predicate filters which conditions advance; OnMouseDown uses it to advance
		/// only the instant conditions.
		/// </summary>
		void UpdateConditions(float deltaTime, System.Func<SkillModifyCondition, bool> predicate = null)
		{
			if (ignoreConditions) return;
			if (isCancelled)
				return;

			var conditions = isActivated ? deactivateConditions : activateConditions;

			if (conditions == null)
				return;

			for (var i = 0; i < conditions.Length; i++)
			{
				var condition = conditions[i];

				if (predicate != null && !predicate(condition))
					continue;

				condition.AdvanceTick(deltaTime);
			}
		}

		void UpdateModificators(float deltaTime)
		{
			for (var i = 0; i < modificators.Count; i++)
			{
				modificators[i].AdvanceTick(deltaTime);
			}
		}

		/// <summary>
		/// Before activation the position always follows the skill item. While active it follows
		/// only if the data element asks for position updates.
		/// </summary>
		public void OnMouseMove()
		{
			foreach (var condition in (isActivated ? deactivateConditions : activateConditions))
			{
				condition.OnMouseMove();
			}
			if (element.updateMousePosition || !isActivated)
			{
				mousePosition = skillItem.mousePosition;
			}

			MoveCursorEffect();
			HilightObjects();
		}

		/// <summary>
		/// Keeps one highlight effect per targeted object by comparing positions. An object counts
		/// as already highlighted when a non-mouse holder started within distance 1 of it (squared
		/// distance ≤ 1). A holder is stopped when its current position is farther than 1 from
		/// every available object. Example: a holder at (0,0) and an object at (0.5,0.5) have
		/// squared distance 0.5, so the effect is kept and none is added. A null object list stops
		/// all non-mouse effects of this element.
		/// </summary>
		void HilightObjects()
		{
			if (onHilightEveryObjectEffect == null)
				return;

			if (element.filter == null)
				return;

			var visualEffectsModule = Battle.current.visualEffects;

			var availableObjects = GetObjects(mousePosition);

			if (availableObjects == null)
			{
				var myDependentFilter = new Func<VisualEffectHolder, bool>(h => !h.effect.isMouseEffect);
				visualEffectsModule.StopVisualEffects(this, myDependentFilter);
				return;
			}

		    var holders = visualEffectsModule.GetHolders(this, h => !h.effect.isMouseEffect);
			var existingObjects = availableObjects.Where(x => holders.Any(y => (y.startPosition - x.position).sqrMagnitude <= 1));
			var newObjects = availableObjects.Where(x => !existingObjects.Contains(x));
			
			var newObjectPositions = newObjects.Select(x => x.position).ToList();
			var needBeRemove = holders.Where(x => availableObjects.All(y => (y.position - x.position).sqrMagnitude > 1)).ToList();

			visualEffectsModule.StopVisualEffects(needBeRemove);
		    visualEffectsModule.StartVisualEffects(this, newObjectPositions, onHilightEveryObjectEffect, maxDurationByDeactivation);
		}

		/// <summary>
		/// Before activation, instant conditions are first advanced with zero time so they can
		/// become ready on this click. Each condition of the current set receives the button
		/// through |= even after one returns true, and the result is true if any handled it.
		/// </summary>
		public bool OnMouseDown(PointerEventData.InputButton button)
		{
			if (isComplete)
				return false;

			if (!isActivated)
			{
				UpdateConditions(0, condition =>
					condition is SkillModificatorConditionInstant.Condition
				);
			}

			var conditions = isActivated ? deactivateConditions : activateConditions;
			var result = false;
			for (var i = 0; i < conditions.Length; i++)
			{
				result |= conditions[i].OnMouseDown(button);
			}

			return result;
		}

		public void OnConditionChanged(SkillModifyCondition skillModifyCondition)
		{
			if (isComplete || isCancelled)
				return;

			// For a remote owner under Remote control, local condition changes are ignored; the
			// state change has to come through the owner instead.
			if (!owner.isLocal)
			{
				var controlType = isActivated ? element.deactivationControl : element.activationControl;
				
				if (controlType == SkillDataElement.ControlType.Remote)
				{
					return;
				}
			}
			else
			{
				if (isActivated && skillModifyCondition is SkillModificatorConditionMapClick.Condition)
				{
					useRemoteDeactivation = true;
				}
			}
			
			var conditions = isActivated ? deactivateConditions : activateConditions;
			if (conditions == null || conditions.Length == 0)
				return;

			// All needs every condition of the current set ready, and Any needs at least one.
			// Otherwise the call returns without a state change.
			var conditionType = isActivated ? element.deactivateIf : element.activateIf;

			switch (conditionType)
			{
				case SkillDataElement.ConditionType.All:
					if (!conditions.All(x => { var isReady = true; return x.isReady == isReady; }))
						return;

					break;
				case SkillDataElement.ConditionType.Any:
					if (!conditions.Any(x => { var isReady = true; return x.isReady == isReady; }))
						return;

					break;
			}

			if (!isActivated)
			{
				areActivationConditionsReady = true;
				Activate();
			}
			else
			{
				Deactivate();
			}

			useRemoteDeactivation = false;
		}

		public void OnDragEnd()
		{
			HideCursorIcon();
		}

		/// <summary>
		/// Works only while the battle is in Started status. With activation control 0 the element
		/// activates here at the captured pointer position. Otherwise only the local owner forwards
		/// the request through owner.ActivateSkillElement, and for remote owners nothing happens.
		/// </summary>
		void Activate()
		{
			if (Battle.current == null || Battle.current.status != Battle.Status.Started)
				return;

			mouseEffect = null;

			if (!isActivatedByTouch)
			{
				HideCursorIcon();
			}

			if (isActivated || isComplete)
			{
				return;
			}

			mousePosition = Battle.current.input.GetMouseMovePosition(owner);

			if (element.activationControl == 0)
			{
				OnActivate(mousePosition);
				HilightObjects();
				return;
			}

			if (!owner.isLocal)
				return;

			owner.ActivateSkillElement(this, mousePosition);
		}

		/// <summary>
		/// Refunds the skill's full energy cost to the owner, whatever amount OnActivate actually
		/// deducted.
		/// </summary>
		public void RestoreBackEnergy()
		{
			owner.skillEnergy += this.skillItem.skillData.energy;
		}

		/// <summary>
		/// Applies activation. For energy-spending elements it logs usage only for a local human in
		/// a real, non-replay match. It deducts the skill's energy, or the positive
		/// customEnergySpending for special skills, then counts slot use, plays sound and resets
		/// cooldown. It then marks the activation conditions ready, creates the cursor effect and
		/// instantiates the modificators on the filtered targets.
		/// </summary>
		public void OnActivate(Vector2 position)
		{
			var battle = Battle.current;
			if (element.isSpendsEnergy)
			{
				if (owner.isLocal && !owner.isBot && battle.matchingParameters.real && !battle.HasMode(Battle.Mode.Replay))
				{
					var usedSkillData = new SkillsModule.UsedSkillData()
					{
						owner = owner,
						slotIndex = skillItem.slotIndex,
						tick = battle.GetTick()
					};
					battle.skills.AddUsedSkillData(usedSkillData);
				}

				if (!skillItem.skillData.isSpecial)
				{
					owner.skillEnergy -= skillItem.skillData.energy;
				}
				else
				{
					if (element.customEnergySpending > 0)
						owner.skillEnergy -= element.customEnergySpending;
				}

				battle.skills.SetLastUsedSkill(this.skillItem.skillData.botSkill, this.uniqueId);
				// Slots 0 to 3 map to the statistics keys SkillSlot1 to SkillSlot4; any other slot
				// index adds nothing.
				switch (skillItem.slotIndex)
				{
					case 0:
						{
							owner.stats.Add(PlayerStatistic.Key.SkillSlot1, 1);
							break;
						}
					case 1:
						{
							owner.stats.Add(PlayerStatistic.Key.SkillSlot2, 1);
							break;
						}
					case 2:
						{
							owner.stats.Add(PlayerStatistic.Key.SkillSlot3, 1);
							break;
						}
					case 3:
						{
							owner.stats.Add(PlayerStatistic.Key.SkillSlot4, 1);
							break;
						}
				}

				var playersModule = battle.players;

				if (playersModule.CompareMyRelationsToAnyLocal(owner, this.skillItem.skillData.sfxPlayersFilter))
					AudioManager.Play(this.skillItem.skillData.sfxOnUse);
				
				skillItem.ResetCooldown();
			}

			for (var i = 0; i < activateConditions.Length; i++)
			{
				activateConditions[i].SetReadyInstant();
			}

			isActivated = true;
			mousePosition = position;

			var isBot = Battle.current.matchingParameters.botClient;

			// The input only takes this element when a cursor effect or icon was produced, and
			// only for a local human owner or on a bot client.
			if (CreateCursorEffect())
			{
				if (owner.isLocalNotBot || isBot)
					Battle.current.input.SetSkillElement(owner, this);
			}

			IEnumerable<IModifiable> availableObjects = null;

			if (element.filter != null)
			{
				if (element.updateMousePosition)
				{
					var pointFilter = element.filter as SkillPointsFilter;
					this.owner.ApplyPointGlowFilter(pointFilter);
				}
				availableObjects = element.filter.GetObjects(this);

				// A filter that yields null stops activation here, so no modificators are created
				// and onSkillUsed is not raised. Energy already spent above stays spent.
				if (availableObjects == null)
				{
					return;
				}
			}

			for (var i = 0; i < element.modificators.Length; i++)
			{
				var modificator = element.modificators[i];
				if (modificator == null)
					continue;

				var newModificator = modificator.Create();
				newModificator.Init(this);

				// A modificator is kept only if its OnActivate returns true.
				if (newModificator.OnActivate(availableObjects))
				{
					modificators.Add(newModificator);
				}
			}

			if (element.isSpendsEnergy)
			{
				owner.onSkillUsed.Invoke(owner, skillItem);
			}
		}
		/// <summary>
		/// Activation path used by InitAt: the target's position becomes the pointer position, and
		/// modificators go straight onto that one target.
		/// </summary>
		void ActivateAt(IModifiable modifiable)
		{
			isActivated = true;
			mousePosition = modifiable.position;
			CreateCursorEffect();
			SilentActivate(modifiable);
		}

		/// <summary>
		/// Moves the effects owned by each modificator. The cursor effect is moved separately by
		/// MoveCursorEffect.
		/// </summary>
		public void MoveTo(Vector2 position)
		{
			mousePosition = position;

			for (var i = 0; i < modificators.Count; i++)
			{
				modificators[i].MoveEffects();
			}
		}

		/// <summary>
		/// Same modificator creation as in OnActivate, but aimed at one given target. It does not
		/// touch the filter, energy, statistics or the onSkillUsed event.
		/// </summary>
		public void SilentActivate(IModifiable modifiable)
		{
			for (var i = 0; i < element.modificators.Length; i++)
			{
				var modificator = element.modificators[i];
				if (modificator == null)
					continue;

				var newModificator = modificator.Create();
				newModificator.Init(this);

				if (newModificator.OnActivate(new List<IModifiable>() {modifiable}))
				{
					modificators.Add(newModificator);
				}
			}
		}

		/// <summary>
		/// Mirror of Activate. Deactivation runs here under control 0 unless useRemoteDeactivation
		/// is set; otherwise only a local owner forwards it.
		/// </summary>
		public void Deactivate()
		{
			if (!isActivated)
				return;

			if (element.deactivationControl == 0 && !useRemoteDeactivation)
			{
				OnDeactivate();
				return;
			}

			if (!owner.isLocal)
				return;

			owner.DeactivateSkillElement(this, useRemoteDeactivation);
		}

		/// <summary>
		/// The isActivated guard makes this run once. Setting isComplete makes AdvanceTick stop.
		/// Modificators are told to deactivate but stay in the list.
		/// </summary>
		public void OnDeactivate()
		{
			if (!isActivated) return;
			isActivated = false;
			isComplete = true;
			
			for (var i = 0; i < modificators.Count; i++)
			{
				modificators[i].OnDeactivate();
			}
			
			if (element.isSpendsEnergy)
			{
				Battle.current.skills.SetLastDeactivatedSkill(skillItem.skillData.botSkill);
			}

			RemoveEffects();

			if (element.updateMousePosition)
			{
				owner.ApplyPointGlowFilter(null);
				if (owner == Battle.current.players.mouseOwner)
				{
					OnHideCursorIcon();
				}
			}
		}

		/// <summary>
		/// An energy-spending element cannot be cancelled once active, which keeps its spent energy
		/// and usage stats from being undone by a cancel.
		/// </summary>
		public bool canBeCancelled
		{
			get
			{
				if (isComplete || isCancelled)
					return false;
				if (element.isSpendsEnergy && isActivated)
					return false;
				return true;
			}
		}

		/// <summary>
		/// The order is event, cursor cleanup, then Deactivate. After that the element is forced to
		/// complete and cancelled and all its effects are stopped, even when Deactivate was
		/// forwarded to the owner or the element was never active.
		/// </summary>
		public bool Cancel()
		{
			if (!canBeCancelled)
				return false;

			owner.onSkillCanceled.Invoke(owner, skillItem);
			mouseEffect = null;
			HideCursorIcon();
			Deactivate();
			isComplete = true;
			isCancelled = true;
			Battle.current.visualEffects.StopVisualEffects(this);
			return true;
		}
		
		public void Unregister()
		{
			Battle.current.skills.UnregisterSkillElement(uniqueId);
			for (var i = 0; i < modificators.Count; i++)
			{
				modificators[i].Unregister();
			}
		}

		/// <summary>
		/// Both overloads assume the data element has a filter.
		/// </summary>
		public List<IModifiable> GetObjects()
		{
			return element.filter.GetObjects(this);
		}
		
		public List<IModifiable> GetObjects(Vector2 position)
		{
			return element.filter.GetObjects(this, position);
		}

		/// <summary>
		/// Not part of Values, so it is lost on restore and recovered by RestoreMouseEffect from
		/// the visual effects module.
		/// </summary>
		VisualEffectHolder mouseEffect;
		
		/// <summary>
		/// Reuses an existing holder of this element flagged as the mouse effect, so a restore does
		/// not create a second cursor effect.
		/// </summary>
		public bool RestoreMouseEffect()
		{
			if (mouseEffect != null)
				return true;
			
			mouseEffect = Battle.current.visualEffects.GetHolders(this).FirstOrDefault(x =>
			{
				var mouseEffectTrue = true;
				return x.effect.isMouseEffect == mouseEffectTrue;
			});
			
			return mouseEffect != null;
		}

		/// <summary>
		/// Returns false unless active and not cancelled, and returns true at once when a cursor
		/// holder already exists. Otherwise it pools and starts the cursor effect under the game
		/// window or the HUD, depending on the effect location. It then reports whether the cursor
		/// icon applies.
		/// </summary>
		public bool CreateCursorEffect()
		{
			if (!isActivated || isCancelled)
				return false;

			if (RestoreMouseEffect())
				return true;

			var visualEffectsModule = Battle.current.visualEffects;

			if (mouseEffect != null)
				visualEffectsModule.StopVisualEffect(mouseEffect);

			if (mouseCursorEffect != null)
			{
				var locationRoot = mouseCursorEffect.effectLocation == SkillVisualEffect.EffectLocation.GameScene
					? Battle.current.GetRoot().GetWindow().transform
					: Battle.current.GetRoot().hudScreen.transform;
				mouseCursorEffect.CreatePool(1, locationRoot);
				mouseEffect = visualEffectsModule.StartVisualEffect(this, mouseCursorEffect, mousePosition, maxDurationByDeactivation);
				mouseEffect.effect.isMouseEffect = true;
				mouseEffect.effect.elementIndex = index;
			}

			return ShowCursorIcon();
		}

		/// <summary>
		/// False when there is no battle or during replay, and false for touch activation. Unless
		/// immediatly is set, a deactivation condition must need the cursor. The icon UI is enabled
		/// only for the mouse owner, but the result is true for any owner that passes the earlier
		/// checks.
		/// </summary>
		bool ShowCursorIcon(bool immediatly = false)
		{
			if (Battle.current == null ||
				!Battle.current.HasNoMode(Battle.Mode.Replay))
			{
				return false;
			}

			if (!immediatly)
			{
				var show = false;

				for (var i = 0; i < deactivateConditions.Length; i++)
				{
					var condition = deactivateConditions[i];

					if (condition.needInCursor)
					{
						show = true;
						break;
					}
				}

				if (!show)
				{
					return false;
				}
			}

			if (isActivatedByTouch)
			{
				return false;
			}

			if (Battle.current.players.mouseOwner == owner)
			{
				var skillCursorIcon = Battle.current.GetRoot().skillCursorIcon;
				skillCursorIcon.SetInfo(skillItem.skillData);
				skillCursorIcon.Enable();
			}

			return true;
		}

		/// <summary>
		/// Only detaches this owner's skill element from input; the icon itself is disabled by
		/// OnHideCursorIcon.
		/// </summary>
		void HideCursorIcon()
		{
			if (Battle.current == null || !Battle.current.HasNoMode(Battle.Mode.Replay))
				return;

			Battle.current.input.SetSkillElement(owner, null);
		}

		public static void OnHideCursorIcon()
		{
			var skillCursorIcon = Battle.current.GetRoot().skillCursorIcon;
			skillCursorIcon.Disable();
		}

		/// <summary>
		/// Creates the cursor effect lazily, because it may be missing after a restore or before
		/// the first move.
		/// </summary>
		void MoveCursorEffect()
		{

			if (mouseEffect == null)
			{
				CreateCursorEffect();
			}

			if (mouseEffect != null)
			{
				mouseEffect.position = mousePosition;
			}
		}

		public void RemoveEffects()
		{
			Battle.current.visualEffects.StopVisualEffects(this);
		}

		/// <summary>
		/// Removes one modificator. Removing the last one ends the whole element through
		/// OnDeactivate, and a modificator not in the list is ignored.
		/// </summary>
		public void Deactivate(Modificators.ModificatorBase modificator)
		{
			if (!modificators.Contains(modificator))
				return;
			
			modificators.Remove(modificator);
			modificator.OnDeactivate();
			
			if (modificators.Count == 0)
			{
				OnDeactivate();
			}
		}

		/// <summary>
		/// Releases the modificators and effects and nulls the state. values is null afterwards, so
		/// any property access on this element fails.
		/// </summary>
		public void OnUnload()
		{
			if (modificators != null)
			{
				for (var i = 0; i < modificators.Count; i++)
				{
					modificators[i].OnUnload();
				}
			}

			activateConditions = null;
			deactivateConditions = null;
			if (mouseEffect != null)
				Battle.current.visualEffects.StopVisualEffect(mouseEffect);
			mouseEffect = null;
			mouseCursorEffect = null;
			onHilightEveryObjectEffect = null;
			modificators = null;

			values = null;
		}
	}
}
