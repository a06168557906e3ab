using System;
using UnityEngine;

namespace UnityUtils.CountdownTimer
{
	/// <summary>
	/// Counts down from its duration in scaled time while running, and stops at zero.
	/// </summary>
	public class CountdownTimer : MonoBehaviour
	{
		[SerializeField] private float _durationInSeconds;

		private bool _isRunning;
		private TimeSpan _remainingTime;

		public TimeSpan RemainingTime
		{
			get { return _remainingTime; }
		}

		public void StartCountdown()
		{
			_remainingTime = TimeSpan.FromSeconds(_durationInSeconds);
			_isRunning = true;
		}

		public void Pause()
		{
			_isRunning = false;
		}

		private void Update()
		{
			if (!_isRunning)
				return;

			_remainingTime -= TimeSpan.FromSeconds(Time.deltaTime);
			if (_remainingTime <= TimeSpan.Zero)
			{
				_remainingTime = TimeSpan.Zero;
				_isRunning = false;
			}
		}
	}
}
