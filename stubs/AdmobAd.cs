// Stand-in for the Neatplug Admob plug-in (AdmobAd, AdmobAdAgent), an ad service that is not rebuilt.
// With no network an interstitial is never received, unless a test's own call has set it to present one.
using System;
using UnityEngine;

public class AdmobAd
{
	private static AdmobAd _instance;
	private static bool _presentNextInterstitial;

	private string _bannerId;
	private string _interstitialId;
	private bool _testMode;

	public static AdmobAd Instance()
	{
		if (_instance == null)
			_instance = new AdmobAd();

		return _instance;
	}

	/// <summary>
	/// For tests only: the next interstitial is presented instead of failing.
	/// </summary>
	public static void PresentNextInterstitialForTest()
	{
		_presentNextInterstitial = true;
	}

	internal static void Reset()
	{
		_instance = null;
		_presentNextInterstitial = false;
	}

	public string BannerId
	{
		get { return _bannerId; }
	}

	public string InterstitialId
	{
		get { return _interstitialId; }
	}

	public bool TestMode
	{
		get { return _testMode; }
	}

	public void Init(string bannerId, string interstitialId, bool testMode)
	{
		_bannerId = bannerId;
		_interstitialId = interstitialId;
		_testMode = testMode;
	}

	public void ShowInterstitialAd()
	{
		if (_presentNextInterstitial)
		{
			_presentNextInterstitial = false;
			AdmobAdAgent.RaisePresentScreenInterstitial();
			return;
		}

		AdmobAdAgent.RaiseFailedToReceiveAdInterstitial("No network: the interstitial could not be received.");
	}
}

public class AdmobAdAgent : MonoBehaviour
{
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnAdShown;
	public static event Action OnPresentScreenInterstitial;

	internal static void RaiseFailedToReceiveAdInterstitial(string reason)
	{
		if (OnFailedToReceiveAdInterstitial != null)
			OnFailedToReceiveAdInterstitial(reason);
	}

	internal static void RaisePresentScreenInterstitial()
	{
		if (OnPresentScreenInterstitial != null)
			OnPresentScreenInterstitial();
	}
}
