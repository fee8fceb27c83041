/*
 * Connects the game to the PlayFab client API as one persistent object. Once local storage has
 * loaded, it logs in with the device identifier and then sends requests for inventory, title data,
 * account info, friends, catalog, player rewards and explore state. Other methods grant currency,
 * buy and validate purchases, read and post leaderboards, link Facebook and run cloud-script
 * gifts. Every call is asynchronous: each success callback copies its results into public fields
 * or into Storage.st.pd and then raises a static event, so screens subscribe to events instead of
 * reading return values. On an HTTP 400, most error callbacks clear logged_in, which makes
 * AddCurrency bank earnings offline until the next login sends them.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System;
using MiniJSON;
using GameAnalyticsSDK;

public class PlayFabController : MonoBehaviour
{

	#region Global Variables
	/// <summary>
	/// The live instance, set by the first Awake. LoginWithDeviceID and AddCurrency route through
	/// it, so results always land on this persistent object even when another copy is called.
	/// </summary>
	public static PlayFabController playfab_control;

	[Header("Playfab Data")]
	public string playfab_id;

	/// <summary>
	/// Starts true. GetPublicTitleData only ever clears it, and only when the showStore title value
	/// is exactly the lowercase string false.
	/// </summary>
	public bool show_store=true;

    /// <summary>
    /// Set true by a successful device login. Most error callbacks set it false on HTTP 400.
    /// AddCurrency reads it to choose between sending currency to the server and adding it to the
    /// offline counters in local storage.
    /// </summary>
    public bool logged_in;
    /// <summary>
    /// Raised only when the showRateBox title value is exactly true. Nothing in this class clears
    /// it.
    /// </summary>
    public bool show_rate_box;

	public string display_name;
	public string fb_id=string.Empty;
	public string avatar_url=string.Empty;

	/// <summary>
	/// Set at the start of INIT_Build, so a second successful device login on the same instance
	/// does not repeat the startup requests.
	/// </summary>
	public bool pf_built;
	public bool got_account_info;
	public string user;
	public string uuid;
	public static event PlayFabAction PlayFab_Inv;
	public static event PlayFabAction PlayFabStore;
	public static event PlayFabAction PlayFabNews;
	public static event PlayFabAction PlayFabTitleData;
	public static event PlayFabAction GetPlayerRewards;
	public static event PlayFabAction GotAccountInfo;
	public static event PlayFabFriendsList gotFriendsList;
	public static event PlayFabAction PlayFabCurrencyUpdate;
    /// <summary>
    /// Changes how inventory is reconciled. When true, INIT_Inventory raises the server balance to
    /// match any higher local balance. CheckUserInv then re-grants locally owned items through
    /// VendorIDDebacle instead of comparing cosmetics with the server list.
    /// </summary>
    public bool vendoridfix;
    public bool aDWatchable;

	[Header("Daily Ads")]
	public string currentAdStreak=string.Empty;

    /// <summary>
    /// Holds the raw playerRewards title value, which is stored and logged. The usable reward list
    /// comes from CheckPlayerRewards instead.
    /// </summary>
    public string pRewards = string.Empty;
    [Header("Player Rewards")]
    public List<PlayerReward> p_rewards_list;



	[Header("Leaderboards")]
	public bool refresh_friends_leaderboard;
    /// <summary>
    /// Set by the around-player reads on Facebook errors. LoginWithFacebook answers it with
    /// GetAroundLeaderboard and then clears it.
    /// </summary>
    public bool refresh_friends_around_leaderboard;

    [Header("Explore Variabled")]
	public bool has_explore_data;
	public int streak_number;
	/// <summary>
	/// Stored in seconds. Both explore methods divide the server's millisecond TimeRemaining by
	/// 1000 with integer division, so 90500 becomes 90.
	/// </summary>
	public long seconds_left;
	public static event PlayFabAction checkExploreVars;
	public static event PlayFabExploreReward collectExploreReward;


	[Header("Challenge")]
	public DateTime challenge_reset_time;
	/// <summary>
	/// Equals the stat value of the entry at position 0 divided by -10000, so a stored value of
	/// -123450 becomes 12.345.
	/// </summary>
	public float best_challenge_time;
	public bool showChallenge;
	/// <summary>
	/// Holds the raw ChallengeBoard statistic from GetCircuitStatistic, without the -10000 scaling
	/// used for best_challenge_time.
	/// </summary>
	public float currentCircuitTime;
	public static event PlayFabAction PlayFabChallengeLeaderboard;
	public static event PlayFabAction PlayFabYesterdaysChallengeLeaderboard;
	public static event PlayFabAction PlayFabFriendChallengeLeaderboard;
	public static event PlayFabAction PlayFabAroundLeaderboard;
	[Header("Challenge Leaderboards")]
	public List<PlayerLeaderboardEntry> challenge_leaderboard;
	public List<PlayerLeaderboardEntry> yesterdays_challenge_leaderboard;
	public List<PlayerLeaderboardEntry> friends_leaderboard;
    public List<PlayerLeaderboardEntry> around_leaderboard;


    [Header("Endless")]
	public DateTime endless_reset_time;
	/// <summary>
	/// Written by both GetTopTenEndless and GetAllTimeEndless. It holds the top value from
	/// whichever of those responses arrived last.
	/// </summary>
	public int best_endless_distance;
	public bool showEndless;
	/// <summary>
	/// Highest score this session that PostEndlessScore sent to the daily endless board.
	/// </summary>
	public int best_daily;
	public static event PlayFabAction PlayFabEndlessLeaderboard;
	public static event PlayFabAction PlayFabEndlessLeaderboardAllTime;
	public static event PlayFabAction PlayFabYesterdaysEndlessLeaderboard;
	public static event PlayFabAction PlayFabFriendEndlessLeaderboard;
	public static event PlayFabAction PlayFabAroundEndlessLeaderboard;
	[Header("Endless Leaderboards")]
	public List<PlayerLeaderboardEntry> endless_leaderboard;
	public List<PlayerLeaderboardEntry> endless_leaderboard_all_time;
	public List<PlayerLeaderboardEntry> endless_yesterdays_leaderboard;
	public List<PlayerLeaderboardEntry> endless_friends_leaderboard;
	public List<PlayerLeaderboardEntry> endless_around_leaderboard;


	[Header("Random Data")]
	public bool playfabAdItem;
	public bool playfabDoubleItem;
	/// <summary>
	/// Holds the inventory list from the most recent INIT_Inventory or GetUserInventory response.
	/// </summary>
	public List<ItemInstance> playerItems;
	/// <summary>
	/// Current ChallengeBoard statistic version, set only from title data here. PostChallengeScore
	/// writes at this version, and GetYesterdaysTopTenChallenge reads version minus one.
	/// </summary>
	public int leaderboardVersion;
	/// <summary>
	/// Current EndlessBoard version from title data. Daily endless posts write at it, and the
	/// yesterday read uses it minus one.
	/// </summary>
	public int endlessLBVersion;
	/// <summary>
	/// Built as CH followed by the challengeSceneName title value, so a value of 12 gives CH12.
	/// </summary>
	public string current_challenge_scene_name;
	/// <summary>
	/// Set at the end of CheckUserInv, after owned items have been applied to local storage.
	/// </summary>
	public bool inventoryChecked;

	/// <summary>
	/// ToString of these names is sent as the PlayFab virtual-currency code. The same strings index
	/// the VirtualCurrency dictionary in inventory results, so the names must match the server
	/// codes.
	/// </summary>
	public enum VCURRENCY{CR,GE};
	/// <summary>
	/// These names reach GameAnalytics as the item-type string through Enum.GetName.
	/// </summary>
	public enum GA_EVENT_ITEMTYPE{adWatch,rmPurchase,trackReward,cosmeticPurchase,dailyGift}
	public GA_EVENT_ITEMTYPE addCurrType;
	public VCURRENCY virCurType;

	/// <summary>
	/// Raw versionNumber title value, kept as text.
	/// </summary>
	public string playfab_version_number;
	/// <summary>
	/// Replaced by GetFriendsList. The request also includes Facebook friends.
	/// </summary>
	public List<FriendInfo> friends_list;

	[Header("News")]
	public string news_body;
	public string news_title;
	public bool news_seen;
	#endregion Global Variables

	/// <summary>
	/// Listeners get a status string: Connected! after a device login succeeds, or No Connection!
	/// after it fails.
	/// </summary>
	public delegate void PlayFabLoginAction(string s);
	public static event PlayFabLoginAction PlayFabLogin;

	public static event PlayFabAction newPlayFabLogin;
	public static event PlayFabAction linkedFacebook;
	public static event PlayFabAction failedFacebookLink;
	public static event PlayFabAction setNewDisplayName;
	public static event PlayFabAction failedNewDisplayName;
	public static event PlayFabAction facebookLoginFailed;
	public static event PlayFabAction linkedDeviceID;
    public static event PlayFabAction FBAccountClaimed;

	/// <summary>
	/// Listeners get the text to show the player, such as Successful Purchase!, Purchase failed! or
	/// No connection!.
	/// </summary>
	public delegate void PlayFabPurchaseAction(string s);
	public static event PlayFabPurchaseAction PlayFabVCPurchase;
	public static event PlayFabPurchaseAction PlayFabRMPurchase;

	/// <summary>
	/// Parameterless signature shared by most of the static events above. Each raise site checks
	/// the event for null before invoking it.
	/// </summary>
	public delegate void PlayFabAction();

	public static event PlayFabGiftUpdate DailyGiftData;
	public static event PlayFabAdUpdate DailyAdData;

	public delegate void PlayFabGiftAction(string i);
	public static event PlayFabGiftAction DailyGiftCollected;
	/// <summary>
	/// The bool says whether the daily gift can be collected now. The string is the current login
	/// streak.
	/// </summary>
	public delegate void PlayFabGiftUpdate(bool b, string s);
	/// <summary>
	/// The bool says whether an ad can be watched now. The string is the current watch streak.
	/// </summary>
	public delegate void PlayFabAdUpdate(bool b, string s);

	public static event PlayFabAction PlayerRewardCollected;
	public static event PlayFabAction PlayerRewardFailed;
	public delegate void PlayFabGiveReward(int id);
	public static event PlayFabSquadReward SquadRewardCollected;
	/// <summary>
	/// FreeVirtual passes true when its purchase succeeds and false on any error.
	/// </summary>
	public delegate void PlayFabSquadReward(bool success);
	/// <summary>
	/// Credits first, then gems, as CollectExplore reads them from the Rewards object.
	/// </summary>
	public delegate void PlayFabExploreReward(int credits, int gems);
	/// <summary>
	/// GetFriendsList raises this with true after replacing friends_list.
	/// </summary>
	public delegate void PlayFabFriendsList(bool refresh);

    #region Awake, destroy
    /// <summary>
    /// Keeps a single persistent instance across scene loads; a later copy destroys its own
    /// GameObject. Each copy still subscribes to Storage.storageLoaded. Destroying a copy disables
    /// it, and OnDisable then removes its handler, so only the surviving instance logs in once
    /// storage loads.
    /// </summary>
    void Awake()
	{
		if (playfab_control == null)
		{
			DontDestroyOnLoad(gameObject);
			playfab_control = this;
		}
		else if (playfab_control != this)
		{
			Destroy(gameObject);
		}

		Storage.storageLoaded += INIT_PlayFab;
	}

	/// <summary>
	/// Unsubscribing here matters because the event is static and would otherwise keep calling a
	/// disabled or destroyed object.
	/// </summary>
	private void OnDisable()
	{
		Storage.storageLoaded -= INIT_PlayFab;
	}
	#endregion Awake, destroy

	/// <summary>
	/// Logs in with createAccount false. An unknown device then fails with AccountNotFound and
	/// raises newPlayFabLogin, so listeners can decide whether to create an account.
	/// </summary>
	public void INIT_PlayFab()
	{
		LoginWithDeviceID(false);
	}


	#region Build
	/// <summary>
	/// Routes through the stored instance, so the callbacks update the persistent object's fields.
	/// </summary>
	public void LoginWithDeviceID(bool createAccount)
	{
		playfab_control.LoginAndroidDeviceID(createAccount);
	}
	#region Device Login
	public void LoginAndroidDeviceID(bool createAccount)
	{
		// PlayFabSettings must hold the title id before the first client call. The request then
		// copies it.
		PlayFabSettings.TitleId = "YOUR_TITLE_ID";
		print("Android--------Attempting to login with Device ID---------Android");
		var request = new LoginWithAndroidDeviceIDRequest
		{
			TitleId = PlayFabSettings.TitleId,
			CreateAccount = createAccount,
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
        };
		PlayFabClientAPI.LoginWithAndroidDeviceID(request, result =>
		{
			// Keeps the id of the signed-in player. PlayFabLogin fires before logged_in is set, so
			// listeners see the old logged_in value.
			playfab_id = result.PlayFabId;
			if (result.NewlyCreated)
			{
				print("Created new PlayFab account and logged in");
			}
			else
			{
				print("Logged in to PlayFab");
			}
			if (PlayFabLogin != null)
			{
				PlayFabLogin("Connected!");
			}
			logged_in = true;
			// Only the first successful login on this instance runs INIT_Build. Later logins
			// update the id and status only.
			if (!pf_built)
			{
				INIT_Build();
			}
			else
			{
				print("playfab has already run INIT...");
			}
		}
		, error =>
		{
			print("Error logging in player with Device ID:");
			print(error.ErrorMessage);
			if (PlayFabLogin != null)
			{
				PlayFabLogin("No Connection!");
			}
			print(error.Error);
			// Only a missing account raises newPlayFabLogin. Any other failure just reports No
			// Connection! through PlayFabLogin.
			if (error.Error == PlayFabErrorCode.AccountNotFound)
			{
				if (newPlayFabLogin != null)
				{
					newPlayFabLogin();
				}
			}
		},null,null);

	}

	public void LinkDeviceID()
	{
		LinkAndroidDeviceID();
	}

    public void UnlinkDeviceID()
	{
		UnlinkAndroidDeviceID();
	}

	/// <summary>
	/// ForceLink moves this device id onto the current account even if another account already
	/// holds it. On success the inventory is reloaded, because the account may own different items,
	/// and then linkedDeviceID fires.
	/// </summary>
	private void LinkAndroidDeviceID()
	{
		print("Android--------Attempting to link with Device ID---------Android");
		var request = new LinkAndroidDeviceIDRequest
		{
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
			ForceLink = true
		};
		PlayFabClientAPI.LinkAndroidDeviceID(request, result =>
		{
			print("Successfully linked Android Device ID");
			INIT_Inventory();
			if (linkedDeviceID != null)
			{
				linkedDeviceID();
			}
		}
		, error =>
		{
			print("Error linking Device ID:");
			print(error.ErrorMessage);
			print(error.Error);
		}
		);
	}

	/// <summary>
	/// Removes the device-id link from the current account. It only logs the outcome and raises no
	/// event.
	/// </summary>
	private void UnlinkAndroidDeviceID()
	{
		print("Android--------Attempting to UNLINK Device ID---------Android");
		var request = new UnlinkAndroidDeviceIDRequest
		{
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
		};
		PlayFabClientAPI.UnlinkAndroidDeviceID(request, result =>
		{
			print("Successfully UNLINKED Android Device ID");
		}
		, error =>
		{
			print("Error unlinking Device ID:");
			print(error.ErrorMessage);
			print(error.Error);
		}
		);
	}

	/// <summary>
	/// Same flow as LinkAndroidDeviceID, but sends the uuid field as the device id. uuid must be
	/// set before this runs.
	/// </summary>
	private void LinkiOSDeviceID()
	{
		print("iOS--------Attempting to link with Device ID---------iOS");

		var request = new LinkIOSDeviceIDRequest
		{
			DeviceId = uuid.ToString(),
			ForceLink = true
		};

		PlayFabClientAPI.LinkIOSDeviceID(request, result =>
		{
			print("Successfully linked Android Device ID");
			INIT_Inventory();
			if (linkedDeviceID != null)
			{
				linkedDeviceID();
			}
		}
		, error =>
		{
			print("Error linking Device ID:");
			print(error.ErrorMessage);
			print(error.Error);
		}
		);
	}

	/// <summary>
	/// Unlinks the device id taken from uuid and logs the result. No event is raised.
	/// </summary>
	private void UnlinkiOSDeviceID()
	{
		print("iOS--------Attempting to UNLINK Device ID---------iOS");

		var request = new UnlinkIOSDeviceIDRequest
		{
			DeviceId = uuid.ToString()
		};

		PlayFabClientAPI.UnlinkIOSDeviceID(request, result =>
		{
			print("Successfully UNLINKED Android Device ID");
		}
		, error =>
		{
			print("Error unlinking Device ID:");
			print(error.ErrorMessage);
			print(error.Error);
		}
		);
	}

	#endregion Device Login


	/// <summary>
	/// pf_built is set before any request goes out. The requests run concurrently and their
	/// callbacks can arrive in any order, so listeners must not expect title data, inventory or
	/// catalog first. AddCurrency(0) sends whatever CR and GE were banked offline while logged out.
	/// </summary>
	private void INIT_Build()
	{
		pf_built = true;
		INIT_Inventory();
		GetPublicTitleData();
		GetAccountInfo();
		GetFriendsList();
		UpdateLocalCatalog();
		CheckPlayerRewards();
        CheckExplore();
        AddCurrency(0);
	}

	public void GetAccountInfo()
	{
		var request = new GetAccountInfoRequest();
		// Each field is copied only when the server returns it, so earlier values survive for
		// accounts without a Facebook link, display name or avatar. got_account_info is set before
		// GotAccountInfo fires.
		PlayFabClientAPI.GetAccountInfo(request, result =>
		{
			print("Got Account info");
            if (result.AccountInfo.FacebookInfo != null)
            {
                fb_id = result.AccountInfo.FacebookInfo.FacebookId;
            }
            if (result.AccountInfo.TitleInfo.DisplayName != null)
            {
                display_name =result.AccountInfo.TitleInfo.DisplayName;
            }
            if (result.AccountInfo.TitleInfo.AvatarUrl != null)
            {
                avatar_url = result.AccountInfo.TitleInfo.AvatarUrl;
            }
            got_account_info = true;
			if (GotAccountInfo != null)
			{
				GotAccountInfo();
			}
		}
		, error =>
	   {
		   print("ERROR getting Account info...");
           // Only an HTTP 400 clears logged_in. Other failures leave the login state as it was.
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Startup inventory load. Without vendoridfix, the server balances go straight to local
	/// storage. With it, the local balance acts as a floor and any surplus is added to the server:
	/// local CR 500 against server CR 300 sends an add of 200. Both CR and GE must be in the
	/// result, since the dictionary indexer throws on a missing key.
	/// </summary>
	public void INIT_Inventory()
	{
		var request = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(request, result =>
		{
			print("Got User Inventory...");
			playerItems = result.Inventory;
            if (!vendoridfix)
            {
                Storage.st.pd.ResolveCurrencyAfterPurchase(result.VirtualCurrency["CR"], result.VirtualCurrency["GE"]);
            }
            else
            {
                if (Storage.st.pd.currency > result.VirtualCurrency["CR"])
                {
                    UpdateServerCurrency(PlayFabController.VCURRENCY.CR, Storage.st.pd.currency - result.VirtualCurrency["CR"]);
                }
                if (Storage.st.pd.gems > result.VirtualCurrency["GE"])
                {
                    UpdateServerCurrency(PlayFabController.VCURRENCY.GE, Storage.st.pd.gems - result.VirtualCurrency["GE"]);
                }
            }
			// Runs after currency handling, so ownership flags are already set when PlayFab_Inv
			// listeners run.
			CheckUserInv(playerItems);
			if (PlayFab_Inv != null)
			{
				PlayFab_Inv();
			}
        }
		, error =>
	   {
		   print("ERROR getting User Inventory...");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Walks the items once. The disable-ads and double-coins product ids set both the local and
	/// the PlayFab ownership flags, and any other item of class cosmeticItem is collected for
	/// comparison. The branches are exclusive, so an item matching a product id is never also
	/// counted as a cosmetic.
	/// </summary>
	public void CheckUserInv(List<ItemInstance> itemi)
	{
		List<string> carray = new List<string>();
		foreach (ItemInstance inv_item in itemi)
		{
			if (inv_item.ItemId == UnityIAPManager.unityiap_manager.disable_adsID)
			{
				Storage.st.pd.adsIAP = true;
				playfabAdItem = true;
			}
			else if (inv_item.ItemId == UnityIAPManager.unityiap_manager.doubleCoins)
			{
				Storage.st.pd.twocreditsIAP = true;
				playfabDoubleItem = true;
			}
			else if (inv_item.ItemClass == "cosmeticItem")
			{
				carray.Add(inv_item.ItemId);
			}
		}
		// Without vendoridfix, local cosmetics are compared with the server list. With it, locally
		// owned items are re-granted on the server instead.
		if (!vendoridfix)
		{
			Storage.st.pd.CompareCosmeticItems(carray);
		}
		else
		{
			VendorIDDebacle();
		}
		inventoryChecked = true;
	}

	/// <summary>
	/// Applies each known title-data key and ignores the rest. Numbers are parsed with Convert, so
	/// a malformed value throws inside the callback and the remaining keys are skipped. Boolean
	/// keys compare against exact lowercase strings. PlayFabTitleData fires after the loop, so
	/// listeners see every value together.
	/// </summary>
	public void GetPublicTitleData()
	{
		var request = new GetTitleDataRequest();
		PlayFabClientAPI.GetTitleData(request, result =>
		{
			print("Got titleData...");
			foreach (var pair in result.Data)
			{
                if (pair.Key == "advertisements")
                {
					string json_d = (string)pair.Value;
                    Storage.st.pd.UpdateAdTime(json_d);
                }
                else if (pair.Key == "rewardPerSec")
				{
					double rps_d = Convert.ToDouble(pair.Value);
					Storage.st.pd.vc_rewardPerSec = (float)rps_d;
				}
				else if (pair.Key == "rewardBonus")
				{
					int rb_i = Convert.ToInt32(pair.Value);
					Storage.st.pd.vc_firstTimeReward = rb_i;
				}
				else if (pair.Key == "rewardAd")
				{
					int ra_i = Convert.ToInt32(pair.Value);
					Storage.st.pd.vc_adReward = ra_i;
				}
				else if (pair.Key == "maxSecondsRewarded")
				{
					int ms_i = Convert.ToInt32(pair.Value);
					Storage.st.pd.vc_maxSecondsRewarded = ms_i;
				}
				else if (pair.Key == "creditBoostWait")
				{
					float cb_f = (float)Convert.ToDouble(pair.Value);
					Controller.c.CREDIT_BOOST_WAIT = cb_f;
				}
				else if (pair.Key == "showStore")
				{
					if (pair.Value == "false")
					{
						show_store = false;
					}
				}
				else if (pair.Key == "leaderboardVersion")
				{
					// Title data is the only place here that sets the leaderboard versions. Score
					// posts call GetPublicTitleData again to pick up a new version after a
					// rollover.
					leaderboardVersion = Convert.ToInt32(pair.Value);
				}
				else if (pair.Key == "endlessLBVersion")
				{
					endlessLBVersion = Convert.ToInt32(pair.Value);
				}
				else if (pair.Key == "challengeSceneName")
				{
					current_challenge_scene_name = "CH" + pair.Value;
				}
				else if (pair.Key == "showChallenge")
				{
					if (pair.Value == "true")
					{
						showChallenge = true;
					}
				}
				else if (pair.Key == "playerRewards")
				{
					pRewards = pair.Value;
					print(pRewards);
				}
				else if (pair.Key == "versionNumber")
				{
					playfab_version_number = pair.Value;
				}
                else if(pair.Key == "showRateBox")
                {
                    if (pair.Value=="true")
                    {
                        show_rate_box = true;
                    }
                }
			}
			if (PlayFabTitleData != null)
			{
				PlayFabTitleData();
			}
		}
		, error =>
	   {
		   print("Got error getting titleData:");
		   print(error.ErrorMessage);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Used to resync after the server has changed the inventory. Unlike INIT_Inventory, it always
	/// hands the server balances to local storage and raises PlayFabCurrencyUpdate instead of
	/// PlayFab_Inv. Purchases, rewards and gifts call it.
	/// </summary>
	public void GetUserInventory()
	{
		var request = new GetUserInventoryRequest();
		PlayFabClientAPI.GetUserInventory(request, result =>
		{
			playerItems = result.Inventory;
			CheckUserInv(playerItems);
            Storage.st.pd.ResolveCurrencyAfterPurchase(result.VirtualCurrency["CR"], result.VirtualCurrency["GE"]);
			print("Got user inventory and set local currency");
			if (PlayFabCurrencyUpdate != null)
			{
				PlayFabCurrencyUpdate();
			}
		}
		, error =>
	   {
		   print("Error - Could not update user inventory");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Sends the new amount and the banked offline amount in one request: amount 10 with 30 offline
	/// sends 40. On success, local storage resolves to the returned balance. On failure, it is told
	/// the add failed with the original amount. The analytics event records only amount, without
	/// the offline part.
	/// </summary>
	public void AddCurrencyTrackComplete(VCURRENCY c_type, int amount, int offlineCurrency, GA_EVENT_ITEMTYPE i_type, string i_id)
	{
		int addCurrAmount = amount + offlineCurrency;
		var request = new AddUserVirtualCurrencyRequest
		{
			VirtualCurrency = c_type.ToString(),
			Amount = addCurrAmount
		};
		PlayFabClientAPI.AddUserVirtualCurrency(request, result =>
		{
			Debug.Log("Success - Added " + addCurrAmount + c_type.ToString() + " to users inventory");
			Debug.Log("Balance returned is: " + result.Balance);
			Storage.st.pd.ResolveCurrency(true, c_type, result.Balance);
			if (PlayFabCurrencyUpdate != null)
			{
				PlayFabCurrencyUpdate();
			}
			GameAnalyticsController.ga_control.ResourceEvent(GAResourceFlowType.Source, c_type.ToString(), amount, System.Enum.GetName(typeof(GA_EVENT_ITEMTYPE), i_type), i_id);
		}
		, error =>
	   {
		   // Listeners are told on failure too, so the currency display can refresh either way.
		   if (PlayFabCurrencyUpdate != null)
		   {
			   PlayFabCurrencyUpdate();
		   }
		   Storage.st.pd.ResolveCurrency(false, c_type, amount);
		   Debug.Log("Error - failed adding CR to users inventory");
		   Debug.Log(error.ErrorDetails + error.ErrorMessage);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Same request and local resolution as AddCurrencyTrackComplete, without the analytics event.
	/// AddCurrency(int) uses it to send offline balances at startup.
	/// </summary>
	public void AddCurrencyStartUp(VCURRENCY cur_type, int amount, int offlineCurrency)
	{
		int addCurrAmount = amount + offlineCurrency;
		var request = new AddUserVirtualCurrencyRequest
		{
			VirtualCurrency = cur_type.ToString(),
			Amount = addCurrAmount
		};
		PlayFabClientAPI.AddUserVirtualCurrency(request, result =>
		{
			Debug.Log("Success - Added " + addCurrAmount + cur_type.ToString() + " to users inventory");
			Debug.Log("Balance returned is: " + result.Balance);
            Storage.st.pd.ResolveCurrency(true, cur_type, result.Balance);
            if (PlayFabCurrencyUpdate != null)
			{
				PlayFabCurrencyUpdate();
			}
		}
		, error =>
	   {
		   if (PlayFabCurrencyUpdate != null)
		   {
			   PlayFabCurrencyUpdate();
		   }
		   Storage.st.pd.ResolveCurrency(false, cur_type, amount);
		   Debug.Log("Error - failed adding " + cur_type.ToString() + " to users inventory");
		   Debug.Log(error.ErrorDetails + error.ErrorMessage);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

    /// <summary>
    /// Fetches the Cannon catalog version into VirtualCurrencyStore.vcs.Catalog and raises
    /// PlayFabStore, so store screens build from the same catalog.
    /// </summary>
    public void UpdateLocalCatalog()
	{
		string catVersion = "Cannon";
		var request = new GetCatalogItemsRequest { CatalogVersion = catVersion };
		PlayFabClientAPI.GetCatalogItems(request, result =>
		{
			VirtualCurrencyStore.vcs.Catalog = result.Catalog;
			if (PlayFabStore != null)
			{
				PlayFabStore();
			}
			else
			{
				print("playfabstore event null");
			}
		}
		, error =>
	   {
		   print("Error getting '" + catVersion + "' catalog");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	#region Catalog Items (Get)
	/// <summary>
	/// Keeps only cosmeticItem entries from the Cannon catalog. The list is created and returned at
	/// once, and the response callback appends the matches when the reply arrives.
	/// </summary>
	public List<CatalogItem> GetVCCatalog()
	{
		List<CatalogItem> vc_catalog = new List<CatalogItem>();
		string catVersion = "Cannon";
		var request = new GetCatalogItemsRequest { CatalogVersion = catVersion };
		PlayFabClientAPI.GetCatalogItems(request, result =>
		{
			foreach (CatalogItem c in result.Catalog)
			{
				if (c.ItemClass == "cosmeticItem")
				{
					vc_catalog.Add(c);
				}
			}
		}
		, error =>
	   {
		   print("Error getting '" + catVersion + "' catalog");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
		return vc_catalog;
	}

	/// <summary>
	/// Same shape as GetVCCatalog, but keeps entries of class creditsBundle, doubleBundle or
	/// gemsBundle.
	/// </summary>
	public List<CatalogItem> GetRMCatalog()
	{
		List<CatalogItem> rm_catalog = new List<CatalogItem>();
		string catVersion = "Cannon";
		var request = new GetCatalogItemsRequest { CatalogVersion = catVersion };
		PlayFabClientAPI.GetCatalogItems(request, result =>
		{
			foreach (CatalogItem c in result.Catalog)
			{
				if (c.ItemClass == "creditsBundle" || c.ItemClass == "doubleBundle" || c.ItemClass == "gemsBundle" )
				{
					rm_catalog.Add(c);
				}
			}
		}
		, error =>
	   {
		   print("Error getting '" + catVersion + "' catalog");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
		return rm_catalog;
	}
	#endregion Catalog Items (Get)

	#region Purchase
	/// <summary>
	/// The server purchase runs first. Only on success are the cosmetic items marked owned and
	/// equipped and the price deducted locally, so local currency never moves for a rejected
	/// purchase. The analytics sink event follows the purchase message.
	/// </summary>
	public void PurchaseWithVirtual(VCURRENCY cur_type, string item_id, int price, GA_EVENT_ITEMTYPE i_type)
	{
		var request = new PurchaseItemRequest
		{
			ItemId = item_id,
			VirtualCurrency = cur_type.ToString(),
			Price = price
		};
		PlayFabClientAPI.PurchaseItem(request, result =>
		{
			for (int i = 0; i < result.Items.Count; i++)
			{
				if (result.Items[i].ItemClass == "cosmeticItem")
				{
					Storage.st.pd.SetCosOwnedEquipped(result.Items[i].ItemId);
					print("Succesful purchase of " + result.Items[i].ItemId + " for " + price + cur_type.ToString());
				}
			}

            Storage.st.pd.PayForItemLocal(cur_type, price);
			if (PlayFabVCPurchase != null)
			{
				print("PlayFabVCPurchase");
				PlayFabVCPurchase("Successful Purchase!");
			}
			float amount = (float)price;
			GameAnalyticsController.ga_control.ResourceEvent(GAResourceFlowType.Sink, cur_type.ToString(), amount, System.Enum.GetName(typeof(GA_EVENT_ITEMTYPE), i_type), item_id);
		}
		, error =>
	   {
		   string failureMessage = "Purchase failed!";
           // An HTTP 400 clears logged_in and changes the message shown to the player to No
           // connection!.
           if (error.HttpCode == 400)
           {
               logged_in = false;
               failureMessage = "No connection!";
           }
           if (PlayFabVCPurchase != null)
		   {
               PlayFabVCPurchase(failureMessage);
        }
        print(error.ErrorDetails);
		   print("ERROR purchasing item with virtual currency");
		   print(error.ErrorDetails + error.ErrorMessage);
		}
		);
	}

	/// <summary>
	/// Sends the same purchase request as PurchaseWithVirtual, at the price the caller passes. It
	/// does not deduct currency locally or send analytics, and reports the outcome only through
	/// SquadRewardCollected.
	/// </summary>
	public void FreeVirtual(VCURRENCY cur_type, string item_id, int price)
	{
		var request = new PurchaseItemRequest
		{
			ItemId = item_id,
			VirtualCurrency = cur_type.ToString(),
			Price = price
		};
		PlayFabClientAPI.PurchaseItem(request, result =>
		{
			for (int i = 0; i < result.Items.Count; i++)
			{
				if (result.Items[i].ItemClass == "cosmeticItem")
				{
					Storage.st.pd.SetCosOwnedEquipped(result.Items[i].ItemId);
					print("Free gift of " + result.Items[i].ItemId + " for " + price + cur_type.ToString());
				}
			}
			if (SquadRewardCollected != null)
			{
				SquadRewardCollected(true);
			}
		}
		, error =>
	   {
		   print(error.ErrorDetails);
		   print(error.ErrorMessage);
		   if (SquadRewardCollected != null)
		   {
			   SquadRewardCollected(false);
		   }
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}
	#endregion Purchase

	/// <summary>
	/// Grants catalog items through the giveItem cloud script, which receives the id array as the
	/// items parameter. The result is only logged, so callers set their own local flags.
	/// </summary>
	public void AddProductPlayfab(string[] adItem)
	{
		print("---Attempting to give item on server---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "giveItem",
			FunctionParameter = new
			{
				items = adItem
			},
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("item given on server");
		}
		, error =>
	   {
		   print("ERROR giving item on server");
		   print("PlayfabError: " + error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Unity IAP receipts are JSON with Store and Payload fields. For Google, Payload is itself
	/// JSON holding the purchase json and signature, and PlayFab checks both. For Apple, the
	/// payload goes unchanged with price and currency. An unparsable receipt returns without a
	/// request, and any platform other than exactly Google or Apple does nothing.
	/// </summary>
	public void ValidatePurchase(PurchaseEventArgs e, string platform, string itemType)
	{
		if (platform == "Google")
		{
			Dictionary<string, object> JSONKeys = Json.Deserialize(e.purchasedProduct.receipt) as Dictionary<string, object>;
			if (JSONKeys == null)
			{
				return;
			}
			string store = (string)JSONKeys["Store"];
			string payloadData = (string)JSONKeys["Payload"];
			Dictionary<string, object> androidPayload = Json.Deserialize(payloadData) as Dictionary<string, object>;
			string androidReceipt = (string)androidPayload["json"];
			string androidReceiptSig = (string)androidPayload["signature"];
			var request = new ValidateGooglePlayPurchaseRequest
			{
				ReceiptJson = androidReceipt,
				Signature = androidReceiptSig
			};
			PlayFabClientAPI.ValidateGooglePlayPurchase(request, result =>
			{
				print("Google Play Purchase Validated!!!");
				print("item: " + e.purchasedProduct.definition.id);
				// The dc001 product sets both the double-credits and the ads flags, refreshes any
				// DoubleCredits object in the scene, and grants da001 on the server unless the ads
				// item is already known to be held.
				if (e.purchasedProduct.definition.id == "dc001")
				{
					Storage.st.pd.twocreditsIAP = true;
					playfabDoubleItem = true;
					Storage.st.pd.adsIAP = true;

					DoubleCredits dc = FindObjectOfType<DoubleCredits>();
					if (dc != null)
					{
						dc.CheckOwned();
					}

					if (!playfabAdItem)
					{
						string[] tempItemNamesForService2 = { "da001" };
						AddProductPlayfab(tempItemNamesForService2);
						playfabAdItem = true;
					}
				}

				// Reloads inventory so bundles granted by validation show up in local balances.
				GetUserInventory();
				// Converts the price to minor units and truncates it to an int, so 1.50 becomes
				// 150, before the business event is sent.
				double x = (double)e.purchasedProduct.metadata.localizedPrice * 100;
				int priceInt = (int)x;
				GameAnalyticsController.ga_control.BusinessEvent(e.purchasedProduct.metadata.isoCurrencyCode, priceInt, itemType, e.purchasedProduct.definition.id, "RMStore");

			}
			, error =>
		   {
			   print("Google Product Validation Error!");
			   print("PlayfabError: " + error.Error);
			   // A receipt that has already been used means the purchase was redeemed before. Both
			   // items are granted again through the cloud script and all four ownership flags are
			   // set locally.
			   if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
			   {
				   string[] tempItemNamesForService = { "da001", "dc001" };
				   AddProductPlayfab(tempItemNamesForService);
				   Storage.st.pd.twocreditsIAP = true;
				   playfabDoubleItem = true;
				   Storage.st.pd.adsIAP = true;
				   playfabAdItem = true;
			   }
               if (error.HttpCode == 400)
               {
                   logged_in = false;
               }
           }
			);
		}
		else if (platform == "Apple")
		{
			Dictionary<string, object> JSONKeys = Json.Deserialize(e.purchasedProduct.receipt) as Dictionary<string, object>;
			if (JSONKeys == null)
			{
				return;
			}
			string store = (string)JSONKeys["Store"];
			string payload = (string)JSONKeys["Payload"];
			// Computed before the request because Apple validation sends the price and currency
			// code with the receipt.
			double x = (double)e.purchasedProduct.metadata.localizedPrice * 100;
			int priceInt = (int)x;
			ValidateIOSReceiptRequest request = new ValidateIOSReceiptRequest
			{
				CurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode,
				PurchasePrice = priceInt,
				ReceiptData = payload
			};
			PlayFabClientAPI.ValidateIOSReceipt(request, result =>
			{
				print("App Store Purchase Validated!!!");
				print("item: " + e.purchasedProduct.definition.id);
				if (e.purchasedProduct.definition.id == "dc001")
				{
					Storage.st.pd.twocreditsIAP = true;
					playfabDoubleItem = true;
					Storage.st.pd.adsIAP = true;

					DoubleCredits dc = FindObjectOfType<DoubleCredits>();
					if (dc != null)
					{
						dc.CheckOwned();
					}

					if (!playfabAdItem)
					{
						string[] tempItemNamesForService2 = { "da001" };
						AddProductPlayfab(tempItemNamesForService2);
						playfabAdItem = true;
					}
				}
				GetUserInventory();
				GameAnalyticsController.ga_control.BusinessEvent(e.purchasedProduct.metadata.isoCurrencyCode, priceInt, itemType, e.purchasedProduct.definition.id, "RMStore");
			}
			, error =>
		   {
			   print("Apple Product Validation Error!");
			   print("PlayfabError: " + error.Error);
			   if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
			   {
				   string[] tempItemNamesForService = { "da001", "dc001" };
				   AddProductPlayfab(tempItemNamesForService);
				   Storage.st.pd.twocreditsIAP = true;
				   playfabDoubleItem = true;
				   Storage.st.pd.adsIAP = true;
				   playfabAdItem = true;
			   }
               if (error.HttpCode == 400)
               {
                   logged_in = false;
               }
           }
			);
		}
	}

	/// <summary>
	/// Writes the score at the current leaderboardVersion. A version error or invalid parameters
	/// are treated as a board that has rolled over: title data is reloaded to learn the new
	/// version, and the end panel's retry button is disabled if present. The score is not sent
	/// again.
	/// </summary>
	public void PostChallengeScore(int s)
	{
		StatisticUpdate update = new StatisticUpdate();
		update.StatisticName = "ChallengeBoard";
		update.Value = s;
		update.Version = Convert.ToUInt32(playfab_control.leaderboardVersion);
		List<StatisticUpdate> list = new List<StatisticUpdate>();
		list.Add(update);

		var request = new UpdatePlayerStatisticsRequest
		{
			Statistics = list
		};
		PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
		{
			print("Updates user statistic");
		}
		, error =>
	   {
		   if (error.Error == PlayFabErrorCode.StatisticVersionInvalid || error.Error == PlayFabErrorCode.StatisticNotFound || error.Error == PlayFabErrorCode.StatisticVersionClosedForWrites ||error.Error == PlayFabErrorCode.InvalidParams)
		   {
			   print("Old leaderboard");
			   GetPublicTitleData();
			   if (EndPanel.ep.lp != null)
			   {
				   print("disabling retry button");
				   EndPanel.ep.lp.DisableRetryButton();
			   }
		   }
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

    /// <summary>
    /// Reads up to 50 entries from the top with avatar, name and statistics, then stores them with
    /// the next reset time. best_challenge_time comes from the entry at position 0.
    /// </summary>
    public void GetTopTenChallenge()
	{
		print("GET TOP TEN");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.StatisticName = "ChallengeBoard";
		request.StartPosition = 0;
		request.MaxResultsCount = 50;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			challenge_leaderboard = ple;
			challenge_reset_time = result.NextReset.Value;

			if (ple.Count > 0)
			{
				PlayerLeaderboardEntry top_entry = ple.Find((PlayerLeaderboardEntry e) =>
			   {
					  return e.Position == 0;
				  });
				best_challenge_time = top_entry.StatValue / -10000f;
			}
			if (PlayFabChallengeLeaderboard != null)
			{
				PlayFabChallengeLeaderboard();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorMessage);
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	public void GetYesterdaysTopTenChallenge()
	{
		print("GET Yesterdays TOP TEN");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.StatisticName = "ChallengeBoard";
		request.StartPosition = 0;
		request.MaxResultsCount = 100;
		request.ProfileConstraints = constraints;
		// Reads the previous statistic version, so leaderboardVersion 8 reads version 7.
		request.Version = leaderboardVersion - 1;
		PlayFabClientAPI.GetLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			yesterdays_challenge_leaderboard = ple;

			if (PlayFabYesterdaysChallengeLeaderboard != null)
			{
				PlayFabYesterdaysChallengeLeaderboard();
			}
		}
		, error =>
	   {
		   print(error.ErrorMessage);
		   print(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Reads the challenge board for the player's friends from position 0. A Facebook token or API
	/// error sets refresh_friends_leaderboard and starts a Facebook login, and LoginWithFacebook
	/// reloads this board once that flag is set.
	/// </summary>
	public void GetFriendsLeaderboardChallenge()
	{
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest();
		request.StatisticName = "ChallengeBoard";
		request.ProfileConstraints = constraints;
		request.StartPosition = 0;
		PlayFabClientAPI.GetFriendLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			friends_leaderboard = ple;

			if (PlayFabFriendChallengeLeaderboard != null)
			{
				PlayFabFriendChallengeLeaderboard();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorDetails);
		   Debug.Log(error.Error);
		   Debug.Log(error.ErrorMessage);
		   if ((error.Error == PlayFabErrorCode.InvalidFacebookToken) || (error.Error == PlayFabErrorCode.FacebookAPIError))
		   {
			   refresh_friends_leaderboard = true;
			   FacebookController.fbc.Login(FacebookController.fbc.LoginFacebookPlayFabCallback);
            }
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}

	/// <summary>
	/// Reads up to four ChallengeBoard entries around the player's own position. Facebook errors
	/// set the around-board flag and log in again.
	/// </summary>
	public void GetAroundLeaderboard()
	{
		print("GET AROUND LEADERBOARD");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
		request.StatisticName = "ChallengeBoard";
		request.MaxResultsCount = 4;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			around_leaderboard = ple;

			if (PlayFabAroundLeaderboard != null)
			{
				PlayFabAroundLeaderboard();
			}
		}
		, error =>
	   {
            Debug.Log(error.ErrorMessage);
            Debug.Log(error.ErrorDetails);
            if ((error.Error == PlayFabErrorCode.InvalidFacebookToken) || (error.Error == PlayFabErrorCode.FacebookAPIError))
            {
                refresh_friends_around_leaderboard =true;
                FacebookController.fbc.Login(FacebookController.fbc.LoginFacebookPlayFabCallback);
            }
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}

	/// <summary>
	/// Reads only the player's own ChallengeBoard statistic. If the player has none,
	/// currentCircuitTime keeps its previous value.
	/// </summary>
	public void GetCircuitStatistic()
	{
		var request = new GetPlayerStatisticsRequest
		{
			StatisticNames = new List<string> { "ChallengeBoard" }
		};
		PlayFabClientAPI.GetPlayerStatistics(request, result =>
		{
			foreach (StatisticValue stat in result.Statistics)
			{
				if (stat.StatisticName == "ChallengeBoard")
				{
					currentCircuitTime = stat.Value;
				}
			}
		}
		, error =>
	   {
		   print("GetCircuitStatistic failed");
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}
    #endregion Build

    #region Endless
    /// <summary>
    /// With daily true, posts to EndlessBoard at endlessLBVersion and raises best_daily if the
    /// score beats it. With daily false, posts to EndlessBoardAllTime at version 0. Error handling
    /// matches PostChallengeScore.
    /// </summary>
    public void PostEndlessScore(int s, bool daily)
	{
		StatisticUpdate update = new StatisticUpdate();
		update.Value = s;
		if (daily)
		{
			update.Version = Convert.ToUInt32(playfab_control.endlessLBVersion);
			update.StatisticName = "EndlessBoard";
			if (s > best_daily)
			{
				best_daily = s;
			}
		}
		else
		{
			update.Version = Convert.ToUInt32(0);
			update.StatisticName = "EndlessBoardAllTime";
		}
		List<StatisticUpdate> list = new List<StatisticUpdate>();
		list.Add(update);

		var request = new UpdatePlayerStatisticsRequest
		{
			Statistics = list
		};
		PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
		{
			print("Updates user statistic");
		}
		, error =>
	   {
		   if (error.Error == PlayFabErrorCode.StatisticVersionInvalid || error.Error == PlayFabErrorCode.StatisticNotFound || error.Error == PlayFabErrorCode.StatisticVersionClosedForWrites || error.Error == PlayFabErrorCode.InvalidParams)
		   {
			   print("Old leaderboard");
			   GetPublicTitleData();
			   if (EndPanel.ep.lp != null)
			   {
				   print("disabling retry button");
				   EndPanel.ep.lp.DisableRetryButton();
			   }
		   }
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// The skin index is the id with its first two characters removed, so XY7 gives 7. The rest
	/// must be digits or Convert throws before any request. It is posted as the SkinID statistic at
	/// the fixed version 2.
	/// </summary>
	public void UpdateSkin(string skin_id)
	{
		print("Updating Skin");
		int skin_index = Convert.ToInt32(skin_id.Remove(0, 2));
		print(skin_index);
		StatisticUpdate update = new StatisticUpdate();
		update.Value = skin_index;
		update.Version = Convert.ToUInt32(2);
		update.StatisticName = "SkinID";
		List<StatisticUpdate> list = new List<StatisticUpdate>();
		list.Add(update);

		var request = new UpdatePlayerStatisticsRequest
		{
			Statistics = list
		};
		PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
		{
			print("Updated skin on server");
		}
		, error =>
	   {
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}

	/// <summary>
	/// Reads the current EndlessBoard version, since no Version is set, with the caller's entry
	/// count. prev_version is only logged. best_endless_distance comes from position 0.
	/// </summary>
	public void GetTopTenEndless(int number_of_results)
	{
		print("GET TOP TEN Endless");
		int prev_version = endlessLBVersion;
		print("previous version: " + prev_version);
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.StatisticName = "EndlessBoard";
		request.StartPosition = 0;
		request.MaxResultsCount = number_of_results;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			endless_leaderboard = ple;
			endless_reset_time = result.NextReset.Value;

			if (ple.Count > 0)
			{
				PlayerLeaderboardEntry top_entry = ple.Find((PlayerLeaderboardEntry e) =>
			   {
					  return e.Position == 0;
				  });
				best_endless_distance = top_entry.StatValue;
			}
			if (PlayFabEndlessLeaderboard != null)
			{
				PlayFabEndlessLeaderboard();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorMessage);
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Reads up to 100 entries of EndlessBoardAllTime. It also overwrites best_endless_distance
	/// with the all-time leader's value.
	/// </summary>
	public void GetAllTimeEndless()
	{
		print("GET ALL TIME Endless");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.StatisticName = "EndlessBoardAllTime";
		request.StartPosition = 0;
		request.MaxResultsCount = 100;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			endless_leaderboard_all_time = ple;

			if (ple.Count > 0)
			{
				PlayerLeaderboardEntry top_entry = ple.Find((PlayerLeaderboardEntry e) =>
			{
				return e.Position == 0;
			});
				best_endless_distance = top_entry.StatValue;
			}
			if (PlayFabEndlessLeaderboardAllTime != null)
			{
				PlayFabEndlessLeaderboardAllTime();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorMessage);
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Reads up to 100 entries of the previous EndlessBoard version, so endlessLBVersion 5 reads
	/// version 4.
	/// </summary>
	public void GetYesterdaysTopTenEndless()
	{
		print("GET Yesterdays TOP TEN ENDLESS");
		int prev_version = endlessLBVersion - 1;
		print("previous version: " + prev_version);
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardRequest request = new GetLeaderboardRequest();
		request.StatisticName = "EndlessBoard";
		request.StartPosition = 0;
		request.MaxResultsCount = 100;
		request.ProfileConstraints = constraints;
		request.Version = endlessLBVersion - 1;
		PlayFabClientAPI.GetLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			endless_yesterdays_leaderboard = ple;

			if (PlayFabYesterdaysEndlessLeaderboard != null)
			{
				PlayFabYesterdaysEndlessLeaderboard();
			}
		}
		, error =>
	   {
		   print(error.ErrorMessage);
		   print(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Reads the endless board for friends. On a Facebook error it sets the same refresh flag as
	/// the challenge friends read, which LoginWithFacebook answers with the challenge board.
	/// </summary>
	public void GetFriendsLeaderboardEndless()
	{
		print("GET FRIENDS LEADERBOARD ENDLESS");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest();
		request.StatisticName = "EndlessBoard";
		request.StartPosition = 0;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetFriendLeaderboard(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			endless_friends_leaderboard = ple;

			if (PlayFabFriendEndlessLeaderboard != null)
			{
				PlayFabFriendEndlessLeaderboard();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorDetails);
		   Debug.Log(error.Error);
		   Debug.Log(error.ErrorMessage);
		   if ((error.Error == PlayFabErrorCode.InvalidFacebookToken) || (error.Error == PlayFabErrorCode.FacebookAPIError))
		   {

			   refresh_friends_leaderboard = true;
			   FacebookController.fbc.Login(FacebookController.fbc.LoginFacebookPlayFabCallback);
            }
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}

	/// <summary>
	/// Reads up to four EndlessBoard entries around the player. On Facebook errors it sets
	/// refresh_friends_around_leaderboard, which LoginWithFacebook answers with the challenge
	/// around-board.
	/// </summary>
	public void GetAroundLeaderboardEndless()
	{
		print("GET AROUND LEADERBOARD ENDLESS");
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;

		GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
		request.StatisticName = "EndlessBoard";
		request.MaxResultsCount = 4;
		request.ProfileConstraints = constraints;
		PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
		{
			List<PlayerLeaderboardEntry> ple = result.Leaderboard;
			endless_around_leaderboard = ple;

			if (PlayFabAroundEndlessLeaderboard != null)
			{
				PlayFabAroundEndlessLeaderboard();
			}
		}
		, error =>
	   {
		   Debug.Log(error.ErrorMessage);
		   Debug.Log(error.ErrorDetails);
            if ((error.Error == PlayFabErrorCode.InvalidFacebookToken) || (error.Error == PlayFabErrorCode.FacebookAPIError))
            {
                refresh_friends_around_leaderboard = true;
                FacebookController.fbc.Login(FacebookController.fbc.LoginFacebookPlayFabCallback);
            }
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}
	#endregion Endless

	#region Facebook
	/// <summary>
	/// On success, it refreshes the Facebook name and picture and reloads account info and friends
	/// before linkedFacebook fires. On failure, failedFacebookLink always fires, and
	/// FBAccountClaimed also fires when another player already holds that Facebook account.
	/// </summary>
	public void LinkFacebookAccount(string at)
	{
		var request = new LinkFacebookAccountRequest
		{
			AccessToken = at
		};
		PlayFabClientAPI.LinkFacebookAccount(request, result =>
		{
			print("Successfully linked facebook account");
			FacebookController.fbc.GetDisplayName();
			FacebookController.fbc.GetDisplayPicture();
			GetAccountInfo();
			GetFriendsList();
			if (linkedFacebook != null)
			{
				linkedFacebook();
			}
		}
		 , error =>
	   {
		   Debug.Log(error.ErrorDetails);
		   Debug.Log(error.Error);
		   if (failedFacebookLink != null)
		   {
			   failedFacebookLink();
		   }
		   if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed && FBAccountClaimed != null)
		   {
                FBAccountClaimed();
            }
            if (error.HttpCode == 400)
            {
                logged_in = false;
            }
        }
		);
	}

	/// <summary>
	/// Switches the session to the Facebook account. With link true, it force-links this device to
	/// that account, which also reloads inventory. It then serves any pending friends-board refresh
	/// and clears the matching flag.
	/// </summary>
	public void LoginWithFacebook(string at, bool link)
	{
		var request = new LoginWithFacebookRequest
		{
			AccessToken = at
		};
		PlayFabClientAPI.LoginWithFacebook(request, result =>
		{
			print("Successfully logged into facebook account");
			playfab_id = result.PlayFabId;
			GetAccountInfo();
			if (link)
			{
				LinkDeviceID();
			}
			if (refresh_friends_leaderboard)
			{
				GetFriendsLeaderboardChallenge();
				refresh_friends_leaderboard = false;
			}

            if (refresh_friends_around_leaderboard)
            {
                GetAroundLeaderboard();
                refresh_friends_around_leaderboard = false;
            }

		}
		 , error =>
	   {
		   if (facebookLoginFailed != null)
		   {
			   facebookLoginFailed();
		   }
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// display_name takes the name the server returns rather than the requested one, so it matches
	/// what was stored.
	/// </summary>
	public void UpdateDisplayName(string name)
	{
		var request = new UpdateUserTitleDisplayNameRequest
		{
			DisplayName = name
		};
		PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
		{
			print("Successfully updated display name to " + result.DisplayName);
			display_name = result.DisplayName;
			if (setNewDisplayName != null)
			{
				setNewDisplayName();
			}
		}
		 , error =>
	   {
		   if (failedNewDisplayName != null)
		   {
			   failedNewDisplayName();
		   }
		   Debug.Log(error.ErrorDetails);
		   Debug.Log(error.ErrorMessage);
		   Debug.Log(error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	//Update Display Picture
	public void UpdatePictureURL(string url)
	{
		print(url);
		// Only logs the outcome. avatar_url is not updated here, and GetAccountInfo is what
		// refreshes it.
		var request = new UpdateAvatarUrlRequest()
		{
			ImageUrl = url
		};
		PlayFabClientAPI.UpdateAvatarUrl(request, result =>
		{
			print("Successfully updated display picture");
		}, error =>
	   {
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       });
	}

	/// <summary>
	/// Requests profiles with avatar, name and statistics so friend rows can be drawn without more
	/// calls. It replaces friends_list and then raises gotFriendsList(true).
	/// </summary>
	public void GetFriendsList()
	{
		PlayerProfileViewConstraints constraints = new PlayerProfileViewConstraints();
		constraints.ShowAvatarUrl = true;
		constraints.ShowDisplayName = true;
		constraints.ShowStatistics = true;
		var friendRequest = new GetFriendsListRequest()
		{
			IncludeFacebookFriends = true,
			ProfileConstraints = constraints
		};
		PlayFabClientAPI.GetFriendsList(friendRequest, result =>
		{
			print("Successfully got friends list");
			friends_list = result.Friends;

			if (gotFriendsList != null)
			{
				gotFriendsList(true);
			}
		}
		  , error =>
	   {
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		  );
	}
	#endregion Facebook

	#region News (Get)
	/// <summary>
	/// Only the first returned item is kept. PlayFabNews fires even when the list is empty, so
	/// listeners may see the previous title and body.
	/// </summary>
	public void GetNews()
	{
		var request = new GetTitleNewsRequest
		{

		};
		PlayFabClientAPI.GetTitleNews(request, result =>
		{
			Debug.Log("Successfully got news");
			if (result.News != null && result.News.Count > 0)
			{
				news_title = result.News[0].Title;
				news_body = result.News[0].Body;
			}
			if(PlayFabNews!=null)
			{
				PlayFabNews();
			}
		}
		  , error =>
	   {
		   Debug.Log("Got error getting news");
		   Debug.Log(error.ErrorDetails);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}
	#endregion News (Get)

	#region Add Currency (CR or GE)
	/// <summary>
	/// When logged in, adds the banked offline amount for that currency and sends one request:
	/// amount 10 with 30 gems offline sends 40 GE. When not logged in, the amount is added to the
	/// matching offline counter and saved. Any currency other than GE counts as CR there.
	/// </summary>
	public void AddCurrency(VCURRENCY cur_Type, int amount, GA_EVENT_ITEMTYPE i_type, string game_analytics_id)
	{
		if (playfab_control.logged_in)
		{
			int amt = amount;
			int offline=0;
			if (cur_Type == VCURRENCY.CR)
			{
				offline = Storage.st.pd.currencyOffline;
			}
			else if (cur_Type == VCURRENCY.GE)
			{
				offline = Storage.st.pd.gemsOffline;
			}
			playfab_control.AddCurrencyTrackComplete(cur_Type, amt,offline,i_type,game_analytics_id);
		}
		else
		{
			if (cur_Type == VCURRENCY.GE)
			{
				Storage.st.pd.gemsOffline += amount;
			}
			else
			{
				Storage.st.pd.currencyOffline += amount;
			}
			Storage.st.Save();
		}
	}

	/// <summary>
	/// Startup sync. Each currency is sent only when its offline balance is above zero, and amount
	/// is added to each one sent. INIT_Build passes 0, so only banked balances go up.
	/// </summary>
	public void AddCurrency(int amount)
	{
		if (playfab_control.logged_in)
		{
			int amt = amount;
			int offlineCR = Storage.st.pd.currencyOffline;
			int offlineGE = Storage.st.pd.gemsOffline;
			if (offlineCR > 0)
			{
				playfab_control.AddCurrencyStartUp(VCURRENCY.CR, amt, offlineCR);
			}
			else
			{
				print("skipped adding CR at startup");
			}
			if (offlineGE > 0)
			{
				playfab_control.AddCurrencyStartUp(VCURRENCY.GE, amt, offlineGE);
			}
			else
			{
				print("skipped adding GE at startup");
			}
		}
	}
	#endregion Add Currency (CR or GE)

	// Gifts (Daily)
	public void CollectDaily()
	{
		// Runs the GrantItems cloud script and parses its JSON result into NotificationController.
		// It raises DailyGiftCollected with the streak and then reloads inventory for the granted
		// items. A missing key or a non-bool Collectable throws and is only logged, which skips
		// the event and the reload.
		print("---Attempting to collect daily---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "GrantItems",
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("GrantItems success");
			string loginS = result.FunctionResult.ToString();
			print(loginS);
			try
			{
				Dictionary<string, object> resultsS = Json.Deserialize(loginS) as Dictionary<string, object>;
				if (resultsS != null)
				{
					//looking for "Streak" Value in the "results" Dictionary 
					object s = resultsS["LoginStreak"];
					object d = resultsS["Collectable"];
					object t = resultsS["TimeRemaining"];
					// TimeRemaining arrives in milliseconds and is cut to whole seconds, so 90500
					// becomes 90.
					NotificationController.notif_control.timeUntilNextDaily = Convert.ToInt32(t) / 1000;
					NotificationController.notif_control.currentStreak = Convert.ToString(s);
					NotificationController.notif_control.collectableDailyGift = (bool)d;
					if (DailyGiftCollected != null)
					{
						DailyGiftCollected(NotificationController.notif_control.currentStreak);
					}
					GetUserInventory();
				}
				foreach (LogStatement log in result.Logs)
				{
					print(log.Message);
				}
			}
			catch (Exception e)
			{
				print("CollectDaily exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, err =>
	   {
		   print("Error giving daily gift");
		   print(err.HttpCode);
           if (err.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	//Daily Gift
	public void CheckDaily()
	{
		// Runs the CheckIn cloud script, which reports state without granting anything. It copies
		// streak, collectability and remaining seconds into NotificationController and raises
		// DailyGiftData with them. Parse failures are logged and no event fires.
		print("---Checking Daily Prize---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "CheckIn",
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("Successful check in !");

			//Get function call to look into LoginStreak and RewardReady to correlate number of days, if he got his daily gift already, we can display a timer 
			//until he can collect his next gift
			string loginS = result.FunctionResult.ToString();
			print(loginS);

			try
			{
				Dictionary<string, object> resultsS = Json.Deserialize(loginS) as Dictionary<string, object>;
				if (resultsS != null)
				{
					//looking for "Streak" Value in the "results" Dictionary 
					object s = resultsS["LoginStreak"];
					object d = resultsS["Collectable"];
					object t = resultsS["TimeRemaining"];

					print("PlayFab Gift Collectable? : " + d);
					NotificationController.notif_control.timeUntilNextDaily = Convert.ToInt32(t) / 1000;
					NotificationController.notif_control.currentStreak = Convert.ToString(s);
					NotificationController.notif_control.collectableDailyGift = (bool)d;

					if (DailyGiftData != null)
					{
						DailyGiftData(NotificationController.notif_control.collectableDailyGift, NotificationController.notif_control.currentStreak);
					}
					else
					{
						print("DailyGiftCollectable event null");
					}
				}
				foreach (LogStatement log in result.Logs)
				{
					print(log.Message);
				}
			}
			catch (Exception e)
			{
				print("CheckDaily exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, error =>
	   {
		   print("ERROR checking in");
		   print("PlayfabError: " + error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	//Daily Ad
	public void RunDailyAds(string cloudFunction)
	{
		// The cloud function name comes from the caller. Its result must contain WatchStreak and a
		// bool CanWatch, which fill currentAdStreak and aDWatchable before DailyAdData fires.
		print("---Checking Daily Ads---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = cloudFunction,
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("Successful " + cloudFunction);

			string loginS = result.FunctionResult.ToString();
			print(loginS);

			try
			{
				Dictionary<string, object> resultsS = Json.Deserialize(loginS) as Dictionary<string, object>;
				if (resultsS != null)
				{
					object s = resultsS["WatchStreak"];
					object d = resultsS["CanWatch"];

					print("Can the user watch a daily ad? -> " + d);
					currentAdStreak = System.Convert.ToString(s);
					print("User Daily Ad Watch streak: " + currentAdStreak);
					aDWatchable = (bool)d;

					if (DailyAdData != null)
					{
						DailyAdData(aDWatchable, currentAdStreak);
					}
					else
					{
						print("DailyAdData null");
					}
				}
				foreach (LogStatement log in result.Logs)
				{
					print(log.Message);
				}
			}
			catch (Exception e)
			{
				print(cloudFunction + " exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, error =>
	 {
		 print("ERROR in" + cloudFunction);
		 print("PlayfabError: " + error.Error);
         if (error.HttpCode == 400)
         {
             logged_in = false;
         }
     }
		);
	}


	//Collectable Gifts

	public void CheckPlayerRewards()
	{
		// FunctionResult must be a JSON array of objects, or the cast throws and only a log
		// results. Missing keys leave null, which Convert turns into 0, an empty string or false.
		// The list is replaced before parsing, so a failure partway leaves it partly filled and
		// GetPlayerRewards does not fire.
		print("---Checking PlayerRewards---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "CheckRewards",
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("Successful CheckRewards");

			try
			{
				string collection_s = result.FunctionResult.ToString();
				p_rewards_list = new List<PlayerReward>();
				PlayFab.Json.JsonArray jsonArray = (PlayFab.Json.JsonArray)result.FunctionResult;
				foreach (PlayFab.Json.JsonObject jsonObject in jsonArray)
				{
					object o_id;
					jsonObject.TryGetValue("ID", out o_id);
					object o_name;
					jsonObject.TryGetValue("Name", out o_name);
					object o_collected;
					jsonObject.TryGetValue("Collected", out o_collected);
					object o_credits;
					jsonObject.TryGetValue("Credits", out o_credits);
					object o_gems;
					jsonObject.TryGetValue("Gems", out o_gems);


					//Ints
					int o_id_i = Convert.ToInt32(o_id);
					int o_credits_i = Convert.ToInt32(o_credits);
					int o_gems_i = Convert.ToInt32(o_gems);

					//Strings
					string o_name_s = Convert.ToString(o_name);

					//Bools
					bool o_collected_b = Convert.ToBoolean(o_collected);


					PlayerReward pr = new PlayerReward(o_id_i, o_name_s, o_collected_b, o_credits_i, o_gems_i);
					p_rewards_list.Add(pr);
				}
				if (GetPlayerRewards != null)
				{
					GetPlayerRewards();
				}
			}
			catch (Exception e)
			{
				print("CheckRewards exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, error =>
	   {
		   print("ERROR inCheckRewards");
		   print("PlayfabError: " + error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// After the cloud script accepts the claim, the matching local entry is marked collected, so
	/// CheckMissions will not request it again. If no entry has that id, Find returns null and the
	/// assignment throws. The catch only logs, and the event, analytics and inventory reload are
	/// skipped.
	/// </summary>
	public void RequestPlayerReward(int i)
	{
		print("---RequestPlayerReward---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "RequestPlayerReward",
			FunctionParameter = new
			{
				myInt = i
			},
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("Successful RequestPlayerReward");

			try
			{
				string collection_s = result.FunctionResult.ToString();
				//look for the corresponding item and set it to true
				PlayerReward pr = p_rewards_list.Find(rewardID => rewardID.id == i);
				pr.collected = true;
				if (PlayerRewardCollected != null)
				{
					PlayerRewardCollected();
				}
				GameAnalyticsController.ga_control.DesignEvent("Reward:Mission:" + i);

				//Redownload inventory
				GetUserInventory();
			}
			catch (Exception e)
			{
				print("RequestPlayerReward exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, error =>
	   {
		   print("ERROR inRequestPlayerReward");
		   print("PlayfabError: " + error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
           if (PlayerRewardFailed != null)
		   {
			   PlayerRewardFailed();
		   }
		}
		);
	}


	//Explore Gift Reward Tracker
	public void CheckExplore()
	{
		// Reads streak and remaining time from the CheckInExploreRewards script and raises
		// checkExploreVars. NextEligibleGrant is read but not stored.
		print("---CheckInExploreRewards---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "CheckInExploreRewards",
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			print("Successful CheckInExploreRewards !");

			string exploreS = result.FunctionResult.ToString();
			print(exploreS);

			try
			{
				Dictionary<string, object> resultsS = Json.Deserialize(exploreS) as Dictionary<string, object>;
				if (resultsS != null)
				{
					object s = resultsS["LoginStreak"];
					object d = resultsS["NextEligibleGrant"];
					object t = resultsS["TimeRemaining"];
					streak_number = Convert.ToInt32(s);
					seconds_left = Convert.ToInt64(t) / 1000;
					has_explore_data = true;
					if (checkExploreVars != null)
					{
						checkExploreVars();
					}
				}
				foreach (LogStatement log in result.Logs)
				{
					print(log.Message);
				}
			}
			catch (Exception e)
			{
				print("CheckInExploreRewards exception");
				print(e.Message);
				print(e.StackTrace);
			}
		}
		, error =>
	   {
		   print("ERROR CheckInExploreRewards");
		   print("PlayfabError: " + error.Error);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}

	/// <summary>
	/// Expects a result object with Tracker and Rewards objects. The tracker updates streak and
	/// seconds_left, and the rewards go to analytics and collectExploreReward before inventory
	/// reloads. Any parse exception or request error sends the player back to the Menu scene.
	/// </summary>
	public void CollectExplore()
	{
		print("---RequestExploreRewards---");
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = "RequestExploreRewards",
			GeneratePlayStreamEvent = true
		};
		PlayFabClientAPI.ExecuteCloudScript(request, result =>
		{
			string jsonResults = result.FunctionResult.ToString();
			try
			{
				Dictionary<string, object> dictOfDicts = Json.Deserialize(jsonResults) as Dictionary<string, object>;
				if (dictOfDicts != null)
				{

					Dictionary<string, object> tracker = (Dictionary<string, object>)dictOfDicts["Tracker"];
					Dictionary<string, object> rewards = (Dictionary<string, object>)dictOfDicts["Rewards"];

					if (tracker != null)
					{
						string streakString = Convert.ToString(tracker["LoginStreak"]);
						string nextEligibleString = Convert.ToString(tracker["NextEligibleGrant"]);
						string timeRemainingString = Convert.ToString(tracker["TimeRemaining"]);


						streak_number = Convert.ToInt32(streakString);
						seconds_left = Convert.ToInt32(timeRemainingString) / 1000;
						// A streak above 4, for example 5, sets Controller.c.triggerReview.
						if (streak_number > 4)
						{
							Controller.c.triggerReview = true;
						}
						GameAnalyticsController.ga_control.DesignEvent("ExploreGift:" + streak_number);
					}

					if (rewards != null)
					{
						int creditsInt = Convert.ToInt32(rewards["Credits"]);
						int gemsInt = Convert.ToInt32(rewards["Gems"]);
						GameAnalyticsController.ga_control.ResourceEvent(GAResourceFlowType.Source, "GE", gemsInt, System.Enum.GetName(typeof(GA_EVENT_ITEMTYPE), GA_EVENT_ITEMTYPE.dailyGift), "MixedBundle");
						GameAnalyticsController.ga_control.ResourceEvent(GAResourceFlowType.Source, "CR", creditsInt, System.Enum.GetName(typeof(GA_EVENT_ITEMTYPE), GA_EVENT_ITEMTYPE.dailyGift), "MixedBundle");
						if (collectExploreReward != null)
						{
							collectExploreReward(creditsInt, gemsInt);
						}
					}
					//Redownload inventory
					GetUserInventory();
				}
			}
            catch (Exception)
            {
                Controller.c.LoadScene("Menu", SceneManager.GetActiveScene().name);
            }


		}
		, err =>
	   {
            if (err.HttpCode == 400)
            {
                logged_in = false;
            }
            Controller.c.LoadScene("Menu", SceneManager.GetActiveScene().name);
        }
		);
	}

	/// <summary>
	/// Each flag starts true and is cleared by any level of that difficulty below its star
	/// threshold: perfect needs 3, good needs 2, stars needs 1. A difficulty with no levels keeps
	/// all three flags true. For easy levels scoring 3 and 2 stars, perfect is cleared but good and
	/// stars stay true.
	/// </summary>
	public void CheckMissions()
	{
		bool allPerfectEasy = true;
		bool allGoodEasy = true;
		bool allStarsEasy = true;
		bool allPerfectMedium = true;
		bool allGoodMedium = true;
		bool allStarsMedium = true;
		bool allPerfectHard = true;
		bool allGoodHard = true;
		bool allStarsHard = true;
		bool allPerfectBonus = true;
		bool allGoodBonus = true;
		bool allStarsBonus = true;

		foreach (Level level in Storage.st.ClassicLevels)
		{
			if (level.difficulty == Difficulty.EASY)
			{
				int i = level.CalculateStars();
				if (i < 3)
				{
					allPerfectEasy = false;
				}
				if (i < 2)
				{
					allGoodEasy = false;
				}
				if (i < 1)
				{
					allStarsEasy = false;
				}
			}
			else if (level.difficulty == Difficulty.MEDIUM)
			{
				int i = level.CalculateStars();
				if (i < 3)
				{
					allPerfectMedium = false;
				}
				if (i < 2)
				{
					allGoodMedium = false;
				}
				if (i < 1)
				{
					allStarsMedium = false;
				}
			}
			else if (level.difficulty == Difficulty.HARD)
			{
				int i = level.CalculateStars();
				if (i < 3)
				{
					allPerfectHard = false;
				}
				if (i < 2)
				{
					allGoodHard = false;
				}
				if (i < 1)
				{
					allStarsHard = false;
				}
			}
			else if (level.difficulty == Difficulty.BONUS)
			{
				int i = level.CalculateStars();
				if (i < 3)
				{
					allPerfectBonus = false;
				}
				if (i < 2)
				{
					allGoodBonus = false;
				}
				if (i < 1)
				{
					allStarsBonus = false;
				}
			}
		}
		// Reward ids map to flags: 3 to 6 are perfect, 7 to 10 are good and 11 to 14 are stars,
		// each group ordered easy, medium, hard, bonus. Only uncollected rewards present in
		// p_rewards_list are requested.
		PlayerReward pr3 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 3;
		});
		if (pr3 != null)
		{
			if (!pr3.collected && allPerfectEasy)
			{
				RequestPlayerReward(3);
			}
		}
		PlayerReward pr7 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 7;
		});
		if (pr7 != null)
		{
			if (!pr7.collected && allGoodEasy)
			{
				RequestPlayerReward(7);
			}
		}

		PlayerReward pr11 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 11;
		});
		if (pr11 != null)
		{
			if (!pr11.collected && allStarsEasy)
			{
				RequestPlayerReward(11);
			}
		}
		PlayerReward pr4 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 4;
		});
		if (pr4 != null)
		{
			if (!pr4.collected && allPerfectMedium)
			{
				RequestPlayerReward(4);
			}
		}
		PlayerReward pr8 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 8;
		});
		if (pr8 != null)
		{
			if (!pr8.collected && allGoodMedium)
			{
				RequestPlayerReward(8);
			}
		}
		PlayerReward pr12 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 12;
		});
		if (pr12 != null)
		{
			if (!pr12.collected && allStarsMedium)
			{
				RequestPlayerReward(12);
			}
		}
		PlayerReward pr5 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 5;
		});
		if (pr5 != null)
		{
			if (!pr5.collected && allPerfectHard)
			{
				RequestPlayerReward(5);
			}
		}
		PlayerReward pr9 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 9;
		});
		if (pr9 != null)
		{
			if (!pr9.collected && allGoodHard)
			{
				RequestPlayerReward(9);
			}
		}
		PlayerReward pr13 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 13;
		});
		if (pr13 != null)
		{
			if (!pr13.collected && allStarsHard)
			{
				RequestPlayerReward(13);
			}

		}
		PlayerReward pr6 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 6;
		});
		if (pr6 != null)
		{
			if (!pr6.collected && allPerfectBonus)
			{
				RequestPlayerReward(6);
			}
		}
		PlayerReward pr10 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 10;
		});
		if (pr10 != null)
		{
			if (!pr10.collected && allGoodBonus)
			{
				RequestPlayerReward(10);
			}
		}
		PlayerReward pr14 = p_rewards_list.Find((PlayerReward rw) =>
		{
			return rw.id == 14;
		});
		if (pr14 != null)
		{
			if (!pr14.collected && allStarsBonus)
			{
				RequestPlayerReward(14);
			}
		}
	}

	/// <summary>
	/// Collects pf_item_id from every owned upgrade, ship, trail and level pack in local storage
	/// and grants them all on the server in one giveItem call, so server ownership follows local
	/// ownership.
	/// </summary>
	private void VendorIDDebacle()
	{
		List<string> ownedItems = new List<string>();
		foreach (Upgrade upgrade in Storage.st.pd.upgradeList)
		{
			if (upgrade.is_owned)
			{
				ownedItems.Add(upgrade.pf_item_id);
			}
		}
		foreach (Ship ship in Storage.st.pd.shipList)
		{
			if (ship.is_owned)
			{
				ownedItems.Add(ship.pf_item_id);
			}
		}
		foreach (TrailPackage trail in Storage.st.pd.trailList)
		{
			if (trail.is_owned)
			{
				ownedItems.Add(trail.pf_item_id);
			}
		}
		foreach (LevelPack levelPack in Storage.st.pd.levelPackList)
		{
			if (levelPack.is_owned)
			{
				ownedItems.Add(levelPack.pf_item_id);
			}
		}
		string[] ownedItemIds = ownedItems.ToArray();
		AddProductPlayfab(ownedItemIds);
	}

	/// <summary>
	/// Adds the given amount to the server balance without changing local storage, since the local
	/// value is already the higher one. It raises PlayFabCurrencyUpdate on success.
	/// </summary>
	private void UpdateServerCurrency(VCURRENCY c_type, int amount)
	{
		print("---Attempting to update currency on server--");
		var request = new AddUserVirtualCurrencyRequest
		{
			VirtualCurrency = c_type.ToString(),
			Amount = amount
		};
		PlayFabClientAPI.AddUserVirtualCurrency(request, result =>
		{
			print("SYNCED CURRENCY " + amount + c_type.ToString() + " to users inventory");
			print("Balance returned is: " + result.Balance);
			if (PlayFabCurrencyUpdate != null)
			{
				PlayFabCurrencyUpdate();
			}
		}
		, error =>
	   {
		   print("Error - FAILED SYNICING CURRENCY");
		   print(error.ErrorDetails + error.ErrorMessage);
           if (error.HttpCode == 400)
           {
               logged_in = false;
           }
       }
		);
	}
}
