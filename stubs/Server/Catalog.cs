// Stand-in for the game's servers: the catalog (see Stand.cs). What the game's own data holds is read from it
// (Resources/Database: the items of DatabaseMap's header, in its order): the heroes, chests, shop items and leagues by their
// client ids and rating ranges, the arena's conditions, the campaign's groups and maps, and the maps' seats (colour, team)
// and rules for matching. What only a server holds (craft costs, chest drops,
// a new account's start, news, tasks, campaign seasons, the fair, prices) is ServerData.json beside it, written in
// the game's own transfer objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using MW2.ServerApi;
using Newtonsoft.Json.Linq;

namespace Server {

    internal sealed class Data {

        public class Start {
            public int gold;
            public int gems;
            public int rating;
            public int heroClientId;
            public ProfileResponseTO.HeroClientTO[] heroes = new ProfileResponseTO.HeroClientTO[0];
            public ChestsTO.SlotTO[] slots = new ChestsTO.SlotTO[0];
        }

        public class Season {
            public int id;
            public int stars;
            public CampaignSeasonDataTO.ChestTO[] chests = new CampaignSeasonDataTO.ChestTO[0];
            /// <summary>The season's maps: ranges of map ids, [first, last].</summary>
            public int[][] mapIds = new int[0][];
        }

        public class Arena {
            public float hours = 24f;
        }

        public class Roulette {
            public int items;
            public int[] gems = new int[] { 0 };
        }

        public string[] guestPlatforms = new string[0];
        public string defaultName = "Player {0}";
        public int testVariant;
        public Start start = new Start();
        public HeroResponseTO.Hero[] heroes = new HeroResponseTO.Hero[0];
        public CraftDataTO.ItemTO[] craft = new CraftDataTO.ItemTO[0];
        public ChestDataTO chests = new ChestDataTO();
        /// <summary>The chest kinds (client ids, negative as the game has them) of the free chests and of the wins chest.</summary>
        public int freeChest;
        public int winsChest;
        public int chargesMax;
        /// <summary>The time a hero's charge takes to refill.</summary>
        public int chargeSeconds;
        public int goldPerGem;
        public int campaignGoldPerStar;
        public Season[] seasons = new Season[0];
        public int boardSize = 100;
        /// <summary>Rating games: the rating change's factor (Elo), the chest a win puts into a free slot, and how long a dropped
        /// player may come back before the others win.</summary>
        public int ratingK = 32;
        public int battleChest;
        public float reconnectSeconds = 15f;
        public Arena arena = new Arena();
        public Roulette roulette = new Roulette();
        public NewsResponseItemTO[] news = new NewsResponseItemTO[0];
        public ProfileResponseTO.TaskTO[] tasks = new ProfileResponseTO.TaskTO[0];
        public FairDataTO fair = new FairDataTO();
        /// <summary>The store's products (gems for real money, campaign groups, starter packs): sold only through the store, which no purchase ever passes here.</summary>
        public ShopTO shop = new ShopTO();
        /// <summary>The offers every player has (their client ids and how long they last).</summary>
        public OffersTO.OfferTO[] offers = new OffersTO.OfferTO[0];

    }

    /// <summary>A map as matching sees it: its seats in order (colour, team, bots only), its modes and win rules.</summary>
    internal sealed class MapData {
        public int id;
        public bool multiplayer;
        public Mode modes;
        public ModType gameMode;
        public readonly List<(RaceInfo.PlayerColor color, Team team, bool botOnly)> seats = new List<(RaceInfo.PlayerColor, Team, bool)>();
    }

    internal sealed class Catalog {

        public readonly Data data;
        /// <summary>Client ids of the heroes, chests and leagues of the game's data (leagues in the game's order).</summary>
        public readonly List<int> heroes = new List<int>();
        /// <summary>How many skills (card kinds) each hero has.</summary>
        public readonly Dictionary<int, int> heroSkills = new Dictionary<int, int>();
        public readonly List<int> chests = new List<int>();
        public readonly List<int> shopItems = new List<int>();
        public readonly List<(int from, int to)> leagues = new List<(int, int)>();
        /// <summary>The arena's conditions (flags), one for each period in turn.</summary>
        public readonly List<int> arenaConditions = new List<int>();
        /// <summary>Campaign maps by id, with the most stars (the hardest AI) each gives.</summary>
        public readonly Dictionary<int, int> campaignMaps = new Dictionary<int, int>();
        public readonly Dictionary<int, MapData> maps = new Dictionary<int, MapData>();

