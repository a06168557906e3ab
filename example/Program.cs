using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It loads the main menu, then reads standard input, one step a line:
/// "&lt;seconds&gt; [word ...]". A word that is a KeyCode name is held down during those seconds; any
/// other word is a click on the public method of that name ("Method" or "Component.Method") of a
/// component in the scene. Frames run at 60 a second.
/// </summary>
public static class Program
{
	private const float FrameLength = 1f / 60f;

	private static readonly string[] ScreenFields = { "_inGameScreen", "_pauseScreen", "_gameOverScreen", "_raceCompletedScreen", "_deathZoneWarningScreen" };

	private static RaceManager _raceManager;
	private static int _lastReportedSecond;

	public static void Main()
	{
		Scenes.Register();
		EngineHost.SceneLoaded += HandleSceneLoaded;
		Application.LoadLevel(0);
		AdvertManager.Instance.OnAdFailed += (sender, message) => Console.WriteLine("advert failed: {0} {1}", message.AdvertError, message.Message);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;

			var keys = new List<KeyCode>();
			foreach (string word in words.Skip(1))
			{
				KeyCode key;
				if (Enum.TryParse(word, out key) && Enum.IsDefined(typeof(KeyCode), key) && !char.IsDigit(word[0]))
					keys.Add(key);
				else
					Click(word);
			}

			keys.ForEach(key => Input.SetKey(key, true));
			int frames = (int)Math.Round(float.Parse(words[0], CultureInfo.InvariantCulture) / FrameLength);
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step(FrameLength);
				ReportRace();
			}

			keys.ForEach(key => Input.SetKey(key, false));
		}

		ReportLevels();
		EngineHost.Quit();
	}

	/// <summary>
	/// As a UI button wired to the method would: the first component in the scene that has it, or
	/// with "Component.Method", the component of that name.
	/// </summary>
	private static void Click(string word)
	{
		string[] names = word.Split('.');
		string methodName = names[names.Length - 1];
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method == null || method.DeclaringType.Assembly != typeof(RaceManager).Assembly || (names.Length > 1 && behaviour.GetType().Name != names[0]))
				continue;

			Console.WriteLine("click: {0}.{1}", behaviour.GetType().Name, methodName);
			try
			{
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException exception)
			{
				Console.Error.WriteLine(exception.InnerException);
			}

			return;
		}

		Console.WriteLine("unknown word skipped: {0}", word);
	}

	private static void HandleSceneLoaded(string sceneName)
	{
		Console.WriteLine("scene loaded: {0}", sceneName);
		_raceManager = UnityEngine.Object.FindObjectOfType<RaceManager>();
		_lastReportedSecond = -1;

		VehicleSelect vehicleSelect = UnityEngine.Object.FindObjectOfType<VehicleSelect>();
		if (vehicleSelect != null)
			vehicleSelect.OnVehicleSelected += vehicle => Console.WriteLine("vehicle selected: {0} ({1})", vehicle.Prefab.name, vehicle.Locked ? "locked" : "unlocked");

		if (_raceManager == null)
			return;

		foreach (string field in ScreenFields)
		{
			var screen = Scenes.Get<BaseScreen>(_raceManager, field);
			screen.OnFinishTransitionIn.AddListener(() => Console.WriteLine("screen shown: {0}", screen.name));
			screen.OnFinishTransitionOut.AddListener(() => Console.WriteLine("screen hidden: {0}", screen.name));
		}
	}

	/// <summary>
	/// Every second of race time: the time, and the lap and position as the in-game screen shows them.
	/// </summary>
	private static void ReportRace()
	{
		if (_raceManager == null || !_raceManager.RaceStarted)
			return;

		int second = (int)_raceManager.Timer.TimeSpan.TotalSeconds;
		if (second == _lastReportedSecond)
			return;

		var screen = Scenes.Get<CircuitRaceStatsScreen>(_raceManager, "_inGameScreen");
		if (Scenes.Get<Text>(screen, "_lapText").text.Length == 0)
			return;

		_lastReportedSecond = second;
		Console.WriteLine("race {0}s: lap {1}/{2}, position {3}/{4}", second,
			Scenes.Get<Text>(screen, "_lapText").text, Scenes.Get<Text>(screen, "_totalLapCount").text,
			Scenes.Get<Text>(screen, "_positionText").text, Scenes.Get<Text>(screen, "_racerCount").text);
	}

	private static void ReportLevels()
	{
		LevelManager levelManager = LevelManager.Instance;
		for (int i = 0; i < levelManager.TotalInnerWorlds; i++)
		{
			foreach (LevelData level in levelManager.GetInnerWorldData(i).Levels)
			{
				Console.WriteLine("level {0}: passed {1}, locked {2}, best time {3:F2}s, best position {4}, last position {5}",
					level.ID, levelManager.IsLevelPassed(level), level.Locked, levelManager.GetBestTimeForLevel(level) / 1000f,
					levelManager.GetBestPositionForLevel(level), levelManager.GetLastPositionForLevel(level));
			}
		}
	}
}
