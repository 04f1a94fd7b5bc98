using UnityEngine;
#if UNITY_IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
#endif

// -------------------------------------------------------
public class SocialController : MonoSingletonAuto<SocialController>
{
	// -------------------------------------------------------
	void Start()
	{
	}

	// -------------------------------------------------------
	public void Log(string str)
	{
	}

	// -------------------------------------------------------
	public void StartAuthenticate()
	{
		Log ("Authenticate request");
		Social.localUser.Authenticate (AuthenticationCallback);
	}

	// -------------------------------------------------------
	public void AuthenticationCallback(bool success)
	{
		if(success)
		{
			Log("Authenticated successfully");
		}
		else
		{
			Log("Failed to Authenticate");
		}
	}

	// -------------------------------------------------------
	public bool ReportScore(int score)
	{
		if(Social.localUser.authenticated)
		{
			Log ("Report score request");
			Social.ReportScore(score, "leaderboard" , ReportScoreCallback);
			return true;
		}
		return false;
	}

	// -------------------------------------------------------
	public void ReportScoreCallback(bool success)
	{
		if(success)
		{
			Log("Reported score successfully");
		}
		else
		{
			Log("Failed to report score");
		}
	}

	// -------------------------------------------------------
	public bool ShowLeaderboards()
	{
		if(Social.localUser.authenticated)
		{
			Log("Show leaderboards request");
			Social.ShowLeaderboardUI();
			return true;
		}
		return false;
	}
}
