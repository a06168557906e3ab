using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run of the game with the start's scenes and its own PlayerPrefs file.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string _prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected GameTest()
	{
		Begin();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		File.Delete(_prefsPath);
	}

	/// <summary>
	/// Quits the game and starts it again: PlayerPrefs are read back from the file.
	/// </summary>
	protected void NewRun()
	{
		EngineHost.Quit();
		Begin();
	}

	private void Begin()
	{
		EngineHost.Reset();
		PlayerPrefs.FilePath = _prefsPath;
		Scenes.Register();
	}

	protected static void Seconds(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds * 60); i++)
			EngineHost.Step(1f / 60f);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// The first level's scene on its own, its start delay over.
	/// </summary>
	protected static RaceManager StartRace()
	{
		Application.LoadLevel("dust-valley-1");
		Seconds(3.1f);
		return Find<RaceManager>();
	}

	/// <summary>
	/// Places a racer and lets one frame run, so its move reaches the triggers there.
	/// </summary>
	protected static void Place(Component racer, float x, float z)
	{
		racer.transform.position = new Vector3(x, 1, z);
		Seconds(1 / 60f);
	}
}
