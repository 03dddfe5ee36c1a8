/*
 * Wraps the Facebook SDK to sign the player in and load their profile and friends. Awake reads the
 * stored Facebook ID and starts the SDK. If an ID was saved earlier, InitCallback refreshes the
 * access token, and a failed refresh falls back to an interactive login. A successful login stores
 * the user ID and sends three independent Graph requests: the first fills the first name, the
 * second the profile picture, and the third the friends list. The friends callback drives
 * FriendsConnectPanel, which shows the friends on success or hides on failure.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;


public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to run Awake; any later instance returns early and leaves its
    /// own fields unset.
    /// </summary>
    public static FacebookManager Instance { get; private set; }

    private const string playerFacebookIDPref = "Player_Facebook_ID";

    private bool isLoggedIn = false;
    public bool IsLoggedIn
    {
        get { return isLoggedIn; }
    }

    /// <summary>
    /// Persisted through a pref, so the ID survives restarts; a non-empty value when the SDK
    /// finishes initialising triggers a token refresh.
    /// </summary>
    private ObservablePref<string> facebookId = null;
    public string FacebookId
    {
        get { return facebookId; }
    }

    private string firstName = string.Empty;
    public string FirstName
    {
        get { return firstName; }
    }

    private Sprite profilePicture = null;
    public Sprite ProfilePicture
    {
        get { return profilePicture; }
    }

    private List<Friend> friendsList;
    public List<Friend> FriendsList
    {
        get { return friendsList; }
    }

    private void Awake()
    {
        if (Instance != null) return;

        Instance = this;

        friendsList = new List<Friend>();
        facebookId = new ObservablePrefString(playerFacebookIDPref, string.Empty);

        // Init runs only when the SDK is not yet initialised; otherwise only the app activation is
        // logged here.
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
            FB.ActivateApp();

            if (!string.IsNullOrEmpty(facebookId))
            {
                RefreshFacebookLogin();
            }
        }
        else
        {
            TorvaRa.MKLog.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Freezes game time while the SDK covers the game view and resumes normal speed when the game
    /// is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// The panel shows a loading state before the login dialog opens; AuthCallback later replaces
    /// it with the friends list or the login view.
    /// </summary>
    public void LogInToFacebook()
    {
        FriendsConnectPanel panel = Singleton<PanelManager>.Instance.GetPanel<FriendsConnectPanel>();
        panel.ShowLoading();

        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    private void RefreshFacebookLogin()
    {
        FB.Mobile.RefreshCurrentAccessToken(TokenRefreshCallback);
    }

    /// <summary>
    /// The refresh outcome is only logged; the branch depends on FB.IsLoggedIn, so a failed refresh
    /// leads to a full interactive login.
    /// </summary>
    private void TokenRefreshCallback(IAccessTokenRefreshResult result)
    {
        TorvaRa.MKLog.Log("Result: " + (string.IsNullOrEmpty(result.Error) ? "OK" : result.Error));
        if (FB.IsLoggedIn)
        {
            TorvaRa.MKLog.Log("Refreshed Facebook Login");
        }
        else
        {
            TorvaRa.MKLog.Log("FB is not logged in. Log in.");
            LogInToFacebook();
        }
    }

    /// <summary>
    /// isLoggedIn becomes true only here and is never reset in this class. The three Graph requests
    /// complete in no fixed order, so FirstName or ProfilePicture may still be empty when the
    /// friends panel appears.
    /// </summary>
    private void AuthCallback(ILoginResult result)
    {
        FriendsConnectPanel panel = Singleton<PanelManager>.Instance.GetPanel<FriendsConnectPanel>();

        if (FB.IsLoggedIn)
        {
            isLoggedIn = true;

            AccessToken aToken = AccessToken.CurrentAccessToken;
            facebookId.Value = aToken.UserId;

            FB.API("/me?fields=first_name", HttpMethod.GET, SetFirstName);
            FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET, SetProfilePic);
            FB.API("/me/friends", HttpMethod.GET, GetFriends);
        }
        else
        {
            TorvaRa.MKLog.Log("User cancelled login");
            panel.ShowLogin();
        }
    }

    private void SetFirstName(IResult result)
    {
        if (result.Error == null)
        {
            firstName = (string)result.ResultDictionary["first_name"];
        }
        else
        {
            TorvaRa.MKLog.Log(result.Error);
        }
    }

    private void SetProfilePic(IGraphResult result)
    {
        if (result.Texture != null)
        {
            // The 128x128 rect matches the size requested in the picture query; Vector2() places
            // the pivot at the bottom-left corner.
            profilePicture = Sprite.Create(result.Texture, new Rect(0, 0, 128, 128), new Vector2());
        }
    }

    /// <summary>
    /// Entries are appended and the list is never cleared here, so each successful response adds to
    /// the friends already stored.
    /// </summary>
    private void GetFriends(IResult result)
    {
        FriendsConnectPanel panel = Singleton<PanelManager>.Instance.GetPanel<FriendsConnectPanel>();

        if (result != null && string.IsNullOrEmpty(result.Error))
        {
            // MiniJSON turns the raw response into nested dictionaries and lists; the code expects
            // a top-level "data" array whose objects each carry "name" and "id" strings.
            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(result.RawResult);

            List<object> friends = (List<object>)data["data"];

            foreach (object friend in friends)
            {
                var f = (Dictionary<string, object>)friend;

                string name = (string)f["name"];
                string id = (string)f["id"];

                friendsList.Add(new Friend(name, id));
            }

            panel.ShowFriends();
        }
        else
        {
            panel.Hide();
        }
    }

    /// <summary>
    /// Sends an app request with a fixed message and every other option left null; the result is
    /// only logged.
    /// </summary>
    public void ShowFriendInvite()
    {
        FB.AppRequest("Come play this great game!", null, null, null, null, null, null, delegate (IAppRequestResult result) {
            TorvaRa.MKLog.Log(result.RawResult);
        });
    }
}

/// <summary>
/// Holds one friend's name and ID, plus a picture that arrives asynchronously and stays null until
/// the request returns a texture.
/// </summary>
public class Friend
{
    public string name;
    public string facebookId;

    public Sprite profilePicture;

    public Friend(string name, string facebookId)
    {
        this.name = name;
        this.facebookId = facebookId;

        // The friend's ID is used as the Graph path, and the 100x100 sprite uses a centred pivot.
        FB.API(facebookId + "/picture?width=100&height=100", HttpMethod.GET, delegate (IGraphResult result) {

            if (result.Texture != null)
            {
                profilePicture = Sprite.Create(result.Texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            }
        });
    }
}
