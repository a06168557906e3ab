/*
 * Race tests run against a simulated engine in which Seconds advances game time and Place or
 * StayAt move a racer. Scenes.Get and Scenes.Set read and write private fields by name, so tests
 * can force laps, waypoints, speeds and screens directly. Most tests begin with StartRace.
 * RunTheStart instead replays a scripted session through Program.Main and returns the console
 * text. FinishRace, Approach and PositionWith each set up one situation and return the value that
 * situation is meant to expose.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityUtils.CountdownTimer;
using Xunit;

public class RaceTests : GameTest
{
	[Fact]
	public void TheStartDrivesTwoLapsToTheFinishAndTheNextRunStartsOnTheSecondLevel()
	{
		// The first run must finish both laps in first place and unlock the next level. The second
		// run begins with EngineHost.Reset yet loads dust-valley-2, so the pass recorded in the
		// first run must survive that reset.
		string firstRun = RunTheStart();
		Assert.Contains("race 19s: lap 1/2, position 1/3", firstRun);
		Assert.Contains("race 20s: lap 2/2, position 1/3", firstRun);
		// The regex rejects any line showing second or third place, so the player leads for the
		// whole race.
		Assert.DoesNotMatch("position [23]/3", firstRun);
		Assert.Contains("screen shown: RaceCompletedScreen", firstRun);
		// The best time must fall between 30 and 39.x seconds.
		Assert.Matches("level dust-valley-1: passed True, locked False, best time 3[0-9].[0-9]+s, best position 1, last position 1", firstRun);
		Assert.Contains("level dust-valley-2: passed False, locked False", firstRun);

		Assert.Contains("scene loaded: dust-valley-2", RunTheStart());
	}

	[Fact]
	public void ALapCountsOnlyAtTheLapLineAfterTheHalfwayPoint()
	{
		PodController pod = StartRace().PodController;
		// Crossing the lap line straight from the start adds no lap, because the halfway point at
		// (50, 0) has not been reached yet.
		Place(pod, -50, -38);
		Assert.Equal(1, pod.CurrentLap);

		Place(pod, 50, 0);
		Place(pod, -50, -38);
		// Backing out across the line and crossing it again still leaves the lap at 2, since the
		// halfway point must be passed anew before the next lap counts.
		Place(pod, -50, -48);
		Place(pod, -50, -38);
		Assert.Equal(2, pod.CurrentLap);
	}

	[Fact]
	public void TheResultDependsOnTheRaceType()
	{
		// FinishRace(type, countdown, aiAhead) returns whether the level was passed. Circuit fails
		// only when an AI is ahead. Survival and TimeTrial pass even with an AI ahead. A TimeTrial
		// fails when its 1-second countdown has expired. Elimination fails even with the player
		// leading.
		Assert.True(FinishRace(RaceManager.RaceType.Circuit, 120, false));
		Assert.False(FinishRace(RaceManager.RaceType.Circuit, 120, true));
		Assert.True(FinishRace(RaceManager.RaceType.Survival, 120, true));
		Assert.True(FinishRace(RaceManager.RaceType.TimeTrial, 120, true));
		Assert.False(FinishRace(RaceManager.RaceType.TimeTrial, 1, false));
		Assert.False(FinishRace(RaceManager.RaceType.Elimination, 120, false));
	}

	[Fact]
	public void AHeadOnWallOrAnInstantDeathTriggerExplodesThePod()
	{
		RaceManager race = StartRace();
		Podracer model = Find<Podracer>();
		Seconds(1);
		// After one second the pod still hovers at height 1, to three decimals.
		Assert.Equal(1f, race.PodController.transform.position.y, 3);

		// Driving on untouched for five more seconds ends in a head-on wall crash. The model is
		// then detached from the pod and all of its colliders are enabled.
		Seconds(5);
		Assert.True(race.PodController.DidCrash);
		Assert.True(Scenes.Get<BaseScreen>(race, "_gameOverScreen").IsActive);
		Assert.Null(model.transform.parent);
		Assert.True(Scenes.Get<Collider[]>(model, "_colliders").All(c => c.enabled));

		race = StartRace();
		// The point (0, -57) holds an instant-death trigger.
		Place(race.PodController, 0, -57);
		Assert.True(race.PodController.DidCrash);
	}

	[Fact]
	public void TheDeathZoneWarnsThenEndsTheRaceUnlessThePodLeavesInTime()
	{
		RaceManager race = StartRace();
		PodController pod = race.PodController;
		// Disabling the controller stops it from moving the pod, so StayAt alone decides where the
		// pod is.
		pod.enabled = false;
		BaseScreen warning = Scenes.Get<BaseScreen>(race, "_deathZoneWarningScreen");
		BaseScreen gameOver = Scenes.Get<BaseScreen>(race, "_gameOverScreen");

		StayAt(pod, 0, 57);
		Assert.True(warning.IsActive);
		StayAt(pod, 0, 45);
		// Leaving the zone hides the warning within a tenth of a second, and the 4 seconds after
		// that show that no countdown is still running.
		Seconds(0.1f);
		Assert.False(warning.IsActive);
		Seconds(4);
		Assert.False(gameOver.IsActive);

		StayAt(pod, 0, 57);
		Seconds(3.1f);
		// Staying in the zone for just over 3 seconds ends the race and strips the pod's
		// CharacterController.
		Assert.True(gameOver.IsActive);
		Assert.True(pod.GetComponent<CharacterController>() == null);

		race = StartRace();
		pod = race.PodController;
		pod.enabled = false;
		StayAt(pod, 0, 57);
		// The lap trigger is moved into the death zone and the pod is put on its final lap with
		// the next lap valid. The second StayAt then finishes the race inside the zone, and
		// waiting out the zone delay must not turn the result into a game over.
		race.LapTrigger.transform.position = new Vector3(0, 2, 57);
		Scenes.Set(pod, "_currentLap", 2, "_isNextLapValid", true);
		StayAt(pod, 0, 57);
		Seconds(3.1f);
		Assert.True(Scenes.Get<BaseScreen>(race, "_raceCompletedScreen").IsActive);
		Assert.False(Scenes.Get<BaseScreen>(race, "_gameOverScreen").IsActive);
		Assert.True(pod.GetComponent<CharacterController>() != null);
	}

	[Fact]
	public void AWallIsScrapedAtAGlancingAngleBouncedOffFastAndStopsASlowPod()
	{
		// Approach(yaw, speed, maxSpeed, frames) starts beside the east wall. At 30° the pod
		// scrapes along it: yaw and speed both drop, and the pod stays at or below x = 58.2.
		PodController pod = Approach(30, 20, 20, 3);
		Assert.True(pod.Yaw < 30);
		Assert.True(Scenes.Get<float>(pod, "_speed") < 20);
		Assert.True(pod.transform.position.x <= 58.2f);

		Assert.True(Approach(60, 20, 20, 2).IsCollidingHard);
		pod = Approach(50, 20, 20, 2);
		// A 50° hit is hard, and the collision movement points west, back away from the east wall.
		Assert.True(pod.IsCollidingHard && Scenes.Get<Vector3>(pod, "_collisionMovement").x < 0);

		// At 60° with speed 19 and maximum 60, the hit is not hard, and the pod is left with a
		// speed below 1.
		pod = Approach(60, 19, 60, 3);
		Assert.False(pod.IsCollidingHard);
		Assert.True(Scenes.Get<float>(pod, "_speed") < 1);
	}

	[Fact]
	public void ARacerInsideThePodsBoxPushesItSideways()
	{
		RaceManager race = StartRace();
		PodController pod = race.PodController;
		pod.transform.position = new Vector3(50, 1, -20);
		// The AI sits 2.5 units east of the pod, inside its box. One tenth of a second must push
		// the pod west and turn its yaw negative.
		Place(Find<PodAIController>(), 52.5f, -20);
		Seconds(0.1f);
		Assert.True(pod.transform.position.x < 50);
		Assert.True(pod.Yaw < 0);
	}

	[Fact]
	public void AiRacersAccelerateSteerAwayFromBordersAndCountLaps()
	{
		RaceManager race = StartRace();
		PodAIController ai = Find<PodAIController>();
		Seconds(1);
		Assert.True(ai.Speed > 0);
		// After one second the AI is moving and has turned to a heading between 0.5° and 90°.
		Assert.InRange(ai.transform.eulerAngles.y, 0.5f, 90);

		// With the player removed, 29 more seconds must bring every AI to lap 2 without any of
		// them being eliminated.
		race.PodController.gameObject.SetActive(false);
		Seconds(29);
		Assert.All(UnityEngine.Object.FindObjectsOfType<PodAIController>(), racer => Assert.True(racer.CurrentLap == 2 && racer.GetComponent<CharacterController>() != null));

		// AI racers follow the same lap rule as the pod: the line alone adds nothing, but the
		// halfway point and then the line add one lap.
		Place(ai, -50, -38);
		Assert.Equal(2, ai.CurrentLap);
		Place(ai, 50, 0);
		Place(ai, -50, -38);
		Assert.Equal(3, ai.CurrentLap);
	}

	[Fact]
	public void AiRacersAreEliminatedOnAHitOrAnInstantDeathTrigger()
	{
		StartRace();
		PodAIController[] ais = UnityEngine.Object.FindObjectsOfType<PodAIController>();
		// ais[0] is sent to the instant-death point. ais[1] is turned to yaw 0 and placed at z =
		// 58.1. Both must lose their CharacterController within 0.2 seconds.
		Scenes.Set(ais[1], "_yaw", 0f);
		Place(ais[0], 0, -57);
		Place(ais[1], 50, 58.1f);
		Seconds(0.2f);
		Assert.True(ais.All(ai => ai.GetComponent<CharacterController>() == null));
	}

	[Fact]
	public void TheInGameScreenShowsThePlayersPositionAgainstTheAi()
	{
		RaceManager race = StartRace();
		PodController pod = race.PodController;
		PodAIController[] ais = UnityEngine.Object.FindObjectsOfType<PodAIController>();
		Place(ais[1], -56, -12);
		Place(pod, -50, -5);
		Place(ais[0], -50, 45);
		// Two frames pass before the screen is read. The texts are expected to show position 2,
		// lap 1, three racers and two laps in total.
		Seconds(2 / 60f);
		Assert.Equal(2, race.PlayerPosition);
		Assert.Equal(new[] { "2", "1", "3", "2" }, new[] { "_positionText", "_lapText", "_racerCount", "_totalLapCount" }
			.Select(f => Scenes.Get<UnityEngine.UI.Text>(Scenes.Get<BaseScreen>(race, "_inGameScreen"), f).text));

		Place(pod, 0, 50);
		Seconds(1 / 60f);
		Assert.Equal(1, race.PlayerPosition);
	}

	[Fact]
	public void RacersRankByLapThenWaypointThenDistanceToTheNextOne()
	{
		RaceManager race = StartRace();
		PodController pod = race.PodController;
		PodAIController ai = Find<PodAIController>();
		// Every racer is disabled so that only the fields set here decide the ranking.
		pod.enabled = false;
		foreach (PodAIController racer in UnityEngine.Object.FindObjectsOfType<PodAIController>())
			Scenes.Set(racer, "_currentWaypoint", race.Waypoints[0]).enabled = false;

		Scenes.Set(pod, "_currentWaypoint", race.Waypoints[1]);
		pod.transform.position = new Vector3(-30, 1, 50);

		// A higher lap outranks an earlier waypoint, and a later waypoint outranks a nearer
		// position.
		Assert.Equal(2, PositionWith(race, ai, 2, race.Waypoints[0], 0));
		Assert.Equal(2, PositionWith(race, ai, 1, race.Waypoints[2], 0));
		// On the same lap and waypoint, the AI at x = -20 ranks ahead of the pod at x = -30. The
		// AI at x = -40 ranks behind it.
		Assert.Equal(2, PositionWith(race, ai, 1, race.Waypoints[1], -20));
		Assert.Equal(1, PositionWith(race, ai, 1, race.Waypoints[1], -40));
	}

	[Fact]
	public void TheCameraFollowsThePodLooksAtItInAHardCollisionAndTurnsSideOnAfterTheFinish()
	{
		RaceManager race = StartRace();
		PodController pod = race.PodController;
		CameraMovement rig = Find<CameraMovement>();
		Camera main = Scenes.Get<Camera>(rig, "_mainCamera");
		Seconds(0.5f);
		// After half a second the rig matches the pod's z, and the background camera copies the
		// main camera's field of view.
		Assert.Equal(pod.transform.position.z, rig.transform.position.z, 3);
		Assert.Equal(main.fieldOfView, Scenes.Get<Camera>(rig, "_backgroundCamera").fieldOfView);

		Scenes.Set(pod, "_isCollidingHard", true, "_collisionMovement", Vector3.right);
		Seconds(1 / 60f);
		// During a hard collision the main camera turns to face the pod, within 1°.
		Assert.True(Vector3.Angle(main.transform.rotation * Vector3.forward, pod.transform.position - main.transform.position) < 1);

		// Lap 3 on a two-lap race, together with UserControlled false, stands for a finished race,
		// after which the camera sits side-on at local (10, 2, 0).
		Scenes.Set(pod, "_isCollidingHard", false, "_currentLap", 3);
		pod.UserControlled = false;
		Seconds(1 / 60f);
		Assert.Equal(new Vector3(10, 2, 0).ToString(), main.transform.localPosition.ToString());
	}

	[Fact]
	public void ThePodModelHoversAroundItsPlace()
	{
		StartRace();
		Transform model = Find<HoverEffect>().transform;
		// Thirty frames are sampled. Each must stay within small bounds on x and y, and more than
		// 20 distinct heights prove that the model keeps moving.
		float[] heights = Enumerable.Range(0, 30).Select(i =>
		{
			Seconds(1 / 60f);
			Assert.InRange(model.localPosition.x, 0, 0.05f);
			return model.localPosition.y;
		}).ToArray();
		Assert.All(heights, h => Assert.InRange(h, 0, 0.1f));
		Assert.True(heights.Distinct().Count() > 20);
	}

	private string RunTheStart()
	{
		EngineHost.Reset();
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		var written = new StringWriter();
		// race.txt, read from the test output directory, supplies the console input for the whole
		// session.
		Console.SetIn(new StringReader(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "race.txt"))));
		Console.SetOut(written);
		try
		{
			Program.Main();
		}
		finally
		{
			// Console streams are restored in finally, so a throwing Main cannot leave later tests
			// writing into this StringWriter.
			Console.SetIn(input);
			Console.SetOut(output);
		}

		return written.ToString();
	}

	private static bool FinishRace(RaceManager.RaceType raceType, float countdown, bool aiAhead)
	{
		Application.LoadLevel("dust-valley-1");
		RaceManager race = Scenes.Set(Find<RaceManager>(), "_raceType", raceType);
		Scenes.Set(Find<CountdownTimer>(), "_durationInSeconds", countdown);
		// The finish is forced only after 4.5 simulated seconds, which gives a 1-second countdown
		// time to run out first.
		Seconds(4.5f);
		if (aiAhead)
			Scenes.Set(Find<PodAIController>(), "_currentLap", 4);

		// Lap 2 with the next lap marked valid makes the crossing at the lap line the finishing
		// one.
		Scenes.Set(race.PodController, "_currentLap", 2, "_isNextLapValid", true);
		Place(race.PodController, -50, -38);
		Assert.True(Scenes.Get<BaseScreen>(race, "_raceCompletedScreen").IsActive);
		return race.DidPlayerPassLevel;
	}

	/// <summary>
	/// The pod heads for the east wall from just beside it; the contact comes in the second frame.
	/// </summary>
	private static PodController Approach(float yaw, float speed, float maxSpeed, int frames)
	{
		PodController pod = StartRace().PodController;
		Scenes.Set(pod, "_yaw", yaw, "_smoothedYaw", yaw, "_speed", speed, "_maxSpeed", maxSpeed);
		pod.transform.position = new Vector3(57.9f, 1, 0);
		// The frames run at 60 per second.
		Seconds(frames / 60f);
		return pod;
	}

	private static void StayAt(PodController pod, float x, float z)
	{
		pod.transform.position = new Vector3(x, 1, z);
		// A zero-length Move runs the CharacterController at its new position without displacing
		// it, and then one frame passes.
		pod.GetComponent<CharacterController>().Move(Vector3.zero);
		Seconds(1 / 60f);
	}

	private static int PositionWith(RaceManager race, PodAIController ai, int lap, Waypoint waypoint, float x)
	{
		// The AI shares the pod's z of 50, so only lap, waypoint and x differ. One frame lets the
		// ranking update.
		Scenes.Set(ai, "_currentLap", lap, "_currentWaypoint", waypoint);
		ai.transform.position = new Vector3(x, 1, 50);
		Seconds(1 / 60f);
		return race.PlayerPosition;
	}
}
