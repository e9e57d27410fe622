/*
 * Runs a battle's gameplay mods and decides when the battle ends. OnLoadEnd marks every player
 * alive in a flag array kept in the battle state's gameMod values, so the flags follow state
 * restores. It then adds Conquest and whichever of Domination, KingOfTheHill and TimeMod the win
 * mode flags select. While the module is active, each tick advances the mods and then checks for
 * winners under FFA or COOP rules. Defeats clear a player's flag and re-run that check. Some
 * outcomes for local players are held in a callback map and run together once a winner check
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME.Events;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Extensions;
using MW2.Gameplay.Modules.Mods.Impl;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Modules.Mods
{
    [Serializable]
    public class Module : ModuleBase, IGameplayControl
    {
            
        /// <summary>
        /// Lives inside the battle state. CopyFrom allocates a fresh flag array and copies it
        /// element by element, so a copied Values never shares its array with the source; a null
        /// source array gives null.
        /// </summary>
        public class Values : ValuesBase
        {
            /// <summary>
            /// Indexed by Player.index; true means the player is still in the game.
            /// </summary>
            public bool[] playerStates;
            public float cooldown;
            public bool isActive;

            public void CopyFrom(Values values)
            {
                cooldown = values.cooldown;
                isActive = values.isActive;
                
                if (values.playerStates == null)
                {
                    playerStates = null;
                }
                else
                {
                    var size = values.playerStates.Length;
                    playerStates = new bool[size];
                    for (int i = 0; i < size; i++)
                    {
                        playerStates[i] = values.playerStates[i];
                    }
                }
            }
        };

        public class PlayerEndGameEvent : SimpleEvent<Player>
        {
        }

        /// <summary>
        /// Read through Battle.current.currentState on every access, so after a state restore this
        /// module sees the restored flags and active state.
        /// </summary>
        public Values values
        {
            get { return Battle.current.currentState.gameMod.values; }
        }

        public bool isActive
        {
            get { return values.isActive; }
            private set { values.isActive = value; }
        }

        private bool[] playerStates
        {
            get { return values.playerStates; }
            set { values.playerStates = value; }
        }

        public override ModuleGroup group
        {
            get { return ModuleGroup.Gameplay; }
        }

        /// <summary>
        /// Holds at most one mod per ModType, because AddMod skips types already present.
        /// </summary>
        private readonly List<IMod> mods = new List<IMod>();
        /// <summary>
        /// Deferred outcomes keyed by player. Assigning by key means a later outcome for the same
        /// player replaces the earlier one.
        /// </summary>
        private readonly Dictionary<Player, Action<Player>> callbacks = new Dictionary<Player, Action<Player>>();


        public Module(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root) : base(battle, root)
        {
        }
        
        /// <summary>
        /// Skips None and duplicate types. Each new mod is started before it joins the list that
        /// AdvanceTick and Update walk.
        /// </summary>
        public void AddMod(ModType modType)
        {
            if (modType == ModType.None) return;
             
            if (mods.Any(x => x.modType == modType)) return;

            var mod = CreateMod(modType);
            mod.Start();
            mods.Add(mod);
        }

        /// <summary>
        /// A local, non-bot player gets its outcome deferred into callbacks when it is not a bot or
        /// when GetBotServer is set. Otherwise the outcome runs at once. Every other player gets it
        /// immediately.
        /// </summary>
        void HandlePlayer(Player player, Action<Player> callback)
        {
            var isMultiplayer = Battle.current.matchingParameters.GetBotServer();

            if (player.isLocalNotBot)
            {
                if (player.isBot == false || isMultiplayer == true)
                {
                    callbacks[player] = callback;
                }
                else
                {
                    callback(player);
                }
            }
            else
            {
                callback(player);
            }
        }

        public override void OnUnload(Action callback)
        {
            // Drops pending outcomes so none run after unload.
            callbacks.Clear();

            base.OnUnload(callback);
        }

        /// <summary>
        /// Runs each deferred outcome, hides that player's gameplay panel, then empties the map so
        /// nothing runs twice.
        /// </summary>
        void HandleLocalPlayer()
        {
            foreach (var entry in callbacks)
            {
                entry.Value(entry.Key);
                entry.Key.gameplayPanelShownState = false;
            }

            callbacks.Clear();
        }

        /// <summary>
        /// Counts non-neutral players whose flag is still set; index keeps the array position of
        /// the last one found. With more than one alive, nothing happens. Otherwise the survivor
        /// gets Victory and the rest get Defeat; with none alive, index stays -1 and all are
        /// defeated. Example: A, B, C with only B flagged gives count 1, B wins, A and C lose.
        /// </summary>
        void CheckWinnersFFA()
        {
            int alivesCount = 0;
            int index = -1;

            var players = battle.players.players;
            for (var i = 0; i < players.Length; i++)
            {
                var x = players[i];
                if (x == battle.players.neutral) continue;

                if (playerStates[x.index])
                {
                    index = i;
                    alivesCount++;
                }
            }

            if (alivesCount > 1) return;

            if (alivesCount <= 1)
            {
                for (var i = 0; i < players.Length; i++)
                {
                    var x = players[i];
                    if (x == battle.players.neutral) continue;

                    if (i == index)
                    {
                        HandlePlayer(x, p => p.Victory());
                    }
                    else
                    {
                        HandlePlayer(x, p => p.Defeat(Battle.Results.DefeatStatus.Lose));
                    }
                }
            }

            // Deferred outcomes are flushed before deactivation. Clearing isActive stops
            // AdvanceTick and the winner checks in SetDefeatForPlayer(s).
            HandleLocalPlayer();

            isActive = false;
        }

        /// <summary>
        /// A team counts as alive if any member is flagged; the break stops at the first living
        /// member, so each team adds at most 1. Example: teams [A,B] and [C] with B and C flagged
        /// gives 2, so no result. With only B flagged, all of team 0 (A included) win and C loses.
        /// </summary>
        void CheckWinnersCOOP()
        {
            int alivesCount = 0;
            int index = -1;

            var teams = battle.players.teams;
            for (var i = 0; i < teams.Length; i++)
            {
                foreach (var y in teams[i])
                {
                    if (playerStates[y.index])
                    {
                        index = i;
                        alivesCount++;
                        break;
                    }
                }
            }

            if (alivesCount > 1) return;

            if (alivesCount <= 1)
            {
                for (var i = 0; i < teams.Length; i++)
                {
                    foreach (var y in teams[i])
                    {
                        if (i == index)
                        {
                            HandlePlayer(y, p => p.Victory());
                        }
                        else
                        {
                            HandlePlayer(y, p => p.Defeat(Battle.Results.DefeatStatus.Lose));
                        }
                    }
                }
            }

            HandleLocalPlayer();

            isActive = false;
        }

        /// <summary>
        /// Each concrete mod receives this module as its IGameplayControl. Any other type yields
        /// null.
        /// </summary>
        private IMod CreateMod(ModType modType)
        {
            switch (modType)
            {
                case ModType.Conquest:
                    return new Conquest(this, battle);
                case ModType.Domination:
                    return new Domination(this, battle);
                case ModType.KingOfTheHill:
                    return new KingOfTheHill(this, battle);
                case ModType.TimeMod:
                    return new TimeMod(this, battle);
                default:
                    return null;
            }
        }

        public override void AdvanceTick(float deltaTime)
        {
            // When inactive, the base tick is skipped as well.
            if (!isActive) return;

            base.AdvanceTick(deltaTime);

            // Mods advance before CheckWinners, so defeats they cause in this tick are judged in
            // the same tick.
            for (var i = 0; i < mods.Count; i++)
            {
                mods[i].AdvanceTick(deltaTime);
            }

            CheckWinners();
        }

        public override void Update(float deltaTime)
        {
            // Unlike AdvanceTick, this runs whether or not the module is active.
            base.Update(deltaTime);

            for (var i = 0; i < mods.Count; i++)
            {
                mods[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Modes other than COOP and FFA never produce a winner here.
        /// </summary>
        private void CheckWinners()
        {
            switch (Battle.current.parameters.common.mode)
            {
                case Map.Mode.COOP:
                    CheckWinnersCOOP();
                    break;
                case Map.Mode.FFA:
                    CheckWinnersFFA();
                    break;
            }
        }

        public override void OnLoadEnd()
        {
            base.OnLoadEnd();
            
            isActive = true;
            
            // One flag per entry in players, all starting alive.
            playerStates = new bool[battle.players.players.Length];
            for (var i = 0; i < playerStates.Length; i++)
            {
                playerStates[i] = true;
            }

            var winMode = battle.parameters.common.winMode;

            // Conquest is always added. The other three are added only when winMode has their bit,
            // since winMode is masked with each flag.
            AddMod(ModType.Conquest);
            AddMod(winMode & ModType.Domination);
            AddMod(winMode & ModType.KingOfTheHill);
            AddMod(winMode & ModType.TimeMod);
        }

        /// <summary>
        /// Passes ignoreRealGame so the real-match guard in Victory does not apply.
        /// </summary>
        public void ForceVictory(Player player)
        {
            Victory(player, true);
        }

        /// <summary>
        /// Applies the defeat to the player first, then clears its flag and runs the winner check
        /// through SetDefeatForPlayer.
        /// </summary>
        public void ForceDefeat(Player player, Battle.Results.DefeatStatus reason)
        {
            player.Defeat(reason);
            SetDefeatForPlayer(player, reason);
        }

        /// <summary>
        /// In COOP, teammates of player are skipped; in other modes every other player is defeated.
        /// </summary>
        public void DefeatEnemies(Player player, Battle.Results.DefeatStatus reason)
        {
            foreach (var x in battle.players.players)
            {
                if (x == player) continue;

                if (Battle.current.parameters.common.mode == Map.Mode.COOP)
                {
                    if (player.team == x.team) continue;
                }

                ForceDefeat(x, reason);
            }
        }

        public void Victory(Player player, bool ignoreRealGame = false)
        {
            // In a real match this does nothing unless forced. Otherwise it only sets the alive
            // flag; it does not end the battle.
            if (ignoreRealGame == false && battle.matchingParameters.real) return;

            playerStates[player.index] = true;
        }

        public void Defeat(Player player, Battle.Results.DefeatStatus reason)
        {
            // A player already marked defeated is ignored, so a repeated defeat does not re-run
            // the winner check.
            if (playerStates[player.index] == false) return;

            playerStates[player.index] = false;

            if (battle.parameters.common.isMultiplayer == false || player.isLocalNotBot == false)
            {
                SetDefeatForPlayer(player, reason);
            }
            else
            {
                SetDefeatForPlayer(player, reason);
            }
        }

        public void Defeat(IEnumerable<Player> players)
        {
            // The filters here are deferred LINQ queries. They are re-evaluated against the
            // current flags each time they are enumerated.
            var enumerable = players.Where(x => playerStates[x.index] == true);
            if (enumerable.Any() == false) return;

            if (battle.parameters.common.isMultiplayer == false)
            {
                SetDefeatForPlayers(enumerable);
            }
            else
            {
                // In multiplayer, keeps players that are not local non-bot, or for which no mod's
                // TestPlayer returns false. Those kept are marked dead before they are defeated.
                enumerable = enumerable.Where(x => x.isLocalNotBot == false || mods.Any(y => y.TestPlayer(x) == false) == false);
                foreach (var x in enumerable)
                {
                    x.dead = true;
                }
                
                SetDefeatForPlayers(enumerable);
            }
        }

        /// <summary>
        /// Clears every listed flag before a single winner check, which runs only while active. In
        /// FFA it then hides the panels of local non-bot players.
        /// </summary>
        public void SetDefeatForPlayers(IEnumerable<Player> players)
        {
            foreach (var x in players)
            {
                playerStates[x.index] = false;
            }

            if (isActive) CheckWinners();

            if (Battle.current.parameters.common.mode == Map.Mode.FFA)
            {
                var localPlayers = players.Where(x => x.isLocalNotBot == true);
                foreach (var player in localPlayers)
                {
                    player.gameplayPanelShownState = false;
                }
            }
        }

        /// <summary>
        /// In every mode this clears the flag and checks winners while active. Only in FFA does it
        /// also call player.Defeat and hide a local player's panel.
        /// </summary>
        public void SetDefeatForPlayer(Player player, Battle.Results.DefeatStatus reason)
        {
            playerStates[player.index] = false;
            if (isActive) CheckWinners();

            if (Battle.current.parameters.common.mode == Map.Mode.FFA)
            {
                player.Defeat(reason);
                if (player.isLocalNotBot)
                {
                    player.gameplayPanelShownState = false;
                }
            }
        }
    }
}
