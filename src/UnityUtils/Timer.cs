using System;
using UnityEngine;

namespace UnityUtils.Timer
{
	/// <summary>
	/// Counts time in scaled time while running, so it stops while the game is paused.
	/// </summary>
	public class Timer : MonoBehaviour
	{
		private bool _isRunning;
		private TimeSpan _timeSpan;

		public TimeSpan TimeSpan
		{
			get { return _timeSpan; }
		}

		public void StartTimer()
		{
			_isRunning = true;
		}

		public void Pause()
		{
			_isRunning = false;
		}

		private void Update()
		{
			if (_isRunning)
				_timeSpan += TimeSpan.FromSeconds(Time.deltaTime);
		}
	}
}
