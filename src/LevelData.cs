/*
 * Runtime record of a level and its parent world, optionally gated by a LockData that compares a
 * PlayerPrefs integer with an expected value.
 */
using UnityEngine;

public class LevelData
{
	public string ID { get { return _levelIdentifier; } }
	/// <summary>
	/// A level with no lock set is always unlocked.
	/// </summary>
	public bool Locked { get { return _lockData != null && _lockData.IsLocked(); } }
	public InnerWorldData Parent { get { return _parentWorldData; } }

	private readonly string _levelIdentifier;
	private LockData _lockData;
	private readonly InnerWorldData _parentWorldData;

	public LevelData (string id, InnerWorldData parent)
	{
		_levelIdentifier = id;
		_parentWorldData = parent;
	}

	public void SetLock (LockData lockData)
	{
		_lockData = lockData;
	}

	public class LockData
	{
		private readonly string _scoreIdentifier;
		private readonly int _expectedValue;

		public LockData (string scoreId, int value)
		{
			_expectedValue = value;
			_scoreIdentifier = scoreId;
		}

		public bool IsLocked ()
		{
			// A missing key counts as locked. Otherwise the level stays locked unless the stored
			// value equals the expected one exactly, so a larger value does not unlock it.
			if (!PlayerPrefs.HasKey(_scoreIdentifier))
				return true;

			return PlayerPrefs.GetInt(_scoreIdentifier) != _expectedValue;
		}
	}
}
