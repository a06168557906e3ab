/*
 * Screen and advert tests cover several behaviours. Screens fire their transition events in order
 * and time animated transitions on real time. Race menu actions request interstitials, and pause
 * input is honoured only once the race has started. Admob setup depends on the platform, and Unity
 * and Admob interstitials share one cool-down. Unity zone adverts report each result. NewRun is
 * called between the phases of a test so that each platform case is checked from its own start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using Xunit;

public class ScreenAndAdvertTests : GameTest
{
	[Fact]
	public void AScreenWithoutAnAnimatorShowsAndHidesWithItsEvents()
	{
		GameOverScreen screen = null;
		EngineHost.Build(() =>
		{
			var screenObject = new GameObject("GameOverScreen");
			// The object is inactive before the screen is added, so Show has to activate it.
			screenObject.SetActive(false);
			screen = screenObject.AddComponent<GameOverScreen>();
		});
		var events = new List<string>();
		screen.OnBeginTransitionIn.AddListener(() => events.Add("begin in"));
		screen.OnFinishTransitionIn.AddListener(() => events.Add("finish in"));
		screen.OnBeginTransitionOut.AddListener(() => events.Add("begin out"));
		screen.OnFinishTransitionOut.AddListener(() => events.Add("finish out"));

		screen.Show();
		Seconds(1 / 60f);
		Assert.True(screen.gameObject.activeSelf && screen.IsActive);
		screen.Hide();
		Seconds(1 / 60f);
		Assert.False(screen.gameObject.activeSelf || screen.IsActive);
		Assert.Equal(new[] { "begin in", "finish in", "begin out", "finish out" }, events);
	}

	[Fact]
	public void AnAnimatedScreenFinishesInRealTimeWhilePausedAndSelectsItsFirstControl()
	{
		new GameObject("EventSystem", typeof(EventSystem));
		var screenObject = new GameObject("PauseScreen");
		Animator animator = screenObject.AddComponent<Animator>();
		// Enter and Exit each take 0.5 s. Because timeScale is 0, only real-time waiting can
		// finish them.
		animator.ClipLengths["Enter"] = 0.5f;
		animator.ClipLengths["Exit"] = 0.5f;
		var resumeButton = new GameObject("ResumeButton");
		GameOverScreen screen = Scenes.Set(screenObject.AddComponent<GameOverScreen>(), "_animator", animator, "_firstSelected", resumeButton);
		Time.timeScale = 0;

		screen.Show();
		screen.Hide();
		Seconds(0.3f);
		// The Hide issued during the entry does not cut it short. The screen becomes active once
		// Enter ends, and it selects its first control.
		Assert.True(screen.IsTransitioning && !screen.IsActive);
		Seconds(0.3f);
		Assert.True(screen.IsActive);
		Assert.Same(resumeButton, EventSystem.current.currentSelectedGameObject);

		screen.Hide();
		// The second Hide completes after the 0.5-second Exit clip.
		Seconds(0.6f);
		Assert.False(screen.IsTransitioning || screen.IsActive);
	}

	[Fact]
	public void PauseResumeRestartNextRaceAndMainMenuEachAskForAnInterstitial()
	{
		RaceManager race = StartRace();
		int interstitials = 0;
		// Interstitial requests are counted through OnAdFailed, and three are expected by the end.
		AdvertManager.Instance.OnAdFailed += (sender, message) => interstitials++;

		race.Pause();
		Assert.Equal(0, Time.timeScale);
		Assert.True(Scenes.Get<BaseScreen>(race, "_pauseScreen").IsActive);
		race.Resume();
		Assert.True(Scenes.Get<BaseScreen>(race, "_inGameScreen").IsActive && Time.timeScale == 1);

		race.RestartRace();
		// The old RaceManager compares equal to null once the restart has replaced it.
		Assert.True(race == null);
		Seconds(1 / 60f);
		Find<RaceManager>().NextRace();
		Seconds(0.1f);
		Assert.Equal("dust-valley-2", Application.loadedLevelName);
		Seconds(0.1f);
		Find<RaceManager>().GoToMainMenu();
		// The main menu is loaded as level 0.
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(3, interstitials);
	}

	[Fact]
	public void APauseKeyPausesTheRaceOnlyOnceItHasStarted()
	{
		Application.LoadLevel("dust-valley-1");
		RaceManager race = Find<RaceManager>();
		// P is pressed before the race has started and must not pause it.
		PressForAFrame(KeyCode.P);
		Seconds(3.1f);
		Assert.Equal(1, Time.timeScale);

		PressForAFrame(KeyCode.Escape);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Scenes.Get<BaseScreen>(race, "_pauseScreen").IsActive);

		NewRun();
		Application.platform = RuntimePlatform.Android;
		race = StartRace();
		var pointer = new PointerEventData(null);
		TouchInputButton pauseButton = new GameObject("PauseButton", typeof(TouchInputButton)).GetComponent<TouchInputButton>();
		// On Android the touch pause button pauses on pointer-down. Releasing it after Resume must
		// leave the game running.
		pauseButton.OnPointerDown(pointer);
		Seconds(2 / 60f);
		Assert.Equal(0, Time.timeScale);
		race.Resume();
		Seconds(2 / 60f);
		pauseButton.OnPointerUp(pointer);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void AdmobIsSetUpOnAndroidAndIPhoneOnlyAndReportsItsInterstitial()
	{
		Application.platform = RuntimePlatform.Android;
		AdvertManager adverts = AdvertManager.Instance;
		// On Android the manager gets exactly one child, which carries the Admob agent.
		Assert.NotNull(adverts.transform.Cast<Transform>().Single().GetComponent<AdmobAdAgent>());
		Assert.Equal("placeholder-admob-android-interstitial-id", AdmobAd.Instance().InterstitialId);
		var results = new List<string>();
		adverts.OnAdFailed += (sender, message) => results.Add(message.AdvertError.ToString());
		adverts.OnAdShown += (sender, message) => results.Add(message.Message);
		// The first interstitial reports FailedToLoad. After PresentNextInterstitialForTest, the
		// second one reports as shown.
		adverts.ShowAdmobInterstitial();
		AdmobAd.PresentNextInterstitialForTest();
		adverts.ShowAdmobInterstitial();
		Assert.Equal(new[] { "FailedToLoad", "Admob Interstitial" }, results);

		NewRun();
		Application.platform = RuntimePlatform.IPhonePlayer;
		Assert.NotNull(AdvertManager.Instance);
		Assert.Equal("placeholder-admob-ios-banner-id", AdmobAd.Instance().BannerId);

		NewRun();
		// With the platform left unset, no agent child is created and no banner id is set.
		Assert.Empty(AdvertManager.Instance.transform.Cast<Transform>());
		Assert.Null(AdmobAd.Instance().BannerId);
	}

	[Fact]
	public void UnityAndAdmobInterstitialsShareOneCoolDown()
	{
		Application.platform = RuntimePlatform.Android;
		// The cool-down is shortened to 10 s, and this one timer is shared by Unity and Admob
		// requests.
		AdvertManager adverts = Scenes.Set(AdvertManager.Instance, "_interstialAdShownDelay", 10f);
		int failures = 0;
		adverts.OnAdFailed += (sender, message) => failures++;

		adverts.ShowUnityInterstitial(this);
		Assert.Equal(0, failures);
		Seconds(10.1f);
		adverts.ShowUnityInterstitial(this);
		adverts.ShowAdmobInterstitial();
		// Within the cool-down started by the Unity advert, both the Admob request and the Unity
		// request fail.
		adverts.ShowUnityInterstitial(this);
		Assert.Equal(2, failures);
		Seconds(10.1f);
		adverts.ShowAdmobInterstitial();
		Assert.Equal(3, failures);
	}

	[Fact]
	public void ZoneAdvertsReportEachResult()
	{
		AdvertManager adverts = AdvertManager.Instance;
		var results = new List<string>();
		adverts.OnAdShown += (sender, message) => results.Add(message.WasAdSkipped ? "skipped" : "finished");
		adverts.OnAdFailed += (sender, message) => results.Add(message.AdvertError.ToString());

		// With no result queued, the first request reports FailedToLoad. Finished, Skipped and
		// Failed then map to finished, skipped and FailedToShow.
		adverts.ShowUnityAdvertisement(this, "rewardedVideo");
		foreach (ShowResult result in new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed })
		{
			Advertisement.SetNextResultForTest(result);
			adverts.ShowUnityAdvertisement(this, "rewardedVideo");
		}

		Assert.Equal(new[] { "FailedToLoad", "finished", "skipped", "FailedToShow" }, results);
	}

	private static void PressForAFrame(KeyCode key)
	{
		// The key is held for exactly one 60 Hz frame.
		Input.SetKey(key, true);
		Seconds(1 / 60f);
		Input.SetKey(key, false);
	}
}
