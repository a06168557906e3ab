// Stand-in for the Unity Ads service (UnityEngine.Advertisements), an ad service that is not rebuilt.
// No ad can be had on this machine: nothing is ready and every show ends Failed, unless a test's own
// call has set what the next show returns.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		private static ShowResult? _nextResult;

		/// <summary>
		/// Android and iPhone players only.
		/// </summary>
		public static bool isSupported
		{
			get { return Application.isMobilePlatform; }
		}

		/// <summary>
		/// For tests only: the result of the next show, which then counts as ready.
		/// </summary>
		public static void SetNextResultForTest(ShowResult result)
		{
			_nextResult = result;
		}

		internal static void Reset()
		{
			_nextResult = null;
		}

		public static bool IsReady()
		{
			return _nextResult.HasValue;
		}

		public static bool IsReady(string zoneId)
		{
			return _nextResult.HasValue;
		}

		public static void Show()
		{
			_nextResult = null;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			ShowResult result = _nextResult ?? ShowResult.Failed;
			_nextResult = null;
			if (options != null && options.resultCallback != null)
				options.resultCallback(result);
		}
	}
}
