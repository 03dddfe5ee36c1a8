using UnityEngine;
using UnityEngine.SocialPlatforms;
using TorvaRa;
#if UNITY_IOS || UNITY_ANDROID
using Facebook.Unity;

#endif

public class SocialManager : MonoBehaviour {

	#region Singleton

	public static SocialManager Instance { get; private set; }
	private void Awake()
	{
		if (Instance != null)
		{
			return;
		}
		Instance = this;
	}

	#endregion

	public bool HasAuthenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}

	public void ConfigureGameCenter () {
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	void ProcessAuthentication (bool success) {
		if (success) {
			MKLog.Log ("Authentication successful", null);
		} else {
			MKLog.Log ("Authentication failed", null);
		}
	}

	void LoadFriends() {
		Social.localUser.LoadFriends (success => {
		});
	}

	void LoadAchievements () {
		Social.LoadAchievements (achievements => {
			if (achievements.Length == 0)
				MKLog.Log ("No achievements found", null);
		});
	}

	void LoadScores (string leaderboardId) {
		Social.LoadScores (leaderboardId, scores => {
		});
	}

	public void ReportProgress (string achievementId, double progress) {
		Social.ReportProgress (achievementId, progress, success => {
		});
	}

	public void ReportScore (long score, string leaderboardId) {
		Social.ReportScore (score, leaderboardId, success => {
		});
	}

	public void ShowAchievements () {
		Social.ShowAchievementsUI ();
	}

	public void ShowLeaderboard () {
		Social.ShowLeaderboardUI ();
	}

    public void ConfigureFacebook() {
    }
}
