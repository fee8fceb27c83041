using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Login step of the intro scene. On a first run (no PlayFab account for this device) it creates
/// the account; once the login has answered it leaves the intro for the Menu, or for the first
/// tutorial level while the player has not played yet.
/// </summary>
public class LoginPanel : MonoBehaviour
{
    public static LoginPanel lp;

    /// <summary>
    /// True once PlayFab has answered the device login (connected or not). On AccountNotFound the
    /// answer comes together with newPlayFabLogin, so the account creation is sent by then.
    /// </summary>
    public bool login_answered;
    private bool leaving;

    private void Awake()
    {
        lp = this;
    }

    private void OnEnable()
    {
        PlayFabController.PlayFabLogin += OnPlayFabLogin;
        PlayFabController.newPlayFabLogin += CreateAccount;
    }

    private void OnDisable()
    {
        PlayFabController.PlayFabLogin -= OnPlayFabLogin;
        PlayFabController.newPlayFabLogin -= CreateAccount;
    }

    private void OnPlayFabLogin(string s)
    {
        print("login: " + s);
        login_answered = true;
    }

    /// <summary>
    /// No account for this device yet: log in again, this time creating it.
    /// </summary>
    private void CreateAccount()
    {
        print("No PlayFab account for this device, creating one");
        PlayFabController.playfab_control.LoginWithDeviceID(true);
    }

    /// <summary>
    /// Called when the short intro is done: leave as soon as the login has answered.
    /// </summary>
    public void Setup()
    {
        if (!leaving)
        {
            leaving = true;
            StartCoroutine(LeaveAfterLogin());
        }
    }

    /// <summary>
    /// Called at the end of the full intro, while the backdrop still fades: same hand-over.
    /// </summary>
    public void StartPlayer()
    {
        Setup();
    }

    private IEnumerator LeaveAfterLogin()
    {
        while (!login_answered && !PlayFabController.playfab_control.logged_in)
        {
            yield return null;
        }
        if (Storage.st.pd.initialPlay)
        {
            Level first = Storage.st.ClassicLevels.Find(l => l.difficulty == Difficulty.TUTORIAL);
            Controller.c.LoadLevel(first.scene_name);
        }
        else
        {
            Controller.c.LoadScene("Menu", SceneManager.GetActiveScene().name);
        }
    }
}
