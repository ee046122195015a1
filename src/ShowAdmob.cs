/*
 * Loads an AdMob interstitial on Android and shows it only once loaded. Start sets up the shared
 * controller and subscribes to its load event, and OnDestroy unsubscribes.
 */
using UnityEngine;
using SA.Common.Pattern;

public class ShowAdmob : MonoBehaviour {
	private const string MY_INTERSTITIAL_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"; 
	
	private bool isInterstitialReady = false;
	
	// Use this for initialization
	void Start () {
		if(!AndroidAdMobController.Instance.IsInited)
			AndroidAdMobController.Instance.Init(string.Empty, MY_INTERSTITIAL_ID);
		
		AndroidAdMobController.Instance.SetInterstisialsUnitID(MY_INTERSTITIAL_ID);
		AndroidAdMobController.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
		// The integer upper bound is exclusive, so this loads on one start in three.
		if(Random.Range(0,3) == 1){
			AndroidAdMobController.Instance.LoadInterstitialAd();
		}
	}
	
	void OnDestroy () {
		AndroidAdMobController.Instance.OnInterstitialLoaded -= OnInterstisialsLoaded;
	}
	
	private void OnInterstisialsLoaded() {
		isInterstitialReady = true;
	}
	
	public void Show () {
		if(isInterstitialReady){
			AndroidAdMobController.Instance.ShowInterstitialAd();
			// Clearing the flag lets each loaded ad show once.
			isInterstitialReady = false;
		}
	}
	
	public void LoadAndShow () {
		AndroidAdMobController.Instance.StartInterstitialAd();
	}
}
