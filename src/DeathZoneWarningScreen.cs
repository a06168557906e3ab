/*
 * Counts down the time given to SetRemainingTime, once per frame, and shows it as seconds and
 * milliseconds, holding at zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeathZoneWarningScreen : BaseScreen
{
	[SerializeField]
	private Text _timeLeftText;

	private TimeSpan _remainingTime;

	private void Update()
	{
		if (_remainingTime > TimeSpan.Zero)
		{
			_remainingTime -= TimeSpan.FromSeconds(Time.deltaTime);
		}
		else
		{
			_remainingTime = TimeSpan.Zero;
		}

		// Example: 3.25 s shows as "03:250"; Seconds is the 0–59 part, so minutes do not appear.
		_timeLeftText.text = string.Format("{0:00}:{1:000}", _remainingTime.Seconds, _remainingTime.Milliseconds);
	}

	public void SetRemainingTime(float timeInSeconds)
	{
		_remainingTime = TimeSpan.FromSeconds(timeInSeconds);
	}
}
