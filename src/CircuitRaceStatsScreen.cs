/*
 * Shows the player's race position and lap from a RaceManager. The racer and lap totals are
 * written once in Start, while position and lap refresh every frame.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class CircuitRaceStatsScreen : BaseScreen
{
	[SerializeField]
	private Text _positionText;

	[SerializeField]
	private Text _lapText;

	[SerializeField]
	private Text _racerCount;

	[SerializeField]
	private Text _totalLapCount;

	[SerializeField]
	private RaceManager _raceManager;

	private void Start()
	{
		// Falls back to the first RaceManager in the scene when none is assigned in the inspector.
		if (_raceManager == null)
			_raceManager = FindObjectOfType<RaceManager>();

		_racerCount.text = _raceManager.TotalPlayers.ToString();
		_totalLapCount.text = _raceManager.TotalLaps.ToString();
	}

	private void Update()
	{
		_positionText.text = _raceManager.PlayerPosition.ToString(CultureInfo.InvariantCulture);
		_lapText.text = _raceManager.PodController.CurrentLap.ToString(CultureInfo.InvariantCulture);
	}
}
