/*
 * Drives the menu and level flow: scene loads through LevelManager, the unlock chain and kept
 * results, next-level order, vehicle choice and its unlock by rewarded video, and the menu robot's
 * animator triggers. NewRun restarts with the same PlayerPrefs file, so several tests check what
 * survives a restart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void TheMenuLoadsTheFirstOpenLevelThroughTheLoadingSceneAndALevelSceneChoosesItself()
	{
		var loaded = new List<string>();
		EngineHost.SceneLoaded += loaded.Add;
		Application.LoadLevel(0);
		LevelManager levelManager = LevelManager.Instance;
		Assert.Equal("dust-valley-1", levelManager.CurrentLevel.ID);

		levelManager.LoadSelectedLevel();
		Seconds(0.1f);
		// Loading comes between the menu and the level within 0.1 s, and the same LevelManager
		// outlives both loads.
		Assert.Equal(new[] { "MainMenu", "Loading", "dust-valley-1" }, loaded);
		Assert.Same(levelManager, LevelManager.Instance);

		levelManager.UpdateCurrentLevelStatus(true, 1, 50000);
		// After passing the first level, the restarted menu opens on dust-valley-2.
		NewRun();
		Application.LoadLevel(0);
		Assert.Equal("dust-valley-2", LevelManager.Instance.CurrentLevel.ID);

		NewRun();
		Application.LoadLevel("ice-ridge-1");
		// One frame lets a directly loaded level scene become LevelManager's current level.
		Seconds(1 / 60f);
		Assert.Equal("ice-ridge-1", LevelManager.Instance.CurrentLevel.ID);
	}

	[Fact]
	public void ALevelLoadAskedForBeforeSetUpRunsOnceALevelIsChosen()
	{
		// Asked for inside Build, before set-up; the load is expected to run later, once the first
		// level is chosen.
		EngineHost.Build(() => new GameObject("LevelManager", typeof(LevelManager)).GetComponent<LevelManager>().LoadSelectedLevel());
		Seconds(0.1f);
		Assert.Equal("dust-valley-1", Application.loadedLevelName);
	}

	[Fact]
	public void LevelsUnlockInAChainAndKeepTheirBestResults()
	{
		Application.LoadLevel(0);
		LevelManager levelManager = LevelManager.Instance;
		List<LevelData> levels = Enumerable.Range(0, levelManager.TotalInnerWorlds).SelectMany(i => levelManager.GetInnerWorldData(i).Levels).ToList();
		Assert.Equal(new[] { false, true, true, true }, levels.Select(level => level.Locked));

		levelManager.UpdateCurrentLevelStatus(false, 3, 60000);
		Assert.True(levels[1].Locked);
		levelManager.UpdateCurrentLevelStatus(true, 2, 70000);
		Assert.Equal(new[] { false, false, true, true }, levels.Select(level => level.Locked));
		// This failure keeps the level passed. Best position stays 2, last becomes 4, and the best
		// time drops from 70000 to 50000.
		levelManager.UpdateCurrentLevelStatus(false, 4, 50000);
		Assert.True(levelManager.IsLevelPassed(levels[0]));
		Assert.Equal(new[] { 2, 4 }, new[] { levelManager.GetBestPositionForLevel(levels[0]), levelManager.GetLastPositionForLevel(levels[0]) });
		Assert.Equal(50000f, levelManager.GetBestTimeForLevel(levels[0]));

		// Null, not an exception, is expected for -1 and 2.
		Assert.Null(levelManager.GetInnerWorldData(-1));
		Assert.Null(levelManager.GetInnerWorldData(2));
	}

	[Fact]
	public void TheNextLevelIsTheNextInItsWorldThenTheFirstOfTheNextWorld()
	{
		Application.LoadLevel(0);
		LevelManager levelManager = LevelManager.Instance;
		var chosen = new List<string>();
		for (int i = 0; i < 4; i++)
		{
			levelManager.SelectNextLevel();
			chosen.Add(levelManager.CurrentLevel.ID);
		}

		Assert.Equal(new[] { "dust-valley-2", "ice-ridge-1", "ice-ridge-2" }, chosen.Take(3));
		// Past the last level, only membership in the four levels is checked.
		Assert.Contains(chosen[3], new[] { "dust-valley-1", "dust-valley-2", "ice-ridge-1", "ice-ridge-2" });
	}

	[Fact]
	public void VehiclesWrapAroundAndTheChoiceIsKeptAndRaced()
	{
		Application.LoadLevel(0);
		VehicleSelect vehicleSelect = Find<VehicleSelect>();
		Assert.Equal("Falcon", ShownVehicle(vehicleSelect));
		var selected = new List<VehicleData>();
		vehicleSelect.OnVehicleSelected += selected.Add;

		// Going back from the first vehicle wraps to the last, Viper, which is announced though
		// locked.
		vehicleSelect.PreviousVehicle();
		Assert.Equal("Viper", ShownVehicle(vehicleSelect));
		Assert.True(selected.Last().Locked);
		vehicleSelect.NextVehicle();
		Assert.Equal("Falcon", ShownVehicle(vehicleSelect));
		vehicleSelect.NextVehicle();
		Assert.Equal(new[] { "Viper", "Falcon", "Hornet" }, selected.Select(vehicle => vehicle.Prefab.name));

		Application.LoadLevel("dust-valley-1");
		// The spawned racer takes the chosen prefab's name.
		Assert.Equal("Hornet", Find<Podracer>().name);
		NewRun();
		Application.LoadLevel(0);
		Assert.Equal("Hornet", ShownVehicle(Find<VehicleSelect>()));
	}

	[Fact]
	public void WatchingTheWholeRewardedVideoUnlocksTheVehicleAndSkippingItDoesNot()
	{
		Application.LoadLevel(0);
		VehicleSelect vehicleSelect = Find<VehicleSelect>();
		vehicleSelect.NextVehicle();
		VehicleData hornet = Resources.Load<VehicleSelectData>("Vehicles").Vehicles[1];

		// With no ad result set, then with Skipped, Hornet stays locked. Only Finished unlocks it,
		// and a new run still sees it unlocked.
		vehicleSelect.UnlockCurrentVehicle();
		Assert.True(hornet.Locked);
		Advertisement.SetNextResultForTest(ShowResult.Skipped);
		vehicleSelect.UnlockCurrentVehicle();
		Assert.True(hornet.Locked);
		Advertisement.SetNextResultForTest(ShowResult.Finished);
		vehicleSelect.UnlockCurrentVehicle();
		Assert.False(hornet.Locked);

		NewRun();
		Assert.False(Resources.Load<VehicleSelectData>("Vehicles").Vehicles[1].Locked);
	}

	[Fact]
	public void TheMenuRobotMovesAtRandomUntilTheLevelSelectIsShown()
	{
		Application.LoadLevel(0);
		RobotHelper robot = Find<RobotHelper>();
		List<string> triggers = Find<Animator>().Triggers;
		Seconds(1.1f);
		Assert.Equal(new[] { "Move" }, triggers);

		robot.ShowLevelSelect();
		// While the level select is shown, six seconds add no Move.
		Seconds(6);
		Assert.Equal(new[] { "Move", "ShowLevelSelect" }, triggers);

		robot.HideLevelSelect();
		Seconds(5.1f);
		// Take(4) allows more triggers after the Move that resumes within 5.1 s of hiding.
		Assert.Equal(new[] { "Move", "ShowLevelSelect", "HideLevelSelect", "Move" }, triggers.Take(4));
	}

	private static string ShownVehicle(VehicleSelect vehicleSelect)
	{
		// Single throws unless exactly one child is active, so each call also checks that one
		// vehicle is shown.
		return vehicleSelect.transform.Cast<Transform>().Single(child => child.gameObject.activeSelf).name;
	}
}
