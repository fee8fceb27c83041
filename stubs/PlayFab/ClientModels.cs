// Stand-in for the PlayFab SDK (PlayFab.ClientModels: request and result models): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    // ---- Requests ----

    public class LoginWithAndroidDeviceIDRequest
    {
        /// <summary>
        /// Request classes here derive from nothing; the SDK's derive from PlayFabRequestCommon,
        /// which adds an AuthenticationContext that a call can use in place of the shared login
        /// session.
        /// </summary>
        public string TitleId;
        public bool? CreateAccount;
        public string AndroidDeviceId;
    }

    public class LoginWithFacebookRequest
    {
        public string AccessToken;
    }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class UnlinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
    }

    public class LinkIOSDeviceIDRequest
    {
        public string DeviceId;
        public bool? ForceLink;
    }

    public class UnlinkIOSDeviceIDRequest
    {
        public string DeviceId;
    }

    public class LinkFacebookAccountRequest
    {
        public string AccessToken;
    }

    public class GetAccountInfoRequest
    {
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetTitleDataRequest
    {
    }

    public class GetTitleNewsRequest
    {
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateIOSReceiptRequest
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
        public uint? Version;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class GetPlayerStatisticsRequest
    {
        public List<string> StatisticNames;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowDisplayName;
        public bool ShowStatistics;
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public int? Version;
    }

    public class GetFriendLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateAvatarUrlRequest
    {
        public string ImageUrl;
    }

    public class GetFriendsListRequest
    {
        public bool? IncludeFacebookFriends;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    // ---- Results ----

    public class EmptyResponse
    {
    }

    /// <summary>
    /// Result classes here derive from nothing, so they carry no Request or CustomData; the SDK's
    /// derive from PlayFabResultCommon, which hands back the request and the customData given to
    /// the call.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class LinkAndroidDeviceIDResult
    {
    }

    public class UnlinkAndroidDeviceIDResult
    {
    }

    public class LinkIOSDeviceIDResult
    {
    }

    public class UnlinkIOSDeviceIDResult
    {
    }

    public class LinkFacebookAccountResult
    {
    }

    public class UserFacebookInfo
    {
        public string FacebookId;
        public string FullName;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public string AvatarUrl;
        public DateTime Created;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
        public UserFacebookInfo FacebookInfo;
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }

    /// <summary>
    /// The SDK's result also has Error, a ScriptExecutionError telling why the script failed; this
    /// one has no such member, so a failed script shows only as a null FunctionResult and an
    /// Error-level entry in Logs.
    /// </summary>
    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
    }

    public class ValidateGooglePlayPurchaseResult
    {
    }

    public class ValidateIOSReceiptResult
    {
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class GetPlayerStatisticsResult
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string AvatarUrl;
        public List<StatisticModel> Statistics;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
        public DateTime? NextReset;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
        public DateTime? NextReset;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public UserFacebookInfo FacebookInfo;
        public PlayerProfileModel Profile;
    }

    public class GetFriendsListResult
    {
        public List<FriendInfo> Friends;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    public class GetTitleNewsResult
    {
        public List<TitleNewsItem> News;
    }
}