        public Catalog(string folder) {

            this.data = JSON.Deserialize<Data>(File.ReadAllText(Path.Combine(folder, "ServerData.json"))) ?? throw new InvalidDataException("ServerData.json");
            var resources = Path.Combine(folder, "Resources");
            var map = JObject.Parse(File.ReadAllText(Path.Combine(resources, "Database", "DatabaseMap.json")));
            foreach (var header in map["headerResources"]) {

                var item = JObject.Parse(File.ReadAllText(Path.Combine(resources, (string)header["resourcesPath"] + ".json")));
                switch ((string)item["$type"]) {
                    case "MW2.Database.HeroInfo":
                        this.heroes.Add((int)item["clientId"]);
                        this.heroSkills[(int)item["clientId"]] = (item["skillsContainer"]?["items"] as JArray)?.Count ?? 0;
                        break;
                    case "MW2.Database.ChestInfo": this.chests.Add((int)item["clientId"]); break;
                    case "MW2.Database.ShopInfo": this.shopItems.Add((int)item["clientId"]); break;
                    case "MW2.Database.LeagueInfo": this.leagues.Add(((int?)item["fromValue"]?["value"] ?? 0, (int?)item["toValue"]?["value"] ?? int.MaxValue)); break;
                    case "MW2.Database.Arena.ArenaConditionInfo":
                        var key = item["conditionKey"];
                        this.arenaConditions.Add(key.Type == JTokenType.String ? (int)Enum.Parse<ArenaConditions>((string)key) : (int)key);
                        break;
                    case "MW2.Database.CampaignMapInfo":
                        foreach (var m in item["maps"] ?? new JArray()) {
                            var max = m["aiMaxComplexity"];
                            this.campaignMaps[(int)m["mapId"]] = (max == null ? 0 : max.Type == JTokenType.String ? (int)Enum.Parse<AIComplexity>((string)max) : (int)max);
                        }
                        break;
                    case "MW2.Database.MapBaseInfo":
                        var preferences = Load(resources, item["preferencesResource"]);
                        var mapData = new MapData {
                            id = (int)item["mapId"],
                            multiplayer = (bool?)preferences["multiplayer"] ?? false,
                            modes = Value(preferences["modes"], Mode.FFA),
                            gameMode = Value(preferences["gameMode"], ModType.Conquest),
                        };
                        foreach (var seat in Load(resources, item["playersResource"])["players"] ?? new JArray()) {
                            mapData.seats.Add((Value(Load(resources, seat["playerResource"])["color"], RaceInfo.PlayerColor.Neutral), Value(seat["team"], Team.None), (bool?)seat["botOnly"] ?? false));
                        }
                        this.maps[mapData.id] = mapData;
                        break;
                }

            }

        }

        private static JObject Load(string resources, JToken reference) {

            return JObject.Parse(File.ReadAllText(Path.Combine(resources, (string)reference["resourcesPath"] + ".json")));

        }

        /// <summary>An enum value of the data: its name (or names, for flags) or its number.</summary>
        private static T Value<T>(JToken token, T fallback) where T : struct, Enum {

            if (token == null) return fallback;
            return (token.Type == JTokenType.String ? Enum.Parse<T>((string)token) : (T)Enum.ToObject(typeof(T), (int)token));

        }

        /// <summary>The league whose rating range holds the rating (the first one when none does).</summary>
        public int LeagueIndex(int rating) {

            var index = this.leagues.FindIndex(x => rating >= x.from && rating <= x.to);
            return Math.Max(0, index);

        }

        public ChestDataTO.Chest Chest(int clientId) {

            return this.data.chests.chests.FirstOrDefault(x => x.id == clientId);

        }

    }

}
