// Stand-in for the PlayFab game server (accounts, inventory, purchases, statistics, leaderboards): not the service itself; only what this project's client calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static partial class PlayFabServer
    {
        // ---- accounts ----

        internal static LoginResult LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request)
        {
            if (string.IsNullOrEmpty(request.AndroidDeviceId))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
            }
            Player p = players.Find(x => x.AndroidDeviceIds.Contains(request.AndroidDeviceId));
            bool created = false;
            if (p == null)
            {
                if (request.CreateAccount != true)
                {
                    throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                p = NewPlayer(null);
                p.AndroidDeviceIds.Add(request.AndroidDeviceId);
                created = true;
            }
            session = p;
            // The result holds only PlayFabId and NewlyCreated. PlayFab's login result also
            // carries a session ticket and an entity token. Here the logged-in player is just the
            // static session field set on the line above.
            return new LoginResult { PlayFabId = p.Id, NewlyCreated = created };
        }

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest request)
        {
            FacebookUser fb = VerifyFacebookToken(request.AccessToken);
            Player p = players.Find(x => x.FacebookId == fb.Id);
            // This stub never creates an account on a Facebook login because it does not read the
            // request's CreateAccount flag. PlayFab creates a new account when that flag is true
            // and no player is linked to the Facebook user.
            if (p == null)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            p.FacebookToken = request.AccessToken;
            session = p;
            return new LoginResult { PlayFabId = p.Id, NewlyCreated = false };
        }

        internal static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest request)
        {
            FacebookUser fb = VerifyFacebookToken(request.AccessToken);
            if (players.Any(x => x != session && x.FacebookId == fb.Id))
            {
                throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another user is already linked to this account");
            }
            if (session.FacebookId != null && session.FacebookId != fb.Id)
            {
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another Facebook account");
            }
            session.FacebookId = fb.Id;
            session.FacebookToken = request.AccessToken;
            return new LinkFacebookAccountResult();
        }

        internal static LinkAndroidDeviceIDResult LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request)
        {
            LinkDevice(request.AndroidDeviceId, request.ForceLink == true, p => p.AndroidDeviceIds);
            return new LinkAndroidDeviceIDResult();
        }

        internal static UnlinkAndroidDeviceIDResult UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request)
        {
            UnlinkDevice(request.AndroidDeviceId, session.AndroidDeviceIds);
            return new UnlinkAndroidDeviceIDResult();
        }

        internal static LinkIOSDeviceIDResult LinkIOSDeviceID(LinkIOSDeviceIDRequest request)
        {
            LinkDevice(request.DeviceId, request.ForceLink == true, p => p.IosDeviceIds);
            return new LinkIOSDeviceIDResult();
        }

        internal static UnlinkIOSDeviceIDResult UnlinkIOSDeviceID(UnlinkIOSDeviceIDRequest request)
        {
            UnlinkDevice(request.DeviceId, session.IosDeviceIds);
            return new UnlinkIOSDeviceIDResult();
        }

        private static void LinkDevice(string deviceId, bool force, Func<Player, List<string>> devices)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Device id is required");
            }
            Player owner = players.Find(x => devices(x).Contains(deviceId));
            if (owner == session)
            {
                return;
            }
            if (owner != null)
            {
                if (!force)
                {
                    throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This device is already linked to another account");
                }
                devices(owner).Remove(deviceId);
            }
            devices(session).Add(deviceId);
        }

        private static void UnlinkDevice(string deviceId, List<string> devices)
        {
            if (deviceId == null || !devices.Remove(deviceId))
            {
                throw Fail(PlayFabErrorCode.AccountNotLinked, "This device is not linked to the account");
            }
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            Player p = session;
            return new GetAccountInfoResult
            {
                AccountInfo = new UserAccountInfo
                {
                    PlayFabId = p.Id,
                    Created = p.Created,
                    TitleInfo = new UserTitleInfo { DisplayName = p.DisplayName, AvatarUrl = p.AvatarUrl, Created = p.Created },
                    FacebookInfo = p.FacebookId == null ? null : new UserFacebookInfo { FacebookId = p.FacebookId, FullName = FacebookName(p.FacebookId) }
                }
            };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
        {
            string name = request.DisplayName;
            if (name == null || name.Length < 3 || name.Length > 25)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be between 3 and 25 characters");
            }
            session.DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        internal static EmptyResponse UpdateAvatarUrl(UpdateAvatarUrlRequest request)
        {
            session.AvatarUrl = request.ImageUrl;
            return new EmptyResponse();
        }

        internal static GetFriendsListResult GetFriendsList(GetFriendsListRequest request)
        {
            List<FriendInfo> friends = new List<FriendInfo>();
            // Only players reached through Facebook friendship are listed. PlayFab's
            // GetFriendsList also returns friends added with AddFriend and friends from other
            // linked platforms.
            if (request.IncludeFacebookFriends != false)
            {
                foreach (Player p in FacebookFriendPlayers())
                {
                    friends.Add(new FriendInfo
                    {
                        FriendPlayFabId = p.Id,
                        TitleDisplayName = p.DisplayName,
                        FacebookInfo = new UserFacebookInfo { FacebookId = p.FacebookId, FullName = FacebookName(p.FacebookId) },
                        Profile = Profile(p, request.ProfileConstraints)
                    });
                }
            }
            return new GetFriendsListResult { Friends = friends };
        }

        // ---- Facebook (the server asks Facebook about a token: the Facebook stand-in's user or a user the title file lists) ----

        private static FacebookUser VerifyFacebookToken(string token)
        {
            FacebookUser user = FindFacebookUserByToken(token);
            if (user == null)
            {
                throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
            }
            return user;
        }

        private static FacebookUser FindFacebookUserByToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            Facebook.Unity.StandInProfile sdkUser = Facebook.Unity.FB.StandIn;
            if (sdkUser != null && sdkUser.Token == token)
            {
                return new FacebookUser
                {
                    Id = sdkUser.UserId,
                    Token = token,
                    Name = sdkUser.FirstName,
                    Friends = sdkUser.Friends.Select(f => f.Id).ToList()
                };
            }
            return facebookUsers.Find(u => u.Token == token);
        }

        private static string FacebookName(string facebookId)
        {
            Facebook.Unity.StandInProfile sdkUser = Facebook.Unity.FB.StandIn;
            if (sdkUser != null && sdkUser.UserId == facebookId)
            {
                return sdkUser.FirstName;
            }
            FacebookUser user = facebookUsers.Find(u => u.Id == facebookId);
            return user == null ? null : user.Name;
        }

        /// <summary>Players whose Facebook account is a Facebook friend of the session's (friendship either way round).</summary>
        private static List<Player> FacebookFriendPlayers()
        {
            List<Player> result = new List<Player>();
            string me = session.FacebookId;
            if (me == null)
            {
                return result;
            }
            if (session.FacebookToken != null)
            {
                FacebookUser tokenUser = FindFacebookUserByToken(session.FacebookToken);
                if (tokenUser == null || tokenUser.Id != me)
                {
                    throw Fail(PlayFabErrorCode.InvalidFacebookToken, "The stored Facebook token is no longer valid");
                }
            }
            HashSet<string> ids = new HashSet<string>();
            Facebook.Unity.StandInProfile sdkUser = Facebook.Unity.FB.StandIn;
            if (sdkUser != null && sdkUser.UserId == me)
            {
                ids.UnionWith(sdkUser.Friends.Select(f => f.Id));
            }
            else if (sdkUser != null && sdkUser.Friends.Any(f => f.Id == me))
            {
                ids.Add(sdkUser.UserId);
            }
            foreach (FacebookUser u in facebookUsers)
            {
                if (u.Id == me)
                {
                    ids.UnionWith(u.Friends);
                }
                else if (u.Friends.Contains(me))
                {
                    ids.Add(u.Id);
                }
            }
            foreach (Player p in players)
            {
                if (p != session && p.FacebookId != null && ids.Contains(p.FacebookId))
                {
                    result.Add(p);
                }
            }
            return result;
        }

        // ---- title ----

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            return new GetTitleDataResult { Data = new Dictionary<string, string>(titleData) };
        }

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest request)
        {
            // This always returns up to the newest ten items and does not read the request's
            // Count. PlayFab uses Count to decide how many entries come back, with ten as its
            // default.
            return new GetTitleNewsResult
            {
                News = news.OrderByDescending(n => n.Timestamp).Take(10)
                    .Select(n => new TitleNewsItem { NewsId = n.Id, Title = n.Title, Body = n.Body, Timestamp = n.Timestamp }).ToList()
            };
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest request)
        {
            string version = request.CatalogVersion ?? primaryCatalog;
            List<CatalogEntry> items;
            if (!catalogs.TryGetValue(version, out items))
            {
                items = new List<CatalogEntry>();
            }
            return new GetCatalogItemsResult
            {
                Catalog = items.Select(i => new CatalogItem
                {
                    ItemId = i.ItemId,
                    ItemClass = i.ItemClass,
                    CatalogVersion = version,
                    DisplayName = i.DisplayName,
                    VirtualCurrencyPrices = new Dictionary<string, uint>(i.Prices),
                    Bundle = i.BundledCurrencies == null && i.BundledItems == null ? null : new CatalogItemBundleInfo
                    {
                        BundledItems = i.BundledItems == null ? null : new List<string>(i.BundledItems),
                        BundledVirtualCurrencies = i.BundledCurrencies == null ? null : new Dictionary<string, uint>(i.BundledCurrencies)
                    }
                }).ToList()
            };
        }

        // ---- inventory and currency ----

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest request)
        {
            Dictionary<string, int> balances = new Dictionary<string, int>();
            foreach (string code in startingCurrency.Keys.Concat(session.Currency.Keys))
            {
                int balance;
                session.Currency.TryGetValue(code, out balance);
                balances[code] = balance;
            }
            return new GetUserInventoryResult { Inventory = session.Inventory.Select(Copy).ToList(), VirtualCurrency = balances };
        }

        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request)
        {
            if (request.VirtualCurrency == null || !startingCurrency.ContainsKey(request.VirtualCurrency))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid virtual currency " + request.VirtualCurrency);
            }
            if (request.Amount < 0)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Amount must not be negative");
            }
            int balance = AddBalance(session, request.VirtualCurrency, request.Amount);
            return new ModifyUserVirtualCurrencyResult
            {
                PlayFabId = session.Id,
                VirtualCurrency = request.VirtualCurrency,
                BalanceChange = request.Amount,
                Balance = balance
            };
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
        {
            // This does not read the request's CatalogVersion or StoreId, and its error text names
            // the primary catalog. PlayFab uses CatalogVersion to choose the catalog and StoreId
            // to choose store prices.
            CatalogEntry entry = FindCatalogItem(null, request.ItemId);
            if (entry == null)
            {
                throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " not found in catalog " + primaryCatalog);
            }
            uint price;
            if (request.VirtualCurrency == null || !entry.Prices.TryGetValue(request.VirtualCurrency, out price))
            {
                throw Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item " + request.ItemId + " has no price in " + request.VirtualCurrency);
            }
            if (price != request.Price)
            {
                throw Fail(PlayFabErrorCode.WrongPrice, "Item " + request.ItemId + " costs " + price + " " + request.VirtualCurrency);
            }
            int balance;
            session.Currency.TryGetValue(request.VirtualCurrency, out balance);
            if (balance < price)
            {
                throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + balance + " " + request.VirtualCurrency + ", price " + price);
            }
            AddBalance(session, request.VirtualCurrency, -(int)price);
            List<ItemInstance> granted = new List<ItemInstance>();
            Grant(session, entry.ItemId, granted);
            return new PurchaseItemResult { Items = granted };
        }

        // ---- receipts ----

        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request)
        {
            string productId;
            string orderId;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(request.ReceiptJson ?? ""))
                {
                    productId = Str(doc.RootElement, "productId");
                    orderId = Str(doc.RootElement, "orderId") ?? Str(doc.RootElement, "purchaseToken");
                }
            }
            catch (JsonException)
            {
                throw Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not Google Play purchase JSON");
            }
            if (productId == null || orderId == null || request.Signature != UnityEngine.Purchasing.StandInStore.Signature(request.ReceiptJson))
            {
                throw Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is invalid or its signature does not match");
            }
            RedeemReceipt("google:" + orderId, productId);
            return new ValidateGooglePlayPurchaseResult();
        }

        /// <summary>The stand-in store issues no App Store receipts, so every one is refused.</summary>
        internal static ValidateIOSReceiptResult ValidateIOSReceipt(ValidateIOSReceiptRequest request)
        {
            throw Fail(PlayFabErrorCode.InvalidReceipt, "Receipt could not be verified");
        }

        private static void RedeemReceipt(string key, string productId)
        {
            if (usedReceipts.Contains(key))
            {
                throw Fail(PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt already used");
            }
            if (FindCatalogItem(null, productId) == null)
            {
                throw Fail(PlayFabErrorCode.ItemNotFound, "Item " + productId + " not found in catalog " + primaryCatalog);
            }
            usedReceipts.Add(key);
            Grant(session, productId);
        }

        // ---- statistics and leaderboards ----

        private static StatDef FindStat(string name)
        {
            StatDef def = statistics.Find(s => s.Name == name);
            if (def == null)
            {
                throw Fail(PlayFabErrorCode.StatisticNotFound, "Statistic " + name + " not found");
            }
            return def;
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
        {
            if (request.Statistics == null || request.Statistics.Count == 0)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Statistics are required");
            }
            foreach (StatisticUpdate u in request.Statistics)
            {
                StatDef def = statistics.Find(s => s.Name == u.StatisticName);
                if (def == null)
                {
                    if (string.IsNullOrEmpty(u.StatisticName) || (u.Version.HasValue && u.Version.Value != 0))
                    {
                        throw Fail(PlayFabErrorCode.StatisticNotFound, "Statistic " + u.StatisticName + " not found");
                    }
                    continue;
                }
                if (u.Version.HasValue && u.Version.Value > def.Version)
                {
                    throw Fail(PlayFabErrorCode.StatisticVersionInvalid, "Statistic " + def.Name + " has no version " + u.Version.Value);
                }
                if (u.Version.HasValue && u.Version.Value < def.Version)
                {
                    throw Fail(PlayFabErrorCode.StatisticVersionClosedForWrites, "Statistic " + def.Name + " version " + u.Version.Value + " is closed for writes");
                }
            }
            foreach (StatisticUpdate u in request.Statistics)
            {
                StatDef def = statistics.Find(s => s.Name == u.StatisticName);
                if (def == null)
                {
                    def = new StatDef { Name = u.StatisticName, Version = 0, Aggregation = "Last" };
                    statistics.Add(def);
                }
                int? old = session.GetStatistic(def.Name, def.Version);
                int value = u.Value;
                if (old.HasValue)
                {
                    if (def.Aggregation == "Max")
                    {
                        value = Math.Max(old.Value, u.Value);
                    }
                    else if (def.Aggregation == "Min")
                    {
                        value = Math.Min(old.Value, u.Value);
                    }
                    else if (def.Aggregation == "Sum")
                    {
                        value = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, (long)old.Value + u.Value));
                    }
                }
                if (!old.HasValue || old.Value != value)
                {
                    session.SetStatistic(def.Name, value, def.Version);
                }
            }
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest request)
        {
            IEnumerable<string> names = request.StatisticNames != null && request.StatisticNames.Count > 0
                ? request.StatisticNames
                : statistics.Select(s => s.Name);
            List<StatisticValue> values = new List<StatisticValue>();
            foreach (string name in names)
            {
                StatDef def = statistics.Find(s => s.Name == name);
                int? value = def == null ? null : session.GetStatistic(name, def.Version);
                if (value.HasValue)
                {
                    values.Add(new StatisticValue { StatisticName = name, Value = value.Value, Version = (uint)def.Version });
                }
            }
            return new GetPlayerStatisticsResult { Statistics = values };
        }

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest request)
        {
            StatDef def = FindStat(request.StatisticName);
            int version = request.Version ?? def.Version;
            if (version < 0 || version > def.Version)
            {
                throw Fail(PlayFabErrorCode.StatisticVersionInvalid, "Statistic " + def.Name + " has no version " + version);
            }
            int max = CheckCount(request.MaxResultsCount);
            if (request.StartPosition < 0)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "StartPosition must not be negative");
            }
            List<KeyValuePair<Player, int>> ranked = Ranked(def.Name, version, players);
            return new GetLeaderboardResult
            {
                Leaderboard = Entries(ranked, request.StartPosition, max, request.ProfileConstraints),
                Version = version,
                NextReset = ResetOf(def)
            };
        }

        internal static GetLeaderboardResult GetFriendLeaderboard(GetFriendLeaderboardRequest request)
        {
            StatDef def = FindStat(request.StatisticName);
            if (request.StartPosition < 0)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "StartPosition must not be negative");
            }
            List<Player> among = FacebookFriendPlayers();
            among.Add(session);
            List<KeyValuePair<Player, int>> ranked = Ranked(def.Name, def.Version, among);
            return new GetLeaderboardResult
            {
                Leaderboard = Entries(ranked, request.StartPosition, 10, request.ProfileConstraints),
                Version = def.Version,
                NextReset = ResetOf(def)
            };
        }

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request)
        {
            StatDef def = FindStat(request.StatisticName);
            int max = CheckCount(request.MaxResultsCount);
            List<KeyValuePair<Player, int>> ranked = Ranked(def.Name, def.Version, players);
            // The window is always centred on the session player at the current version. PlayFab's
            // request can name another player by PlayFabId and can ask for an older statistic
            // Version, but this stub reads neither.
            int index = ranked.FindIndex(e => e.Key == session);
            if (index < 0)
            {
                // A player without a value is listed after everybody else, with 0.
                ranked.Add(new KeyValuePair<Player, int>(session, 0));
                index = ranked.Count - 1;
            }
            int start = Math.Max(0, Math.Min(index - (max - 1) / 2, ranked.Count - max));
            return new GetLeaderboardAroundPlayerResult
            {
                Leaderboard = Entries(ranked, start, max, request.ProfileConstraints),
                Version = def.Version,
                NextReset = ResetOf(def)
            };
        }

        private static int CheckCount(int? count)
        {
            int max = count ?? 10;
            if (max < 0 || max > 100)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "MaxResultsCount must be between 0 and 100");
            }
            return max;
        }

        private static DateTime? ResetOf(StatDef def)
        {
            return def.Daily ? def.NextReset : (DateTime?)null;
        }

        /// <summary>Players with a value at that version, best (highest) first; ties: the earlier value first.</summary>
        private static List<KeyValuePair<Player, int>> Ranked(string stat, int version, IEnumerable<Player> among)
        {
            List<KeyValuePair<Player, StatEntry>> found = new List<KeyValuePair<Player, StatEntry>>();
            foreach (Player p in among)
            {
                Dictionary<int, StatEntry> versions;
                StatEntry entry;
                if (p.Stats.TryGetValue(stat, out versions) && versions.TryGetValue(version, out entry))
                {
                    found.Add(new KeyValuePair<Player, StatEntry>(p, entry));
                }
            }
            return found.OrderByDescending(e => e.Value.Value).ThenBy(e => e.Value.Order)
                .Select(e => new KeyValuePair<Player, int>(e.Key, e.Value.Value)).ToList();
        }

        private static List<PlayerLeaderboardEntry> Entries(List<KeyValuePair<Player, int>> ranked, int start, int max, PlayerProfileViewConstraints constraints)
        {
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            for (int i = start; i < ranked.Count && i < start + max; i++)
            {
                Player p = ranked[i].Key;
                entries.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = p.Id,
                    DisplayName = p.DisplayName,
                    Position = i,
                    StatValue = ranked[i].Value,
                    Profile = Profile(p, constraints)
                });
            }
            return entries;
        }

        private static PlayerProfileModel Profile(Player p, PlayerProfileViewConstraints c)
        {
            PlayerProfileModel profile = new PlayerProfileModel { PlayerId = p.Id };
            if (c == null || c.ShowDisplayName)
            {
                profile.DisplayName = p.DisplayName;
            }
            if (c != null && c.ShowAvatarUrl)
            {
                profile.AvatarUrl = p.AvatarUrl;
            }
            if (c != null && c.ShowStatistics)
            {
                profile.Statistics = new List<StatisticModel>();
                foreach (StatDef def in statistics)
                {
                    int? value = p.GetStatistic(def.Name, def.Version);
                    if (value.HasValue)
                    {
                        profile.Statistics.Add(new StatisticModel { Name = def.Name, Value = value.Value, Version = def.Version });
                    }
                }
            }
            return profile;
        }
    }
}
