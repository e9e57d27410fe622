/*
 * Holds every value the battle simulation needs in order to continue, grouped by module, so one
 * instance serves as the live state and others serve as snapshots. Each nested container pairs a
 * storage shape (a fixed array, a growable list or an intrusive list) with a CopyFrom. That
 * CopyFrom keeps the destination's item objects where the sizes match and allocates only when a
 * size changes. Groups and souls take their records from the units module of Battle.current and
 * give old ones back after a copy, so that battle must exist whenever those containers are copied
 * or changed. Loading a snapshot means calling CopyFrom and then RestoreState.
 */
using System.Collections.Generic;
using MW2.Database.EnergySkills;
using MW2.Extensions;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Gameplay
{
	/// <summary>
	/// The whole simulated state of a battle: every module keeps its live values here, so a copy
	/// of this object is a snapshot of the battle. CopyFrom copies deeply; RestoreState makes the
	/// modules rebuild their objects (groups, souls, bullets, skills...) from the values.
	/// </summary>
	public class BattleState
	{
		/// <summary>
		/// Per-player values, indexed by player index.
		/// </summary>
		public class Players
		{
			public class Item
			{
				public readonly Player.Values values = new Player.Values();
			}

			public Item[] list = new Item[0];

			/// <summary>
			/// Replaces the whole array with fresh items, so any Item objects held elsewhere stop
			/// being part of this state.
			/// </summary>
			public void Allocate(int count)
			{
				this.list = new Item[count];
				for (var i = 0; i < count; ++i)
				{
					this.list[i] = new Item();
				}
			}

			public Item Get(int index)
			{
				return this.list[index];
			}

			/// <summary>
			/// Reallocates only when the counts differ; otherwise it copies into the existing
			/// items. For example, copying 4 players onto 4 keeps the same Item objects, while
			/// copying 4 onto 2 builds 4 new ones.
			/// </summary>
			public void CopyFrom(Players other)
			{
				if (this.list.Length != other.list.Length) this.Allocate(other.list.Length);
				for (var i = 0; i < this.list.Length; ++i)
				{
					this.list[i].values.CopyFrom(other.list[i].values);
				}
			}
		}

		public class Points
		{
			/// <summary>
			/// A point carries value sets for every module kind, and all of them are copied
			/// whichever modules the point actually uses.
			/// </summary>
			public class Item
			{
				public readonly PointInfo.Values values = new PointInfo.Values();
				public readonly BaseModule.Values baseValues = new BaseModule.Values();
				public readonly HouseModule.Values houseValues = new HouseModule.Values();
				public readonly TowerModule.Values towerValues = new TowerModule.Values();
				public readonly GraveyardModule.Values graveyardValues = new GraveyardModule.Values();

				public void CopyFrom(Item other)
				{
					this.values.CopyFrom(other.values);
					this.baseValues.CopyFrom(other.baseValues);
					this.houseValues.CopyFrom(other.houseValues);
					this.towerValues.CopyFrom(other.towerValues);
					this.graveyardValues.CopyFrom(other.graveyardValues);
				}
			}

			public class Cave
			{
				public readonly CaveGroup.Values values = new CaveGroup.Values();
			}

			/// <summary>
			/// Points and caves are sized on their own, so CopyFrom checks and reallocates each
			/// array separately.
			/// </summary>
			public Item[] list = new Item[0];
			public Cave[] caves = new Cave[0];

			public void Allocate(int count)
			{
				this.list = new Item[count];
				for (var i = 0; i < count; ++i)
				{
					this.list[i] = new Item();
				}
			}

			public void AllocateCaves(int count)
			{
				this.caves = new Cave[count];
				for (var i = 0; i < count; ++i)
				{
					this.caves[i] = new Cave();
				}
			}

			public Item Get(int index)
			{
				return this.list[index];
			}

			public Cave GetCave(int index)
			{
				return this.caves[index];
			}

			/// <summary>
			/// Uses the same rule as Players.CopyFrom: existing items are reused when a length
			/// matches, and that array is rebuilt when it doesn't.
			/// </summary>
			public void CopyFrom(Points other)
			{
				if (this.list.Length != other.list.Length) this.Allocate(other.list.Length);
				for (var i = 0; i < this.list.Length; ++i)
				{
					this.list[i].CopyFrom(other.list[i]);
				}

				if (this.caves.Length != other.caves.Length) this.AllocateCaves(other.caves.Length);
				for (var i = 0; i < this.caves.Length; ++i)
				{
					this.caves[i].values.CopyFrom(other.caves[i].values);
				}
			}
		}

		/// <summary>
		/// Unit groups on their way. Group records come from the units module's pools, which are
		/// the battle's own.
		/// </summary>
		public class Groups
		{
			/// <summary>
			/// Being an intrusive list item, the group carries its own links and root, which
			/// DeallocateGroup checks to see where it belongs.
			/// </summary>
			public class Group : IntrusiveList<Group>.Item
			{
				public readonly UnitGroup.Values values = new UnitGroup.Values();
			}

			/// <summary>
			/// A never-written template of default values, copied over pooled records because the
			/// pool can hand back records that still hold old values.
			/// </summary>
			private static readonly UnitGroup.Values emptyValues = new UnitGroup.Values();

			public readonly IntrusiveList<Group> list = new IntrusiveList<Group>();
			public int lastUnitUniqueId;
			public int lastGroupUniqueId;

			/// <summary>
			/// A new group record with default values.
			/// </summary>
			public Group AllocateGroup()
			{
				// The record comes from the units pool and may be a reused one, so the reset on
				// the next line is what makes it start from defaults.
				var group = Battle.current.units.AllocateGroupValue();
				group.values.CopyFrom(emptyValues);
				this.list.AddLast(group);
				return group;
			}

			public void DeallocateGroup(Group group)
			{
				// Ignores a group that is not in this list, such as one already deallocated or one
				// belonging to another state's list, so it is never released twice.
				if (group.root != this.list) return;

				this.list.Remove(group);
				this.Release(group);
			}

			/// <summary>
			/// Linear search from the head; returns null when no group has that id.
			/// </summary>
			public Group GetByUniqueId(int uniqueId)
			{
				for (var group = this.list.first; group != null; group = group.next)
				{
					if (group.values.uniqueId == uniqueId) return group;
				}
				return null;
			}

			public void CopyFrom(Groups other)
			{
				// The id counters travel with the snapshot, so new ids continue from the
				// snapshot's values and do not reuse ids handed out after it.
				this.lastUnitUniqueId = other.lastUnitUniqueId;
				this.lastGroupUniqueId = other.lastGroupUniqueId;

				// The old records go back to the pools only after the copy is made: live units
				// may still point at them until the units module rebuilds its groups.
				var old = this.list.first;
				this.list.Clear();
				for (var source = other.list.first; source != null; source = source.next)
				{
					var group = Battle.current.units.AllocateGroupValue();
					group.values.CopyFrom(source.values);
					this.list.AddLast(group);
				}

				while (old != null)
				{
					var next = old.next;
					// Links are cut before the record goes back to the pool, so a reused record
					// starts unlinked.
					old.next = null;
					old.prev = null;
					this.Release(old);
					old = next;
				}
			}

			/// <summary>
			/// Returns the group's unit values first and then the group record itself, both to the
			/// units module of Battle.current.
			/// </summary>
			private void Release(Group group)
			{
				var units = Battle.current.units;
				units.DeallocateUnitValues(group.values.unitValues);
				units.DeallocateGroupValue(group);
			}
		}

		/// <summary>
		/// Souls flying from fallen units; records come from the units module's pool.
		/// </summary>
		public class Souls
		{
			public class Soul : IntrusiveList<Soul>.Item
			{
				public readonly UnitSoulInfo.Values values = new UnitSoulInfo.Values();
			}

			private static readonly UnitSoulInfo.Values emptyValues = new UnitSoulInfo.Values();

			/// <summary>
			/// A plain list, unlike Groups, so Remove and membership checks are linear.
			/// </summary>
			public readonly List<Soul> list = new List<Soul>();

			public Soul Spawn()
			{
				var soul = Battle.current.units.AllocateSoulState();
				soul.values.CopyFrom(emptyValues);
				this.list.Add(soul);
				return soul;
			}

			public void Remove(Soul soul)
			{
				// Null souls and souls not in this list are ignored, so each record goes back to
				// the pool at most once.
				if (soul == null || this.list.Remove(soul) == false) return;
				Battle.current.units.DeallocateSoulState(soul);
			}

			public void CopyFrom(Souls other)
			{
				// The old records are kept aside and released only after the new ones are taken,
				// so none of the new records can be one of the old ones.
				var old = this.list.ToArray();
				this.list.Clear();
				for (var i = 0; i < other.list.Count; ++i)
				{
					var soul = Battle.current.units.AllocateSoulState();
					soul.values.CopyFrom(other.list[i].values);
					this.list.Add(soul);
				}

				for (var i = 0; i < old.Length; ++i)
				{
					Battle.current.units.DeallocateSoulState(old[i]);
				}
			}
		}

		/// <summary>
		/// Tower projectiles in flight.
		/// </summary>
		public class Bullets
		{
			/// <summary>
			/// Bullets are not pooled: Spawn and CopyFrom always create new objects.
			/// </summary>
			public class Bullet
			{
				public class Values : ValuesBase
				{
					public float elapsedTime;
					public float flyTime;
					public float gravity;
					public float fireMetersPerSecond;
					public Vector2 firePoint;
					public Vector2 willAtPosition;
					public Vector2 startVelocity;
					public Vector2 prevPosition;
					public BulletView bulletView;
					public Player owner;
					public PointInfo point;
					public Unit attackingUnit;
					public IBulletCustomTarget customTarget;
					public int unitId;

					/// <summary>
					/// The number and vector fields are copied by value. The view, owner, point,
					/// unit and custom target are references, so a snapshot and the live state
					/// share those objects.
					/// </summary>
					public void CopyFrom(Values other)
					{
						this.elapsedTime = other.elapsedTime;
						this.flyTime = other.flyTime;
						this.gravity = other.gravity;
						this.fireMetersPerSecond = other.fireMetersPerSecond;
						this.firePoint = other.firePoint;
						this.willAtPosition = other.willAtPosition;
						this.startVelocity = other.startVelocity;
						this.prevPosition = other.prevPosition;
						this.bulletView = other.bulletView;
						this.owner = other.owner;
						this.point = other.point;
						this.attackingUnit = other.attackingUnit;
						this.customTarget = other.customTarget;
						this.unitId = other.unitId;
					}
				}

				public readonly Values values = new Values();
			}

			public readonly List<Bullet> list = new List<Bullet>();

			public Bullet Spawn()
			{
				var bullet = new Bullet();
				this.list.Add(bullet);
				return bullet;
			}

			/// <summary>
			/// Removal is by reference; a bullet that is not in the list is ignored.
			/// </summary>
			public void Remove(Bullet bullet)
			{
				this.list.Remove(bullet);
			}

			public void CopyFrom(Bullets other)
			{
				// Every copy builds new Bullet objects, so Bullet references taken before the copy
				// no longer belong to this list.
				this.list.Clear();
				for (var i = 0; i < other.list.Count; ++i)
				{
					var bullet = new Bullet();
					bullet.values.CopyFrom(other.list[i].values);
					this.list.Add(bullet);
				}
			}
		}

		public class TowerModules
		{
			public readonly TowersModule.Values values = new TowersModule.Values();
		}

		public class Random
		{
			public readonly RandomModule.Values values = new RandomModule.Values();
		}

		public class GameMod
		{
			public readonly Modules.Mods.Module.Values values = new Modules.Mods.Module.Values();
		}

		public class Environment
		{
			public readonly Modules.Environment.Module.Values values = new Modules.Environment.Module.Values();
		}

		public class DestructibleObjects
		{
			public class DestructibleObject
			{
				public class Values : ValuesBase
				{
					public float hp;
					public float destroyTimer;

					public void CopyFrom(Values other)
					{
						this.hp = other.hp;
						this.destroyTimer = other.destroyTimer;
					}
				}

				public readonly Values values = new Values();
			}

			/// <summary>
			/// Indexed like Players, and copied with the same reuse-or-reallocate rule.
			/// </summary>
			public DestructibleObject[] list = new DestructibleObject[0];

			public void Allocate(int count)
			{
				this.list = new DestructibleObject[count];
				for (var i = 0; i < count; ++i)
				{
					this.list[i] = new DestructibleObject();
				}
			}

			public DestructibleObject Get(int index)
			{
				return this.list[index];
			}

			public void CopyFrom(DestructibleObjects other)
			{
				if (this.list.Length != other.list.Length) this.Allocate(other.list.Length);
				for (var i = 0; i < this.list.Length; ++i)
				{
					this.list[i].values.CopyFrom(other.list[i].values);
				}
			}
		}

		public class VisualEffects
		{
			public readonly Modules.VisualEffects.VisualEffectsModule.Values values = new Modules.VisualEffects.VisualEffectsModule.Values();
		}

		/// <summary>
		/// Skill items of the players, by their index; entries are made on first use.
		/// </summary>
		public class Skills
		{
			public class Skill
			{
				public readonly SkillItem.Values energyValues = new SkillItem.Values();
			}

			public readonly List<Skill> list = new List<Skill>();

			/// <summary>
			/// Grows the list up to the index with default entries. For example, with 2 entries,
			/// Get(4) adds entries 2, 3 and 4 and returns the last.
			/// </summary>
			public Skill Get(int index)
			{
				while (this.list.Count <= index)
				{
					this.list.Add(new Skill());
				}
				return this.list[index];
			}

			/// <summary>
			/// Trims the tail first, then Get fills in or grows the rest. For example, copying 3
			/// skills onto 5 removes entries 4 and 3 and overwrites 0 to 2.
			/// </summary>
			public void CopyFrom(Skills other)
			{
				while (this.list.Count > other.list.Count)
				{
					this.list.RemoveAt(this.list.Count - 1);
				}
				for (var i = 0; i < other.list.Count; ++i)
				{
					this.Get(i).energyValues.CopyFrom(other.list[i].energyValues);
				}
			}
		}

		public long tick;

		public readonly Players players = new Players();
		public readonly Points points = new Points();
		public readonly Groups groups = new Groups();
		public readonly Souls souls = new Souls();
		public readonly Bullets bullets = new Bullets();
		public readonly TowerModules towerModules = new TowerModules();
		public readonly Random random = new Random();
		public readonly GameMod gameMod = new GameMod();
		public readonly Environment environment = new Environment();
		public readonly DestructibleObjects destructibleObjects = new DestructibleObjects();
		public readonly Skills skills = new Skills();
		public readonly VisualEffects visualEffects = new VisualEffects();

		public void CopyFrom(BattleState other)
		{
			// Copying a state onto itself would break, because Groups and Souls clear their own
			// list before reading the source list and would then release every record.
			if (ReferenceEquals(this, other) == true) return;

			this.tick = other.tick;
			this.players.CopyFrom(other.players);
			this.points.CopyFrom(other.points);
			this.groups.CopyFrom(other.groups);
			this.souls.CopyFrom(other.souls);
			this.bullets.CopyFrom(other.bullets);
			this.towerModules.values.CopyFrom(other.towerModules.values);
			this.random.values.CopyFrom(other.random.values);
			this.gameMod.values.CopyFrom(other.gameMod.values);
			this.environment.values.CopyFrom(other.environment.values);
			this.destructibleObjects.CopyFrom(other.destructibleObjects);
			this.skills.CopyFrom(other.skills);
			this.visualEffects.values.CopyFrom(other.visualEffects.values);
		}

		/// <summary>
		/// Call on the battle's currentState after copying a snapshot into it: skills first, as
		/// players, points and towers find their modificators through them.
		/// </summary>
		public void RestoreState(Battle battle)
		{
			// Skills are matched by uniqueId rather than by list position, and values without a
			// live skill item are skipped.
			for (var i = 0; i < this.skills.list.Count; ++i)
			{
				var values = this.skills.list[i].energyValues;
				var item = battle.skills.GetSkillItem(values.uniqueId);
				if (item != null) item.RestoreState(values);
			}

			// Players are restored before the points loop, so point refreshes see restored player
			// values.
			battle.players.RestoreState(this.players);

			// Points read their values from the state already; they drop the modificators they
			// cached and refresh their views.
			var points = battle.gameplay.points;
			for (var i = 0; i < points.Count; ++i)
			{
				points[i].baseModule.OnAfterRestore();
				points[i].viewController.UpdateValue();
			}

			// Units, souls, towers, bullets, environment and effects rebuild their live objects
			// from the record lists held in this state.
			battle.units.RestoreGroups(this.groups.list);
			battle.units.RestoreSouls(this.souls.list);
			battle.towers.RestoreState(this.towerModules);
			battle.towers.RestoreBullets(this.bullets.list);
			battle.environment.RestoreState(this.environment);
			battle.visualEffects.RestoreState(this.visualEffects);
		}
	}
}
