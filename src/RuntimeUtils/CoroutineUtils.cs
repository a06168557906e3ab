using System.Collections;
using UnityEngine;

namespace RuntimeUtils
{
	public static class CoroutineUtils
	{
		/// <summary>
		/// Waits in unscaled time, so it also ends while the game is paused.
		/// </summary>
		public static IEnumerator WaitForRealSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end)
				yield return null;
		}
	}
}
