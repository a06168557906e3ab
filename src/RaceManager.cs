/*
 * Runs one race. Start links the waypoints into a loop, subscribes to the player PodController's
 * events, and starts the race after _startRaceDelay, when player control, the timer and, for time
 * trials, the countdown begin. The pod's events then drive the death-zone countdown and the
 * game-over and race-completed screens, and LateUpdate ranks the player against the AI pods every
 * frame until the race ends. Pausing sets Time.timeScale to 0, and resuming and each scene change
 * set it back to 1 first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtils.CountdownTimer;
using UnityUtils.Timer;

public class RaceManager : MonoBehaviour
{
	[SerializeField] private RaceType _raceType;
	[SerializeField] private int _totalLaps;
	[SerializeField] private float _difficultyLevel;
	[SerializeField] private float _deathZoneDelay;
	[SerializeField] private float _startRaceDelay;
	[SerializeField] private Collider _lapTrigger;
	[SerializeField] private Collider _halfwayPointTrigger;
	[SerializeField] private LayerMask _instantDeathTriggerLayerMask;

	[SerializeField] private Timer _timer;
	[SerializeField] private CountdownTimer _countdownTimer;
	[SerializeField] private Transform _waypointParent;
	[SerializeField] private BaseScreen _inGameScreen;
	[SerializeField] private BaseScreen _pauseScreen;
	[SerializeField] private BaseScreen _gameOverScreen;
	[SerializeField] private BaseScreen _raceCompletedScreen;
	[SerializeField] private DeathZoneWarningScreen _deathZoneWarningScreen;

	private bool _didRaceStart;
	private bool _didRaceFinish;
	private bool _didPlayerPassLevel;
	private int _playerPosition;
	private RuntimeUtils.Run _deathZoneCountdownCoroutine;
	private PodController _podController;
	private List<PodAIController> _podAiControllers;
	private LevelManager _levelManager;
	private AdvertManager _advertManager;

	public int TotalLaps { get { return _totalLaps; } }
	public Collider LapTrigger { get { return _lapTrigger; } }
	public Collider HalfwayPointTrigger { get { return _halfwayPointTrigger; } }
	public LayerMask InstantDeathTriggerLayerMask { get { return _instantDeathTriggerLayerMask; } }
	public PodController PodController { get { return _podController; } }
	public bool RaceStarted { get { return _didRaceStart; } }
	/// <summary>
	/// A lap count above _totalLaps means the player has finished.
	/// </summary>
	public bool RacingInProgress { get { return _didRaceStart && _podController.CurrentLap <= _totalLaps; } }
	public int PlayerPosition { get { return _playerPosition; } }
	/// <summary>
	/// Counts the AI pods found at Start plus the player.
	/// </summary>
	public int TotalPlayers { get { return _podAiControllers.Count + 1; } }
	public float DifficultyLevel { get { return _difficultyLevel; } }
	public bool DidPlayerPassLevel { get { return _didPlayerPassLevel; } }
	public RaceType CurrentRaceType { get { return _raceType; } }
	public Timer Timer { get { return _timer; } }
	public Waypoint[] Waypoints { get; private set; }

	private void Start()
	{
		SetupWaypoints();

		_podController = FindObjectOfType<PodController>();
		_podController.OnEnteredDeathZone += HandleOnPlayerEnteredDeathZone;
		_podController.OnExitedDeathZone += HandleOnPlayerExitedDeathZone;
		_podController.OnCrashed += HandleOnPlayerCrashed;
		_podController.OnCompletedRace += HandleOnPlayerCompletedRace;

		_podAiControllers = new List<PodAIController>(FindObjectsOfType<PodAIController>());

		StartCoroutine(StartRaceWithDelay(_startRaceDelay));

		_levelManager = LevelManager.Instance;
		_advertManager = AdvertManager.Instance;
	}

	/// <summary>
	/// The pause input stands for the in-game screen's pause button.
	/// </summary>
	private void Update()
	{
		if (_inGameScreen.IsActive && InputManager.Instance.CurrentGameInput.Pause)
		{
			Pause();
		}
	}

	private void LateUpdate()
	{
		if (!_didRaceFinish) {
			CalculatePlayerPosition();
		}
	}

	public void Pause()
	{
		Time.timeScale = 0f;
		_inGameScreen.Hide();
		_pauseScreen.Show();
	}

	public void Resume()
	{
		Time.timeScale = 1f;
		_pauseScreen.Hide();
		_inGameScreen.Show();
	}

	public void GoToMainMenu()
	{
		Time.timeScale = 1f;
		_advertManager.ShowUnityInterstitial(this);
		Application.LoadLevel(0);
	}

	public void RestartRace()
	{
		Time.timeScale = 1f;
		_advertManager.ShowUnityInterstitial(this);
		Application.LoadLevel(Application.loadedLevel);
	}

	public void NextRace()
	{
		Time.timeScale = 1f;
		_advertManager.ShowUnityInterstitial(this);
		_levelManager.SelectNextLevel();
		_levelManager.LoadSelectedLevel();
	}

	private void HandleOnPlayerEnteredDeathZone()
	{
		// Shows the warning with the full delay and starts the countdown; if the pod leaves first,
		// the exit handler hides the warning and stops the countdown.
		_deathZoneWarningScreen.SetRemainingTime(_deathZoneDelay);
		_deathZoneWarningScreen.Show();
		_deathZoneCountdownCoroutine = RuntimeUtils.Run.Coroutine(DeathZoneCountdown(_deathZoneDelay));
	}

	private void HandleOnPlayerExitedDeathZone()
	{
		_deathZoneWarningScreen.Hide();
		_deathZoneCountdownCoroutine.Stop();
	}

	private void HandleOnPlayerCrashed() {
		// Stops LateUpdate's ranking, freezing the player position.
		_didRaceFinish = true;

		if (_deathZoneWarningScreen.IsActive) {
			_deathZoneWarningScreen.Hide();
		}

		_inGameScreen.Hide();
		_gameOverScreen.Show();
	}

	private void HandleOnPlayerCompletedRace() {
		_didRaceFinish = true;
		
		// A pod that has already crashed gets no result screen and no level status update.
		if (_podController.DidCrash) {
			return;
		}

		_timer.Pause();
		if (_countdownTimer != null)
		{
			_countdownTimer.Pause();
		}
		// Ranked once more here, because LateUpdate stops once _didRaceFinish is set.
		CalculatePlayerPosition();
		
		if (_deathZoneWarningScreen.IsActive) {
			_deathZoneWarningScreen.Hide();
			_deathZoneCountdownCoroutine.Stop();
		}

		_inGameScreen.Hide();

		// Survival passes just by finishing, Circuit needs first place, and TimeTrial needs
		// countdown time left. Elimination never passes here.
		_didPlayerPassLevel = _raceType == RaceType.Survival;
		if (_raceType == RaceType.Circuit && _playerPosition == 1)
		{
			_didPlayerPassLevel = true;
		}

		if (_countdownTimer != null && _raceType == RaceType.TimeTrial)
		{
			if (_countdownTimer.RemainingTime.TotalMilliseconds > 0)
			{
				_didPlayerPassLevel = true;				
			}
		}

		// Records the pass flag, the final position and the elapsed race time in milliseconds.
		_levelManager.UpdateCurrentLevelStatus(_didPlayerPassLevel, _playerPosition, _timer.TimeSpan.TotalMilliseconds);
		
		_raceCompletedScreen.Show();
	}

	private System.Collections.IEnumerator StartRaceWithDelay(float delay) {
		// WaitForSeconds uses scaled time, so pausing during the delay holds the start back.
		yield return new WaitForSeconds(delay);

		_didRaceStart = true;

		_podController.UserControlled = true;

		_inGameScreen.Show();
		_timer.StartTimer();

		if (_raceType == RaceType.TimeTrial && _countdownTimer != null)
		{
			_countdownTimer.StartCountdown();
		}
	}

	/// <summary>
	/// If not stopped first, this ends the race in game over. Explode alone neither sets DidCrash
	/// nor raises OnCrashed, so _didRaceFinish stays false here.
	/// </summary>
	private System.Collections.IEnumerator DeathZoneCountdown(float delay) {
		yield return new WaitForSeconds(delay);
		_inGameScreen.Hide();
		_deathZoneWarningScreen.Hide();

		_gameOverScreen.Show();
		_podController.Explode();
	}

	/// <summary>
	/// Numbers the waypoints from 1 in child order, skipping children without a Waypoint. Each
	/// waypoint's Next is set to the following waypoint's transform, and the last wraps to the
	/// first. An empty parent leaves an empty array.
	/// </summary>
	private void SetupWaypoints()
	{
		int index = 0;
		Waypoint previousWaypoint = null;
		List<Waypoint> waypoints = new List<Waypoint>();

		foreach (Transform child in _waypointParent)
		{
			Waypoint waypoint = child.GetComponent<Waypoint>();
			if (waypoint == null)
			{
				continue;
			}

			index++;
			waypoint.Index = index;

			if (previousWaypoint != null)
			{
				previousWaypoint.Next = child;
			}

			previousWaypoint = waypoint;
			waypoints.Add(waypoint);
		}

		if (previousWaypoint != null)
		{
			previousWaypoint.Next = waypoints[0].transform;
		}

		Waypoints = waypoints.ToArray();
	}

	/// <summary>
	/// Starts at 1 and adds one for each AI ahead: a higher lap, then on the same lap a higher
	/// waypoint index, then at the same waypoint a shorter distance to its target. AI without a
	/// waypoint are ignored. Example: player on lap 2 at waypoint 5, one AI on lap 3 and one on lap
	/// 2 at waypoint 5 but closer, gives position 3. Equal distances do not count as ahead.
	/// </summary>
	private void CalculatePlayerPosition()
	{
		_playerPosition = 1;
		if (_podController.CurrentWaypoint == null)
		{
			return;
		}

		float currentLap = _podController.CurrentLap;
		int waypointIndex = _podController.CurrentWaypoint.Index;
		float distanceToWaypoint = _podController.CurrentWaypoint.DistanceToTarget(_podController.transform);

		foreach (PodAIController aiController in _podAiControllers)
		{
			if (aiController.CurrentWaypoint == null)
			{
				continue;
			}

			if (aiController.CurrentLap < currentLap)
			{
				continue;
			}
			else if (aiController.CurrentLap > currentLap)
			{
				_playerPosition++;
				continue;
			}

			if (aiController.CurrentWaypoint.Index < waypointIndex)
			{
				continue;
			}
			else if (aiController.CurrentWaypoint.Index > waypointIndex)
			{
				_playerPosition++;
				continue;
			}

			float aiDistanceToWaypoint = aiController.CurrentWaypoint.DistanceToTarget(aiController.transform);
			if (aiDistanceToWaypoint < distanceToWaypoint)
			{
				_playerPosition++;
			}
		}
	}

	public enum RaceType
	{
		Circuit,
		Survival,
		TimeTrial,
		Elimination
	}
}
