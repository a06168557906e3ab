/*
 * Asset mapping each game input to the sprite shown for it, exposed read-only through the Sprites
 * property.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class ControlVisualData : BaseScriptableObject
{
	[fsIgnore]
	public Dictionary<BaseGameInput, Sprite> Sprites
	{
		get { return _sprites; }
	}

	[SerializeField]
	private Dictionary<BaseGameInput, Sprite> _sprites;
}
