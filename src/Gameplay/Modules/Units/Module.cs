/*
 * Runs every moving unit group and flying soul in a battle, drawing Unit, Unit.Values, UnitGroup,
 * Soul and Group objects from pools and returning them when groups are removed or state is
 * restored. Load sizes those pools from the gameplay points limit and the battle's pool
 * parameters. Send orders enter through Go, which picks a route kind from the source point's
 * modificators and then either tops up a matching open group or creates a new one and raises
 * onSendGroup. Each simulation tick advances and prunes groups and souls, while each frame Update
 * advances groups with time-scaled delta. Unit and group id counters live in the battle's current
 * state, so restoring a state also rewinds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME.Events;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Modificators;
using MW2.Extensions;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Routes;
using MW2.Gameplay.Scene;
using Rewired;
using UnityEngine;
using Group = MW2.Gameplay.BattleState.Groups.Group;
using Soul = MW2.Gameplay.BattleState.Souls.Soul;

namespace MW2.Gameplay.Modules.Units
{
	[Serializable]
	public class Module : ModuleBase
	{
		/// <summary>
		/// Raised only by Go_INTERNAL, and only when it creates a new group rather than adding to
		/// an existing one; CreateGroup, GoForSabotage and RestoreGroups do not raise it.
		/// </summary>
		public class OnSendGroup : SimpleEvent<UnitGroup> {}
		
		public readonly OnSendGroup onSendGroup = new OnSendGroup();

		public const float UNITS_SOUND_PASSIVE_PLAY_FROM = 3f;
		public const float UNITS_SOUND_PASSIVE_PLAY_TO = 10f;
		
		/// <summary>
		/// Default template that ResetUnitValues copies into every recycled Unit.Values, so pooled
		/// values never carry data from a previous unit.
		/// </summary>
		private readonly Unit.Values emptyUnitValues = new Unit.Values();
		[NonSerialized]
		public  IntrusiveList<UnitGroup> groups = new IntrusiveList<UnitGroup>();
		[NonSerialized] 
		private readonly List<UnitGroup> tmpFiltered = new List<UnitGroup>();
		public List<UnitSoul> souls = new List<UnitSoul>();
		/// <summary>
		/// Points limit cast to uint; it sizes the unit, unit-values and soul-state pools.
		/// </summary>
		private uint capacity;
		private UnitSoulDrawer unitSoulDrawer;
		/// <summary>
		/// Recomputed by RestoreGroups as the number of restored groups whose killAuraCount is
		/// above zero.
		/// </summary>
		public int killAuraGroupsCount;

		public Module(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root) : base(battle, root)
		{
			this.render = this.battle.GetRender();
		}

		public override ModuleGroup group => ModuleGroup.Gameplay;

		[NonSerialized]
		internal ME.FSREngineRenderer render;
		[NonSerialized] 
		private ObjectPool<Unit> unitsPoolFree;
		[NonSerialized] 
		private ObjectPool<Unit.Values> unitValuesPoolFree;
		[NonSerialized] 
		private ObjectPool<UnitGroup> groupsPoolFree;
		[NonSerialized] 
		private ObjectPool<Soul> soulssStatePoolFree;
		[NonSerialized] 
		private ObjectPool<Group> groupValuesPoolFree;
		
		[NonSerialized]
		public Unit[] unitsSerialized;

        /// <summary>
        /// Resets both id counters to 0 and hands any old groups back to the pool before Init
        /// builds new pools. On the first load the group pool does not exist yet, so
        /// DeallocateGroups returns early. The renderer emits capacity times Unit.spriteShiftsCount
        /// items.
        /// </summary>
        public override void OnLoadBegin(Action callback)
		{
			this.uniqueId = 0;
			this.groupUniqueId = 0;
			this.DeallocateGroups(this.groups);
			this.capacity = this.GetCapacity();
			this.render.Emit(this.capacity * Unit.spriteShiftsCount);
			this.Init();

			base.OnLoadBegin(callback);
		}

		public override void OnLoadEnd()
		{
			this.unitSoulDrawer = new UnitSoulDrawer(this.root);

			base.OnLoadEnd();
		}

		/// <summary>
		/// A group is removed only when it is both no longer alive and closed. Its next link is
		/// cached first because RemoveGroup unlinks it. Souls flagged needToDestroy are destroyed
		/// inside the loop with their state removed, then pruned in one RemoveAll pass afterwards
		/// so indices do not shift mid-loop. The drawer then receives the pruned list.
		/// </summary>
		public override void AdvanceTick(float deltaTime)
		{
			for (var group = this.groups.first; group != null;)
			{
				var nextGroup = group.next;
				group.AdvanceTick(deltaTime);

				if (group.IsAlive() == false && group.IsClosed())
				{
					this.RemoveGroup(group);
				}
				group = nextGroup;
			}
			
			var needToRemoveSouls = false;
			for (var i = 0; i < this.souls.Count; i++)
			{
				var soul = this.souls[i];
				soul.AdvanceTick(deltaTime);
				if (soul.needToDestroy == true)
				{
					needToRemoveSouls = true;
					soul.Destroy(removeState: true);
				}
			}
			if (needToRemoveSouls == true)
			{
				this.souls.RemoveAll(x =>
				{
					var y = true;
					return x.needToDestroy == y;
				});
			}
			
			this.unitSoulDrawer.UpdateSouls(this.souls);
			
			base.AdvanceTick(deltaTime);
		}

        /// <summary>
        /// The render counter is reset before any group updates. Groups receive deltaTime times the
        /// Gameplay time scale, for example 0.5 × 0.02 = 0.01, while base.Update still gets the
        /// unscaled value.
        /// </summary>
        public override void Update(float deltaTime)
		{
			this.render.ResetCounter();

			var battleTimeScale = Battle.current.timeScales[(int)this.group];
			var dt = battleTimeScale * deltaTime;
			for (var group = this.groups.first; group != null;)
			{
				var thisGroup = group;
				group = group.next;
				thisGroup.Update(dt);
			}

			base.Update(deltaTime);
		}

		/// <summary>
		/// OnRemove runs while the group is still linked; after that the group is unlinked and its
		/// values are cleared by DeallocateGroup before it goes back to the pool.
		/// </summary>
		public void RemoveGroup(UnitGroup group)
		{
			{ // OnRemove
				group.OnRemove();
			}

			this.groups.Remove(group);
			this.DeallocateGroup(@group);
		}

		/// <summary>
		/// The unit-values pool holds four times the unit capacity, so a points limit of 200 gives
		/// 800 values. Both group pools use parameters.pool.unitGroups, and the UnitSoul and
		/// UnitSoulInfo pools use parameters.pool.souls.
		/// </summary>
		public void Init()
		{
			this.capacity = this.GetCapacity();
            
			this.unitsPoolFree = new ObjectPool<Unit>(this.capacity);
			this.unitValuesPoolFree = new ObjectPool<Unit.Values>(this.capacity * 4u);
            
			var groupCapacity = this.battle.parameters.pool.unitGroups;
            
			this.groupsPoolFree = new ObjectPool<UnitGroup>(groupCapacity);
			this.groupValuesPoolFree = new ObjectPool<Group>(groupCapacity);
			this.soulssStatePoolFree = new ObjectPool<Soul>(this.capacity);
            
			PoolItem.CreatePool<UnitSoul>(Battle.current.parameters.pool.souls);
			PoolItem.CreatePool<UnitSoulInfo>(Battle.current.parameters.pool.souls);
		}

		public uint GetCapacity()
		{
			return (uint)this.battle.gameplay.GetPointsLimit();
		}

		/// <summary>
		/// Backed by battle.currentState.groups, so the counter is saved and restored with the
		/// battle state.
		/// </summary>
		public int uniqueId
		{
			get => this.battle.currentState.groups.lastUnitUniqueId;
            set => this.battle.currentState.groups.lastUnitUniqueId = value;
		}

		public int groupUniqueId
		{
			get => this.battle.currentState.groups.lastGroupUniqueId;
            set => this.battle.currentState.groups.lastGroupUniqueId = value;
		}

		/// <summary>
		/// Clears the renderer, four of the pools and all onSendGroup listeners, and drops the
		/// group list. The soul drawer is unloaded only if OnLoadEnd created it.
		/// </summary>
		public override void OnUnload(Action callback)
		{
			if (this == null)
			{
				return;
			}
			
            this.render.CleanUp();
            
            this.unitsPoolFree.Clear();
            this.unitValuesPoolFree.Clear();
            this.groupsPoolFree.Clear();
            this.groupValuesPoolFree.Clear();
            
	        this.onSendGroup.RemoveAllListeners();

			this.groups = null;

            if (this.unitSoulDrawer != null)
	        {
		        this.unitSoulDrawer.Unload();
	        }
			
			base.OnUnload(callback);
		}

		public Battle GetBattle()
		{
			return this.battle;
		}

		/// <summary>
		/// Post-increment: if the stored counter is 5, the call returns 5 and leaves 6.
		/// </summary>
		public int GetUniqueId()
		{
			return this.uniqueId++;
		}

		public int GetGroupUniqueId()
		{
			return this.groupUniqueId++;
		}

		/// <summary>
		/// Route choice has a fixed priority. If the source has a flying-units modificator with no
		/// flyGroup, a flying route is used. Otherwise, if it has a short-way modificator that is
		/// used and has no group, Find is used instead of FindUnlocked. In every other case
		/// FindUnlocked is used. When no route is found, nothing is sent.
		/// </summary>
		public void Go(PointInfo from, PointInfo to, int value, Player defaultOwner = null)
		{
			var isBackRoute = false;
			Routes.Module.Route route = null;
			if (from.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PointsFlyingUnits.Modificator>(x => x.flyGroup == null))
			{
				route = this.battle.routes.FindFlyingRoute(from, to, out isBackRoute);
			}
			else if (from.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PointsShortWay.Modificator>(x => x.isUsed == true &&
			                                                                 x.hasGroup == false))
			{
				route = this.battle.routes.Find(from, to, out isBackRoute);
			}
			else
			{
				route = this.battle.routes.FindUnlocked(from, to, out isBackRoute);
			}
			
			if (route == null)
			{
				return;
			}
			
			this.Go_INTERNAL(isBackRoute, route, value, defaultOwner);
		}

		/// <summary>
		/// Always creates a new ownerless group marked for sabotage. It never merges with an
		/// existing group and does not raise onSendGroup.
		/// </summary>
		public void GoForSabotage(PointInfo from, PointInfo to, int count, MW2.Database.EnergySkills.Modificators.PointsSabotage.Modificator modificator)
		{
			var isBackRoute = false;
			var route = this.battle.routes.FindUnlocked(from, to, out isBackRoute);
			
			if (route == null)
			{
				return;
			}

			var group = this.AllocateGroup();
			group.Init(this, this.GetGroupUniqueId(), isBackRoute, route, count, null);
			group.SetSabotage(modificator);
			
			this.groups.AddLast(group);
		}

		/// <summary>
		/// A null source returns false. Each source modificator is asked through
		/// OnPreUnitsMovedFrom, then each destination modificator through OnPreUnitsMovedTo, and
		/// the first false vetoes the move and skips the rest. The pooled list is cleared before
		/// reuse and before release.
		/// </summary>
		public static bool TestGoInternal(PointInfo pointFrom, PointInfo pointTo, int count, Player owner)
		{
			if (pointFrom == null)
			{
				return false;
			}
			
			var list = ME.ListPool<PointsModificatorBase>.Get();
			
			pointFrom.GetModificators(list);
			var cantMove = false;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].OnPreUnitsMovedFrom(pointFrom, pointTo, count, owner) == false)
				{
					cantMove = true;
					break;
				}
			}

			list.Clear();
			if (cantMove == false)
			{
				pointTo.GetModificators(list);
				for (int i = 0; i < list.Count; ++i)
				{
					if (list[i].OnPreUnitsMovedTo(pointFrom, pointTo, count, owner) == false)
					{
						cantMove = true;
						break;
					}
				}
			}
			
			list.Clear();

			ME.ListPool<PointsModificatorBase>.Release(list);
			
			return cantMove == false;
		}

		/// <summary>
		/// An existing expandable group without shortWay on the same route and direction gets count
		/// added to its need count. Otherwise a new group is created and announced.
		/// </summary>
		private void Go_INTERNAL(bool direction, Routes.Module.Route route, int count, Player defaultOwner = null)
		{
			var group = this.FindGroup(route, direction, defaultOwner, predicate: g => g.isExpandable == true && g.shortWay == null);
				
			if (group != null)
			{
				group.AddNeedCount(count);
			}
			else
			{
				group = this.CreateGroup(direction, route, count, defaultOwner);
				this.onSendGroup.Invoke(group);
			}
		}

		public UnitGroup CreateGroup(bool direction, Routes.Module.Route route, int count, Player owner = null)
		{
			var group = this.AllocateGroup();
			group.Init(this, this.GetGroupUniqueId(), direction, route, count, owner);
			this.groups.AddLast(group);
			return @group;
		}

		/// <summary>
		/// Returns the first group in list order that is not fake, belongs to defaultOwner or, if
		/// that is null, to the group's source point's current owner, passes the predicate, has
		/// this route and direction, and is not closed.
		/// </summary>
		private UnitGroup FindGroup(Routes.Module.Route route, bool direction, Player defaultOwner = null, Func<UnitGroup, bool> predicate = null)
		{
			for (var group = this.groups.first; group != null;)
			{
				var _group = group;
				group = group.next;
				if (_group.isFake == true)
				{
					continue;
				}
				var ownerToCheck = defaultOwner ?? _group.fromPoint.GetOwner();
				if (_group.owner != ownerToCheck)
				{
					continue;
				}

				if (predicate != null)
				{
					if (predicate(_group) == false)
					{
						continue;
					}
				}

				if (_group.HasRoute(route, direction) == true &&
				    _group.IsClosed() == false)
				{
					return _group;
				}
			}

			return null;
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, matching on route destination id
		/// against the point index; group direction is not considered.
		/// </summary>
		public void FindGroupsByTarget(PointInfo target, LinkedList<UnitGroup> unitGroups)
		{
			for (var group = this.groups.first; group != null; group = group.next)
			{
				if (group.route.toPointId == target.index)
				{
					unitGroups.AddLast(group);
				}
			}
		}

		/// <summary>
		/// Same as FindGroupsByTarget but matches the route's source id; results are appended.
		/// </summary>
		public void FindGroupsBySource(PointInfo source, LinkedList<UnitGroup> unitGroups)
		{
			for (var group = this.groups.first; group != null; group = group.next)
			{
				if (group.route.fromPointId == source.index)
				{
					unitGroups.AddLast(group);
				}
			}
		}

		/// <summary>
		/// Matches by route reference and direction, excluding originGroup itself. A null owner
		/// accepts any owner. Closed and fake groups are not excluded.
		/// </summary>
		public UnitGroup FindGroupWithSameRoute(UnitGroup originGroup, Player owner = null)
		{
			for (var group = this.groups.first; group != null;)
			{
				var _group = group;
				group = group.next;
				if (_group == originGroup)
				{
					continue;
				}
				if (owner != null && _group.owner != owner)
				{
					continue;
				}

				if (_group.route == originGroup.route && _group.direction == originGroup.direction)
				{
					return (_group);
				}
			}

			return null;
		}

		public UnitGroup FindGroupById(int id)
		{
			for (var group = this.groups.first; group != null; group = group.next)
			{
				if (group.uniqueId == id)
				{
					return (@group);
				}
			}

			return null;
		}

		/// <summary>
		/// The clone starts with count 0, so units must be added to it separately.
		/// </summary>
		public UnitGroup CreateGroupCloneByRoute(UnitGroup originGroup, Player owner)
        {
			return this.CreateGroup(originGroup.direction, originGroup.route, 0, owner);
        }

		/// <summary>
		/// An id of -1 means no unit and returns null at once. Otherwise every unit of every group
		/// is scanned linearly.
		/// </summary>
		public Unit GetUnitById(int id)
		{
			if (id == -1)
			{
				return null;
			}

			for (var group = this.groups.first; group != null; group = group.next)
			{
				var unit = group.units.first;
				while (unit != null)
				{
					var _unit = unit;
					unit = unit.next;
					if (_unit.uniqueId == id)
					{
						return (_unit);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The kill aura reference is cleared before the unit returns to the pool; the unit's
		/// values are not deallocated here.
		/// </summary>
		public void DespawnUnit(Unit unit)
		{
			unit.killAura = null;

			this.unitsPoolFree.Deallocate(unit);
		}

		/// <summary>
		/// Detaches each unit's values reference before returning the whole chain to the pool. The
		/// values themselves are not deallocated by this method.
		/// </summary>
		public void DespawnUnits(IntrusiveList<Unit> units)
		{
			for (var unit = units.first; unit != null; unit = unit.next)
			{
				unit.values = null;
			}

			this.unitsPoolFree.Deallocate(units);
		}

		/// <summary>
		/// Allocates count units and count values as two chains and walks them in step. Each unit
		/// gets freshly reset values and a new unique id, so count 3 with the counter at n consumes
		/// ids n, n+1 and n+2. Returns the head of the unit chain.
		/// </summary>
		internal Unit SpawnUnitsWithValues(int count)
		{
			var units = this.unitsPoolFree.Allocate(count);
			var values = this.unitValuesPoolFree.Allocate(count);
			var unit = units;
			while (unit != null)
			{
				this.ResetUnitValues(values);
				unit.values = (values);
				unit.Spawn(this.GetUniqueId());

				unit = unit.next;
				values = values.next;
			}
			return units;
		}

		private void ResetUnitValues(Unit.Values values)
		{
			values.CopyFrom(this.emptyUnitValues);
		}

		/// <summary>
		/// When the pool has nothing to give, Allocate yields null and a new Soul is created
		/// instead; AllocateGroup and AllocateGroupValue use the same fallback.
		/// </summary>
		public Soul AllocateSoulState()
		{
			var soul = this.soulssStatePoolFree.Allocate();
			if (soul != null)
			{
				return soul;
			}

			return new Soul();
		}

		public void DeallocateSoulState(Soul soul)
		{
			this.soulssStatePoolFree.Deallocate(soul);
		}
		
		public UnitGroup AllocateGroup()
        {
			var group = this.groupsPoolFree.Allocate();
            if (group != null)
            {
	            return group;
            }

            return new UnitGroup();
        }

		public void DeallocateGroup(UnitGroup group)
		{
			group.ClearValues();
			this.groupsPoolFree.Deallocate(group);
		}

		/// <summary>
		/// Returns early when the pool has not been created yet. Otherwise each group's values are
		/// cleared and the whole chain is handed back at once.
		/// </summary>
		public void DeallocateGroups(IntrusiveList<UnitGroup> groups)
		{
			if (this.groupsPoolFree == null)
			{
				return;
			}
			
			for (var group = groups.first; group != null; group = group.next)
			{
				group.ClearValues();
			}
			this.groupsPoolFree.Deallocate(groups);
		}

		public Group AllocateGroupValue()
        {
			var value = this.groupValuesPoolFree.Allocate();
			if (value != null)
			{
				return value;
			}

			return new Group();
        }

		public void DeallocateGroupValue(Group value)
		{
			this.groupValuesPoolFree.Deallocate(value);
		}

		public void DeallocateGroupValues(IntrusiveList<Group> values)
		{
			this.groupValuesPoolFree.Deallocate(values);
		}

		public Unit.Values AllocateUnitValues(int count)
		{
			return this.unitValuesPoolFree.Allocate(count);
		}

		/// <summary>
		/// Calls OnDeallocate on the single value before pooling it; the list overload below pools
		/// values without that call.
		/// </summary>
		public void DeallocateUnitValue(Unit.Values value)
		{
			value.OnDeallocate();
			this.unitValuesPoolFree.Deallocate(value);
		}

		public void DeallocateUnitValues(IntrusiveList<Unit.Values> values)
		{
			this.unitValuesPoolFree.Deallocate(values);
		}

		internal Unit SpawnUnit()
		{
			return this.unitsPoolFree.Allocate();
		}

		/// <summary>
		/// A null predicate returns every live group. The returned list is the shared tmpFiltered
		/// buffer.
		/// </summary>
		public List<UnitGroup> GetFilteredGroup(Func<UnitGroup, bool> predicate = null)
		{
			tmpFiltered.Clear();
			foreach (var group in this.groups)
			{
				if (predicate == null || predicate.Invoke(group))
				{
					tmpFiltered.Add(group);
				}
			}

			return tmpFiltered;
		}
		
		/// <summary>
		/// Flying groups keep their owner; every other group owned by oldOwner switches to
		/// newOwner.
		/// </summary>
		public void ChangeOwner(Player oldOwner, Player newOwner)
		{
			for (var group = this.groups.first; group != null;)
			{
				var thisGroup = group;
				group = group.next;
				if (thisGroup.isFlying == true)
				{
					continue;
				}
				if (thisGroup.HasOwner(oldOwner) == true)
				{
					thisGroup.ChangeOwnerTo(newOwner);
				}
			}
		}

		/// <summary>
		/// Only closed groups are counted, and open ones are skipped. The source comes from the
		/// first matching group: its fromPoint when direction is false, otherwise its toPoint. A
		/// negative total is clamped to 0.
		/// </summary>
		public int GetTargetCount(PointInfo target, out PointInfo source)
		{
			var count = 0;
			source = null;
			for (var group = this.groups.first; group != null; group = group.next)
			{
				if (group.IsClosed() == false)
				{
					continue;
				}

				if (group.HasTarget(target) == true)
				{
					count += group.count;
					if (source == null)
					{
						source = !group.direction ? group.fromPoint : group.toPoint;
					}
				}
			}

			if (count < 0)
			{
				count = 0;
			}
			
			return count;
		}

		public bool HasNotClosedGroupFrom(PointInfo source)
		{
			foreach (var group in this.groups)
			{
				if (group.IsClosed() == true)
				{
					continue;
				}

				if (group.HasSource(source) == true)
				{
					return true;
				}
			}
			return false;
		}

		public UnitGroup GetGroupByUnit(Unit unit)
		{
			return this.groups.FirstOrDefault(group => group.units.Contains(unit));
		}

		/// <summary>
		/// value adds the counts of this owner's groups to the units inside the owner's points, and
		/// maxValue comes only from the points sum.
		/// </summary>
		public void GetCurrentCounts(Player owner, out int value, out int maxValue)
		{
			value = 0;
			for (var group = this.groups.first; group != null; group = group.next)
			{
				if (group.HasOwner(owner) == true)
				{
					value += group.count;
				}
			}

			this.battle.gameplay.SumUnitsInPoints(out var pointValue, out maxValue, p => p.GetOwner() == owner);
			
			value += pointValue;
		}
		
		/// <summary>
		/// Every live group is torn down first: its units are removed, it is unlinked, its
		/// stateGroup is cleared, and it returns to the pool. Groups are then rebuilt in the order
		/// of groupStates, each restoring its own units, while kill-aura groups are counted. No
		/// onSendGroup event is raised.
		/// </summary>
		public void RestoreGroups(IntrusiveList<Group> groupStates)
		{
			{
				var group = this.groups.first;
				while (group != null)
				{
					var _group = group;
					group = group.next;
					_group.RemoveUnits();
					this.groups.Remove(_group);
					_group.stateGroup = null;
					this.DeallocateGroup(_group);
				}
			}

			this.killAuraGroupsCount = 0;
			for (var groupValue = groupStates.first; groupValue != null; groupValue = groupValue.next)
			{
				var group = this.AllocateGroup();
				group.Init(this, groupValue);
				group.RestoreUnits();
				this.groups.AddLast(group);

				if (group.killAuraCount > 0)
				{
					++this.killAuraGroupsCount;
				}
			}
		}

		/// <summary>
		/// If no soul properties exist for effectType, the soul gets a delay of -1. The soul joins
		/// the ticked list and is emitted to the drawer straight away.
		/// </summary>
		public void SpawnSoul(Player unitOwner, Vector2 unitPosition, PointInfo targetPoint,
		                      Vector2 targetOffset = default, SkillItem plague = null, UnitSoulDrawer.EffectType effectType = UnitSoulDrawer.EffectType.None)
		{
			var unitSoul = PoolItem.Spawn<UnitSoul>(Battle.current.parameters.pool.souls);
			var props = Battle.current.parameters.souls.GetProperties(effectType);
			unitSoul.Init(this, unitOwner, unitPosition, targetPoint, targetOffset, plague,
			              props == null ? -1f : props.delay);
			this.souls.Add(unitSoul);
			
			this.unitSoulDrawer.Emit(unitSoul, effectType);
		}

		/// <summary>
		/// Takes owner, position and plague skill from the unit and always uses EffectType.None.
		/// </summary>
		public void SpawnSoul(Unit unit, PointInfo targetPoint, Vector2 targetOffset = default)
		{
			this.SpawnSoul(unit.owner, unit.position, targetPoint, targetOffset, unit.plagueSkillItem, UnitSoulDrawer.EffectType.None);
		}
		
		public MW2.UI.Gameplay.Gameplay.GameplayComponent GetRoot()
		{
			return this.root;
		}

		/// <summary>
		/// Existing souls are destroyed without removing their states from the current battle state
		/// before the given states are restored.
		/// </summary>
		public void RestoreSouls(IList<BattleState.Souls.Soul> soulStates)
		{
			// The list is rebuilt in the order of soulStates. Unlike SpawnSoul, there is no drawer
			// Emit here; the drawer only sees these souls through UpdateSouls on the next
			// AdvanceTick.
			for (var i = 0; i < this.souls.Count; ++i)
			{
				this.souls[i].Destroy(removeState: false);
			}
			this.souls.Clear();

			for (var i = 0; i < soulStates.Count; ++i)
			{
				var soul = PoolItem.Spawn<UnitSoul>(Battle.current.parameters.pool.souls);
				soul.Init(this, soulStates[i]);
				
				this.souls.Add(soul);
			}
		}
	}
}
