// Stand-in for the Android ad and Google Play plugin (SA.Common.Pattern and its controllers). There
// is no ad network and no Google Play here: an ad loads at once, and what would show on the device
// is printed. The leaderboard keeps the best score of each id for the run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	/// <summary>The instance's component is created on first use.</summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
	{
		static T instance;

		public static T Instance => instance ? instance : instance = new GameObject(typeof(T).Name).AddComponent<T>();
	}
}

public class AndroidAdMobController : SA.Common.Pattern.Singleton<AndroidAdMobController>
{
	string interstitialUnitId;
	public bool IsInited { get; private set; }
	public event Action OnInterstitialLoaded;

	public void Init(string bannersUnitId, string interstitialsUnitId)
	{
		IsInited = true;
		SetInterstisialsUnitID(interstitialsUnitId);
	}

	public void SetInterstisialsUnitID(string unitId) => interstitialUnitId = unitId;

	public void LoadInterstitialAd() => OnInterstitialLoaded?.Invoke();

	public void ShowInterstitialAd() => Debug.Log("ad: interstitial " + interstitialUnitId + " shown");

	public void StartInterstitialAd()
	{
		LoadInterstitialAd();
		ShowInterstitialAd();
	}
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static GPConnectionState State = GPConnectionState.STATE_DISCONNECTED;

	public void Connect()
	{
		Debug.Log("google play: connected");
		State = GPConnectionState.STATE_CONNECTED;
	}
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	static Dictionary<string, long> best = new Dictionary<string, long>();

	public void SubmitScoreById(string leaderboardId, long score, string scoreTag)
	{
		best[leaderboardId] = Math.Max(score, best.GetValueOrDefault(leaderboardId));
		Debug.Log($"leaderboard {leaderboardId}: submitted {score}");
	}

	public void ShowLeaderBoardById(string leaderboardId) => Debug.Log($"leaderboard {leaderboardId}: best {best.GetValueOrDefault(leaderboardId)}");
}
