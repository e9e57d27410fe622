using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MW2.Gameplay;
using MW2.Database.Map;
using MW2.Managers;
using MW2.Managers.Replays;
using MW2.Managers.SocialPlatforms;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// история сыгранных матчей
    /// </summary>
    public class HistoryListTO : ModelTO
    {
        /// <summary>
        /// список сыгранных матчей
        /// </summary>
        public List<HistoryItem> list;

        /// <summary>
        /// Матч
        /// </summary>
        public class HistoryItem : ModelTO
        {
            /// <summary>
            /// Match Id on server (0 for local data) 
            /// </summary>
            public long matchId;
            /// <summary>
            /// игроки 
            /// </summary>
            public Player[] players;
            /// <summary>
            /// Старт боя 
            /// </summary>
            public long startBattleTime;
            /// <summary>
            /// Конец боя 
            /// </summary>
            public long endBattleTime;
            /// <summary>
            /// истинный Id карты для репорта на сервера статистики
            /// id карты 
            /// </summary>
            public int mapId;
            /// <summary>
            /// игровой режим 
            /// </summary>
            public int mode;
            /// <summary>
            /// режим победы 
            /// </summary>
            public int winMode;
            /// <summary>
            /// сборка режимов поиска 
            /// </summary>
            public int conditions;
            /// <summary>
            /// тип матчинга 
            /// </summary>
            public int matcher;
            /// <summary>
            /// версия клиента
            /// </summary>
            public string clientVersion;
            /// <summary>
            /// место хранения реплея 
            /// </summary>
            public ReplayStorageBase.StorageType storageType;


            /// <summary>
            /// Parameterless constructor for deserialization.
            /// </summary>
            public HistoryItem()
            {
            }

            /// <summary>
            /// Builds a local history entry from the battle that just ended; it reads
            /// Battle.current, so call it before the battle is torn down.
            /// </summary>
            public HistoryItem(Battle.Results results)
            {
                var battle = Battle.current;

                // Zero marks a local entry not yet known to the server.
                matchId = 0;
                endBattleTime = results.endBattleTime;
                startBattleTime = results.startBattleTime;
                mapId = battle.map.mapId;
                mode = (byte)battle.parameters.common.mode;
                winMode = (byte)battle.parameters.common.winMode;
                conditions = battle.matchingParameters.conditions;


                // Pairs statistics and players by index, so both lists must have the same order
                // and Battle.current.players must hold at least as many entries.
                players = new Player[results.matchStatistic.Count];
                for (int i = 0; i < results.matchStatistic.Count; i++)
                {
                    players[i] = new Player(results.matchStatistic[i], Battle.current.players.players[i]);
                }
            }

            /// <summary>
            /// Casts the stored int back to the map Mode enum; unknown numbers pass through
            /// unchecked.
            /// </summary>
            public Mode GetMode()
            {
                return (MW2.Database.Map.Mode) mode;
            }

            /// <summary>
            /// Получить время матча
            /// </summary>
            /// <returns></returns>
            public long GetTime()
            {
                // Duration in the same units as the stored times; for example 1500 minus 1200
                // gives 300.
                return endBattleTime - startBattleTime;
            }

            /// <summary>
            /// Emulated games keep replays locally; all others use the server.
            /// </summary>
            public static ReplayStorageBase.StorageType DetectStorageType(bool emulator)
            {
                return emulator ? ReplayStorageBase.StorageType.Local : ReplayStorageBase.StorageType.Server;
            }

            /// <summary>
            /// Информация об игроке
            /// </summary>
            public class Player
            {
                /// <summary>
                /// информация об игроке 
                /// </summary>
                public UserInfoSocialBaseTO userInfo;
                /// <summary>
                /// id героя 
                /// </summary>
                public int heroClientId;
                /// <summary>
                /// уровень героя 
                /// </summary>
                public int heroLevel;
                /// <summary>
                /// информация о стороне команды 
                /// </summary>
                public MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo.PlayerInfo playerInfo;
                /// <summary>
                /// информация о медалях, полученных в одной игре
                /// </summary>
                public Medal[] medals;
                /// <summary>
                /// информация о полученном опыте за игру 
                /// </summary>
                public int experience;
                /// <summary>
                /// доп словарь информации
                /// </summary>
                public float[] values;
                /// <summary>
                /// время за игру 
                /// </summary>
                public int time;
                /// <summary>
                /// позиция 
                /// </summary>
                public int position;
                /// <summary>
                /// Score in this match and the player's running total.
                /// </summary>
                public int score;
                public int scoreTotal;
                /// <summary>
                /// позиция в рейтинге 
                /// </summary>
                public int boardPos;
                /// <summary>
                /// дельта полученного рейтинга 
                /// </summary>
                public int boardPosDelta;
                /// <summary>
                /// информация о полученных монетах 
                /// </summary>
                public int gold;
                /// <summary>
                /// победа в матче
                /// </summary>
                public bool win;
                /// <summary>
                /// скин героя 
                /// </summary>
                public int skinIndex;

                /// <summary>
                /// скин Постройки
                /// </summary>
                public int skinBuildingIndex;

                /// <summary>
                /// контруструктор по умолчанию
                /// </summary>
                public Player()
                {
                }

                /// <summary>
                /// Конструктор с помощью класса PlayerStatistic
                /// </summary>
                public Player(PlayerStatistic stat, Gameplay.Player player)
                {
                    // Only id and name are known locally; other profile fields stay at defaults.
                    userInfo = new UserInfoSocialBaseTO()
                    {
                        userId = player.userInfo.id,
                        name = player.userInfo.name,
                    };
                    playerInfo = stat.playerInfo;
                    heroClientId = player.heroInfo.clientId;
                    experience = stat.experience;
                    values = stat.values;
                    // Medals, time, position and gold are not known locally and start empty or
                    // zero.
                    medals = new Medal[0];
                    time = 0;
                    position = 0;
                    score = 0;
                    win = stat.winner;
                    gold = 0;
                }

                /// <summary>
                /// Медаль
                /// </summary>
                public class Medal
                {
                    /// <summary>
                    /// Медаль
                    /// </summary>
                    public enum MedalId
                    {
                        /// <summary>
                        /// The order defines the ids sent as ints, so entries must not be
                        /// reordered.
                        /// </summary>
                        TimeTillDeath,
                        Winner,
                        Watcher,
                        Attacker,
                        Defender,
                    }

                    /// <summary>
                    /// id медали
                    /// </summary>
                    public int id;
                    /// <summary>
                    /// опыт за медаль
                    /// </summary>
                    public int exp;

                    /// <summary>
                    /// Возвращает значение идентификатора медали в удобной форме
                    /// </summary>
                    public MedalId GetId()
                    {
                        // Unchecked cast; an id outside the enum gives an unnamed value.
                        return (MedalId) id;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Extension helpers over one history entry's players.
    /// </summary>
    public static class HistoryListUtils
    {
        /// <summary>
        /// Получить информацию о себе 
        /// </summary>
        public static HistoryListTO.HistoryItem.Player GetMe(this HistoryListTO.HistoryItem historyItem)
        {
            // Returns null when the local player is not among the players; a player with null
            // userInfo makes this throw.
            var myInfo = SocialUtils.GetActive().GetLocalProfile();
            return historyItem.players.FirstOrDefault(s => s.userInfo.userId == myInfo.serverUserId);
        }

        public static List<HistoryListTO.HistoryItem.Player> GetWinners(this HistoryListTO.HistoryItem historyItem)
        {
            // Winners and losers split on the win flag, so together they cover every player once.
            return historyItem.players.Where(s => s.win == true).ToList();
        }

        public static List<HistoryListTO.HistoryItem.Player> GetLosers(this HistoryListTO.HistoryItem historyItem)
        {
            return historyItem.players.Where(s => s.win == false).ToList();
        }
    }
}
