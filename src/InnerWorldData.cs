/*
 * Serialized description of one inner world. Load must run before ID or Levels are used, since
 * both are built there rather than serialized.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FullInspector;

[System.Serializable]
public class InnerWorldData : BaseObject
{
	public string ID { get { return _innerWorldIdentifier; } }
	public string Name { get { return _name; } }
	public string Description { get { return _description; } }
	public int CollectableItems { get { return _collectableItems; } }
	public List<LevelData> Levels { get { return _levels; } }

	[SerializeField]
	private string _name;

	[SerializeField]
	private string _description;

	[SerializeField]
	private int _collectableItems;

	[SerializeField]
	private string[] _levelIdentifiers;

	private string _innerWorldIdentifier;

	private List<LevelData> _levels;

	public void Load ()
	{
		// Example: the name "Deep Sea" gives the ID "deep-sea".
		_innerWorldIdentifier = _name.ToLowerInvariant().Replace(" ", "-");
		_levels = new List<LevelData>(_levelIdentifiers.Length);

		foreach (string identifier in _levelIdentifiers)
		{
			// Blank identifiers are skipped, so Levels can be shorter than the serialized array;
			// each LevelData links back to this world.
			if(string.IsNullOrEmpty(identifier))
				continue;

			_levels.Add(new LevelData(identifier, this));
		}
	}
}
