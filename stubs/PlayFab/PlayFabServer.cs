// Stand-in for the PlayFab game server (in-memory title, players and the answer queue): not the service itself; only what this project's client calls.
//
// Host API (static class PlayFab.StandIn.PlayFabServer), for the start program and the tests:
//   bool Reachable { get; set; }          default true; false: every call is answered with the SDK's no-connection error
//                                         (HttpCode 400, HttpStatus "BadRequest", Error ServiceUnavailable,
//                                         ErrorMessage "Cannot resolve destination host"), which the game reads as "offline".
//   TimeSpan ClockOffset { get; set; }    added to DateTime.UtcNow for every time rule (daily statistic resets, daily gift,
//                                         explore gift, 3 ads a day); DateTime Now { get; } is that clock (UTC).
//   void Reset()                          reload the title file (<app folder>/PlayFab/title.json, also read on
//                                         first use), drop players and session, clear the queue,
//                                         Reachable = true, ClockOffset = 0.
//   int Pending { get; }                  answers waiting for delivery on a later frame.
//   Player Session { get; }               the logged-in player (null before a login).
//   IReadOnlyList<Player> Players { get; }
//   Player FindPlayer(string playFabId), FindPlayerByDevice(string androidDeviceId)
//   Player AddPlayer(string displayName, string androidDeviceId = null, string facebookId = null)
//   int StatisticVersion(string name)     current version (daily boards roll over at 00:00 UTC of Now).
//   string GetTitleData(string key); void SetTitleData(string key, string value)
// Player (public): Id, DisplayName, AvatarUrl, FacebookId, Created, AndroidDeviceIds, IosDeviceIds,
//   Currency (code -> balance, always CR and GE), CollectedRewards, ExploreStreak, ExploreNextGrant, GiftStreak, GiftNextGrant,
//   AdDay, AdCount; GiveItem(itemId), HasItem(itemId), SetStatistic(name, value, version = current),
//   GetStatistic(name, version = current) -> int?.
// Answers are queued and delivered in order on a later frame by the stand-ins' hidden runner; an exception thrown by a
// callback is caught and logged. Calls other than the two logins throw when no player is logged in, as the SDK does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.StandIn
{
    public class Player
    {
        public string Id;
        public string DisplayName;
        public string AvatarUrl;
        public string FacebookId;
        public DateTime Created;
        public List<string> AndroidDeviceIds = new List<string>();
        public List<string> IosDeviceIds = new List<string>();
        public Dictionary<string, int> Currency = new Dictionary<string, int>();
        public HashSet<int> CollectedRewards = new HashSet<int>();
        public int ExploreStreak;
        public DateTime? ExploreNextGrant;
        public int GiftStreak;
        public DateTime? GiftNextGrant;
        public DateTime AdDay;
        public int AdCount;

        internal string FacebookToken;
        internal readonly List<ItemInstance> Inventory = new List<ItemInstance>();
        internal readonly Dictionary<string, Dictionary<int, StatEntry>> Stats = new Dictionary<string, Dictionary<int, StatEntry>>();

        public ItemInstance GiveItem(string itemId)
        {
            return PlayFabServer.Grant(this, itemId);
        }

        public bool HasItem(string itemId)
        {
            return Inventory.Any(i => i.ItemId == itemId);
        }

        public void SetStatistic(string name, int value, int? version = null)
        {
            int v = version ?? PlayFabServer.StatisticVersion(name);
            Dictionary<int, StatEntry> versions;
            if (!Stats.TryGetValue(name, out versions))
            {
                versions = new Dictionary<int, StatEntry>();
                Stats[name] = versions;
            }
            versions[v] = new StatEntry { Value = value, Order = PlayFabServer.NextOrder() };
        }

        public int? GetStatistic(string name, int? version = null)
        {
            int v = version ?? PlayFabServer.StatisticVersion(name);
            Dictionary<int, StatEntry> versions;
            StatEntry entry;
            if (Stats.TryGetValue(name, out versions) && versions.TryGetValue(v, out entry))
            {
                return entry.Value;
            }
            return null;
        }
    }

    internal class StatEntry
    {
        public int Value;
        public long Order;
    }

    internal class StatDef
    {
        public string Name;
        public int Version;
        public bool Daily;
        public string Aggregation;
        public string TitleDataKey;
        public DateTime NextReset;
    }

    internal class CatalogEntry
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public Dictionary<string, uint> Prices = new Dictionary<string, uint>();
        public Dictionary<string, uint> BundledCurrencies;
        public List<string> BundledItems;
    }

    internal class NewsEntry
    {
        public string Id;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    internal class FacebookUser
    {
        public string Id;
        public string Token;
        public string Name;
        public List<string> Friends = new List<string>();
    }

    internal class ApiError : Exception
    {
        public readonly PlayFabErrorCode Code;

        public ApiError(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    public static partial class PlayFabServer
    {
        private static bool loaded;
        private static long order;
        private static int nextPlayerNumber;
        private static int nextInstanceNumber;

        private static readonly List<Player> players = new List<Player>();
        private static readonly Dictionary<string, string> titleData = new Dictionary<string, string>();
        private static readonly Dictionary<string, JsonElement> internalData = new Dictionary<string, JsonElement>();
        private static readonly Dictionary<string, List<CatalogEntry>> catalogs = new Dictionary<string, List<CatalogEntry>>();
        private static readonly Dictionary<string, int> startingCurrency = new Dictionary<string, int>();
        private static readonly List<StatDef> statistics = new List<StatDef>();
        private static readonly List<NewsEntry> news = new List<NewsEntry>();
        private static readonly List<FacebookUser> facebookUsers = new List<FacebookUser>();
        private static readonly HashSet<string> usedReceipts = new HashSet<string>();
        private static string primaryCatalog = "Cannon";
        private static Player session;

        public static bool Reachable { get; set; } = true;
        public static TimeSpan ClockOffset { get; set; } = TimeSpan.Zero;

        public static DateTime Now
        {
            // The time rules here read the local machine's UTC clock plus ClockOffset, whereas the
            // real service decides daily resets and cooldowns by its own server clock, which the
            // game client cannot shift.
            get { return DateTime.UtcNow + ClockOffset; }
        }

        public static Player Session
        {
            get { EnsureLoaded(); return session; }
        }

        public static IReadOnlyList<Player> Players
        {
            get { EnsureLoaded(); return players; }
        }

        public static int Pending
        {
            get { return LaterRunner.Count("PlayFab"); }
        }

        public static void Reset()
        {
            Reachable = true;
            ClockOffset = TimeSpan.Zero;
            Load();
        }

        public static Player FindPlayer(string playFabId)
        {
            EnsureLoaded();
            return players.Find(p => p.Id == playFabId);
        }

        public static Player FindPlayerByDevice(string androidDeviceId)
        {
            EnsureLoaded();
            return players.Find(p => p.AndroidDeviceIds.Contains(androidDeviceId));
        }

        public static Player AddPlayer(string displayName, string androidDeviceId = null, string facebookId = null)
        {
            EnsureLoaded();
            Player p = NewPlayer(null);
            p.DisplayName = displayName;
            if (androidDeviceId != null)
            {
                p.AndroidDeviceIds.Add(androidDeviceId);
            }
            p.FacebookId = facebookId;
            return p;
        }

        public static int StatisticVersion(string name)
        {
            EnsureLoaded();
            RollStatistics();
            StatDef def = statistics.Find(s => s.Name == name);
            return def == null ? 0 : def.Version;
        }

        public static string GetTitleData(string key)
        {
            EnsureLoaded();
            RollStatistics();
            string value;
            return titleData.TryGetValue(key, out value) ? value : null;
        }

        public static void SetTitleData(string key, string value)
        {
            EnsureLoaded();
            titleData[key] = value;
        }

        // ---- queue ----

        internal static void Call<T>(bool needsSession, Func<T> handler, Action<T> onSuccess, Action<PlayFabError> onError)
        {
            EnsureLoaded();
            if (needsSession && session == null)
            {
                throw new InvalidOperationException("Must be logged in to call this method");
            }
            // The real SDK sends an HTTPS request to the title's PlayFab endpoint. This stub sends
            // nothing: it queues the handler locally. The handler runs only when the runner
            // delivers it on a later frame, so it sees the state at that moment, not at the time
            // of the call. Changing Reachable or ClockOffset before delivery therefore still
            // changes the answer.
            LaterRunner.Later("PlayFab", () => Respond(handler, onSuccess, onError));
        }

        private static void Respond<T>(Func<T> handler, Action<T> onSuccess, Action<PlayFabError> onError)
        {
            T result = default(T);
            PlayFabError error = null;
            // Reachable is checked at delivery, and the handler is skipped entirely. An
            // unreachable call therefore leaves the stub's state untouched, much as a request that
            // never reaches the real service would.
            if (!Reachable)
            {
                error = new PlayFabError
                {
                    HttpCode = 400,
                    HttpStatus = "BadRequest",
                    Error = PlayFabErrorCode.ServiceUnavailable,
                    ErrorMessage = "Cannot resolve destination host"
                };
            }
            else
            {
                try
                {
                    RollStatistics();
                    result = handler();
                }
                catch (ApiError e)
                {
                    bool auth = e.Code == PlayFabErrorCode.NotAuthenticated;
                    error = new PlayFabError
                    {
                        HttpCode = auth ? 401 : 400,
                        HttpStatus = auth ? "Unauthorized" : "BadRequest",
                        Error = e.Code,
                        ErrorMessage = e.Message
                    };
                }
            }
            try
            {
                if (error == null)
                {
                    if (onSuccess != null)
                    {
                        onSuccess(result);
                    }
                }
                else if (onError != null)
                {
                    onError(error);
                }
                else
                {
                    Debug.LogError(error.GenerateErrorReport());
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static ApiError Fail(PlayFabErrorCode code, string message)
        {
            return new ApiError(code, message);
        }

        internal static long NextOrder()
        {
            return ++order;
        }

        // ---- state helpers ----

        private static void EnsureLoaded()
        {
            if (!loaded)
            {
                Load();
            }
        }

        private static Player NewPlayer(string id)
        {
            nextPlayerNumber++;
            Player p = new Player
            {
                Id = id ?? (0x5A000000 + nextPlayerNumber).ToString("X8"),
                Created = Now
            };
            foreach (KeyValuePair<string, int> c in startingCurrency)
            {
                p.Currency[c.Key] = c.Value;
            }
            players.Add(p);
            return p;
        }

        internal static CatalogEntry FindCatalogItem(string catalogVersion, string itemId)
        {
            List<CatalogEntry> items;
            if (!catalogs.TryGetValue(catalogVersion ?? primaryCatalog, out items))
            {
                return null;
            }
            return items.Find(i => i.ItemId == itemId);
        }

        /// <summary>Adds an instance of a primary-catalog item (and its bundle contents) to the player; returns it.</summary>
        internal static ItemInstance Grant(Player p, string itemId, List<ItemInstance> granted = null)
        {
            CatalogEntry entry = FindCatalogItem(null, itemId);
            if (entry == null)
            {
                throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + itemId + " not found in catalog " + primaryCatalog);
            }
            nextInstanceNumber++;
            ItemInstance instance = new ItemInstance
            {
                ItemId = entry.ItemId,
                ItemInstanceId = nextInstanceNumber.ToString("X16"),
                ItemClass = entry.ItemClass,
                CatalogVersion = primaryCatalog,
                DisplayName = entry.DisplayName
            };
            p.Inventory.Add(instance);
            if (granted != null)
            {
                granted.Add(Copy(instance));
            }
            if (entry.BundledCurrencies != null)
            {
                foreach (KeyValuePair<string, uint> c in entry.BundledCurrencies)
                {
                    AddBalance(p, c.Key, (int)c.Value);
                }
            }
            if (entry.BundledItems != null)
            {
                foreach (string inner in entry.BundledItems)
                {
                    Grant(p, inner, granted);
                }
            }
            return instance;
        }

        internal static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance
            {
                ItemId = i.ItemId,
                ItemInstanceId = i.ItemInstanceId,
                ItemClass = i.ItemClass,
                CatalogVersion = i.CatalogVersion,
                DisplayName = i.DisplayName
            };
        }

        internal static int AddBalance(Player p, string code, int amount)
        {
            int balance;
            p.Currency.TryGetValue(code, out balance);
            long sum = (long)balance + amount;
            balance = (int)Math.Max(0, Math.Min(int.MaxValue, sum));
            p.Currency[code] = balance;
            return balance;
        }

        /// <summary>Daily statistics move to a new version at 00:00 UTC; the title data key naming the version follows.</summary>
        private static void RollStatistics()
        {
            DateTime now = Now;
            foreach (StatDef def in statistics)
            {
                while (def.Daily && now >= def.NextReset)
                {
                    def.Version++;
                    def.NextReset = def.NextReset.AddDays(1);
                }
                if (def.TitleDataKey != null)
                {
                    titleData[def.TitleDataKey] = def.Version.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        // ---- title file ----

        private static void Load()
        {
            loaded = true;
            LaterRunner.Clear("PlayFab");
            players.Clear();
            titleData.Clear();
            internalData.Clear();
            catalogs.Clear();
            startingCurrency.Clear();
            statistics.Clear();
            news.Clear();
            facebookUsers.Clear();
            usedReceipts.Clear();
            session = null;
            nextPlayerNumber = 0;
            nextInstanceNumber = 0;
            order = 0;

            // The catalogs, statistics, title data, news and players are read from a local JSON
            // file, whereas the real service keeps title configuration on its servers. If the file
            // is missing from both folders, File.ReadAllText throws from the first call that loads
            // it.
            string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json");
            if (!File.Exists(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(PlayFabServer).Assembly.Location) ?? "", "PlayFab", "title.json");
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = doc.RootElement;
                primaryCatalog = Str(root, "primaryCatalog") ?? "Cannon";
                JsonElement e;
                if (root.TryGetProperty("currencies", out e))
                {
                    foreach (JsonProperty c in e.EnumerateObject())
                    {
                        startingCurrency[c.Name] = c.Value.GetInt32();
                    }
                }
                if (root.TryGetProperty("titleData", out e))
                {
                    foreach (JsonProperty d in e.EnumerateObject())
                    {
                        titleData[d.Name] = d.Value.ValueKind == JsonValueKind.String ? d.Value.GetString() : JsonSerializer.Serialize(d.Value);
                    }
                }
                if (root.TryGetProperty("internalData", out e))
                {
                    foreach (JsonProperty d in e.EnumerateObject())
                    {
                        internalData[d.Name] = d.Value.Clone();
                    }
                }
                if (root.TryGetProperty("catalogs", out e))
                {
                    foreach (JsonProperty cat in e.EnumerateObject())
                    {
                        catalogs[cat.Name] = cat.Value.EnumerateArray().Select(ReadCatalogItem).ToList();
                    }
                }
                DateTime nextMidnight = Now.Date.AddDays(1);
                if (root.TryGetProperty("statistics", out e))
                {
                    foreach (JsonElement s in e.EnumerateArray())
                    {
                        statistics.Add(new StatDef
                        {
                            Name = Str(s, "Name"),
                            Version = Int(s, "Version"),
                            Daily = Str(s, "ResetInterval") == "Day",
                            Aggregation = Str(s, "Aggregation") ?? "Last",
                            TitleDataKey = Str(s, "TitleDataKey"),
                            NextReset = DateTime.SpecifyKind(nextMidnight, DateTimeKind.Utc)
                        });
                    }
                }
                RollStatistics();
                if (root.TryGetProperty("news", out e))
                {
                    foreach (JsonElement n in e.EnumerateArray())
                    {
                        news.Add(new NewsEntry
                        {
                            Id = Str(n, "NewsId"),
                            Title = Str(n, "Title"),
                            Body = Str(n, "Body"),
                            Timestamp = DateTime.Parse(Str(n, "Timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                        });
                    }
                }
                if (root.TryGetProperty("facebookUsers", out e))
                {
                    foreach (JsonElement u in e.EnumerateArray())
                    {
                        facebookUsers.Add(new FacebookUser { Id = Str(u, "Id"), Token = Str(u, "Token"), Name = Str(u, "Name"), Friends = Strings(u, "Friends") });
                    }
                }
                if (root.TryGetProperty("players", out e))
                {
                    foreach (JsonElement p in e.EnumerateArray())
                    {
                        ReadPlayer(p);
                    }
                }
            }
        }

        private static CatalogEntry ReadCatalogItem(JsonElement c)
        {
            CatalogEntry entry = new CatalogEntry { ItemId = Str(c, "ItemId"), ItemClass = Str(c, "ItemClass"), DisplayName = Str(c, "DisplayName") };
            JsonElement e;
            if (c.TryGetProperty("VirtualCurrencyPrices", out e))
            {
                foreach (JsonProperty price in e.EnumerateObject())
                {
                    entry.Prices[price.Name] = price.Value.GetUInt32();
                }
            }
            if (c.TryGetProperty("Bundle", out e))
            {
                JsonElement b;
                if (e.TryGetProperty("BundledVirtualCurrencies", out b))
                {
                    entry.BundledCurrencies = new Dictionary<string, uint>();
                    foreach (JsonProperty amount in b.EnumerateObject())
                    {
                        entry.BundledCurrencies[amount.Name] = amount.Value.GetUInt32();
                    }
                }
                if (e.TryGetProperty("BundledItems", out b))
                {
                    entry.BundledItems = Strings(e, "BundledItems");
                }
            }
            return entry;
        }

        private static void ReadPlayer(JsonElement j)
        {
            Player p = NewPlayer(Str(j, "Id"));
            p.DisplayName = Str(j, "DisplayName");
            p.AvatarUrl = Str(j, "AvatarUrl");
            p.FacebookId = Str(j, "FacebookId");
            JsonElement e;
            if (j.TryGetProperty("Currency", out e))
            {
                foreach (JsonProperty c in e.EnumerateObject())
                {
                    p.Currency[c.Name] = c.Value.GetInt32();
                }
            }
            foreach (string item in Strings(j, "Items"))
            {
                Grant(p, item);
            }
            if (j.TryGetProperty("Statistics", out e))
            {
                foreach (JsonProperty s in e.EnumerateObject())
                {
                    p.SetStatistic(s.Name, s.Value.GetInt32());
                }
            }
            if (j.TryGetProperty("PreviousStatistics", out e))
            {
                foreach (JsonProperty s in e.EnumerateObject())
                {
                    // Previous-version values go to the current version minus one. For a statistic
                    // at version 0 they are dropped, since there is no earlier version to hold
                    // them.
                    int version = StatisticVersion(s.Name) - 1;
                    if (version >= 0)
                    {
                        p.SetStatistic(s.Name, s.Value.GetInt32(), version);
                    }
                }
            }
            if (j.TryGetProperty("CollectedRewards", out e))
            {
                foreach (JsonElement id in e.EnumerateArray())
                {
                    p.CollectedRewards.Add(id.GetInt32());
                }
            }
        }

        private static string Str(JsonElement e, string name)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        private static int Int(JsonElement e, string name, int fallback = 0)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : fallback;
        }

        private static List<string> Strings(JsonElement e, string name)
        {
            JsonElement v;
            if (!e.TryGetProperty(name, out v) || v.ValueKind != JsonValueKind.Array)
            {
                return new List<string>();
            }
            return v.EnumerateArray().Select(x => x.GetString()).ToList();
        }
    }
}
