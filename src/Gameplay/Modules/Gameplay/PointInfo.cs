/*
 * Models one capturable map building during a battle. Its durable state, such as owner, flags and
 * applied skill modificators, lives in the battle's current state, looked up by `index`. Visuals
 * go through the `Point` view controller. Behaviour is split across six modules that each hold a
 * back-reference to this point. The constructor builds the modules, applies the start owner and
 * then runs each module's `Init`, and `LateInit` finishes setup once the battle exists. Per-frame
 * `Update` and `AdvanceTick` fan out to the modules in a fixed order. Ownership changes flow from
 * `SetOwner` through `OnOwnerChanged` to every module, the view, input and gameplay. Applied
 * modificators are cached in a list that is rebuilt from the stored ids on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Map;
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine;
using Map = MW2.Database.Map;
using SkillItem = MW2.Database.EnergySkills.SkillItem;

namespace MW2.Gameplay.Modules.Gameplay
{
	public class PointInfo : SceneObjectInfo, ISceneObject, IModifiable
	{
		/// <summary>
		/// Each member is a distinct single bit, up to 128, the top bit of the backing byte, which
		/// lets the type fit in the byte sent by `Upgrade`.
		/// </summary>
		public enum Type : byte
		{
			None = 0,
			House = 1,
			Tower = 2,
			Smithy = 4,
			Special1 = 8,
			Domination = 16,
			KingOfTheHill = 32,
			Cave = 64,
			Graveyard = 128
		}

		/// <summary>
		/// Read as bit flags: `UpdateValueShow` tests the `Shown` and `Immediatly` bits
		/// independently, so a value of 3 means shown with the immediate animation flag.
		/// </summary>
		public enum ValueState : byte
		{
			None = 0,
			Shown = 1,
			Immediatly = 2,
			BuildingChange = 4
		}

		/// <summary>
		/// Bit flags gating player actions on this point; `All` is -1, so every bit is set and any
		/// `HasAllowFlag` test passes until bits are cleared.
		/// </summary>
		public enum AllowType
		{
			None = 0,
			MoveUnitsIn = 1,
			MoveUnitsOut = 2,
			ShowUpgradeMenu = 4,
			Convert = 8,
			Upgrade = 16,
			UseSkills = 32,
			All = -1,
		}

		/// <summary>
		/// Base for the per-point modules: forwards owner, radius and position queries to the
		/// owning point, and its empty virtual hooks are called by `PointInfo` in a fixed module
		/// order. The souls getters read `baseModule.buildingInfo`, so they need the base module to
		/// be initialised.
		/// </summary>
		public class Module
		{
			/// <summary>
			/// Kept out of serialization, so a module's serialized form does not carry the
			/// back-reference to its point.
			/// </summary>
			[NonSerialized]
			protected PointInfo pointInfo;

			public Module(PointInfo pointInfo)
			{
				this.pointInfo = pointInfo;
			}

			public Battle GetBattle()
			{
				return pointInfo.GetBattle();
			}

			public Player GetOwner()
			{
				return pointInfo.GetOwner();
			}

			public Player GetOldOwner()
			{
				return pointInfo.GetOldOwner();
			}

			public void SetOwner(Player newOwner)
			{
				pointInfo.SetOwner(newOwner);
			}

			public float GetRadius()
			{
				return pointInfo.GetRadius();
			}

			public float GetSoulsRadius()
			{
				return pointInfo.baseModule.buildingInfo.parameters.soulsRadius;
			}

			public Vector2 GetSoulsRadiusScale()
			{
				return pointInfo.baseModule.buildingInfo.parameters.soulsRadiusScale;
			}

			public Vector2 GetSoulsOffset()
			{
				return pointInfo.baseModule.buildingInfo.parameters.soulsOffset;
			}

			/// <summary>
			/// Reads the view controller's position, whereas `PointInfo.GetPosition` reads the base
			/// module.
			/// </summary>
			public Vector2 GetPosition()
			{
				return pointInfo.viewController.GetPosition();
			}

			public virtual void OnOwnerChanged(Player oldOwner, Player newOwner)
			{
			}

			public virtual void LateInit()
			{
			}

			public virtual void AdvanceTick(float deltaTime)
			{
			}

			public virtual void Update(float deltaTime)
			{
			}

			public virtual void OnPositionChanged()
			{
			}

			public virtual void UpdateInfo()
			{
			}

			public virtual void OnRestart()
			{
			}

			public virtual void Unload()
			{
			}
		}

		/// <summary>
		/// Per-point state stored in the battle state rather than on the `PointInfo`, so it follows
		/// whatever state the battle currently holds.
		/// </summary>
		public class Values : ValuesBase
		{
			public bool ignoreSkillDeactivation;

			public ValueState showValueFlag;

			public AllowType allowFlags = AllowType.All;

			public List<int> modificatorIds = new List<int>();

			public Values()
			{
			}

			public void CopyFrom(Values values)
			{
				ignoreSkillDeactivation = values.ignoreSkillDeactivation;
				showValueFlag = values.showValueFlag;
				// A fresh list, so later adds or removes on either `Values` do not affect the
				// other.
				modificatorIds = new List<int>(values.modificatorIds);
				allowFlags = values.allowFlags;
			}
		}

		[global::Serialization.SerializationSceneLink]
		public Point viewController;

		public bool isOutmap;

		/// <summary>
		/// Backing field for `logVisible`; its setter recomputes value visibility.
		/// </summary>
		private bool _logVisible;

		/// <summary>
		/// Stays -1 until `Init` copies it from the map point info.
		/// </summary>
		public int bottomIndex = -1;

		public Color bottomColor = Color.white;

		/// <summary>
		/// Key of this point in the battle state's points collection; it is also passed as the
		/// building id to the players' last-action lists and to the skills' affected-building
		/// registry.
		/// </summary>
		public readonly int index;

		public CaveModule caveModule;

		public GraveyardModule graveyardModule;

		public HouseModule houseModule;

		public SmithyModule smithyModule;

		public BaseModule baseModule;

		public TowerModule towerModule;

		/// <summary>
		/// Owner for which the Voronoi cell colour was last applied; `UpdateVisualOwner` compares
		/// against it each frame.
		/// </summary>
		private Player currentVisualOwner;

		public bool needToUpdateVoronoiCell;

		private VoronoiNS.VoronoiCell _voronoiCell;

		/// <summary>
		/// Taken from map data and activated once, at the end of `LateInit`.
		/// </summary>
		private readonly SkillData autostartSkill;

		public readonly int botPriority;

		public bool fastRestart;

		public bool multiselectMode;

		/// <summary>
		/// Tick of the last tip request handled in `Update`, used to throttle tips.
		/// </summary>
		private long showTipsLastTick;

		/// <summary>
		/// Pending tip request: set by `ShowStatValues` and consumed on the next `Update`, together
		/// with `tipsShowDelta` and `tipsCount`.
		/// </summary>
		private bool showTips;

		private bool tipsShowDelta;

		private int tipsCount;

		public VoronoiNS.VoronoiCell voronoiCell
		{
			get
			{
				return _voronoiCell;
			}
			// Assigning a cell recolours it straight away to the current owner.
			set
			{
				_voronoiCell = value;
				UpdateVoronoiCellColor();
			}
		}

		/// <summary>
		/// Lazily built cache of the modificators named by `values.modificatorIds`; null means it
		/// must be rebuilt.
		/// </summary>
		private List<ModificatorBase> _modificators;

		public bool isDominationPoint { get; private set; }

		public bool isKingOfTheHillPoint { get; private set; }

		public CaveGroup cave { get; private set; }

		/// <summary>
		/// Every module field is assigned before the first module `Init` call, so an `Init` that
		/// reaches a sibling module finds it constructed. The start owner is applied before any
		/// module `Init` runs, so module setup sees it.
		/// </summary>
		public PointInfo(int index, Point viewController, MapPointsModule.PointInfo info, Transform hudRoot)
		{
			this.index = index;
			ME.WeakReferenceInfo.Register(this);
			isDominationPoint = info.isDominationPoint;
			isKingOfTheHillPoint = info.isKingOfTheHillPoint;
			this.viewController = viewController;
			this.viewController.Init(this);
			baseModule = new BaseModule(this);
			houseModule = new HouseModule(this);
			towerModule = new TowerModule(this);
			smithyModule = new SmithyModule(this);
			caveModule = new CaveModule(this);
			graveyardModule = new GraveyardModule(this);
			SetOwnerInfo(info.startOwner);
			baseModule.Init(info);
			houseModule.Init(info);
			towerModule.Init(info);
			smithyModule.Init(info);
			caveModule.Init(info);
			graveyardModule.Init(info);
			autostartSkill = info.autostartSkill;
			botPriority = info.botPriority;
			// This setter writes into the battle state, so an entry for this index must already
			// exist there.
			ignoreSkillDeactivation = false;
		}

		/// <summary>
		/// Resolved through `Battle.current` on every access and never cached, so a restored or
		/// replaced battle state is picked up automatically.
		/// </summary>
		public Values values
		{
			get
			{
				return Battle.current.currentState.points.Get(index).values;
			}
		}

		public bool logVisible
		{
			get
			{
				return _logVisible;
			}
			set
			{
				_logVisible = value;
				ShowHideValue();
			}
		}

		public bool ignoreSkillDeactivation
		{
			get
			{
				return values.ignoreSkillDeactivation;
			}
			set
			{
				values.ignoreSkillDeactivation = value;
			}
		}

		public ValueState showValueFlag
		{
			get
			{
				return values.showValueFlag;
			}
			set
			{
				values.showValueFlag = value;
			}
		}

		public AllowType allowFlags
		{
			get
			{
				return values.allowFlags;
			}
			set
			{
				values.allowFlags = value;
			}
		}

		public Vector2 position
		{
			get
			{
				return GetPosition();
			}
		}

		public Vector2 prevPosition
		{
			get
			{
				return GetPosition();
			}
		}

		/// <summary>
		/// Refreshes the map-derived fields and initialises the view with the HUD root and battle;
		/// it is separate from the constructor.
		/// </summary>
		public void Init(MapPointsModule.PointInfo info, Transform hudRoot)
		{
			bottomIndex = info.bottomIndex;
			bottomColor = info.bottomColor;
			isDominationPoint = info.isDominationPoint;
			isKingOfTheHillPoint = info.isKingOfTheHillPoint;
			ignoreSkillDeactivation = false;
			viewController.Init(info, hudRoot, GetBattle());
		}

		public void ShowCoopSign()
		{
			viewController.ShowCoopSign();
		}

		/// <summary>
		/// The view goes first, then the modules in the same order as construction, then
		/// visibility. The autostart skill comes last, so its activation sees a fully initialised
		/// point.
		/// </summary>
		public void LateInit()
		{
			viewController.LateInit(GetBattle().shadows);
			baseModule.LateInit();
			houseModule.LateInit();
			towerModule.LateInit();
			smithyModule.LateInit();
			caveModule.LateInit();
			graveyardModule.LateInit();
			ShowHideValue();
			InitAutostartSkill();
		}

		public void OnBattleStarted()
		{
			ShowHideValue();
		}

		public void Update(float deltaTime)
		{
			// Each frame, the owner's fog-of-war visibility is extended around the point by the
			// building's range.
			if (Battle.current.fow != null)
			{
				Battle.current.fow.Add(GetOwner(), GetPosition(), baseModule.buildingInfo.GetFowRange());
			}
			baseModule.Update(deltaTime);
			houseModule.Update(deltaTime);
			towerModule.Update(deltaTime);
			smithyModule.Update(deltaTime);
			caveModule.Update(deltaTime);
			graveyardModule.Update(deltaTime);
			UpdateVisualOwner();
			viewController.visual.UpdateTick(deltaTime);
			UpdateValueShow();
			// The request flag is cleared before the checks, so a request dropped during restore
			// or replay is discarded rather than retried. The tick is stamped for every request
			// past those checks, shown or not. Requests arriving less than 1f apart, as judged by
			// `time.IsPast`, therefore keep being skipped.
			if (showTips)
			{
				showTips = false;
				if (Battle.current.network.isRestoring)
				{
					return;
				}
				if (Battle.current.HasMode(Battle.Mode.Replay))
				{
					return;
				}
				if (Battle.current.time.IsPast(showTipsLastTick, 1f))
				{
					// A positive unit count shows a count tip at the HUD point; otherwise a
					// building tip is shown, with the stored delta flag.
					if (tipsCount > 0)
					{
						GetBattle().GetRoot().hudScreen.AddTips(viewController.visual.hudPoint, tipsCount);
					}
					else
					{
						GetBattle().GetRoot().hudScreen.AddTips(viewController.visual.transform, baseModule.buildingInfo, tipsShowDelta);
					}
				}
				showTipsLastTick = Battle.current.GetTick();
			}
		}

		/// <summary>
		/// Applies `showValueFlag` to the view only when the shown or hidden state differs, so
		/// repeated frames do not restart the animation. For example, flags `Shown|Immediatly` with
		/// the view hidden call `ShowValue(true)`.
		/// </summary>
		private void UpdateValueShow()
		{
			var pointState = (!((showValueFlag & ValueState.Shown) == 0)) ? Point.ValueShownState.Shown : Point.ValueShownState.Hidden;
			if (viewController.valueShownState == pointState)
			{
				return;
			}
			bool newAnimation = (showValueFlag & ValueState.Immediatly) != 0;
			switch (pointState)
			{
				case Point.ValueShownState.Shown:
					viewController.ShowValue(newAnimation);
					break;
				case Point.ValueShownState.Hidden:
					viewController.HideValue(newAnimation);
					break;
			}
		}

		/// <summary>
		/// Owners are compared by reference; the cell is recoloured only when the owner actually
		/// changed since the last frame.
		/// </summary>
		private void UpdateVisualOwner()
		{
			if (currentVisualOwner == GetOwner())
			{
				return;
			}
			UpdateVoronoiCellColor();
			currentVisualOwner = GetOwner();
		}

		/// <summary>
		/// Steps the modules in the same order as `Update`, then the visual.
		/// </summary>
		public void AdvanceTick(float deltaTime)
		{
			baseModule.AdvanceTick(deltaTime);
			houseModule.AdvanceTick(deltaTime);
			towerModule.AdvanceTick(deltaTime);
			smithyModule.AdvanceTick(deltaTime);
			caveModule.AdvanceTick(deltaTime);
			graveyardModule.AdvanceTick(deltaTime);
			viewController.visual.AdvanceTick(deltaTime);
		}

		public override float GetRadius()
		{
			return baseModule.buildingInfo.parameters.radius;
		}

		public override Vector2 GetShootProjectileOffset()
		{
			return baseModule.buildingInfo.parameters.shootProjectileOffset;
		}

		/// <summary>
		/// With RPC, only the type byte, level and owner index travel, and the receiver rebuilds
		/// the `BuildingInfo` from the new owner's tables. Without RPC the upgrade is applied
		/// directly and skips the owner checks in `Upgrade_RPC`.
		/// </summary>
		public void Upgrade(BuildingInfo buildingInfo, Player newOwner, float time, int unitsCost, bool useRPC = true)
		{
			if (useRPC)
			{
				this.RPC<byte, int, int, float, int>(Upgrade_RPC, (byte)buildingInfo.parameters.type, buildingInfo.parameters.level, newOwner.index, time, unitsCost);
			}
			else
			{
				baseModule.Upgrade_INTERNAL(buildingInfo, newOwner, unitsCost, time);
			}
		}

		private void Upgrade_RPC(byte byteType, int level, int newOwnerIndex, float time, int unitsCost)
		{
			Type type = (Type)byteType;
			var newOwner = GetBattle().players.GetByIndex(newOwnerIndex);
			// An upgrade requested by a player other than the current owner is dropped, except in
			// COOP mode when both players share a team.
			if (newOwner != GetOwner())
			{
				if (GetBattle().parameters.common.mode == Map.Mode.COOP)
				{
					if (newOwner.team != GetOwner().team)
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			BuildingInfo buildingInfo = newOwner.GetBuildingInfo(type, level);
			// A null result means the new owner has no building for this type and level, so the
			// request is ignored.
			if (buildingInfo == null)
			{
				return;
			}
			baseModule.Upgrade_INTERNAL(buildingInfo, newOwner, unitsCost, time);
		}

		public bool GoForSabotage(PointInfo other, int intValue, PointsSabotage.Modificator modificator)
		{
			return baseModule.GoForSabotage(other, intValue, modificator);
		}

		/// <summary>
		/// These `Go` variants differ only in the flag and the owner they pass to `baseModule.Go`.
		/// The float overload first converts the percentage to a unit count with
		/// `baseModule.GetPercent`.
		/// </summary>
		public bool GoUnchecked(PointInfo other, int intValue)
		{
			return baseModule.Go(other, intValue, false);
		}

		public bool GoByCustomOwner(PointInfo other, int intValue, Player owner)
		{
			return baseModule.Go(other, intValue, true, owner);
		}

		public bool Go(PointInfo other, int intValue)
		{
			return baseModule.Go(other, intValue);
		}

		public bool Go(PointInfo other, float percent)
		{
			return Go(other, baseModule.GetPercent(percent));
		}

		public float GetValue()
		{
			return baseModule.value;
		}

		public int GetMaxValue()
		{
			return baseModule.maxValue;
		}

		public int Allocate(int value, bool decreaseUnits = true)
		{
			return baseModule.Allocate(value, decreaseUnits);
		}

		/// <summary>
		/// Replaces the whole flag value, dropping any other bits. The view changes on the next
		/// `Update`, via `UpdateValueShow`.
		/// </summary>
		public void ShowValue(bool immediatly = false)
		{
			showValueFlag = ValueState.Shown;
			if (immediatly)
			{
				showValueFlag |= ValueState.Immediatly;
			}
		}

		public void HideValue(bool immediatly = false)
		{
			showValueFlag = ValueState.None;
			if (immediatly)
			{
				showValueFlag |= ValueState.Immediatly;
			}
		}

		/// <summary>
		/// A modificator with no owner counts as belonging to the local side.
		/// </summary>
		private bool CheckMySkillModificator(ModificatorBase modificator)
		{
			return modificator.owner == null || GetBattle().players.InAllianceWithAnyLocalPlayer(modificator.owner);
		}

		/// <summary>
		/// Shows the value for caves, replays, the `ShowAllClouds` flag, a local-side spy, hypnosis
		/// or plague effect, `logVisible`, neutral or allied owners, or a battle that is not
		/// running. Graveyards and any deadlock effect, whatever its owner, then force it hidden.
		/// The editor overrides everything to shown, yet outmap points stay hidden. For example, an
		/// enemy point with my spy is shown, but hidden if it also carries a deadlock. `caught`
		/// makes hiding immediate.
		/// </summary>
		public void ShowHideValue(bool caught = false)
		{
			bool show = baseModule.type == Type.Cave;
			if (Battle.current.HasMode(Battle.Mode.Replay) || Battle.current.ContainsFlag(BattleFlags.ShowAllClouds))
			{
				show = true;
			}
			show = show || HasAnyModificator<PointsSpy.Modificator>(CheckMySkillModificator);
			show = show || HasAnyModificator<PointsHypnosis.Modificator>(CheckMySkillModificator);
			show = show || HasAnyModificator<PointsPlague.Modificator>(CheckMySkillModificator);
			show = show || logVisible;
			show = show || GetOwner() == GetBattle().players.neutral;
			show = show || GetBattle().players.InAllianceWithAnyLocalPlayer(GetOwner());
			show = show || GetBattle().status == Battle.Status.WaitingForGameStart || GetBattle().status == Battle.Status.Stopped;
			show = show && baseModule.type != Type.Graveyard;
			show = show && !HasAnyModificator<PointsDeadLock.Modificator>();
			if (GetBattle().HasMode(Battle.Mode.Editor))
			{
				show = true;
			}
			if (!isOutmap && show)
			{
				ShowValue();
			}
			else
			{
				HideValue(caught);
			}
			CheckMultiSelect();
		}

		public void Inside(Player attacker, float unitAttackCoefficient, float count, bool firstRow, bool lastRow, SkillItem plagueSkillItem, PointsSabotage.Modificator sabotage, bool ignorePlayerDamage = false)
		{
			baseModule.Inside(attacker, unitAttackCoefficient, -1, count, firstRow, lastRow, plagueSkillItem, sabotage, ignorePlayerDamage);
		}

		public void Inside(Unit unit, float count, bool firstRow, bool lastRow)
		{
			baseModule.Inside(unit, count, firstRow, lastRow);
		}

		/// <summary>
		/// The killed units are always taken from the point's current owner.
		/// </summary>
		public void KillUnits(Player attacker, int count, PlayerStatistic.Key reason = PlayerStatistic.Key.UnitsDeadBySkills, bool silentKill = false)
		{
			baseModule.KillUnits(attacker, GetOwner(), count, silentKill, reason);
		}

		public Vector2 GetPosition()
		{
			return baseModule.GetPosition();
		}

		/// <summary>
		/// Only the base, house, tower and smithy modules are told of position changes.
		/// </summary>
		public override void OnPositionChanged()
		{
			baseModule.OnPositionChanged();
			houseModule.OnPositionChanged();
			towerModule.OnPositionChanged();
			smithyModule.OnPositionChanged();
		}

		public void UpdateVisual()
		{
			viewController.UpdateAll(GetOwner());
		}

		public override Player GetOwner()
		{
			return baseModule.values.owner;
		}

		public Player GetOldOwner()
		{
			return baseModule.values.oldOwner;
		}

		public void SetOldOwner(Player oldOwner)
		{
			baseModule.values.oldOwner = oldOwner;
		}

		/// <summary>
		/// The previous owner becomes `oldOwner`, and the building moves from its last-action list
		/// to the new owner's. On a first assignment with no previous owner, `oldOwner` is set to
		/// the new player after notification, so handlers still see null. `player` must be
		/// non-null, since it is dereferenced first.
		/// </summary>
		public override void SetOwner(Player player)
		{
			if (baseModule.GetOwner() == player)
			{
				return;
			}
			Player owner = baseModule.GetOwner();
			baseModule.values.oldOwner = owner;
			player.AddLastActionBuilding(index);
			baseModule.owner = player;
			OnOwnerChanged(owner, player);
			if (owner == null)
			{
				baseModule.values.oldOwner = player;
			}
			else
			{
				owner.RemoveLastActionBuilding(index);
			}
			UpdateVoronoiCellColor();
		}

		public void OnTypeChanged(Type oldType, Type newType)
		{
			if (oldType == newType)
			{
				return;
			}
			// Iterates over a copy, so a handler that adds or removes modificators does not
			// disturb the loop.
			List<ModificatorBase> modificators = this.modificators.ToList();
			for (int i = 0; i < modificators.Count; i++)
			{
				PointsModificatorBase pointsModificatorBase = modificators[i] as PointsModificatorBase;
				if (pointsModificatorBase != null)
				{
					pointsModificatorBase.OnTypeChanged(this, oldType, newType);
				}
			}
			ShowStatValues(false);
		}

		public void RefreshModificatorAnimations()
		{
			for (int i = 0; i < modificators.Count; i++)
			{
				PointsModificatorBase pointsModificatorBase = modificators[i] as PointsModificatorBase;
				if (pointsModificatorBase != null)
				{
					pointsModificatorBase.SetCustomAnimationsForPoint(this, true, true);
				}
			}
		}

		/// <summary>
		/// Halos are cleared before the modules react. Smithy is notified before tower here, unlike
		/// in the other fan-outs. `ShowHideValue(true)` hides the value immediately if the new
		/// owner makes it hidden, and editor mode skips the input notification.
		/// </summary>
		public override void OnOwnerChanged(Player oldOwner, Player newOwner)
		{
			base.OnOwnerChanged(oldOwner, newOwner);
			viewController.visual.StopAllSkillHalo();
			baseModule.OnOwnerChanged(oldOwner, newOwner);
			houseModule.OnOwnerChanged(oldOwner, newOwner);
			smithyModule.OnOwnerChanged(oldOwner, newOwner);
			towerModule.OnOwnerChanged(oldOwner, newOwner);
			caveModule.OnOwnerChanged(oldOwner, newOwner);
			graveyardModule.OnOwnerChanged(oldOwner, newOwner);
			viewController.OnOwnerChanged(newOwner, false);
			ShowHideValue(true);
			if (GetBattle().input != null && !GetBattle().HasMode(Battle.Mode.Editor))
			{
				GetBattle().input.OnOwnerChanged(this, oldOwner, newOwner);
			}
			GetBattle().gameplay.OnOwnerChanged(this, oldOwner, newOwner);
			ShowStatValues(false);
		}

		/// <summary>
		/// Only queues a tip, for a local non-bot owner with village tips enabled in a started
		/// battle. A second call before the next `Update` overwrites the count and delta.
		/// </summary>
		public void ShowStatValues(bool showDelta, int unitsCount = 0)
		{
			if (GetOwner().isLocalNotBot && UsersManager.instance.settings.drawTipsVillages && GetBattle().status == Battle.Status.Started)
			{
				tipsCount = unitsCount;
				tipsShowDelta = showDelta;
				showTips = true;
			}
		}

		/// <summary>
		/// Ids that no longer resolve to a modificator are skipped but stay in
		/// `values.modificatorIds`. The cache is not resynced if the stored ids change;
		/// `OnAfterRestore` resets it.
		/// </summary>
		public List<ModificatorBase> modificators
		{
			get
			{
				if (_modificators != null)
				{
					return _modificators;
				}
				_modificators = new List<ModificatorBase>();
				for (int i = 0; i < values.modificatorIds.Count; i++)
				{
					ModificatorBase modificator = Battle.current.skills.GetModificator(values.modificatorIds[i]);
					if (modificator == null)
						continue;
					_modificators.Add(modificator);
				}
				return _modificators;
			}
		}

		public Vector2 GetEffectOffset(AISkillAssistant.SkillType skillType)
		{
			return baseModule.buildingInfo.GetVisualEffectOffset(skillType);
		}

		/// <summary>
		/// Duplicates are ignored. The modificator is recorded both in the cache and in the stored
		/// ids, so it survives a rebuild. A halo is shown at the building's current level.
		/// </summary>
		public void AddModificator(ModificatorBase modificator)
		{
			if(modificators.Contains(modificator))
			{
				return;
			}
			Battle.current.skills.AddAffectedBuilding(index);
			modificators.Add(modificator);
			values.modificatorIds.Add(modificator.uniqueId);
			if (modificator.hasHalo)
			{
				viewController.visual.ActivateSkillItem(modificator.uniqueId, modificator.haloColor, baseModule.level);
			}
		}

		/// <summary>
		/// Re-shows the halo of every cached modificator that has one.
		/// </summary>
		public void RefreshHalo()
		{
			for (var i = 0; i < modificators.Count; i++)
			{
				var modificator = modificators[i];
				
				if (!modificator.hasHalo)
				{
					continue;
				}

				viewController.visual.ActivateSkillItem(modificator.uniqueId, modificator.haloColor, baseModule.level);
			}
		}

		/// <summary>
		/// The visual element is deactivated whether or not the modificator had a halo.
		/// </summary>
		public void RemoveModificator(ModificatorBase modificator)
		{
			if(!modificators.Contains(modificator))
			{
				return;
			}
			modificators.Remove(modificator);
			values.modificatorIds.Remove(modificator.uniqueId);
			viewController.visual.DeactivateSkillElement(modificator.uniqueId);
		}

		public bool HasAnyModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase
		{
			return GetFirstOrDefaultModificator(predicate) != null;
		}

		/// <summary>
		/// Returns the first cached modificator of type `T` that passes the predicate; a null
		/// predicate accepts every `T`.
		/// </summary>
		public T GetFirstOrDefaultModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase
		{
			for (var i = 0; i < modificators.Count; i++)
			{
				T modificator = modificators[i] as T;
				if (modificator == null)
				{
					continue;
				}
				if (predicate != null && !predicate(modificator))
				{
					continue;
				}
				return modificator;
			}
			return null;
		}

		/// <summary>
		/// Clears `target` first, so a caller can reuse one list across calls.
		/// </summary>
		public void GetModificators<T>(List<T> target, Func<T, bool> predicate = null) where T : ModificatorBase
		{
			target.Clear();
			for (var i = 0; i < modificators.Count; i++)
			{
				T modificator = modificators[i] as T;
				
				if (modificator == null)
				{
					continue;
				}
				if (predicate != null && !predicate(modificator))
				{
					continue;
				}
				target.Add(modificator);
			}
		}

		/// <summary>
		/// Dropping the cache forces a rebuild from the restored ids. With none, halos are stopped
		/// and the method returns before the glow is restored. Otherwise each halo is reactivated
		/// and the glow reapplied.
		/// </summary>
		public void OnAfterRestore()
		{
			_modificators = null;
			var restoredModifiers = modificators;
			if (restoredModifiers == null || restoredModifiers.Count == 0)
			{
				viewController.visual.StopAllSkillHalo();
				return;
			}
			
			for (var i = 0; i < restoredModifiers.Count; i++)
			{
				var modificator = restoredModifiers[i];
				if (!modificator.hasHalo)
					continue;
				
				viewController.visual.ActivateSkillItem(modificator.uniqueId, modificator.haloColor, baseModule.level);
			}
			RestoreGlow();
		}

		private void RestoreGlow()
		{
			// Reapplies the glow for whichever player the visual reports as the current glow
			// owner.
			ApplyPointGlowFilter(viewController.visual.GetCurrentGlowEffectOwner());
		}

		public bool ContainsModificator<T>(Func<T, bool> predicate = null) where T : ModificatorBase
		{
			for (int i = 0; i < modificators.Count; i++)
			{
				T modificator = modificators[i] as T;
				if (modificator == null)
				{
					continue;
				}
				if (predicate != null && !predicate(modificator))
				{
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Creates a custom skill for the owner at the time of `LateInit` and activates it on this
		/// point; nothing happens if the map set no skill or skill creation returns null.
		/// </summary>
		private void InitAutostartSkill()
		{
			if (autostartSkill == null)
			{
				return;
			}
			SkillItem skillItem = Battle.current.skills.AddCustomSkill(GetOwner(), autostartSkill, -1);
			if (skillItem == null)
			{
				return;
			}
			skillItem.ActivateAt(this, false);
		}

		/// <summary>
		/// Matches by `SkillData` reference, so modificators coming from different items of the
		/// same skill all count.
		/// </summary>
		public bool HasSkill(SkillElement skillElement)
		{
			if (skillElement == null)
			{
				return false;
			}
			SkillData skillData = skillElement.skillItem.skillData;
			for (int i = 0; i < modificators.Count; i++)
			{
				ModificatorBase modificatorBase = modificators[i];
				if (modificatorBase.skillElement.skillItem.skillData == skillData)
				{
					return true;
				}
			}
			return false;
		}

		public void OnRestart()
		{
			fastRestart = true;
			baseModule.OnRestart();
			houseModule.OnRestart();
			towerModule.OnRestart();
			smithyModule.OnRestart();
			caveModule.OnRestart();
			graveyardModule.OnRestart();
		}

		public void SetMultiselectMode(bool value)
		{
			multiselectMode = value;
			CheckMultiSelect();
		}

		/// <summary>
		/// The multi-select marker shows only while multiselect mode is on and at least one local
		/// player counts this point as theirs.
		/// </summary>
		private void CheckMultiSelect()
		{
			Player[] localPlayers = GetBattle().players.localPlayers;
			viewController.multiSelectValue = (multiselectMode && localPlayers.Any(x => GetBattle().players.IsMy(x, this)));
		}

		public void InitOutmap()
		{
			viewController.multiSelect.Stop();
			HideValue();
			viewController.gameObject.SetActive(false);
		}

		/// <summary>
		/// Clears the stored modificator ids and unloads the view and modules. The view reference
		/// is then dropped, so this must be the last call on the point.
		/// </summary>
		public void Unload()
		{
			if (values != null)
			{
				values.modificatorIds.Clear();
			}
			viewController.Unload();
			baseModule.Unload();
			houseModule.Unload();
			towerModule.Unload();
			smithyModule.Unload();
			caveModule.Unload();
			graveyardModule.Unload();
			_modificators.Clear();
			viewController = null;
		}

		public void SetCave(CaveGroup caveGroup)
		{
			// The base value is captured before `cave` changes; a non-null group takes that value,
			// while null just detaches.
			float num = baseModule.value;
			cave = caveGroup;
			if (cave == null)
			{
				return;
			}
			cave.value = num;
		}

		public void OnGroupClosed(UnitGroup group)
		{
			List<ModificatorBase> modificators = this.modificators;
			for (int i = 0; i < modificators.Count; i++)
			{
				PointsModificatorBase pointsModificatorBase = modificators[i] as PointsModificatorBase;
				if (pointsModificatorBase != null)
				{
					pointsModificatorBase.OnGroupClosed(group);
				}
			}
		}

		/// <summary>
		/// The cell colour is the owner's player index, and the update flag is raised for the
		/// Voronoi renderer. With no owner or no cell, nothing changes.
		/// </summary>
		private void UpdateVoronoiCellColor()
		{
			var newOwner = GetOwner();
			if (newOwner == null || voronoiCell == null)
			{
				return;
			}
			needToUpdateVoronoiCell = true;
			voronoiCell.color = newOwner.index;
		}

		/// <summary>
		/// Returns true after stopping the glow when the owner has no local glow filter or the
		/// filter rejects this point. Returns false, leaving the glow as is, for a null owner or a
		/// passing filter.
		/// </summary>
		public bool TryStopPointGlowFilter(Player owner)
		{
			if (owner == null)
				return false;
			
			SkillPointsFilter filter = owner.localGlowFilter;
			if (filter == null || !filter.TestPoint(this, owner))
			{
				viewController.visual.StopGlowEffect();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// The glow starts only for a non-null owner whose filter accepts this point.
		/// </summary>
		public void ApplyPointGlowFilter(Player filterOwner)
		{
			if (TryStopPointGlowFilter(filterOwner))
				return;
			
			if (filterOwner == null)
				return;
			
			viewController.visual.StartGlowEffect(filterOwner);
		}

		public void ShowSurrender()
		{
			viewController.visual.SetSurrender(true);
		}

		public void HideSurrender()
		{
			viewController.visual.SetSurrender(false);
		}

		/// <summary>
		/// True if any of the given bits is set. For example, with `Upgrade` disabled,
		/// `HasAllowFlag(Upgrade|Convert)` is still true.
		/// </summary>
		public bool HasAllowFlag(AllowType moveUnitsOut)
		{
			return (allowFlags & moveUnitsOut) != 0;
		}

		/// <summary>
		/// Writes through `allowFlags` into the battle state, clearing only the given bits;
		/// `EnableAllowFlags` sets them back the same way.
		/// </summary>
		public void DisableAllowFlags(AllowType allowType)
		{
			allowFlags &= ~allowType;
		}

		public void EnableAllowFlags(AllowType allowType)
		{
			allowFlags |= allowType;
		}
	}
}
