/*
 * Wraps the Facebook SDK as a singleton that survives scene loads: it starts the SDK, logs in with
 * read permissions, sends invite and challenge requests, and fetches the user's first name. After
 * a login, each callback records analytics. On success it stores the access token and passes it to
 * PlayFabController to log in, to link the account, or to neither, then raises facebook_login.
 * nameCallback forwards the first name to PlayFab and raises got_name. While the SDK shows its own
 * UI, OnHideUnity pauses game time.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FacebookController : MonoBehaviour
{
    public static FacebookController fbc;
    public string name;
    public string url;
    public string aToken;

    public delegate void FacebookAction();
    public static event FacebookAction facebook_login;
    public static event FacebookAction got_friends;
    public static event FacebookAction got_name;

    private void Awake()
    {
        // The first instance becomes fbc and is kept across scene loads; a later copy destroys its
        // GameObject, but Destroy only takes effect at the end of the frame, so the FB calls below
        // still run for it.
        if (fbc == null)
        {
            DontDestroyOnLoad(gameObject);
            fbc = this;
        }
        else if (fbc != this)
        {
            Destroy(gameObject);
        }

        // FB.Init runs only when the SDK is not yet initialised; otherwise the app activation
        // event is sent at once, as InitCallback does after a successful init.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            print("FB is Initialized");
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    public void InviteFriends(){
        // Only the message and the callback are given, with every other AppRequest option null;
        // analytics record the number of chosen recipients, or 0 when the dialog is cancelled.
        FB.AppRequest(
            "Come play Racey Rocket!",
            null,
            null,
            null,
            null,
            null,
            null,
            delegate (Facebook.Unity.IAppRequestResult result)
            {
                if (result.Cancelled){
                    GameAnalyticsController.ga_control.DesignEvent("FacebookInvite:Cancelled:0");
                }
                else{
                    // Counts recipients by joining result.To with commas and splitting again, e.g.
                    // three ids give "3".
                    var number_to_invite = "" + Facebook.Unity.Utilities.ToCommaSeparateList(result.To).Split(',').Length;
                    GameAnalyticsController.ga_control.DesignEvent("FacebookInvite:Confirmed:" + number_to_invite);
                }
                return;
            }
        );
    }

    public void ChallengeFriend()
    {
        // Same flow as InviteFriends, with a different message, a dialog title and analytics under
        // FacebookChallenge.
        FB.AppRequest(
            "Just got my best time in Racey Rocket!",
            null,
            null,
            null,
            null,
            "Racey Rocket",
            null,
            delegate (Facebook.Unity.IAppRequestResult result)
            {
                if (result.Cancelled)
                {
                    GameAnalyticsController.ga_control.DesignEvent("FacebookChallenge:Cancelled:0");
                }
                else
                {
                    var number_to_invite = "" + Facebook.Unity.Utilities.ToCommaSeparateList(result.To).Split(',').Length;
                    GameAnalyticsController.ga_control.DesignEvent("FacebookChallenge:Confirmed:" + number_to_invite);
                }
                return;
            }
        );
    }

    public void Login(FacebookDelegate<ILoginResult> cb){
        // When already logged in, no dialog opens and cb is never called. Instead, cb is matched
        // against four callbacks by delegate equality, which holds for the same method on the
        // same object. LoginCallback matches none, so it does nothing here.
        if (!FB.IsLoggedIn)
        {
            print("Loggin into Facebook");
            // Define the permissions
            var perms = new List<string>() { "public_profile", "email", "user_friends" };

            // The login result is passed to cb; each callback below logs cancel or confirm and
            // acts only when FB.IsLoggedIn is true afterwards.
            FB.LogInWithReadPermissions(perms, cb);
        }

        else if (cb == new FacebookDelegate<ILoginResult>(LoginLinkCallback))
        {
            print("Already Logged in attempting to link ID");
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LoginWithFacebook(aToken, true);
        }

        else if (cb == new FacebookDelegate<ILoginResult>(LinkPlayFabCallback))
        {
            print("Already Logged in attempting to Facebook account to playfab");
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LinkFacebookAccount(aToken);
        }

        else if (cb == new FacebookDelegate<ILoginResult>(LoginFacebookPlayFabCallback))
        {
            print("Already Linked just logging into facebook playfab account");
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LoginWithFacebook(aToken, false);
        }

        else if (cb == new FacebookDelegate<ILoginResult>(InviteCallback))
        {
            InviteFriends();
        }
    }

    /// <summary>
    /// Plain login: on success it stores the token, requests the first name and raises
    /// facebook_login, without calling PlayFab.
    /// </summary>
    public void LoginCallback(ILoginResult result)
    {
        if (result.Cancelled)
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Cancelled");
        }
        else
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Confirmed");
        }

        if (FB.IsLoggedIn)
        {
            aToken = AccessToken.CurrentAccessToken.TokenString;
            GetDisplayName();

            if (facebook_login != null)
                facebook_login();
        }
    }

    /// <summary>
    /// Logs into PlayFab with the Facebook token, passing false, before the name request;
    /// LoginLinkCallback is identical but passes true.
    /// </summary>
    public void LoginFacebookPlayFabCallback(ILoginResult result)
    {
        if (result.Cancelled)
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Cancelled");
        }

        else
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Confirmed");
        }

        if (FB.IsLoggedIn)
        {
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LoginWithFacebook(aToken, false);
            GetDisplayName();

            if (facebook_login != null)
                facebook_login();
        }
    }

    public void LoginLinkCallback(ILoginResult result)
    {
        if (result.Cancelled)
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Cancelled");
        }

        else
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Login:Confirmed");
        }

        if (FB.IsLoggedIn)
        {
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LoginWithFacebook(aToken, true);
            GetDisplayName();

            if (facebook_login != null)
                facebook_login();
        }
    }

    /// <summary>
    /// Logs under Facebook:Invite instead of Facebook:Login, and after the usual token, name and
    /// event steps it opens the invite dialog.
    /// </summary>
    public void InviteCallback(ILoginResult result)
    {
        if (result.Cancelled)
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Invite:Cancelled");
        }

        else
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Invite:Confirmed");
        }

        if (FB.IsLoggedIn)
        {
            aToken = AccessToken.CurrentAccessToken.TokenString;

            GetDisplayName();

            if (facebook_login != null)
                facebook_login();

            InviteFriends();
        }
    }

    /// <summary>
    /// Passes the token to LinkFacebookAccount instead of LoginWithFacebook and logs under
    /// Facebook:Connect.
    /// </summary>
    public void LinkPlayFabCallback(ILoginResult result)
    {
        if (result.Cancelled)
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Connect:Cancelled");
        }

        else
        {
            GameAnalyticsController.ga_control.DesignEvent("Facebook:Connect:Confirmed");
        }

        if (FB.IsLoggedIn)
        {
            aToken = AccessToken.CurrentAccessToken.TokenString;
            PlayFabController.playfab_control.LinkFacebookAccount(aToken);
            GetDisplayName();

            if (facebook_login != null)
                facebook_login();
        }
    }

    public void GetDisplayPicture(){
        print("Get display picture");

        // Builds the Graph API picture URL from the user id and hands only the URL to PlayFab,
        // without downloading any image; this needs a current access token.
        string url = "https://graph.facebook.com/" + AccessToken.CurrentAccessToken.UserId + "/picture";

        PlayFabController.playfab_control.UpdatePictureURL(url);
    }

    public void GetDisplayName()
    {
        // Asks the Graph API only for first_name; the answer arrives in nameCallback.
        FB.API("/me?fields=first_name", HttpMethod.GET, nameCallback);
    }

    void nameCallback(IGraphResult result)
    {
        // On a Graph error nothing changes: name keeps its previous value and got_name is not
        // raised.
        if (result.Error != null)
        {
            return;
        }

        // RawResult is a JSON object with a first_name field; that value becomes name and is also
        // sent to PlayFab as the display name.
        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

        name = dict["first_name"].ToString();

        PlayFabController.playfab_control.UpdateDisplayName(name);

        if (got_name != null)
        {
            got_name();
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        // A timeScale of 0 stops scaled-time updates and physics while the Facebook UI covers the
        // game; 1 restores normal speed, even if another value was set before.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }
}
