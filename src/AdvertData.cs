/*
 * Inspector-edited asset holding the ad settings: one switch for Unity ads with its app ID, and a
 * separate AdMob switch for Android and for iOS, each with a banner and an interstitial ID. Each
 * ID field is shown in the inspector only while its switch is on. Hiding a field does not clear
 * its stored value. The public properties are read-only and marked fsIgnore, so the serializer
 * skips them and stores only the backing fields. AdvertManager reads these values to decide which
 * ad networks to start.
 */
using UnityEngine;
using FullSerializer;
using FullInspector;

[System.Serializable]
public class AdvertData : BaseScriptableObject
{
	[InspectorName("Show Unity ads")]
	[SerializeField]
	private bool _showUnityAdvert;

	/// <summary>
	/// Hidden unless _showUnityAdvert is ticked, but AdvertManager still requires this to be
	/// non-empty before treating Unity ads as supported.
	/// </summary>
	[InspectorShowIf ("_showUnityAdvert")]
	[SerializeField]
	private string _unityAdAppId;

	[InspectorName("Show admob ads on Android")]
	[SerializeField]
	private bool _showAdmobAdvertOnAndroid;

	[InspectorName("Admob Android Banner ID")]
	[InspectorShowIf ("_showAdmobAdvertOnAndroid")]
	[SerializeField]
	private string _admobAndroidBannerId;

	[InspectorName("Admob Android Interstitial ID")]
	[InspectorShowIf ("_showAdmobAdvertOnAndroid")]
	[SerializeField]
	private string _admobAndroidInterstitialId;

	[InspectorName("Show admob ads on iOS")]
	[SerializeField]
	private bool _showAdmobAdvertOniOs;

	[InspectorShowIf ("_showAdmobAdvertOniOs")]
	[InspectorName("Admob iOS Banner ID")]
	[SerializeField]
	private string _admobiOSBannerId;

	[InspectorShowIf ("_showAdmobAdvertOniOs")]
	[InspectorName("Admob iOS Interstitial ID")]
	[SerializeField]
	private string _admobiOSInterstitialId;

	[fsIgnore]
	public bool ShowUnityAdvert
	{
		get { return _showUnityAdvert; }
	}

	[fsIgnore]
	public bool ShowAdmobAdvertOnAndroid
	{
		get { return _showAdmobAdvertOnAndroid; }
	}

	[fsIgnore]
	public bool ShowAdmobAdvertOniOs
	{
		get { return _showAdmobAdvertOniOs; }
	}

	[fsIgnore]
	public string UnityAdAppId
	{
		get { return _unityAdAppId; }
	}

	[fsIgnore]
	public string AdmobAndroidBannerId
	{
		get { return _admobAndroidBannerId; }
	}

	[fsIgnore]
	public string AdmobAndroidInterstitialId
	{
		get { return _admobAndroidInterstitialId; }
	}

	[fsIgnore]
	public string AdmobiOsBannerId
	{
		get { return _admobiOSBannerId; }
	}

	[fsIgnore]
	public string AdmobiOsInterstitialId
	{
		get { return _admobiOSInterstitialId; }
	}
}
