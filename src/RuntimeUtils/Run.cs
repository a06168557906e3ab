using System;
using System.Collections;
using UnityEngine;

namespace RuntimeUtils
{
	/// <summary>
	/// Runs a coroutine on a hidden host object that outlives scene loads, and calls onComplete when
	/// the routine ends on its own. A stopped run never calls it.
	/// </summary>
	public class Run
	{
		private static MonoBehaviour _host;

		private Coroutine _coroutine;
		private bool _isStopped;

		private static MonoBehaviour Host
		{
			get
			{
				if (_host == null)
				{
					var hostObject = new GameObject("RuntimeUtils.Run", typeof(RunHost));
					UnityEngine.Object.DontDestroyOnLoad(hostObject);
					_host = hostObject.GetComponent<RunHost>();
				}

				return _host;
			}
		}

		public static Run Coroutine(IEnumerator routine, Action onComplete = null)
		{
			var run = new Run();
			run._coroutine = Host.StartCoroutine(run.RunRoutine(routine, onComplete));
			return run;
		}

		public void Stop()
		{
			_isStopped = true;
			if (_host != null)
				_host.StopCoroutine(_coroutine);
		}

		private IEnumerator RunRoutine(IEnumerator routine, Action onComplete)
		{
			while (!_isStopped && routine.MoveNext())
				yield return routine.Current;

			if (!_isStopped && onComplete != null)
				onComplete();
		}

		private class RunHost : MonoBehaviour
		{
		}
	}
}
