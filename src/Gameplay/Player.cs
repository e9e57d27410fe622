/*
 * Models one side of a battle: its units, buildings, morale, smithy bonuses, skill energy, battle
 * points, and its defeat and victory flow. Nearly all mutable state lives in a nested Values
 * object, fetched on each access from Battle.current.currentState by player index. A battle state
 * can therefore be copied with Values.CopyFrom and brought back through RestoreState, which drops
 * the caches held on the Player and rebuilds animation tasks from the stored values. Player input
 * such as moving units, upgrading buildings, surrendering and using skills goes out through RPC
 * calls, and their _RPC handlers do the work and repeat the checks. AdvanceTick drives the timed
 * logic each simulation step, and most state changes end in RecalculateCoefficients, which derives
 * speed, shield and damage multipliers from smithy level and morale before change events fire for
 * listeners.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Tools.Utils;
using ME;
using ME.Events;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Input;
using MW2.Database.Map;
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.UI.Character.Chooser;
using MW2.UI.Gameplay.Gameplay;
using MW2.UI.Gameplay.HUD;
using UnityEngine;
using UnityEngine.UI.Windows;
using SkillItem = MW2.Database.EnergySkills.SkillItem;

namespace MW2.Gameplay {

    public class Player : NetworkObject, IModifiable {

        /// <summary>
        /// Holds every per-player value that belongs to battle state rather than to the Player
        /// object. The Player properties below are thin wrappers that read and write it, so
        /// anything meant to survive a state copy and restore has to be stored here and copied in
        /// CopyFrom.
        /// </summary>
        public class Values : ValuesBase {

            [Header("Real-Time Properties")]
            public bool                  dead;
            /// <summary>
            /// ended marks that the outcome is settled for this player. Defeat and Victory test it
            /// so that each runs its end logic only once, while dead only records the defeat
            /// itself.
            /// </summary>
            public bool                  ended;
            public bool                  hasAnyUnits;
            public int                   currentUnitsCount;
            public int                   currentUnitsMaxCount;
            /// <summary>
            /// Set from smithyLevel in RecalculateCoefficients; it selects which smithy building
            /// and weapon data apply, with 0 meaning no smithy bonus at all.
            /// </summary>
            public sbyte                 currentWeaponLevel;
            public float                 moralePoints;
            public float                 skillEnergy;
            public bool                  disableSkillEnergyCollecting;
            public float                 specialSkillCooldown;
            public bool                  hasSpecialSkill;
            /// <summary>
            /// allBattlePoints is a running total that only grows through AddBattlePoints, while
            /// battlePoints is the spendable balance that SpendBattlePoints reduces.
            /// </summary>
            public float                 allBattlePoints;
            public float                 battlePoints;
            public bool                  ignoreMorale;
            public bool                  ignoreSmithies;
            public sbyte                 smithyLevel;
            /// <summary>
            /// Raw number of owned, enabled smithies; unlike smithyLevel it is not capped at the
            /// maximum weapon level.
            /// </summary>
            public sbyte                 smithyCount;
            public bool                  hasAnyActionComplete;
            public int                   unitsLostCounter;
            public int                   maxUnitsOnTheField;
            /// <summary>
            /// Battle tick of the last morale set or add. SubtractMoralePoints with checkTime waits
            /// until the current morale level's subtractCooldown has passed since this tick.
            /// </summary>
            public long                  moraleCooldownLastAddTick;
            /// <summary>
            /// Lower clamp for this player's morale points. The constructor copies it from the
            /// battle morale parameters, and set, add and subtract all clamp to it.
            /// </summary>
            public float                 minMoraleValue;
            /// <summary>
            /// Seconds gathered by UpdateMorale toward the next periodic morale loss. The period is
            /// subtracted on each loss, so leftover time carries into the next one.
            /// </summary>
            public float                 moraleTimer;
            public float                 kingOfTheHillScore;
            public bool                  isSkillDragging;
            public bool isDefeatSent;
            /// <summary>
            /// Countdown in seconds before a queued defeat report is sent; 0 or below means nothing
            /// is queued. sendVictoryTimer works the same way for victory.
            /// </summary>
            public float                 sendDefeatTimer;
            public float                 sendVictoryTimer;
            public Player.MoraleStatus moraleStatus;
            /// <summary>
            /// Seconds left before a surrendering player's buildings and units go to the neutral
            /// player. It is set only when a positive surrender timeout is configured.
            /// </summary>
            public float                 surrenderTimer;
            /// <summary>
            /// Points filter last applied by ApplyPointGlowFilter; glowTimer counts time since it
            /// changed and restarts at 0 when a different filter is applied.
            /// </summary>
            public SkillPointsFilter     localGlowFilter;
            public float                 glowTimer;
            public MoraleInfo.Level      currentMoraleLevel;
            public int                   currentMoraleIndex;
            /// <summary>
            /// defeatReason is write-once through Player.defeatStatus. preDefeatReason holds the
            /// reason given to SendDefeat and is what InstantSendDefeat reports to the battle.
            /// </summary>
            public Battle.Results.DefeatStatus defeatReason;
            public Battle.Results.DefeatStatus preDefeatReason;

            public PlayerStatistic stats = new PlayerStatistic();
            /// <summary>
            /// Base unit speed. The constructor replaces this default with the battle's configured
            /// unit speed, and GetUnitsSpeed multiplies it by the morale speed percent.
            /// </summary>
            public float           unitsSpeed                       = 60f;
            public float           moraleIncreaseCoefficient        = 1f; // 100% increase
            public float           towersRadiusCoefficient          = 1f; // No increase
            public float           towersFireRateCoefficient        = 1f; // No increase
            /// <summary>
            /// unitsAttackCoefficient and unitsShieldCoefficient multiply into GetDamageCoefficient
            /// and GetShieldCoefficient for non-neutral players; 1 leaves the result unchanged.
            /// </summary>
            public float           unitsAttackCoefficient           = 1f;
            public float           unitsShieldCoefficient           = 1f;
            public float           pointsProductionSpeedCoefficient = 1f; // 100% production
            public float           pointsDefenseCoefficient         = 1f; // 100% defend
            public float           pointsUpgradeCoefficient         = 1f;

            /// <summary>
            /// These percent fields are outputs of RecalculateCoefficients, derived from smithy
            /// level and morale. A value written by hand lasts only until the next recalculation.
            /// </summary>
            public float     speedPercent              = 1f; // 100% speed
            public float     shieldPercentByMorale     = 1f; // 100% shield
            public float     shieldPercentBySmithies   = 1f; // 100% shield
            public float     damagePercent             = 1f; // 100% damage
            /// <summary>
            /// -1 means no redirect modificator. Any other value is the uniqueId used to look the
            /// modificator up again after a state restore.
            /// </summary>
            public int       redirectProductionModificatorId = -1;
            /// <summary>
            /// Ids of the modificators attached to the player, kept beside the live list in Player
            /// so that list can be rebuilt from the battle's skills after a restore.
            /// </summary>
            public List<int> modificatorIds                  = new List<int>();

            /// <summary>
            /// Serializable halves of the running unit animation tasks. Entries are added and
            /// removed in step with Player.unitAnimationTasks so RestoreUnitAnimationTasks can
            /// recreate them.
            /// </summary>
            public List<UnitAnimationTask.Values> unitAnimationTaskValues = new List<UnitAnimationTask.Values>();
            /// <summary>
            /// Indexes of points the player acted on, newest last, with no duplicates while kept
            /// through AddLastActionBuilding. Being readonly, it is refilled in place by CopyFrom
            /// rather than replaced.
            /// </summary>
            public readonly List<int> lastActionBuildings = new List<int>();
            /// <summary>
            /// Whether the gameplay panel should be shown; UpdateGamePlayePanelState pushes changes
            /// of it to the HUD.
            /// </summary>
            public bool gameplayPanelShownState = true;

            public Values() {}

            /// <summary>
            /// Copies another state into this one field by field. stats go through their own
            /// CopyFrom, the modificator id and animation value lists get new list objects,
            /// lastActionBuildings is cleared and refilled, and localGlowFilter is copied as a
            /// reference.
            /// </summary>
            public void CopyFrom(Values values) {

                // Copying onto itself has to stop here. Otherwise lastActionBuildings.Clear would
                // empty the very list about to be read back, and every entry would be lost.
                if ( ReferenceEquals( this, values ) == true ) {
                        
                    return;

                }

                this.stats.CopyFrom( values.stats );
                this.dead                             = values.dead;
                this.ended                            = values.ended;
                this.hasAnyUnits                      = values.hasAnyUnits;
                this.unitsSpeed                       = values.unitsSpeed;
                this.currentUnitsCount                = values.currentUnitsCount;
                this.currentUnitsMaxCount             = values.currentUnitsMaxCount;
                this.currentWeaponLevel               = values.currentWeaponLevel;
                this.moralePoints                     = values.moralePoints;
                this.skillEnergy                      = values.skillEnergy;
                this.disableSkillEnergyCollecting     = values.disableSkillEnergyCollecting;
                this.specialSkillCooldown             = values.specialSkillCooldown;
                this.hasSpecialSkill                  = values.hasSpecialSkill;
                this.allBattlePoints                  = values.allBattlePoints;
                this.battlePoints                     = values.battlePoints;
                this.moraleIncreaseCoefficient        = values.moraleIncreaseCoefficient;
                this.towersRadiusCoefficient          = values.towersRadiusCoefficient;
                this.towersFireRateCoefficient        = values.towersFireRateCoefficient;
                this.unitsAttackCoefficient           = values.unitsAttackCoefficient;
                this.unitsShieldCoefficient           = values.unitsShieldCoefficient;
                this.pointsProductionSpeedCoefficient = values.pointsProductionSpeedCoefficient;
                this.pointsDefenseCoefficient         = values.pointsDefenseCoefficient;
                this.pointsUpgradeCoefficient         = values.pointsUpgradeCoefficient;
                this.ignoreMorale                     = values.ignoreMorale;
                this.ignoreSmithies                   = values.ignoreSmithies;
                this.smithyLevel                      = values.smithyLevel;
                this.smithyCount                      = values.smithyCount;
                this.unitsLostCounter                 = values.unitsLostCounter;
                this.maxUnitsOnTheField               = values.maxUnitsOnTheField;
                this.minMoraleValue                   = values.minMoraleValue;
                this.moraleCooldownLastAddTick        = values.moraleCooldownLastAddTick;
                this.moraleTimer                      = values.moraleTimer;
                this.speedPercent                     = values.speedPercent;
                this.shieldPercentByMorale            = values.shieldPercentByMorale;
                this.shieldPercentBySmithies          = values.shieldPercentBySmithies;
                this.damagePercent                    = values.damagePercent;
                this.kingOfTheHillScore               = values.kingOfTheHillScore;
                this.hasAnyActionComplete             = values.hasAnyActionComplete;
                this.isSkillDragging                  = values.isSkillDragging;
                this.currentMoraleLevel               = values.currentMoraleLevel;
                this.currentMoraleIndex               = values.currentMoraleIndex;
                this.modificatorIds                   = new List<int>( values.modificatorIds );
                this.defeatReason                     = values.defeatReason;
                this.preDefeatReason                  = values.preDefeatReason;
                this.isDefeatSent = values.isDefeatSent;
                this.sendDefeatTimer   = values.sendDefeatTimer;
                this.sendVictoryTimer  = values.sendVictoryTimer;
                this.moraleStatus  = values.moraleStatus;
                this.surrenderTimer   = values.surrenderTimer;
                this.localGlowFilter                  = values.localGlowFilter;
                this.glowTimer                        = values.glowTimer;
                this.redirectProductionModificatorId  = values.redirectProductionModificatorId;
                this.unitAnimationTaskValues          = values.unitAnimationTaskValues.ToList();
                this.lastActionBuildings.Clear();
                for (int i = 0; i < values.lastActionBuildings.Count; ++i) {

                    this.lastActionBuildings.Add( values.lastActionBuildings[i] );

                }
                this.gameplayPanelShownState          = values.gameplayPanelShownState;

            }

        }

        /// <summary>
        /// Event types raised by Player. PlayerChangedEvent passes the player itself, so one
        /// listener can serve several players.
        /// </summary>
        public class PlayerChangedEvent : SimpleEvent<Player> {}
        public class PlayerSkillUsedEvent : SimpleEvent<Player, SkillItem> {}
        public class PlayerSkillCanceledEvent : SimpleEvent<Player, SkillItem> {}
        public class PlayerDeadChangedEvent : SimpleEvent {}
        public class KingPointsChangedEvent : SimpleEvent<float> {}
        public class DefeatStatusChangedEvent : SimpleEvent<Battle.Results.DefeatStatus> {}

        /// <summary>
        /// Events are NonSerialized so they stay out of any serialization of the player; Unload
        /// removes every listener from them.
        /// </summary>
        [System.NonSerialized]
        public readonly PlayerChangedEvent        onMoraleChanged       = new PlayerChangedEvent();
        [System.NonSerialized]
        public readonly PlayerDeadChangedEvent    onDeadChanged         = new PlayerDeadChangedEvent();
        [System.NonSerialized]
        public readonly PlayerChangedEvent        onUnitsChanged        = new PlayerChangedEvent();
        [System.NonSerialized]
        public readonly PlayerChangedEvent        onUnitsMaxChanged     = new PlayerChangedEvent();
        [System.NonSerialized]
        public readonly PlayerChangedEvent        onUnitLost            = new PlayerChangedEvent();
        [System.NonSerialized]
        public readonly PlayerSkillUsedEvent      onSkillUsed           = new PlayerSkillUsedEvent();
        [System.NonSerialized]
        public readonly PlayerSkillCanceledEvent  onSkillCanceled       = new PlayerSkillCanceledEvent();
        [System.NonSerialized]
        public readonly KingPointsChangedEvent    onKingPointsChanged   = new KingPointsChangedEvent();
        [System.NonSerialized]
        public readonly DefeatStatusChangedEvent  onDefeatStatusChangedEvent = new DefeatStatusChangedEvent();

        /// <summary>
        /// Team of this player, written into the statistics in the constructor when the player has
        /// user info and is not neutral.
        /// </summary>
        [HeaderAttribute("Setup Properties")]
        public Database.Map.Team            team;
        public bool                         isBot;
        /// <summary>
        /// Index of this player in the battle's state. The values property uses it to find the
        /// player's Values, and Equals compares it.
        /// </summary>
        public readonly int                        index;
        public readonly PlayerInfo          info;
        public readonly RaceInfo            race;
        public HeroInfo                     heroInfo;

        /// <summary>
        /// Last panel state sent to the HUD. It starts false while the stored state starts true, so
        /// the first Update pushes the panel state once.
        /// </summary>
        private bool prevGameplayPanelShownState;

        /// <summary>
        /// Lazy cache of live modificators built from Values.modificatorIds. Null means it is
        /// rebuilt on next access, which OnAfterRestore forces.
        /// </summary>
        private List<ModificatorBase> _modificators = null;

        /// <summary>
        /// Floor for skillEnergy. SetSkillForeverState raises it to maxSkillEnergy so energy cannot
        /// drop, and any value above 0 also makes hasSpecialSkill true.
        /// </summary>
        public float minSkillEnergy;
        /// <summary>
        /// Backing field of hasBeenDisconnected; writing it directly skips the Disconnect event
        /// that the property raises.
        /// </summary>
        public bool _hasBeenDisconnected = false;
        public readonly AIComplexityInfo aiComplexityInfo;

        public readonly MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo userInfo;

        // System Properties
        private sbyte                       _maxWeaponLevel       = -1;
        /// <summary>
        /// Set to 100 while skills are in forever state and back to 1 when that state ends.
        /// </summary>
        public float                        skillCooldownCoefficient = 1f;
        /// <summary>
        /// Set through the SetSkillDraginig RPC so every peer knows whether this player is dragging
        /// a skill. It is separate from Values.isSkillDragging.
        /// </summary>
        public bool                         isSkillDragging;

        /// <summary>
        /// Switches checked by MoveUnits_RPC and UpgradeBuildings_RPC; enableConvert is not read in
        /// this class.
        /// </summary>
        public bool                         enableUnitsMoving = true;
        public bool                         enableUpgrades    = true;
        public bool                         enableConvert     = true;

        /// <summary>
        /// Per-slot skill permission for four slots; an index outside 0 to 3 throws in
        /// SetSkillAllowed and IsSkillAllowed.
        /// </summary>
        public bool[]                       enableSkills      = new bool[4] { true, true, true, true, };

        /// <summary>
        /// Skin choices from the matched user's hero, left at 0 when there is no user info or the
        /// player is neutral. skinIndex selects unit, weapon and effect data, and skinBuildingIndex
        /// selects building data.
        /// </summary>
        public readonly int                        skinIndex;
        public readonly int                        skinBuildingIndex;

        /// <summary>
        /// Tag object whose tweens Unload removes.
        /// </summary>
        private readonly object sendDefeatTag = new object();
        /// <summary>
        /// Live animation tasks; each one's values object sits at the same position in
        /// Values.unitAnimationTaskValues.
        /// </summary>
        private readonly List<UnitAnimationTask> unitAnimationTasks = new List<UnitAnimationTask>();

        /// <summary>
        /// Needs the battle state to hold an entry for index before it runs, since stats.Reset and
        /// every later value write go through the values property. Bots start as local players.
        /// Hero info, skins and max skill energy are filled only for a non-neutral player with user
        /// info. Otherwise heroInfo stays null, maxSkillEnergy stays 0 and skill energy is clamped
        /// to at most 0. Init registers bots with the AI, then morale level 0 is applied, which
        /// sets points, level and coefficients.
        /// </summary>
        public Player(Battle battle, int index, MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo userInfo, PlayerInfo playerInfo, RaceInfo raceInfo, Database.Map.Team team, bool isBot, AIComplexityInfo aiComplexityInfo = null) {
            ME.WeakReferenceInfo.Register( this );

            this.index                                = index;
            this.localIndex                           = -1;

            this.stats.Reset();
            this.info                                 = playerInfo;
            this.race                                 = raceInfo;
            this.team                                 = team;
            this.isBot                                = isBot;
            this.isLocal = isBot;
            this.aiComplexityInfo = aiComplexityInfo;
            
            this.hasAnyUnits                          = true;
            this.userInfo                             = userInfo;

            if ( userInfo != null && playerInfo.isNeutral == false ) {
                
                this.heroInfo   = HeroesManager.GetInfo( userInfo.hero.clientId, userInfo.hero.level );

                this.skinIndex  = userInfo.hero.skinIndex;
                this.skinBuildingIndex = userInfo.hero.skinBuildingIndex;
                this.stats.playerInfo.color = (byte)this.info.color;
                this.stats.playerInfo.team = (byte)team;

                this.maxSkillEnergy   = this.heroInfo.maxSkillEnergy.Get();
            }
            // The battle's configured unit speed replaces the default held in Values.
            this.unitsSpeed                     = battle.parameters.units.speed;
            this.currentWeaponLevel             = 0;

            this.Init();
            
            // maxMoraleLevel is the number of morale levels; OnUnitLost uses it to scale the
            // energy gained from losses.
            this.maxMoraleLevel = this.battle.morale.levelsCount;
            this.minMoraleValue = this.battle.parameters.morale.minValue;
            
            this.SetMoraleLevel(0f);
        }

        /// <summary>
        /// Players are equal when their indexes match, whichever objects hold them; any non-Player
        /// gives false.
        /// </summary>
        public override bool Equals(object obj) {

            var player = obj as Player;
            if (player == null) {

                return false;

            }
            return this.index == player.index;

        }

        /// <summary>
        /// Hashes the player info object.
        /// </summary>
        public override int GetHashCode() {

            return this.info.GetHashCode();

        }

        /// <summary>
        /// Null-aware equality: two nulls are equal and one null is not; otherwise Equals decides
        /// by index.
        /// </summary>
        public static bool operator ==( Player x, Player y )
        {
            if( ReferenceEquals( x, null ) && ReferenceEquals( y, null ) )
            {
                return true;
            }
            if( ReferenceEquals( x, null ) || ReferenceEquals( y, null ) )
            {
                return false;
            }
            return x.Equals( y );
        }
        /// <summary>
        /// Exact negation of ==, with the same null handling.
        /// </summary>
        public static bool operator !=( Player x, Player y )
        {
            if( ReferenceEquals( x, null ) && ReferenceEquals( y, null ) )
            {
                return false;
            }
            if( ReferenceEquals( x, null ) || ReferenceEquals( y, null ) )
            {
                return true;
            }
            return !x.Equals( y );
        }
        
        /// <summary>
        /// True when this peer runs the player. The constructor sets it to isBot, and outside code
        /// changes it for the human side.
        /// </summary>
        public bool isLocal {
            get;
            set;
        }

        /// <summary>
        /// The local human player, meaning local and not a bot. It gates local-only work such as
        /// the glow filter and element deactivation.
        /// </summary>
        public bool isLocalNotBot {
            get {
                return this.isLocal == true && this.isBot == false;
            }
        }

        /// <summary>
        /// -1 until SetLocalIndex assigns it.
        /// </summary>
        public int localIndex {
            get;
            private set;
        }

        /// <summary>
        /// Looked up on every access through Battle.current. A Player thus never holds its own
        /// state and always sees whichever state the battle currently holds, and it needs a current
        /// battle to work.
        /// </summary>
        public MW2.Gameplay.Player.Values values {
            get {
                return Battle.current.currentState.players.Get( this.index ).values;
            }
        }

        public PlayerStatistic stats {
            get {
                return this.values.stats;
            }
        }

        /// <summary>
        /// The setter raises onDeadChanged on every write, even when the value is unchanged.
        /// OnAfterRestore relies on this to re-announce the restored value.
        /// </summary>
        public bool dead {
            get {
                return this.values.dead;
            }
            set {
                this.values.dead = value;
                this.onDeadChanged.Invoke();
            }
        }

        public bool ended {
            get {
                return this.values.ended;
            }
            set {
                this.values.ended = value;
            }
        }

        public bool hasAnyUnits {
            get {
                return this.values.hasAnyUnits;
            }
            set {
                this.values.hasAnyUnits = value;
            }
        }

        public bool isDefeatSent {
            get {
                return this.values.isDefeatSent;
            }
            private set {
                this.values.isDefeatSent = value;
            }
        }

        /// <summary>
        /// Reads and writes the matched user's name, so it needs userInfo.
        /// </summary>
        public string name {
            get {
                return this.userInfo.name;
            }
            set {
                this.userInfo.name = value;
            }
        }

        public float unitsSpeed {
            get {
                return this.values.unitsSpeed;
            }
            set {
                this.values.unitsSpeed = value;
            }
        }

        private sbyte currentWeaponLevel {
            get {
                return this.values.currentWeaponLevel;
            }
            set {
                this.values.currentWeaponLevel = value;
            }
        }
        
        /// <summary>
        /// Writes are dropped while morale is frozen; otherwise the battle-wide gameplay morale
        /// event gets the new value. Callers go through SetMoralePoints, AddMoralePoints or
        /// SubtractMoralePoints, which also clamp and update the level and coefficients.
        /// </summary>
        public float moralePoints {
            get {
                return this.values.moralePoints;
            }
            set {
                if (this.isMoraleFrozen == true) {

                    return;

                }
                this.values.moralePoints = value;
                this.battle.gameplay.onMoraleChanged.Invoke( this, this.moralePoints );
            }
        }

        private float allBattlePoints {
            get {
                return this.values.allBattlePoints;
            }
            set {
                this.values.allBattlePoints = value;
            }
        }
        
        private float battlePoints {
            get {
                return this.values.battlePoints;
            }
            set {
                this.values.battlePoints = value;
            }
        }

        public float moraleIncreaseCoefficient {
            get {
                return this.values.moraleIncreaseCoefficient;
            }
            set {
                this.values.moraleIncreaseCoefficient = value;
            }
        }

        public float towersRadiusCoefficient {
            get {
                return this.values.towersRadiusCoefficient;
            }
            set {
                this.values.towersRadiusCoefficient = value;
            }
        }

        public float towersFireRateCoefficient {
            get {
                return this.values.towersFireRateCoefficient;
            }
            set {
                this.values.towersFireRateCoefficient = value;
            }
        }

        public float unitsAttackCoefficient {
            get {
                return this.values.unitsAttackCoefficient;
            }
            set {
                this.values.unitsAttackCoefficient = value;
            }
        }

        public float unitsShieldCoefficient {
            get {
                return this.values.unitsShieldCoefficient;
            }
            set {
                this.values.unitsShieldCoefficient = value;
            }
        }

        public float pointsProductionSpeedCoefficient {
            get {
                return this.values.pointsProductionSpeedCoefficient;
            }
            set {
                this.values.pointsProductionSpeedCoefficient = value;
            }
        }

        public float pointsDefenseCoefficient {
            get {
                return this.values.pointsDefenseCoefficient;
            }
            set {
                this.values.pointsDefenseCoefficient = value;
            }
        }

        public float pointsUpgradeCoefficient {
            get {
                return this.values.pointsUpgradeCoefficient;
            }
            set {
                this.values.pointsUpgradeCoefficient = value;
            }
        }
        
        public int unitsLostCounter {
            get {
                return this.values.unitsLostCounter;
            }
            private set {
                this.values.unitsLostCounter = value;
            }
        }
        
        public int maxUnitsOnTheField {
            get {
                return this.values.maxUnitsOnTheField;
            }
            private set {
                this.values.maxUnitsOnTheField = value;
            }
        }
        
        private long moraleCooldownLastAddTick {
            get {
                return this.values.moraleCooldownLastAddTick;
            }
            set {
                this.values.moraleCooldownLastAddTick = value;
            }
        }

        public float minMoraleValue {
            get {
                return this.values.minMoraleValue;
            }
            set {
                this.values.minMoraleValue = value;
            }
        }
        
        public float moraleTimer {
            get {
                return this.values.moraleTimer;
            }
            set {
                this.values.moraleTimer = value;
            }
        }

        public float speedPercent {
            get {
                return this.values.speedPercent;
            }
            private set {
                this.values.speedPercent = value;
            }
        }

        /// <summary>
        /// Combined shield multiplier; for example, 0.9 from morale and 1.2 from smithies give
        /// 1.08.
        /// </summary>
        private float shieldPercent {
            get {
                return this.values.shieldPercentByMorale * this.shieldPercentBySmithies;
            }
        }

        private float shieldPercentByMorale {
            get {
                return this.values.shieldPercentByMorale;
            }
            set {
                this.values.shieldPercentByMorale = value;
            }
        }

        private float shieldPercentBySmithies {
            get {
                return this.values.shieldPercentBySmithies;
            }
            set {
                this.values.shieldPercentBySmithies = value;
            }
        }

        public float damagePercent {
            get {
                return this.values.damagePercent;
            }
            private set {
                this.values.damagePercent = value;
            }
        }

        public bool gameplayPanelShownState {
            get {
                return this.values.gameplayPanelShownState;
            }
            set {
                this.values.gameplayPanelShownState = value;
            }
        }

        /// <summary>
        /// The setter also writes the score into the statistics and raises onKingPointsChanged with
        /// the new value.
        /// </summary>
        public float kingOfTheHillScore {
            get {
                return this.values.kingOfTheHillScore;
            }
            set {
                this.stats.Set( PlayerStatistic.Key.KingOfTheHillPoints, value );
                this.values.kingOfTheHillScore = value;
                this.onKingPointsChanged.Invoke( value );
            }
        }
        
        public int currentUnitsCount {
            get {
                return this.values.currentUnitsCount;
            }
            private set {
                this.values.currentUnitsCount = value;
            }
        }
        
        public int currentUnitsMaxCount {
            get {
                return this.values.currentUnitsMaxCount;
            }
            private set {
                this.values.currentUnitsMaxCount = value;
            }
        }
        
        /// <summary>
        /// Reads as 0 while smithies are ignored, so weapon level and smithy bonuses vanish without
        /// the stored level changing.
        /// </summary>
        public sbyte smithyLevel {
            get {
                return this.ignoreSmithies == true ? (sbyte)0 : this.values.smithyLevel;
            }
            private set {
                this.values.smithyLevel = value;
            }
        }

        public sbyte smithyCount {
            get {
                return this.values.smithyCount;
            }
            private set {
                this.values.smithyCount = value;
            }
        }

        public bool hasAnyActionComplete {
            get {
                return this.values.hasAnyActionComplete;
            }
            private set {
                this.values.hasAnyActionComplete = value;
            }
        }
        
        public float sendDefeatTimer {
            get {
                return this.values.sendDefeatTimer;
            }
            private set {
                this.values.sendDefeatTimer = value;
            }
        }

        public float sendVictoryTimer {
            get {
                return this.values.sendVictoryTimer;
            }
            private set {
                this.values.sendVictoryTimer = value;
            }
        }

        public float surrenderTimer {
            get {
                return this.values.surrenderTimer;
            }
            private set {
                this.values.surrenderTimer = value;
            }
        }

        private List<int> lastActionBuildings {
            get {

                return this.values.lastActionBuildings;

            }
        }

        /// <summary>
        /// Most recent acted-on point index, or -1 when none has been recorded.
        /// </summary>
        public int lastActionBuildingId {
            get {

                return this.lastActionBuildings.Count > 0 ? this.lastActionBuildings[this.lastActionBuildings.Count - 1] : -1;

            }
        }
        
        /// <summary>
        /// A NoMorale battle flag forces this true whatever is stored; the setter only changes the
        /// stored value.
        /// </summary>
        public bool ignoreMorale {
            get {
                if (this.battle.ContainsFlag(BattleFlags.NoMorale) == true) {

                    return true;

                }
                return this.values.ignoreMorale;
            }
            set {
                this.values.ignoreMorale = value;
            }
        }
        
        /// <summary>
        /// A NoSmithies battle flag forces this true whatever is stored, which also makes
        /// smithyLevel read 0.
        /// </summary>
        public bool ignoreSmithies {
            get {
                if (this.battle.ContainsFlag(BattleFlags.NoSmithies) == true) {

                    return true;

                }
                return this.values.ignoreSmithies;
            }
            set {
                this.values.ignoreSmithies = value;
            }
        }
        
        /// <summary>
        /// Computed once from race, hero, skin and colour on first read and then cached, with -1
        /// marking "not yet computed". The cache lives on the Player, not in Values, so it is kept
        /// across restores.
        /// </summary>
        public sbyte maxWeaponLevel {
            get {
                if (this._maxWeaponLevel < 0) {

                    this._maxWeaponLevel = this.race.GetMaxWeaponLevel( this.heroInfo, this.skinIndex, this.info.color );

                }
                return this._maxWeaponLevel;
            }
        }

        public float maxSkillEnergy {
            get;
            private set;
        }
        
        public float maxMoraleLevel {
            get;
            private set;
        }
        
        /// <summary>
        /// Under the NoSkills flag, reads return minSkillEnergy for everyone except the local
        /// human, and that exception holds only when ShowMySkills is also set. Writes clamp between
        /// minSkillEnergy and maxSkillEnergy, so with bounds 0 and 100, setting 130 stores 100.
        /// </summary>
        public float skillEnergy {
            get {
                if (this.battle.ContainsFlag(BattleFlags.NoSkills) == true && (this.battle.ContainsFlag( BattleFlags.ShowMySkills ) == false || this.isLocalNotBot == false)) {

                    return this.minSkillEnergy;

                }
                return this.values.skillEnergy;
            }
            set {
                this.values.skillEnergy = Mathf.Clamp(value, this.minSkillEnergy, this.maxSkillEnergy);
            }
        }

        /// <summary>
        /// Built on first access by resolving each stored id through the battle's skills. Ids that
        /// resolve to nothing are skipped in the list but stay in Values.modificatorIds.
        /// </summary>
        private List<ModificatorBase> modificators {
            get {
                if (this._modificators != null) {

                    return this._modificators;

                }
                this._modificators = new List<ModificatorBase>();
                for (int i = 0; i < this.values.modificatorIds.Count; ++i) {

                    var modificator = Battle.current.skills.GetModificator( this.values.modificatorIds[i] );
                    if (modificator == null) {

                        continue;

                    }
                    this._modificators.Add( modificator );

                }
                return this._modificators;
            }
        }
        
        public float specialSkillCooldown {
            get {
                return this.values.specialSkillCooldown;
            }
            set {
                this.values.specialSkillCooldown = value;
            }
        }

        public bool disableSkillEnergyCollecting {
            get {
                return this.values.disableSkillEnergyCollecting;
            }
            set {
                this.values.disableSkillEnergyCollecting = value;
            }
        }
        
        /// <summary>
        /// True when the stored flag is set, and also whenever minSkillEnergy is above 0.
        /// </summary>
        public bool hasSpecialSkill {
            get {
                return this.values.hasSpecialSkill || this.minSkillEnergy > 0;
            }
            set {
                this.values.hasSpecialSkill = value;
            }
        }
        
        /// <summary>
        /// The setter also raises the MaxMoraleStars statistic when the new index beats it; for
        /// example, index 3 after a best of 2 stores 3.
        /// </summary>
        public int currentMoraleIndex {
            get {
                return this.values.currentMoraleIndex;
            }
            private set {
                float stars = this.stats.Get(PlayerStatistic.Key.MaxMoraleStars);
                this.values.currentMoraleIndex = value;
                if (stars < value) {

                    this.stats.Set(PlayerStatistic.Key.MaxMoraleStars, value);

                }
            }
        }
        
        /// <summary>
        /// Write-once: once a reason other than None is stored, later writes are ignored, so the
        /// first cause wins. The change event is held back for a player already flagged as
        /// disconnected.
        /// </summary>
        public Battle.Results.DefeatStatus defeatStatus {
            get {
                return this.values.defeatReason;
            }
            private set {
                if (this.values.defeatReason != Battle.Results.DefeatStatus.None || this.values.defeatReason == value) {
                    return;
                }

                this.values.defeatReason = value;

                if (this.hasBeenDisconnected == false) {

                    this.onDefeatStatusChangedEvent.Invoke( value );

                }

            }
        }

        public Battle.Results.DefeatStatus preDefeatReason {
            get {
                return this.values.preDefeatReason;
            }
            private set {
                this.values.preDefeatReason = value;
            }
        }
        /// <summary>
        /// Any actual change, including back to false, raises the defeat status event with
        /// Disconnect. Repeated writes of the same value do nothing.
        /// </summary>
        public bool hasBeenDisconnected {
            get {
                return this._hasBeenDisconnected;
            }
            set {
                if (this._hasBeenDisconnected == value)
                    return;
                this._hasBeenDisconnected = value;
                this.onDefeatStatusChangedEvent.Invoke(Battle.Results.DefeatStatus.Disconnect);
            }
        }

        /// <summary>
        /// Bit flags from MoraleStatus. The setter raises onMoraleChanged only on a real change,
        /// while the flag helpers below write the stored value directly and raise the event
        /// themselves.
        /// </summary>
        public Player.MoraleStatus moraleStatus {
            get {
                return this.values.moraleStatus;
            }
            set {
                if (this.values.moraleStatus == value) {
                    return;
                }
                this.values.moraleStatus = value;
                this.onMoraleChanged.Invoke( this );
            }
        }

        /// <summary>
        /// True when any bit of status is set.
        /// </summary>
        private bool TestMoraleStatus(Player.MoraleStatus status) {

            return ( status & this.moraleStatus ) != 0;

        }

        /// <summary>
        /// Sets or clears the given bits without touching the others and without raising events.
        /// </summary>
        private void SetMoraleStatus(Player.MoraleStatus status, bool value) {

            if (value == true) {

                this.values.moraleStatus |= status;

            } else {

                this.values.moraleStatus &= ~status;

            }

        }

        /// <summary>
        /// While frozen, moralePoints and currentMoraleLevel ignore writes. The setter raises
        /// onMoraleChanged even when the flag already had that value.
        /// </summary>
        public bool isMoraleFrozen {
            get {
                return this.TestMoraleStatus( Player.MoraleStatus.Frozen );
            }
            set {
                this.SetMoraleStatus( Player.MoraleStatus.Frozen, value );
                this.onMoraleChanged.Invoke( this );
            }
        }

        public bool isFullMorale {
            get {
                return this.TestMoraleStatus( Player.MoraleStatus.Full );
            }
            set {
                this.SetMoraleStatus( Player.MoraleStatus.Full, value );
                this.onMoraleChanged.Invoke( this );
            }
        }

        /// <summary>
        /// Frozen morale blocks the write. A null level is stored but leaves currentMoraleIndex as
        /// it was.
        /// </summary>
        public MoraleInfo.Level currentMoraleLevel {
            get {
                return this.values.currentMoraleLevel;
            }
            private set {
                if (this.isMoraleFrozen == true) {
                    return;
                }
                this.values.currentMoraleLevel = value;
                if (value == null) {
                    return;
                }
                this.currentMoraleIndex = this.battle.morale.GetLevelIndex( value );
                
            }
        }
        
        public SkillPointsFilter localGlowFilter {
            get {
                return this.values.localGlowFilter;
            }
            private set {
                this.values.localGlowFilter = value;
            }
        }

        public float glowTimer {
            get {
                return this.values.glowTimer;
            }
            private set {
                this.values.glowTimer = value;
            }
        }
        /// <summary>
        /// Shorthand for Battle.current; the Player keeps no battle reference of its own.
        /// </summary>
        private Battle battle {
            get {
                return Battle.current;
            }
        }
        /// <summary>
        /// Players have no map position, so both position properties return the zero vector.
        /// </summary>
        public Vector2 position {
            get {
                return Vector2.zero;
            }
        }
        public Vector2 prevPosition {
            get {
                return Vector2.zero;
            }
        }

        private int redirectProductionModificatorId {
            get {
                return this.values.redirectProductionModificatorId;
            }
            set {
                this.values.redirectProductionModificatorId = value;
            }
        }
        
        private PointsRedirectProduction.Modificator _redirectProductionModificator;
        /// <summary>
        /// Resolved lazily from the stored id and cached. An id that no longer resolves to a
        /// PointsRedirectProduction modificator is reset to -1, so later reads return null without
        /// a lookup. Setting null stores -1.
        /// </summary>
        public PointsRedirectProduction.Modificator redirectProductionModificator {
            get {

                if (this._redirectProductionModificator != null) {

                    return this._redirectProductionModificator;

                }
                if (this.redirectProductionModificatorId < 0) {

                    return null;

                }
                this._redirectProductionModificator = Battle.current.skills.GetModificator( this.redirectProductionModificatorId ) as PointsRedirectProduction.Modificator;
                if (this._redirectProductionModificator == null) {

                    this.redirectProductionModificatorId = -1;

                }
                return this._redirectProductionModificator;

            }
            set {

                this._redirectProductionModificator = value;
                this.redirectProductionModificatorId = value != null ? this._redirectProductionModificator.uniqueId : -1;

            }
        }

        /// <summary>
        /// Runs after the battle has loaded. It counts the player's units and capacity from the
        /// units module, announces both counts, takes ignoreMorale from the NoMorale flag, lets the
        /// race finish loading for this hero, skin and colour, and seeds the point statistics.
        /// </summary>
        public void OnLateInit() {
            
            // Units
            this.currentUnitsCount    = 0;
            this.currentUnitsMaxCount = 0;
            int newUnitsValue = 0;
            // The capacity goes through out straight into the Values field, since a property
            // cannot be passed as out.
            this.battle.units.GetCurrentCounts( this, out newUnitsValue, out this.values.currentUnitsMaxCount );
            this.currentUnitsCount    = newUnitsValue;

            this.onUnitsChanged.Invoke( this );
            this.onUnitsMaxChanged.Invoke( this );

            this.ignoreMorale = this.battle.ContainsFlag(BattleFlags.NoMorale);
            
            this.race.OnLoadLate( this.battle.map, this.heroInfo, this.skinIndex, this.skinBuildingIndex, this.info.color );

            this.InitMinPointsStats();
        }

        /// <summary>
        /// Seeds both point statistics with the total number of points on the map, owned or not;
        /// RecalcUnitsCount overwrites PointsCount later.
        /// </summary>
        private void InitMinPointsStats() {

            List<PointInfo> allPoints = Battle.current.gameplay.points;
            int pointsCount = allPoints.Count;
            this.stats.Set( PlayerStatistic.Key.PointsCount, pointsCount );
            this.stats.Set( PlayerStatistic.Key.LastPointsCountWhenEnemyPointCatched, pointsCount );

        }
        
        /// <summary>
        /// Sent as an RPC so every peer plays the emotion on this player's hero view.
        /// </summary>
        public void SendEmotion(int emotionIndex) {
            
            this.RPC<int>( SendEmotion_RPC, emotionIndex );

        }
        
        /// <summary>
        /// Plays the emotion on the HUD hero view bound to this player, if one is shown.
        /// </summary>
        private void SendEmotion_RPC(int emotionIndex) {

            var team = this.battle.GetRoot().hudScreen.activeHeroViews.FirstOrDefault( x => x.player == this );
            if (team != null) {

                team.PlayEmotion( emotionIndex );

            }

        }

        private void OnPlayerDisconnected_RPC() {
            
        }
        
        /// <summary>
        /// Runs on every peer: it records Surrender as the defeat cause unless one is already set,
        /// then asks the game mode to force the defeat.
        /// </summary>
        private void OnPlayerSurrender_RPC() {
            
            this.defeatStatus = Battle.Results.DefeatStatus.Surrender;
            this.battle.gameMod.ForceDefeat( this, Battle.Results.DefeatStatus.Surrender );

        }

        public void Surrender() {
            
            this.RPC( this.OnPlayerSurrender_RPC );
            
        }

        public void SetDefeatStatus( Battle.Results.DefeatStatus reason )
        {
            this.defeatStatus = reason;
        }
        
        /// <summary>
        /// Records the reason and marks the player dead on every call, but the rest runs only once,
        /// guarded by ended. That part clears the winner flag, hands units over (possibly after a
        /// surrender delay) and queues the defeat report.
        /// </summary>
        public void Defeat(Battle.Results.DefeatStatus reason) {

            this.defeatStatus = reason;
            this.dead = true;
            if (this.ended == true) {

                return;

            }
            this.ended                     = true;
            this.stats.winner              = false;
            this.DefeatAllUnits( reason );
            this.SendDefeat( reason );
            
        }
        
        /// <summary>
        /// Counts down a queued defeat report and sends it once the timer reaches 0 or below. For
        /// example, 1.0 with steps of 0.4 gives 0.6, then 0.2, then -0.2, which sends. A timer
        /// already at 0 or below is idle.
        /// </summary>
        private void UpdateDefeatSendTimer(float deltaTime) {

            if (this.sendDefeatTimer <= 0f) {

                return;

            }
            this.sendDefeatTimer -= deltaTime;
            if (this.sendDefeatTimer > 0f) {

                return;

            }
            this.InstantSendDefeat();
            
        }

        /// <summary>
        /// Decides whether this peer reports the defeat to the battle. Bots without a bot server,
        /// players not local here, and emulator runs take the first branch. Outside campaign and
        /// skirmish that branch reports nothing, except that a bot in a custom game room marks
        /// itself sent and calls Victory once every player is a bot that has sent defeat. In
        /// campaign or skirmish, bots in that branch report nothing and other players fall through.
        /// All remaining cases report preDefeatReason on the user's message channel.
        /// </summary>
        private void InstantSendDefeat() {

            bool botServer = Battle.current.matchingParameters.GetBotServer();

            if (this.isBot == true && botServer == false || this.isLocal == false || MultiplayerManager.IsEmulator() == true) {

                if (CampaignManager.IsSkirmishActive() == false && CampaignManager.IsActive() == false) {

                    if (CustomGameManager.IsInRoom() == true && this.isBot == true) {

                        this.isDefeatSent = true;
                        // All requires every player in the battle, so any human in the list makes
                        // this false.
                        bool allBootsDefeated = Enumerable.All<Player>( this.battle.players.players, x => x.isBot == true && x.isDefeatSent == true );
                        if (allBootsDefeated == true) {

                            this.Victory( true, false );

                        }

                    }

                    return;

                }

                if (this.isBot == true) {

                    return;

                }
                
            }
            this.battle.Defeat( this.userInfo.messageChannelIdx, this.preDefeatReason );

        }
        
        /// <summary>
        /// Sends at most once per player, guarded by isDefeatSent, and keeps the reason as
        /// preDefeatReason for the report. Emulator runs and surrenders report at once; otherwise
        /// the report waits 1 second on sendDefeatTimer, which AdvanceTick advances.
        /// </summary>
        public void SendDefeat(Battle.Results.DefeatStatus reason) {

            if (this.isDefeatSent == true) {
                return;
            }
            this.isDefeatSent = true;
            this.preDefeatReason = reason;
            
            if (MultiplayerManager.IsEmulator() == true || reason == Battle.Results.DefeatStatus.Surrender) {

                this.InstantSendDefeat();
                
            } else {

                this.sendDefeatTimer = 1f;

            }
        }
        
        /// <summary>
        /// With victoryResponse, the response is sent at once and the dead and ended checks are
        /// skipped. Otherwise a dead or already ended player is ignored; the player is marked ended
        /// and the report goes out now or after 1 second on sendVictoryTimer.
        /// </summary>
        public void Victory(bool instant = false, bool victoryResponse = false) {
            if (victoryResponse == true) {

                this.SendVictory( true );

                return;

            }
            if (this.dead == true)
                return;
            if (this.ended == true)
                return;
            this.ended = true;
            if (instant == true) {
                
                this.SendVictory();

                return;

            }
            this.sendVictoryTimer = 1f;
        }
        
        /// <summary>
        /// Same countdown as the defeat timer: when it crosses 0 the victory is sent once.
        /// </summary>
        private void UpdateVictoryTimer( float deltaTime ) {

            if (this.sendVictoryTimer <= 0f) {

                return;

            }
            this.sendVictoryTimer -= deltaTime;
            if (this.sendVictoryTimer > 0f) {

                return;

            }
            this.SendVictory();
            
        }

        /// <summary>
        /// Marks the player as winner in the statistics on every peer. Only the emulator, the local
        /// human, or a local bot on a bot server reports to the battle, and in campaign or skirmish
        /// bots never report.
        /// </summary>
        private void SendVictory( bool victoryResponse = false ) {
            
            this.stats.winner = true;

            bool botServer = Battle.current.matchingParameters.GetBotServer();

            if (MultiplayerManager.IsEmulator() == true || this.isLocalNotBot || this.isBot == true && botServer == true && this.isLocal == true) {

                if (CampaignManager.IsActive() == true || CampaignManager.IsSkirmishActive() == true) {

                    if (this.isBot == true) {

                        return;

                    }

                }
                this.battle.Victory( this.userInfo.messageChannelIdx, victoryResponse );

            }
        }
        
        /// <summary>
        /// Only the local human, or a local bot when this peer is a bot server, leaves the battle.
        /// </summary>
        public void Quit() {

            var botServer = Battle.current.matchingParameters.GetBotServer();
            
            if (this.isLocalNotBot || this.isBot == true && botServer == true && this.isLocal == true) {

                this.battle.Quit( false );

            }
        }

        /// <summary>
        /// Without a current battle nothing happens. Surrender with a positive timeout delays the
        /// handover: surrenderTimer is set, each owned point shows the surrender state, and
        /// UpdateSurrenderTimer hands everything over when it runs out. Any other reason, or a
        /// timeout of 0 or less, hands over at once.
        /// </summary>
        private void DefeatAllUnits(Battle.Results.DefeatStatus reason) {

            if (Battle.current == null) {

                return;

            }
            float surrenderTimeout = Battle.current.parameters.common.surrenderTimeout;
            if (surrenderTimeout <= 0 || reason != Battle.Results.DefeatStatus.Surrender) {

                this.OnDefeatAllUnits();

            } else {

                this.surrenderTimer = surrenderTimeout;
                var allPoints = Battle.current.gameplay.points;
                for (int i = 0; i < allPoints.Count; ++i) {

                    var pointInfo = allPoints[i];
                    if (pointInfo.GetOwner() != this) {

                        continue;

                    }
                    pointInfo.ShowSurrender();

                }

            }

        }
        
        /// <summary>
        /// Gives every owned point and unit to the neutral player and stops the points' fire
        /// visuals. It then zeroes both unit counts, recalculates coefficients and announces the
        /// new counts.
        /// </summary>
        public void OnDefeatAllUnits() {

            foreach (var pointInfo in this.battle.gameplay.points) {

                if (pointInfo.GetOwner() == this) {

                    pointInfo.viewController.visual.StopFire();
                    pointInfo.baseModule.OnCatch( this.battle.players.neutral );

                }

            }
            this.battle.units.ChangeOwner( this, this.battle.players.neutral );
            this.currentUnitsCount    = 0;
            this.currentUnitsMaxCount = 0;
            this.RecalculateCoefficients();
            this.onUnitsChanged.Invoke( this );
            this.onUnitsMaxChanged.Invoke( this );

        }

        /// <summary>
        /// Recalculation is needed at once because speed, shield and damage depend on morale unless
        /// it is ignored.
        /// </summary>
        public void IgnoreMoraleBegin() {

            this.ignoreMorale = true;
            this.RecalculateCoefficients();

        }

        /// <summary>
        /// Restores the stored flag from the battle's NoMorale flag rather than to false, so morale
        /// stays ignored in a no-morale battle.
        /// </summary>
        public void IgnoreMoraleEnd() {

            this.values.ignoreMorale = this.battle.ContainsFlag( BattleFlags.NoMorale );
            this.RecalculateCoefficients();

        }

        /// <summary>
        /// The weapon level is compared before and after the switch. Only if it changed does each
        /// owned smithy replay its deactivation, which recalculates again and queues a downgrade
        /// animation at that smithy.
        /// </summary>
        public void IgnoreSmithysBegin() {

            sbyte prevWeaponLevel = this.GetCurrentWeapon();

            this.ignoreSmithies = true;
            this.RecalculateCoefficients();

            if (prevWeaponLevel != this.GetCurrentWeapon()) {

                var myPoints = this.battle.gameplay.GetSmithies( (info) => info.GetOwner() == this );
                foreach (var point in myPoints) {

                    this.OnPointDeactivated( point.baseModule.buildingInfo, point.GetPosition() );

                }

            }

        }

        /// <summary>
        /// Mirror of IgnoreSmithysBegin: when the weapon level changes back, each owned smithy
        /// replays its activation and queues an upgrade animation. Under the NoSmithies flag
        /// ignoreSmithies still reads true, so the level does not change and nothing is played.
        /// </summary>
        public void IgnoreSmithysEnd() {

            sbyte prevWeaponLevel = this.GetCurrentWeapon();

            this.ignoreSmithies = false;
            this.RecalculateCoefficients();

            if (prevWeaponLevel != this.GetCurrentWeapon()) {

                var myPoints = this.battle.gameplay.GetSmithies( (info) => info.GetOwner() == this );
                foreach (var point in myPoints) {

                    this.OnPointActivated( point.baseModule.buildingInfo, point.GetPosition() );

                }

            }

        }

        /// <summary>
        /// Resets the upgrade coefficient and, for a bot, registers it with the AI using the map's
        /// preferred algorithm; the constructor calls it.
        /// </summary>
        public void Init()
        {
            this.pointsUpgradeCoefficient   = 1f;
            if (this.isBot == true) {

                this.battle.ai.Register(this, this.battle.map.preferences.aiAlgorithm);

            }
        }
        
        // System
        public void GetBuildingsList(BuildingInfo forBuilding, List<BuildingInfo> outputList) {
            // Gathers forBuilding's upgrade options for this hero into a pooled list, lets the
            // race fill outputList from them, then returns the list to the pool.
            var upgrades = ClassPool.Spawn<List<BuildingParametersInfo>>();
            forBuilding.parameters.GetUpgrades(this.heroInfo, upgrades);
            this.race.GetBuildingsListContains(this.heroInfo, this.skinIndex, this.info.color, outputList, upgrades);
            upgrades.Despawn();
        }
        
        /// <summary>
        /// Neutral players get 1, so their upgrade timing ignores the player's coefficient.
        /// </summary>
        public float GetUpgradeTimeCoefficient() {

            if (this.info.isNeutral == true) {

                return 1f;

            }

            return this.pointsUpgradeCoefficient;
        }
        
        /// <summary>
        /// Non-neutral damage is the morale-and-smithy damagePercent times unitsAttackCoefficient,
        /// for example 1.2 × 1.1 = 1.32.
        /// </summary>
        public float GetDamageCoefficient() {

            if (this.info.isNeutral == true) {

                return 1f;

            }

            return this.damagePercent * this.unitsAttackCoefficient;

        }
        
        /// <summary>
        /// Computes the shield a given morale value would give, without storing it. The smithy part
        /// uses level currentWeaponLevel plus additionalSmithyLevel, but only when the current
        /// level is not 0. For example, level 2 plus 1 looks up smithy level 3, while level 0 gives
        /// factor 1 whatever the addition.
        /// </summary>
        public float GetShieldPercent(float morale, sbyte additionalSmithyLevel = 0) {

            var smithyParameters = this.currentWeaponLevel != 0 ? this.GetBuildingInfo( PointInfo.Type.Smithy, this.currentWeaponLevel + additionalSmithyLevel ) : null;

            float shieldByMorale;
            float shieldBySmithies;
            this.CalcShieldPercent( smithyParameters, morale, out shieldBySmithies, out shieldByMorale );
            return shieldBySmithies * shieldByMorale;

        }
        
        /// <summary>
        /// Without sabotage, it uses the stored shields (or recomputes through CalcShieldBySmithies
        /// when an extra smithy level is asked for), then applies unitsShieldCoefficient. With
        /// sabotage, each ignore flag drops that factor: shield coefficient 1, morale 0.8 and
        /// smithies 1.2 under a sabotage that ignores morale give 1.2.
        /// </summary>
        public float GetShieldCoefficient(PointsSabotage.Modificator sabotage = null, sbyte additionalSmithyLevel = 0) {

            if (this.info.isNeutral == true) {

                return 1f;

            }

            if (sabotage == null) {

                float result = this.shieldPercent;
                if (additionalSmithyLevel > 0) {

                    float shieldBySmithies;
                    float shieldByMorale;
                    this.CalcShieldBySmithies( additionalSmithyLevel, out shieldBySmithies, out shieldByMorale );
                    result = shieldBySmithies;
                }
                return result * this.unitsShieldCoefficient;
            }

            // Calculate with sabotage
            float shield = this.unitsShieldCoefficient;
            if (sabotage.ignoreMorale == false) {

                shield *= this.shieldPercentByMorale;

            }

            if (sabotage.ignoreSmithies == false) {

                shield *= this.shieldPercentBySmithies;

            }

            return shield;

        }

        /// <summary>
        /// Speed multiplier meaning no change; neutral players and callers that skip morale get it.
        /// </summary>
        public static readonly float defaultSpeedCoefficient = 1f;
        public float GetSpeedCoefficient(bool withoutMorale = false) {

            if (this.info.isNeutral == true || withoutMorale == true) {

                return Player.defaultSpeedCoefficient;

            }

            return this.speedPercent;

        }
        
        /// <summary>
        /// Throttles production as the army nears its cap: below half the cap the rate is 1, from
        /// half it is 0.75, from three quarters 0.5, and at or above the cap 0; the result is then
        /// multiplied by pointsProductionSpeedCoefficient. With 30 units and a cap of 40 the ratio
        /// is 0.75, giving 0.5. The division is in float, so with a cap of 0 any units give
        /// infinity and rate 0, while no units give NaN, which fails every test and leaves 1.
        /// </summary>
        public float GetIncreaseRate() {

            if (this.info.isNeutral == true) {

                return 1f;

            }

            float result = 1f;
            float unitsToLimitRatio  = this.currentUnitsCount / this.GetUnitsMaxCount();
            if (unitsToLimitRatio >= 1f) {

                result = 0f;

            } else if (unitsToLimitRatio >= 0.75f) {

                result = 0.5f;

            } else if (unitsToLimitRatio >= 0.5f) {

                result = 0.75f;

            }

            return result * this.pointsProductionSpeedCoefficient;

        }
        
        /// <summary>
        /// Effective cap: base capacity times the battle's production limit multiplier, for example
        /// 40 × 1.5 = 60.
        /// </summary>
        public float GetUnitsMaxCount() {

            return this.currentUnitsMaxCount * this.battle.parameters.buildings.productionLimitMultiplier;

        }

        /// <summary>
        /// Adds count to the lost counter, cut to a whole number. Losses other than to defense give
        /// skill energy scaled by how far the player is below the top morale level: energyPerUnit ×
        /// (maxMoraleLevel − currentMoraleIndex − 1) × count. With 0.5 per unit, 5 levels, index 1
        /// and 4 units that is 0.5 × 3 × 4 = 6; at the top index 4 it is 0.
        /// </summary>
        public void OnUnitLost(float count, PlayerStatistic.Key reason, bool addEnergy = true) {

            this.unitsLostCounter += (int)count;
            if (reason != PlayerStatistic.Key.UnitsDeadByDefense) {

                if (addEnergy == true && this.heroInfo != null) {

                        var energy = this.heroInfo.energyPerUnit.Get();
                        var total = energy * ( this.maxMoraleLevel - this.currentMoraleIndex - 1 ) * count;

                        this.AddEnergy( total );

                }

            }

            this.onUnitLost.Invoke( this );
            
        }

        /// <summary>
        /// Ignored while collecting is disabled. It starts from the skillEnergy getter, so under
        /// the NoSkills flag it builds on minSkillEnergy, and the setter clamps the sum.
        /// </summary>
        public void AddEnergy(float value) {
            if (this.disableSkillEnergyCollecting == true) {
                return;
            }
            float energy = this.skillEnergy;
            energy += value;
            this.skillEnergy = energy;
        }

        public float GetUnitsCount() {

            return this.currentUnitsCount;

        }
        
        /// <summary>
        /// Neutral players can always build. Others must fit the new units under the effective cap,
        /// so 38 units plus 3 against a cap of 40 is refused.
        /// </summary>
        public bool CanBuild(int count) {

            if (this.info.isNeutral == true) {

                return true;

            }

            return this.GetUnitsCount() + count <= this.GetUnitsMaxCount();

        }

        /// <summary>
        /// Unit counts never drop below 0; each change recalculates coefficients and fires
        /// onUnitsChanged.
        /// </summary>
        public void AddUnits(int count) {

            this.currentUnitsCount = Mathf.Max( 0, this.values.currentUnitsCount + count );
            this.RecalculateCoefficients();
            this.onUnitsChanged.Invoke( this );

        }

        public void SubtractUnits(int count) {

            this.currentUnitsCount = Mathf.Max( 0, this.currentUnitsCount - count );
            this.RecalculateCoefficients();
            this.onUnitsChanged.Invoke( this );

        }

        /// <summary>
        /// Capacity changes in AddMaxUnits and SubtractMaxUnits are applied as given, with no
        /// clamping, then coefficients are recalculated and onUnitsMaxChanged fires.
        /// </summary>
        public void AddMaxUnits(int count) {

            this.currentUnitsMaxCount += count;
            this.RecalculateCoefficients();
            this.onUnitsMaxChanged.Invoke( this );

        }

        public void SubtractMaxUnits(int count) {

            this.currentUnitsMaxCount -= count;
            this.RecalculateCoefficients();
            this.onUnitsMaxChanged.Invoke( this );

        }

        /// <summary>
        /// Counts owned smithies that are not disabled. smithyCount keeps the raw number, while
        /// smithyLevel is capped at maxWeaponLevel, so 4 smithies with a maximum of 3 give level 3.
        /// The MaxAttackLevel statistic keeps the best of smithy level plus morale index, for
        /// example 3 + 2 = 5.
        /// </summary>
        public void RecalculateSmithyLevel() {

            sbyte smithies = 0;
            var pointInfos = this.battle.gameplay.points;
            for (int i = 0; i < pointInfos.Count; ++i) {

                var pointInfo = pointInfos[i];
                if (pointInfo.GetOwner() != this) {

                    continue;

                }
                if (pointInfo.baseModule.type != PointInfo.Type.Smithy || (pointInfo.baseModule.values.isDisabled == true)) {

                    continue;

                }
                smithies += 1;

            }
            
            this.smithyCount = smithies;
            if (smithies == 0) {

                this.smithyLevel = 0;

            } else {

                if (smithies > this.maxWeaponLevel) {

                    smithies = this.maxWeaponLevel;

                }
                this.smithyLevel = smithies;
                // smithyLevel is read back through its getter here, so it counts as 0 while
                // smithies are ignored.
                var currentFullLevel = this.smithyLevel + this.currentMoraleIndex;
                var prevMaxfullLevel = this.stats.Get( PlayerStatistic.Key.MaxAttackLevel );
                if (currentFullLevel > prevMaxfullLevel) {

                    this.stats.Set( PlayerStatistic.Key.MaxAttackLevel, currentFullLevel );

                }

            }
        }
        
        /// <summary>
        /// The neutral player keeps its defaults. The smithy level is recounted first so that the
        /// weapon level, and the smithy building whose global percents apply, match current
        /// ownership; weapon level 0 means no smithy building and factor 1. Speed, shield and
        /// damage are then derived from it and the current morale, and written to Values.
        /// </summary>
        public void RecalculateCoefficients() {

            if (this == Battle.current.players.neutral) {

                return;

            }

            this.RecalculateSmithyLevel();
            this.currentWeaponLevel = this.smithyLevel;

            BuildingInfo smithyParameters = this.currentWeaponLevel != 0 ? this.GetBuildingInfo( PointInfo.Type.Smithy, (int)this.currentWeaponLevel ) : null;

            this.speedPercent = this.CalcSpeedPercent();

            float pshield, mshield;
            this.CalcShieldPercent( smithyParameters, this.moralePoints, out pshield, out mshield );

            this.shieldPercentBySmithies = pshield;
            this.shieldPercentByMorale   = mshield;

            float dPercent;
            this.CalcAttackPercent( smithyParameters, out dPercent );

            this.damagePercent = dPercent;

        }

        /// <summary>
        /// Same lookup as GetShieldPercent, but with the current morale and both parts returned
        /// separately.
        /// </summary>
        public void CalcShieldBySmithies(sbyte additionalSmithyLevel, out float shieldBySmithies, out float shieldByMorale) {

            var smithyParameters = this.currentWeaponLevel != 0 ? this.GetBuildingInfo( PointInfo.Type.Smithy, this.currentWeaponLevel + additionalSmithyLevel ) : null;

            this.CalcShieldPercent( smithyParameters, this.moralePoints, out shieldBySmithies, out shieldByMorale );

        }

        /// <summary>
        /// The morale level for the current points maps to a speed percent; the result is 1 when
        /// morale is ignored.
        /// </summary>
        public float CalcSpeedPercent() {

            if (this.ignoreMorale == true) {

                return Player.defaultSpeedCoefficient;

            }

            return Player.defaultSpeedCoefficient * this.battle.morale.GetSpeedPercent(this.battle.morale.GetLevelFromPoints(this.moralePoints));

        }

        /// <summary>
        /// shieldBySmithies comes from the smithy's global shield percent, or 1 with no smithy.
        /// shieldByMorale comes from the level for the given morale points, or 1 when morale is
        /// ignored.
        /// </summary>
        public void CalcShieldPercent(BuildingInfo smithy, float morale, out float shieldBySmithies, out float shieldByMorale) {

            shieldBySmithies = smithy != null ? smithy.parameters.shieldGlobalPercent : 1f;

            shieldByMorale = this.ignoreMorale == false ? this.battle.morale.GetShieldPercent(this.battle.morale.GetLevelFromPoints(morale)) : 1f;

        }

        /// <summary>
        /// Damage is the smithy's global damage percent (1 with no smithy) times the morale damage
        /// percent for the current points, unless morale is ignored.
        /// </summary>
        public void CalcAttackPercent(BuildingInfo smithy, out float dPercent) {

            float shieldBySmithies = 1f;
            if (smithy != null) {

                shieldBySmithies = smithy.parameters.damageGlobalPercent;

            }

            if (this.ignoreMorale == true) {

                dPercent = shieldBySmithies;

            } else {

                dPercent = shieldBySmithies * this.battle.morale.GetDamagePercent(this.battle.morale.GetLevelFromPoints(this.moralePoints));

            }

        }

        /// <summary>
        /// Variant for a given morale value, using the smithy at the current weapon level.
        /// </summary>
        public float CalcAttackPercent(float morale) {

            BuildingInfo smithy = this.currentWeaponLevel != 0 ? this.GetBuildingInfo( PointInfo.Type.Smithy, (int)this.currentWeaponLevel ) : null;

            float shieldBySmithies = smithy != null ? smithy.parameters.damageGlobalPercent : 1f;

            if (this.ignoreMorale == true) {

                return shieldBySmithies;

            }

            return shieldBySmithies * this.battle.morale.GetDamagePercent(this.battle.morale.GetLevelFromPoints(morale));

        }

        /// <summary>
        /// Recalculates and, if the building asks for it, starts an upgrade animation from the
        /// point's position at the new weapon level. Pending downgrade tasks are first dropped from
        /// both the live list and the stored values, so a fresh upgrade replaces them.
        /// </summary>
        public void OnPointActivated(BuildingInfo buildingInfo, Vector2 position) {

            this.RecalculateCoefficients();
            if (buildingInfo != null && buildingInfo.parameters.playUnitsAnimation == true) {

                var animationTask = new UnitAnimationTask( this,
                                                           position, 
                                                           buildingInfo.parameters.unitsAnimationRangeVelocity,
                                                           3f,
                                                           UnitAnimationTask.AnimationType.Upgrade,
                                                           this.GetCurrentWeapon() );

                this.unitAnimationTasks.RemoveAll( ( x ) => x.animationType == UnitAnimationTask.AnimationType.Downgrade );
                this.values.unitAnimationTaskValues.RemoveAll( ( x ) => x.animationType == UnitAnimationTask.AnimationType.Downgrade );
                this.unitAnimationTasks.Add( animationTask );
                this.values.unitAnimationTaskValues.Add( animationTask.values );
                
            }

        }

        /// <summary>
        /// Recalculates and queues a downgrade animation; existing upgrade tasks keep running.
        /// </summary>
        public void OnPointDeactivated(BuildingInfo buildingInfo, Vector2 position) {
            this.RecalculateCoefficients();
            if (buildingInfo != null && buildingInfo.parameters.playUnitsAnimation == true) {
                
                var animationTask = new UnitAnimationTask( this,
                                                           position, 
                                                           buildingInfo.parameters.unitsAnimationRangeVelocity,
                                                           3f,
                                                           UnitAnimationTask.AnimationType.Downgrade,
                                                           this.GetCurrentWeapon() );
                this.unitAnimationTasks.Add( animationTask );
                this.values.unitAnimationTaskValues.Add( animationTask.values );
                
            }
        }

        // Units generator
        public UnitInfo GetUnitInfo() {
            // The race lookups below use skinIndex for units, weapons, effects and backgrounds,
            // but skinBuildingIndex for buildings.
            return this.race.GetUnitInfo(this.heroInfo, this.skinIndex, this.info.color);
        }

        /// <summary>
        /// Counts owned points of the given type.
        /// </summary>
        public int GetBuildingsCount(PointInfo.Type type) {

            return this.battle.gameplay.GetPointsCount( (PointInfo info) => info.baseModule.type == type && info.GetOwner() == this );

        }
        
        public int GetMaxBuildingLevel(PointInfo.Type type) {
            return this.race.GetMaxBuildingLevel(this.heroInfo, this.skinBuildingIndex, this.info.color, type);
        }
        
        /// <summary>
        /// A null parameter set gives null; otherwise the type and level are resolved against this
        /// player's race, hero and building skin.
        /// </summary>
        public BuildingInfo GetBuildingInfo(BuildingParametersInfo buildingParameters) {

            if (buildingParameters == null) {

                return null;

            }
            return this.GetBuildingInfo( buildingParameters.type, buildingParameters.level );

        }

        public BuildingInfo GetBuildingInfo(PointInfo.Type type, int level) {

            return this.race.GetBuildingInfo( this.heroInfo, this.skinBuildingIndex, this.info.color, type, level );

        }

        /// <summary>
        /// Weapon for the current level plus an offset; level 2 with offset 1 asks for level 3.
        /// </summary>
        public WeaponInfo GetWeaponInfo(sbyte additionalWeapon) {

            return this.race.GetWeaponInfo( this.heroInfo, this.skinIndex, this.info.color, this.currentWeaponLevel + additionalWeapon );

        }

        public SkillEffectInfo GetSkillEffectInfo() {

            return this.race.GetSkillEffectInfo(this.heroInfo, this.skinIndex, this.info.color);

        }
        
        public float GetUnitsSpeed(bool withoutMorale = false) {

            return this.unitsSpeed * this.GetSpeedCoefficient( withoutMorale );

        }

        public sbyte GetCurrentWeapon() {

            return this.currentWeaponLevel;

        }

        public ResourceAuto GetWinBackground() {
            
            return this.race.GetWinBackground(this.heroInfo, this.skinIndex, this.info.color);
            
        }

        public Color GetDeathColor() {

            return this.race.GetDeathColor(this.info.color);
            
        }

        public Color GetTextColor() {

            return this.race.GetTextColor(this.info.color);

        }

        public Color GetBackgroundColor() {

            return this.race.GetBackgroundColor(this.info.color);
            
        }

        public Color GetSelectionColor() {

            return this.race.GetSelectionColor(this.info.color);

        }
        
        // Battle Points
        public bool SpendBattlePoints(float points) {

            // Deducts only when the balance covers the cost, and on failure nothing changes. The
            // running total allBattlePoints is not reduced here.
            if (this.CanSpendBattlePoints(points)) {

                this.battlePoints -= points;
                return true;
            }

            return false;

        }

        public float GetBattlePoints() {

            return this.battlePoints;

        }
        public float GetAllBattlePoints() {

            return this.allBattlePoints;

        }

        /// <summary>
        /// Overwrites both balances as given, without the conversion factor that AddBattlePoints
        /// applies.
        /// </summary>
        public void SyncBattlePoints(float battlePoints, float allBattlePoints) {

            this.battlePoints = battlePoints;
            this.allBattlePoints = allBattlePoints;

        }
        
        public bool CanSpendBattlePoints(float points) {

            if (this.battlePoints >= points) {

                return true;

            }
            return false;

        }
        
        /// <summary>
        /// Converts raw points by the morale convert factor and adds the result to both the
        /// spendable balance and the running total; 10 points at factor 0.5 add 5 to each.
        /// </summary>
        public void AddBattlePoints(float points) {

            var morale = points * this.battle.parameters.morale.toBattlePointsConvertFactor;
            this.battlePoints    += morale;
            this.allBattlePoints += morale;

        }

        // Morale Points
        public float GetMoralePoints() {

            return this.moralePoints;

        }

        /// <summary>
        /// (points − minimum) divided by the maximum: with minimum −20, maximum 100 and 40 points
        /// this is 60 / 100 = 0.6.
        /// </summary>
        public float GetMoralePercent() {

            return ( this.moralePoints - this.battle.parameters.morale.minValue ) / this.battle.parameters.morale.maxValue;

        }

        public MoraleInfo.Level GetMoraleLevel() {

            return this.currentMoraleLevel;

        }
        
        /// <summary>
        /// Level index for the current points, with progress through that level as the out
        /// fraction.
        /// </summary>
        public void GetMoraleProgress(out int level, out float currentLevelProgress) {

            level = this.battle.morale.GetLevelIndexFromPoints( this.moralePoints, out currentLevelProgress );

        }

        /// <summary>
        /// Clamps to the player's minimum and the battle maximum, updates the level and index,
        /// restarts the subtract cooldown from this tick, recalculates and fires onMoraleChanged.
        /// While frozen, the points and level writes are dropped but the other steps still run.
        /// </summary>
        public void SetMoralePoints(float points) {

            this.moralePoints = Mathf.Clamp( points, this.minMoraleValue, this.battle.parameters.morale.maxValue );
            this.currentMoraleLevel = this.battle.morale.GetLevelFromPoints( this.moralePoints );
            this.moraleCooldownLastAddTick = Battle.current.GetTick();
            this.RecalculateCoefficients();
            this.onMoraleChanged.Invoke( this );
        }

        /// <summary>
        /// Converts a fractional level to points and applies them; it returns true in every case.
        /// </summary>
        public bool SetMoraleLevel(float level) {

            float points = this.battle.morale.GetPointsForLevel( level );
            this.SetMoralePoints( points );
            return true;
            
        }

        /// <summary>
        /// Keeps progress inside the current level: level 2 with 0.4 progress plus 1 becomes 3.4.
        /// </summary>
        public bool AddMoraleLevel(int level) {
            int currentLevel = 0;
            float whatsHere = 0f;
            this.GetMoraleProgress( out currentLevel, out whatsHere );
            return this.SetMoraleLevel( (float)currentLevel + whatsHere + (float)level );
        }

        /// <summary>
        /// Drops progress: level 2 with 0.4 progress minus 1 becomes 1.0.
        /// </summary>
        public bool SubtractMoraleLevel(int level) {
            int currentLevel = 0;
            float whatsHere = 0f;
            this.GetMoraleProgress( out currentLevel, out whatsHere );
            return this.SetMoraleLevel( (float)currentLevel - (float)level );
        }
        public float GetMoralePointsFromLevel(float level) {

            return this.battle.morale.GetMoralePointsFromLevel( level );

        }

        /// <summary>
        /// Whole level plus progress through it, for example 2.4.
        /// </summary>
        public float GetMoraleStarsCount() {

            int level = 0;
            float whatsAfter = 0f;
            this.GetMoraleProgress( out level, out whatsAfter );
            return (float)level + whatsAfter;

        }

        /// <summary>
        /// Refuses neutral players and players already at the maximum, returning false. Campaign
        /// bots with AI6 settings scale gains by their shared coefficient. The gain is points ×
        /// moraleIncreaseCoefficient × the battle's increase multiplier × that factor, then
        /// clamped: 10 × 1 × 1.5 × 1 from 90 with a maximum of 100 gives 100. It resets the
        /// subtract cooldown tick and returns true even when frozen morale drops the write.
        /// </summary>
        public bool AddMoralePoints(float points) {

            if (this.info.isNeutral == true) {

                return false;

            }
            float morale = this.moralePoints;
            if (morale >= this.battle.parameters.morale.maxValue) {

                return false;
            }
            float coefficient = 1f;
            var aiComplexity = this.aiComplexityInfo as AI6ComplexityInfo;
            if (this.isBot == true && CampaignManager.IsActive() == true && aiComplexity != null && aiComplexity.shared != null) {
                coefficient = aiComplexity.shared.increaseMoraleCoefficient;
            }
            morale += points * this.moraleIncreaseCoefficient * this.battle.parameters.morale.pointsIncreaseMultiplier * coefficient;
            this.moralePoints = Mathf.Clamp( morale, minMoraleValue, this.battle.parameters.morale.maxValue );
            this.currentMoraleLevel = this.battle.morale.GetLevelFromPoints( this.moralePoints );
            this.moraleCooldownLastAddTick = Battle.current.GetTick();
            this.RecalculateCoefficients();
            this.onMoraleChanged.Invoke( this );
            return true;
        }
        
        /// <summary>
        /// Refuses neutral players and players at the minimum. With checkTime, the loss waits until
        /// the current level's subtractCooldown has passed since the last set or add, and
        /// subtractions do not restart that cooldown themselves. The loss is points × the battle's
        /// decrease multiplier, clamped.
        /// </summary>
        public bool SubtractMoralePoints(float points, bool checkTime = false) {

            if (this.info.isNeutral == true) {

                return false;

            }
            float morale = this.moralePoints;
            if (morale <= minMoraleValue) {

                return false;

            }
            if (checkTime == true && Battle.current.time.IsPast( this.moraleCooldownLastAddTick, this.GetMoraleLevel().subtractCooldown.Get() ) == false) {

                return false;

            }
            morale -= points * this.battle.parameters.morale.pointsDecreaseMultiplier;
            this.moralePoints = Mathf.Clamp( morale, minMoraleValue, this.battle.parameters.morale.maxValue );
            this.currentMoraleLevel = this.battle.morale.GetLevelFromPoints( this.moralePoints );
            this.RecalculateCoefficients();
            this.onMoraleChanged.Invoke( this );
            return true;
        }

        // Control
        public void Update(float deltaTime) {

            // Per frame only the gameplay panel state is synced; simulation work happens in
            // AdvanceTick.
            this.UpdateGamePlayePanelState();

        }

        private void UpdateGlowTimer(float deltaTime) {
            
            this.glowTimer += deltaTime;

        }
        
        /// <summary>
        /// One simulation step. Unit counts are recounted before hasAnyUnits is checked, since that
        /// check reads them. Morale decay runs before the defeat and victory timers. The special
        /// skill cooldown may end below 0, since the checks only test for above 0.
        /// </summary>
        public void AdvanceTick(float deltaTime) {
            
            this.UpdateGlowTimer( deltaTime );
            this.RecalcUnitsCount();
            this.CheckHasAnyUnits();
            this.OnUnitAnimationTaskAdvanceTick( deltaTime );
            this.AddPassiveEnergy( deltaTime );
            this.UpdateSurrenderTimer( deltaTime );
            this.UpdateMorale( deltaTime );
            if (this.specialSkillCooldown > 0f) {

                this.specialSkillCooldown -= deltaTime;

            }

            this.UpdateDefeatSendTimer( deltaTime );
            this.UpdateVictoryTimer( deltaTime );
            
        }

        /// <summary>
        /// Decay pauses entirely while any PlayersIncreaseMorale modificator is attached, and it
        /// needs a morale level. Campaign AI6 bots scale time by their cooldown coefficient. There
        /// is at most one loss per step: with a 2 second period, 1.9 + 0.3 = 2.2 triggers a loss
        /// and keeps 0.2. The loss also honours the level's subtract cooldown.
        /// </summary>
        private void UpdateMorale(float deltaTime) {
            
            bool increaseMoraleModIsActive = this.HasAnyModificator<PlayersIncreaseMorale.Modificator>();
            if (increaseMoraleModIsActive == true) {
                
                return;
                
            }
            
            var moraleLevel = this.GetMoraleLevel();
            if (moraleLevel == null) {

                return;

            }
            float coefficient = 1f;
            var aiComplexity = this.aiComplexityInfo as AI6ComplexityInfo;
            if (this.isBot == true && CampaignManager.IsActive() == true && aiComplexity != null && aiComplexity.shared != null) {
                coefficient = aiComplexity.shared.decreaseMoraleCooldownCoefficient;
            }
            this.moraleTimer += ( deltaTime * coefficient );
            if (this.moraleTimer >= moraleLevel.subtractPointsTime.Get()) {

                this.moraleTimer -= moraleLevel.subtractPointsTime.Get();
                this.SubtractMoralePoints( moraleLevel.subtractPointsValue.Get(), true );
            
            }

        }

        /// <summary>
        /// The parameter is the step time. When the countdown crosses 0, everything is handed over
        /// once; a timer already at 0 or below does nothing.
        /// </summary>
        private void UpdateSurrenderTimer(float timeout) {

            if (this.surrenderTimer <= 0f) {

                return;

            }
            this.surrenderTimer -= timeout;
            if (this.surrenderTimer > 0f) {

                return;

            }

            this.OnDefeatAllUnits();

        }

        /// <summary>
        /// Advances every task, then drops finished ones from both the live list and the stored
        /// values so the two stay matched.
        /// </summary>
        private void OnUnitAnimationTaskAdvanceTick(float deltaTime) {
            bool needToDestroy = false;
            for (int index = 0; index < this.unitAnimationTasks.Count; ++index) {

                var unitAnimationTask = this.unitAnimationTasks[index];
                unitAnimationTask.AdvanceTick( deltaTime );
                needToDestroy |= unitAnimationTask.isNeedToDestroy;

            }

            if (needToDestroy == true) {
                
                this.unitAnimationTasks.RemoveAll( ( x ) => x.isNeedToDestroy == true );
                this.values.unitAnimationTaskValues.RemoveAll( ( x ) => x.isNeedToDestroy == true );

            }
        }

        /// <summary>
        /// Reads as count above 0, or alive and still owning a unit according to the players
        /// module; a dead player with 0 counted units has none.
        /// </summary>
        private void CheckHasAnyUnits() {

            this.hasAnyUnits = this.currentUnitsCount > 0 || this.dead == false && this.battle.players.HasAnyUnit( this );

        }
        
        /// <summary>
        /// Passive energy per second times step time; players without hero info get none.
        /// </summary>
        private void AddPassiveEnergy(float deltaTime) {

            if (this.heroInfo == null) {

                return;

            }
            float value = this.heroInfo.passiveEnergyPerSecond.Get() * deltaTime;
            this.AddEnergy( value );
            
        }
        
        /// <summary>
        /// Counts owned points, skipping exclude when one is given.
        /// </summary>
        public int GetPointsCount(PointInfo exclude = null) {

            int result = 0;
            var allPoints = this.battle.gameplay.points;
            for (int index = 0; index < allPoints.Count; ++index) {

                var pointInfo = allPoints[index];
                if (pointInfo == exclude) continue;
                if (pointInfo.GetOwner() != this) continue;
                ++result;

            }

            return result;

        }

        /// <summary>
        /// Recounts the army from four sources: stored unit values of owned non-cave points, units
        /// walking in owned groups, souls heading to this player, and values of owned cave groups.
        /// PointsCount is rebuilt as 1 plus one per owned point, so 3 points store 4. Coefficients
        /// and onUnitsChanged run only when the total differs from the stored count.
        /// </summary>
        public void RecalcUnitsCount() {

            int total = 0;
            this.stats.Set( PlayerStatistic.Key.PointsCount, 1 );
            var allPoints = this.battle.gameplay.points;
            for (var index = 0; index < allPoints.Count; ++index) {

                var pointInfo = allPoints[index];
                if (pointInfo.GetOwner() != this) continue;
                this.stats.Add( PlayerStatistic.Key.PointsCount, 1 );
                if (pointInfo.baseModule.type == PointInfo.Type.Cave) {

                    continue;

                }
                total += (int)pointInfo.baseModule.value;

            }

            int totalWayUnits = 0;
            // The group list is walked with next saved before moving on.
            var ug = this.battle.units.groups.first;
            while (ug != null) {

                var next = ug.next;
                if (ug.owner != this) {

                    ug = next;
                    continue;

                }
                totalWayUnits += ug.count;
                ug = next;

            }
            var souls = this.battle.units.souls;
            for (int i = 0; i < souls.Count; i++) {

                if (souls[i].needToDestroy == true) continue;
                if (souls[i].targetOwner != this) continue;
                totalWayUnits += 1;

            }

            total += totalWayUnits;
            // Only units on the move count toward this peak, not units held in points.
            if (this.maxUnitsOnTheField < totalWayUnits) {

                this.maxUnitsOnTheField = totalWayUnits;
                this.stats.Set( PlayerStatistic.Key.MaxUnitsOnTheField, totalWayUnits );

            }

            for (int index = 0; index < this.battle.gameplay.caves.Count; ++index) {

                // Caves add their value once per cave group here, in place of the per-point value
                // skipped above.
                CaveGroup caveGroup = this.battle.gameplay.caves.GetValueAt( index );
                if (caveGroup.owner != this) continue;
                total += (int)caveGroup.value;

            }

            if (this.currentUnitsCount == total) {
                
                return;

            }
            this.currentUnitsCount = total;
            this.RecalculateCoefficients();
            this.onUnitsChanged.Invoke( this );

        }
        
        public void RemoveVisualEffects() {
            
        }
        
        /// <summary>
        /// Called after Values were restored. OnAfterRestore drops caches and re-announces dead,
        /// animation tasks are rebuilt from their stored values before coefficients are recomputed,
        /// and all change events fire so listeners refresh from the restored numbers, ending with
        /// the HUD skill icons.
        /// </summary>
        public void RestoreState() {
            
            this.OnAfterRestore();
            this.RestoreUnitAnimationTasks();
            this.RecalculateCoefficients();
            this.onUnitsChanged.Invoke(this);
            this.onUnitsMaxChanged.Invoke(this);
            this.onUnitLost.Invoke(this);
            this.onMoraleChanged.Invoke(this);
            this.UpdateSkillPanelIcons();
            
        }

        /// <summary>
        /// Replaces the live tasks with new ones built from the stored values, keeping both lists
        /// the same length and order.
        /// </summary>
        private void RestoreUnitAnimationTasks() {

            this.unitAnimationTasks.Clear();
            for (int index = 0; index < this.values.unitAnimationTaskValues.Count; ++index) {

                UnitAnimationTask unitAnimationTask = new UnitAnimationTask( this.values.unitAnimationTaskValues[index] );
                this.unitAnimationTasks.Add( unitAnimationTask );

            }

        }

        /// <summary>
        /// Refreshes the hero view bound to this player, if any, and the skill component at this
        /// player's index when it belongs to this player.
        /// </summary>
        public void UpdateSkillPanelIcons() {
            HeroSkillsComponent enemyPlayer = null;
            var hud = this.battle.GetRoot().GetWindow<GameplayScreen>().GetHUD();
            var comp = hud.activeHeroViews.FirstOrDefault( x => x.player == this );
            if (comp != null) {

                enemyPlayer = comp.GetPlayerSkills();
                enemyPlayer.UpdateSkillImages( this );

            }

            HeroSkillsComponent myComp = hud.GetHeroSkillsComponent( this.index );
            if (myComp == null || myComp.owner != this) {

                return;

            }
            myComp.UpdateSkillImages( this );

        }

        // Upgrade unit generators

        public bool UpgradeBuildings(List<Point> points, Action upgradeAction) {
            // Accepts only convert, upgrade and gift actions. Points already upgrading, or whose
            // type does not match the action, are left out, and an RPC is sent only if some
            // remain; the result tells whether one was sent.
            switch (upgradeAction) {
            case Action.ConvertToHouse:
            case Action.ConvertToSmithy:
            case Action.ConvertToTower:
            case Action.UpgradeToNextLevel:
            case Action.COOPGift:
                break;
            default:
                return false;
            }
            List<int> idx = new List<int>();
            for (int i = 0; i < points.Count; i++) {
                var info = points[i].info as PointInfo;
                if (info.baseModule.CompareType(upgradeAction) == true && info.baseModule.IsUpgrading() == false) {
                    idx.Add(info.index);
                }
            }
            if (idx.Count > 0) {
                this.RPC<List<int>, byte>(this.UpgradeBuildings_RPC, idx, (byte)upgradeAction);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on each peer and repeats the ownership checks. A gift needs an ally, which exists
        /// only in COOP mode and is the first one found. Each point is skipped when missing, not
        /// owned, or carrying a cast-building modificator, and a continue inside the switch moves
        /// on to the next point.
        /// </summary>
        public void UpgradeBuildings_RPC(List<int> pointIdx, byte upgradeAction) {

            if (this.enableUpgrades == false) {

                return;

            }

            this.hasAnyActionComplete = true;
            Action action = (Action)upgradeAction;
            var ally = this.battle.parameters.common.mode != Database.Map.Mode.COOP ? null : this.battle.players.GetAllies( this ).FirstOrDefault();
            if (action == Action.COOPGift && ally == null) {

                return;

            }

            DebutPlayer.AddDebutePoints(pointIdx);
            for (int index = 0; index < pointIdx.Count; index++) {
                var pointInfo = this.battle.gameplay.GetPointInfo(pointIdx[index]);
                if (pointInfo == null) {

                    continue;

                }
                if (pointInfo.GetOwner() != this) {

                    continue;

                }

                if (pointInfo.HasAnyModificator<PointsCastBuilding.Modificator>() == true) {

                    continue;

                }

                switch (action) {
                // Converting needs a point of another type with the Convert flag, and goes to
                // level 1 of the target type for this player.
                case Action.ConvertToHouse: {

                    if (pointInfo.baseModule.type == PointInfo.Type.House) {

                        continue;

                    }
                    if (pointInfo.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                        continue;

                    }
                    var targetBuilding = this.GetBuildingInfo(PointInfo.Type.House, 1);
                    if (targetBuilding == null) {

                        continue;

                    }
                    pointInfo.baseModule.UpgradeTo( targetBuilding, this );
                    break;

                }
                case Action.ConvertToSmithy: {

                    if (pointInfo.baseModule.type == PointInfo.Type.Smithy) {

                        continue;

                    }
                    if (pointInfo.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                        continue;

                    }
                    var targetBuilding = this.GetBuildingInfo(PointInfo.Type.Smithy, 1);
                    if (targetBuilding == null) {

                        continue;

                    }
                    pointInfo.baseModule.UpgradeTo( targetBuilding, this );
                    break;

                }
                case Action.ConvertToTower: {

                    if (pointInfo.baseModule.type == PointInfo.Type.Tower) {

                        continue;

                    }
                    if (pointInfo.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                        continue;

                    }
                    var targetBuilding = this.GetBuildingInfo(PointInfo.Type.Tower, 1);
                    if (targetBuilding == null) {

                        continue;

                    }
                    pointInfo.baseModule.UpgradeTo( targetBuilding, this );
                    break;

                }
                // Needs the Upgrade flag and a next level defined for this hero; a point at its
                // last level has none and is skipped.
                case Action.UpgradeToNextLevel: {

                    if (pointInfo.HasAllowFlag(PointInfo.AllowType.Upgrade) == false) {

                        continue;

                    }
                    var nextLevel = pointInfo.baseModule.buildingInfo.parameters.GetUpgrade(this.heroInfo);
                    if (nextLevel == null) {

                        continue;

                    }
                    var targetBuilding = this.GetBuildingInfo( nextLevel );
                    pointInfo.baseModule.UpgradeTo( targetBuilding, this );
                    break;

                }
                // Turns the point into the ally's level 1 House, owned by the ally.
                case Action.COOPGift: {

                        var castle = ally.GetBuildingInfo( PointInfo.Type.House, 1 );
                        if (castle == null) {

                            continue;

                        }
                        pointInfo.baseModule.UpgradeTo( castle, ally );
                        break;

                    }
                }
            }
        }

        /// <summary>
        /// Refused while a skill awaits a target, or with no sources or no target. Each source
        /// other than the target adds an index and a unit count at matching positions. The arrow
        /// sound plays even when nothing is sent.
        /// </summary>
        public bool MoveUnits(IEnumerable<Point> from, Point to) {

            if (this.battle.skills.HasAwaitingSkill(this) == true) {

                return false;

            }
            if (from == null || from.Any() == false || !to) {

                return false;

            }
            var pointTo = to.info as PointInfo;
            if (pointTo == null) {

                return false;

            }

            List<int> indexes = new List<int>();
            List<int> values = new List<int>();

            var percentOfUnits = this.battle.input.GetPercent( this );
            foreach (var xp in from) {

                var pointFrom = xp.info as PointInfo;
                if (pointFrom == null) {

                    continue;

                }
                if (pointFrom.index == pointTo.index) {

                    continue;

                }
                indexes.Add( pointFrom.index );
                // For a source the player does not own, a hypnosis modificator held by this player
                // sets the share instead; a percent of 50 gives 0.5.
                var percent = percentOfUnits;
                if (pointFrom.GetOwner() != this) {

                    var hypnosisMod = pointFrom.GetFirstOrDefaultModificator<PointsHypnosis.Modificator>( x => x.owner == this );
                    if (hypnosisMod != null) {

                        var hypnosisModBase = hypnosisMod.infoBase as PointsHypnosis;
                        if (hypnosisModBase != null) {

                            percent = (float)hypnosisModBase.percent.Get() / 100f;

                        }

                    }

                }

                int value = pointFrom.baseModule.GetPercent( percent );
                // A source with at least one unit sends at least one, so a 10% share of 4 units
                // still moves 1.
                if (value < 1 && pointFrom.baseModule.value >= 1f) {

                    value = 1;

                }

                values.Add( value );

            }

            AudioManager.Play( this.race.audioShowArrow );
            if (indexes.Any() == false) {

                return false;

            }
            AudioManager.Play( this.race.audioUnitsGo );
            AudioManager.Play( AudioManager.StateKey.UnitsGo );
            this.RPC<List<int>, List<int>, int>( this.MoveUnits_RPC, indexes, values, pointTo.index );
            return true;

        }

        /// <summary>
        /// Sends the given count from each source, as a bot does (it has no percent chooser).
        /// </summary>
        public void MoveUnits(List<int> pointIndexes, List<int> pointValues, int toIndex) {

            // Skips the local checks of the other overload; MoveUnits_RPC still validates the
            // lists.
            this.RPC<List<int>, List<int>, int>( this.MoveUnits_RPC, pointIndexes, pointValues, toIndex );

        }

        /// <summary>
        /// Returns true when the move must not happen. A source with a freeze wave not yet sent
        /// returns false at once. Otherwise, any amulet on the target blocks when the owners'
        /// relation matches its reverseUnitsFilter, and the pooled list is released before
        /// returning.
        /// </summary>
        private bool CheckBlockingModificator(PointInfo pointFrom, PointInfo pointTo) {

            var p = pointFrom;
            if (p.HasAnyModificator<PointsFreezeWave.Modificator>( x => x.isWaveSent == false ) == true) {

                return false;

            }

            var modifiers = ListPool<PointsAmulet.Modificator>.Get();
            pointTo.GetModificators( modifiers );
            var block = false;
            var playersModule = Battle.current.players;
            for (int index = 0; index < modifiers.Count; ++index) {

                var modifier = modifiers[index];
                if (playersModule.CompareMyRelations( pointTo.GetOwner(), pointFrom.GetOwner(), modifier.info.reverseUnitsFilter ) == true) {

                    block = true;
                    break;

                }

            }
            ListPool<PointsAmulet.Modificator>.Release( modifiers );
            return block;

        }

        /// <summary>
        /// Runs on each peer; lists of unequal length drop the whole order. Sources blocked by an
        /// amulet or holding a magnet are skipped. A source must be owned by this player unless it
        /// carries this player's used hypnosis or the players module's CheckForMe passes. After
        /// each send, the hypnosis modificators found for that source are marked used.
        /// </summary>
        public void MoveUnits_RPC(List<int> pointIndexes, List<int> pointValues, int toIndex) {

            if (this.enableUnitsMoving == false) {

                return;

            }

            if (pointIndexes == null || pointValues == null || pointIndexes.Count != pointValues.Count) {

                return;

            }

            DebutPlayer.AddDebutePoints( pointIndexes );
            DebutPlayer.AddDebutePoint( toIndex );
            this.hasAnyActionComplete = true;
            PointInfo target = this.battle.gameplay.GetPointInfo( toIndex );
            var result = ListPool<PointsHypnosis.Modificator>.Get();
            for (int i = 0; i < pointIndexes.Count; ++i) {

                PointInfo source = this.battle.gameplay.GetPointInfo( pointIndexes[i] );
                var isBlockingModificator = this.CheckBlockingModificator( source, target );
                if (isBlockingModificator == true) {

                    continue;

                }

                bool hasHypnosisModifier = false;
                if (source.HasAnyModificator<PointsMagnet.Modificator>() == true) {

                    continue;

                }

                source.GetModificators<PointsHypnosis.Modificator>( result, x => x.owner == this && x.isUsed == true );
                for (int index = 0; index < result.Count; ++index) {

                    if (result[index].owner == this) {

                        hasHypnosisModifier = true;
                        break;

                    }

                }
                hasHypnosisModifier |= this.battle.players.CheckForMe( this );
                if (hasHypnosisModifier == false && source.GetOwner() != this) continue;

                source.Go( target, pointValues[i] );
                for (int index = 0; index < result.Count; ++index) {

                    result[index].OnUsed();

                }
            }

            ListPool<PointsHypnosis.Modificator>.Release( result );

        }

        /// <summary>
        /// Same as ActivateSkill with byTouch false.
        /// </summary>
        public void ActivateSkill(SkillItem skill) {

            this.ActivateSkill( skill, false );

        }

        /// <summary>
        /// Sent by slot index, cut to a byte.
        /// </summary>
        public void ActivateSkill(SkillItem skill, bool byTouch) {

            this.RPC<byte, bool>( this.ActivateSkillBySlot_RPC, (byte)skill.slotIndex, byTouch );

        }

        /// <summary>
        /// Every other skill of this player is cancelled first, then the slot's skill activates; an
        /// empty slot does nothing.
        /// </summary>
        public void ActivateSkillBySlot_RPC(byte slot, bool byTouch) {

            var module = this.battle.skills;
            var skillItem = module.FindItemBySlotIndex( this, slot );
            if (skillItem == null) {

                return;

            }
            module.CancelAll( this, skillItem, true );
            skillItem.OnActivate( byTouch );

        }

        /// <summary>
        /// Looks the skill up by id and activates it without cancelling others.
        /// </summary>
        public void ActivateSkill_RPC(long id, bool byTouch) {

            var skillItem = this.battle.skills.FindItem( this, id );
            if (skillItem == null) {

                return;

            }

            skillItem.OnActivate( byTouch );

        }

        /// <summary>
        /// With withoutRpc, the cancel runs only on this peer.
        /// </summary>
        public void CancelSkill(SkillItem skill, bool withoutRpc = false) {

            var id = skill.skillData.id;
            if (withoutRpc == false) {

                this.RPC( this.CancelSkill_RPC, id );

            } else {

                this.CancelSkill_RPC( id );

            }

        }

        public void CancelSkill_RPC(long id) {

            var skillItem = this.battle.skills.FindItem( this, id );
            if (skillItem == null) {

                return;

            }
            skillItem.OnCancel();
            
        }

        /// <summary>
        /// The position travels as two floats and the element index as a byte.
        /// </summary>
        public void ActivateSkillElement(SkillElement skillElement, Vector2 position) {

            this.RPC( this.ActivateSkillElement_RPC, skillElement.skillItem.skillData.id, (byte)skillElement.index, position.x, position.y );

        }

        /// <summary>
        /// Activates an element of the skill at the position, as a bot does (it has no element of its own).
        /// </summary>
        public void ActivateSkillElement(SkillItem skillItem, int elementIndex, Vector2 position) {

            this.RPC( this.ActivateSkillElement_RPC, skillItem.skillData.id, (byte)elementIndex, position.x, position.y );

        }

        public void ActivateSkillElement_RPC(long skillId, byte elementIndex, float x, float y) {

            var skillItem = this.battle.skills.FindItem( this, skillId );
            if (skillItem == null) {

                return;

            }
            skillItem.ActivateElement( elementIndex, new Vector2( x, y ) );

        }

        public void DeactivateSkillElement(SkillElement skillElement, bool onlyForMe) {

            this.RPC( this.DectivateSkillElement_RPC, skillElement.skillItem.skillData.id, (byte)skillElement.index, onlyForMe );

        }

        /// <summary>
        /// With onlyForMe, only the local human applies it and other peers ignore the call.
        /// </summary>
        public void DectivateSkillElement_RPC(long skillId, byte elementIndex, bool onlyForMe) {

            if (onlyForMe == true && this.isLocalNotBot == false) {

                return;

            }
            var skillItem = this.battle.skills.FindItem( this, skillId );
            if (skillItem == null) {

                return;

            }

            skillItem.OnDeactivateElement( elementIndex );

        }

        public void UseSkill(SkillData skillData) {
            var skillItem = this.battle.skills.FindItem( this, skillData.id );
            if (skillItem == null) {
                return;
            }
            this.UseSkill( skillItem );
        }

        /// <summary>
        /// Special skills need their cooldown at 0 or below; others need skillEnergy of at least
        /// their cost. Other skills are cancelled before this one toggles, and no RPC is sent here.
        /// </summary>
        public void UseSkill(SkillItem skillItem) {

            if (skillItem.skillData.isSpecial == true) {

                if (skillItem.owner.specialSkillCooldown > 0f) {

                    return;

                }

            } else if (skillItem.skillData.energy > this.skillEnergy) {

                return;

            }

            this.battle.skills.CancelAll( this, skillItem );
            skillItem.Toggle();

        }

        public void SetSkillDraginig(bool isDraging) {

            this.RPC( this.SetSkillDraginig_RPC, isDraging );

        }

        public void SetSkillDraginig_RPC(bool isDraging) {

            this.isSkillDragging = isDraging;

        }

        /// <summary>
        /// The pointer position is updated first, even if the skill turns out not to be usable. The
        /// same checks as UseSkill then apply before the skill toggles in drag mode and the drag
        /// flag is sent.
        /// </summary>
        public void OnSkillBeginDrag(SkillData skillData, Vector2 dragPosition) {

            this.battle.input.OnMove( this, dragPosition );

            var skillItem = this.battle.skills.FindItem( this, skillData.id );
            if (skillItem == null) {

                return;

            }
            if (skillItem.skillData.isSpecial == true) {

                if (skillItem.owner.specialSkillCooldown > 0f) {

                    return;

                }

            } else if (skillItem.skillData.energy > this.skillEnergy) {

                return;

            }

            this.battle.skills.CancelAll( this, skillItem );
            skillItem.Toggle( true );
            this.SetSkillDraginig( true );

        }

        /// <summary>
        /// Dragging a skill turns off multiselect for this player.
        /// </summary>
        public void OnSkillDrag(SkillData skillData, Vector2 dragPosition) {

            this.battle.input.DisableMultiselect( this );
            this.battle.input.OnMove( this, dragPosition );

        }

        /// <summary>
        /// Clears the drag flag before the skills module ends the drag.
        /// </summary>
        public void OnSkillEndDrag(SkillData skillData, Vector2 dragPosition) {

            this.battle.input.OnMove( this, dragPosition );
            this.SetSkillDraginig( false );
            this.battle.skills.OnDragEnd( this );

        }

        /// <summary>
        /// Cancels every skill of the player.
        /// </summary>
        public void OnSkillCancelDrag(SkillData skillData) {

            this.battle.skills.CancelAll( this, null, false );

        }

        /// <summary>
        /// No offset for any skill type.
        /// </summary>
        public Vector2 GetEffectOffset(AISkillAssistant.SkillType skillType) {

            return Vector2.zero;

        }
        
        // Modificators
        public void AddModificator(ModificatorBase modificator) {

            // Duplicates are ignored. The id is stored in Values as well, so the list can be
            // rebuilt after a restore, and RemoveModificator removes both.
            if (this.modificators.Contains(modificator) == true) {

                return;

            }
            this.modificators.Add( modificator );
            this.values.modificatorIds.Add( modificator.uniqueId );

        }
        
        public void RemoveModificator(ModificatorBase modificator) {

            if (this.modificators.Contains(modificator) == false) {

                return;

            }
            this.modificators.Remove( modificator );
            this.values.modificatorIds.Remove( modificator.uniqueId );
            
        }
        
        /// <summary>
        /// Same result as ContainsModificator: true when a modificator of type T matches predicate,
        /// or when there is any of type T if predicate is null.
        /// </summary>
        public bool HasAnyModificator<T>(System.Func<T, bool> predicate = null) where T : ModificatorBase {

            T result = this.GetFirstOrDefaultModificator<T>( predicate );
            return result != null;

        }
        
        public T GetFirstOrDefaultModificator<T>(System.Func<T, bool> predicate = null) where T : ModificatorBase {

            for (int index = 0; index < this.modificators.Count; ++index) {

                var modificator = this.modificators[index] as T;
                if (modificator == null) {

                    continue;

                }
                if (predicate != null && predicate( modificator ) == false) {

                    continue;

                }
                return modificator;

            }
            return null;

        }
        
        /// <summary>
        /// Clears target first, then adds each match in attach order.
        /// </summary>
        public void GetModificators<T>(List<T> target, System.Func<T, bool> predicate = null) where T : ModificatorBase {

            target.Clear();
            for (int index = 0; index < this.modificators.Count; ++index) {

                var modificator = this.modificators[index] as T;
                if (modificator == null || predicate != null && predicate( modificator ) == false) {

                    continue;

                }
                target.Add( modificator );

            }

        }

        /// <summary>
        /// Drops caches tied to the old state so they rebuild from the restored ids, and writes
        /// dead to itself to fire onDeadChanged.
        /// </summary>
        public void OnAfterRestore() {
            this._redirectProductionModificator = null;
            this._modificators = null;
            this.dead = this.dead;
        }

        public bool ContainsModificator<T>(System.Func<T, bool> predicate = null) where T : ModificatorBase {

            var modifiers = this.modificators;
            for (var index = 0; index < modifiers.Count; ++index) {

                var modifier = modifiers[index] as T;
                if (modifier == null) {

                    continue;

                }
                if (predicate != null && predicate( modifier ) == false) {

                    continue;

                }

                return true;

            }
            return false;
        }

        /// <summary>
        /// Changes nothing; it only re-fires events so listeners refresh.
        /// </summary>
        public void Reset() {
            
            this.onMoraleChanged.Invoke(this);
            this.onUnitsChanged.Invoke(this);
            this.onUnitsMaxChanged.Invoke(this);
            this.onKingPointsChanged.Invoke(this.kingOfTheHillScore);
            
        }

        /// <summary>
        /// Valid slots are 0 to 3.
        /// </summary>
        public void SetSkillAllowed(int slotIndex, bool allowed) {

            this.enableSkills[slotIndex] = allowed;

        }

        public bool IsSkillAllowed(int slotIndex) {

            return this.enableSkills[slotIndex];

        }

        public void SetSkillForeverState(bool value) {

            this.RPC( this.SetSkillForeverState_RPC, value );

        }

        /// <summary>
        /// On: the floor becomes maxSkillEnergy, so energy stays full, and the cooldown coefficient
        /// becomes 100. Off: the floor returns to 0 and the coefficient to 1. Energy is raised to
        /// the new floor, and onUnitLost fires even though no unit was lost.
        /// </summary>
        public void SetSkillForeverState_RPC(bool value) {

            if (value == true) {

                this.minSkillEnergy = this.maxSkillEnergy;
                this.skillCooldownCoefficient = 100f;

            } else {

                this.minSkillEnergy = 0;
                this.skillCooldownCoefficient = 1f;

            }
            this.skillEnergy = Mathf.Max( this.minSkillEnergy, this.skillEnergy );
            this.onUnitLost.Invoke( this );

        }
        
        /// <summary>
        /// Clears the stored modificator ids, unregisters the network object, unloads hero and race
        /// data, removes all event listeners and cancels tweens tagged with sendDefeatTag.
        /// </summary>
        public void Unload() {

            if (this.values != null) {
                
                this.values.modificatorIds.Clear();

            }
            this.UnregisterNetworkObject();
            if (this.heroInfo != null) {

                this.heroInfo.OnUnload();

            }
            this.race.OnUnload();
            this.onMoraleChanged.RemoveAllListeners();
            this.onDeadChanged.RemoveAllListeners();
            this.onUnitsChanged.RemoveAllListeners();
            this.onUnitsMaxChanged.RemoveAllListeners();
            this.onUnitLost.RemoveAllListeners();
            this.onSkillUsed.RemoveAllListeners();
            this.onSkillCanceled.RemoveAllListeners();
            this.onKingPointsChanged.RemoveAllListeners();
            this.onDefeatStatusChangedEvent.RemoveAllListeners();
            global::TweenerGlobal.instance.removeTweens( this.sendDefeatTag );

        }

        /// <summary>
        /// Only for the local human. A different filter restarts glowTimer at 0, then each point
        /// re-applies its glow for this player.
        /// </summary>
        public void ApplyPointGlowFilter(SkillPointsFilter pointsFilter) {

            if (this.isLocalNotBot == false) {

                return;

            }

            if (this.localGlowFilter != pointsFilter) {

                this.glowTimer = 0f;

            }
            this.localGlowFilter = pointsFilter;
            
            var allPoints = Battle.current.gameplay.points;
            for (var index = 0; index < allPoints.Count; ++index) {

                var point = allPoints[index];
                point.ApplyPointGlowFilter( this );

            }

        }

        public void SetLocalIndex(int index) {

            this.localIndex = index;

        }

        /// <summary>
        /// Moves the index to the newest end: [3, 5, 7] with 5 becomes [3, 7, 5]. Adding the newest
        /// again changes nothing.
        /// </summary>
        public void AddLastActionBuilding(int pointIdx) {

            if (this.lastActionBuildings.Count > 0 && this.lastActionBuildings[this.lastActionBuildings.Count - 1] == pointIdx) {

                return;

            }
            
            this.lastActionBuildings.RemoveAll( (int x) => x == pointIdx );
            this.lastActionBuildings.Add( pointIdx );

        }

        public void RemoveLastActionBuilding( int pointIdx ) {
            
            this.lastActionBuildings.RemoveAll( (int x) => x == pointIdx );

        }
        
        /// <summary>
        /// Pushes the panel state to the HUD only when it changed since the last push.
        /// </summary>
        public void UpdateGamePlayePanelState() {
            
            if (this.gameplayPanelShownState == this.prevGameplayPanelShownState) {
                    
                return;

            }
            Battle.current.GetRoot().hudScreen.ChangeGameplayPanelView( this.gameplayPanelShownState );
            this.prevGameplayPanelShownState = this.gameplayPanelShownState;
            
        }
    
        /// <summary>
        /// Bit flags combined in moraleStatus; None means no flag is set.
        /// </summary>
        public enum MoraleStatus {

            None = 0,
            Frozen = 1,
            Full = 2,

        }

    }
}
