/*
 * Singleton that fronts two ad networks: Unity Ads, called directly through the Advertisement API,
 * and AdMob, reached through AdmobAdAgent and AdmobAd. Initialise takes the AdvertData asset,
 * loading it from Resources when none is assigned. It then starts the throttling clock and, if the
 * current platform has an AdMob ID enabled, creates the agent and subscribes to its static events.
 * Those events and the Unity Ads show results are turned into the shared OnAdShown and OnAdFailed
 * events. CleanUp clears both events and unsubscribes. Interstitial calls share _lastTimeAdShown,
 * so two cannot be shown less than _interstialAdShownDelay seconds apart.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;
using FullInspector;
using FullSerializer;

[ScriptOrder(-900)]
public class AdvertManager : SingletonBaseBehavior<AdvertManager>
{
	public event EventHandler<AdSuccessMessage> OnAdShown;
	public event EventHandler<AdErroMessage> OnAdFailed;

	[fsIgnore]
	public bool IsUnityAdSupported
	{
		// True only when the Unity Ads API reports support, data is loaded, the switch is on and
		// an app ID is set.
		get { return Advertisement.isSupported && _advertData != null && _advertData.ShowUnityAdvert && !string.IsNullOrEmpty(_advertData.UnityAdAppId); }
	}

	[fsIgnore]
	public bool IsNeatplugAdmobBannerSupported
	{
		get
		{
			// Only Android and iPhone players can pass the checks below; every other platform,
			// including the editor, returns false.
			if (_advertData == null)
				return false;

			if(Application.platform == RuntimePlatform.Android && _advertData.ShowAdmobAdvertOnAndroid && !string.IsNullOrEmpty(_advertData.AdmobAndroidBannerId))
				return true;

			if(Application.platform == RuntimePlatform.IPhonePlayer && _advertData.ShowAdmobAdvertOniOs && !string.IsNullOrEmpty(_advertData.AdmobiOsBannerId))
				return true;

			return false;
		}
	}

	[fsIgnore]
	public bool IsNeatplugAdmobInterstitialSupported
	{
		get
		{
			if (_advertData == null)
				return false;

			if(Application.platform == RuntimePlatform.Android && _advertData.ShowAdmobAdvertOnAndroid && !string.IsNullOrEmpty(_advertData.AdmobAndroidInterstitialId))
				return true;

			if(Application.platform == RuntimePlatform.IPhonePlayer && _advertData.ShowAdmobAdvertOniOs && !string.IsNullOrEmpty(_advertData.AdmobiOsInterstitialId))
				return true;

			return false;
		}
	}


	/// <summary>
	/// Passed straight to AdmobAd.Init as its test flag.
	/// </summary>
	[SerializeField]
	private bool _testMode;

	[SerializeField]
	private AdvertData _advertData;

	/// <summary>
	/// Minimum gap in seconds between interstitials, compared against Time.time.
	/// </summary>
	[SerializeField]
	private float _interstialAdShownDelay;

	/// <summary>
	/// Time.time of the last interstitial. Example: with a 30 s delay and initialisation at 2 s,
	/// interstitial calls before 32 s return without showing anything.
	/// </summary>
	private double _lastTimeAdShown;

	protected override void Initialise ()
	{
		if (_advertData == null)
			LoadAdvertData();

		// Without ad data, AdMob is never set up and _lastTimeAdShown stays at zero.
		if (_advertData == null)
			return;
		
		_lastTimeAdShown = Time.time;

		InitializeNeatplugAdmobAds();
	}

	protected override void CleanUp ()
	{
		OnAdShown = null;
		OnAdFailed = null;

		// These events are static, so the handlers must be removed here or they would keep
		// referring to this instance after cleanup.
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= AdmobAdAgentOnOnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= AdmobAdAgentOnPresentScreenInterstitial;
		AdmobAdAgent.OnFailedToReceiveAd -= AdmobAdAgentOnOnFailedToReceiveAd;
		AdmobAdAgent.OnAdShown -= AdmobAdAgentOnOnAdShown;
	}

	private void LoadAdvertData ()
	{
		_advertData = Resources.Load<AdvertData>("AdvertIDs");
	}

	private void InitializeNeatplugAdmobAds ()
	{
		if (!IsNeatplugAdmobBannerSupported && !IsNeatplugAdmobInterstitialSupported)
			return;
		
		var admobAdAgent = new GameObject("AdmobAdAgent", new Type[]
			{
				typeof(AdmobAdAgent)
			});

		// Parented under the manager so the agent object is destroyed along with it.
		admobAdAgent.transform.parent = transform;

		AdmobAdAgent.OnFailedToReceiveAdInterstitial += AdmobAdAgentOnOnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += AdmobAdAgentOnPresentScreenInterstitial;
		AdmobAdAgent.OnFailedToReceiveAd += AdmobAdAgentOnOnFailedToReceiveAd;
		AdmobAdAgent.OnAdShown += AdmobAdAgentOnOnAdShown;

		if (Application.platform == RuntimePlatform.Android)
			AdmobAd.Instance().Init(_advertData.AdmobAndroidBannerId, _advertData.AdmobAndroidInterstitialId, _testMode);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
			AdmobAd.Instance().Init(_advertData.AdmobiOsBannerId, _advertData.AdmobiOsInterstitialId, _testMode);
	}

	/// <summary>
	/// AdMob callbacks raise events with a null sender; banner and interstitial load failures both
	/// map to FailedToLoad, carrying the network's error text.
	/// </summary>
	private void AdmobAdAgentOnOnFailedToReceiveAdInterstitial (string err)
	{
		if(OnAdFailed != null)
			OnAdFailed(null, new AdErroMessage(AdvertErrorType.FailedToLoad, err));
	}

	private void AdmobAdAgentOnOnFailedToReceiveAd (string err)
	{
		if(OnAdFailed != null)
			OnAdFailed(null, new AdErroMessage(AdvertErrorType.FailedToLoad, err));
	}

	/// <summary>
	/// The fixed message lets listeners tell AdMob banners apart from interstitials and from Unity
	/// zone IDs.
	/// </summary>
	private void AdmobAdAgentOnOnAdShown ()
	{
		if(OnAdShown != null)
			OnAdShown(null, new AdSuccessMessage(false, "Admob Banner"));
	}

	private void AdmobAdAgentOnPresentScreenInterstitial ()
	{
		if(OnAdShown != null)
			OnAdShown(null, new AdSuccessMessage(false, "Admob Interstitial"));
	}

	public void ShowUnityInterstitial (object sender)
	{
		// Returns silently inside the delay window and raises no event, unlike the not-ready case
		// below.
		if (Time.time - _lastTimeAdShown < _interstialAdShownDelay)
			return;
		
		if(!Advertisement.IsReady ())
		{
			if(OnAdFailed != null)
				OnAdFailed(sender, new AdErroMessage(AdvertErrorType.FailedToLoad));
			return;
		}

		// The clock resets only once an ad is actually requested, so a failed readiness check does
		// not restart the wait.
		_lastTimeAdShown = Time.time;

		// Shows the default placement with no result callback, so OnAdShown is never raised on
		// this path.
		Advertisement.Show ();
	}

	/// <summary>
	/// Not throttled, and it leaves _lastTimeAdShown untouched, so it does not delay later
	/// interstitials.
	/// </summary>
	public void ShowUnityAdvertisement(object sender, string zoneId)
	{
		if (!Advertisement.IsReady (zoneId))
		{
			if(OnAdFailed != null)
				OnAdFailed(sender, new AdErroMessage(AdvertErrorType.FailedToLoad, zoneId));
			return;
		}

		Advertisement.Show (zoneId, new ShowOptions{ 
			resultCallback = result => {
				// Finished and Skipped both count as shown, with WasAdSkipped telling them apart.
				// zoneId goes in the message so listeners know which placement reported.
				switch(result)
				{
					case ShowResult.Failed:
						if(OnAdFailed != null)
							OnAdFailed(sender, new AdErroMessage(AdvertErrorType.FailedToShow, zoneId));
						break;

					case ShowResult.Finished:
						if(OnAdShown != null)
							OnAdShown(sender, new AdSuccessMessage(false, zoneId));
						break;

					case ShowResult.Skipped:
						if(OnAdShown != null)
							OnAdShown(sender, new AdSuccessMessage(true, zoneId));
						break;

					default:
						if(OnAdFailed != null)
							OnAdFailed(sender, new AdErroMessage(AdvertErrorType.Unknown, zoneId));
						break;
				}
			}
		});
	}

	public void ShowAdmobInterstitial ()
	{
		if (Time.time - _lastTimeAdShown < _interstialAdShownDelay)
			return;
		
		// Unlike the Unity path, there is no readiness check or failure event; any call past the
		// delay resets the clock.
		_lastTimeAdShown = Time.time;
		
		AdmobAd.Instance().ShowInterstitialAd();
	}
}
