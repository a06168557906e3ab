/*
 * Asset mapping each game input to its display text, exposed read-only through the Text property.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class ControlTextData : BaseScriptableObject
{
	[fsIgnore]
	public Dictionary<BaseGameInput, string> Text
	{
		get { return _text; }
	}

	[SerializeField]
	private Dictionary<BaseGameInput, string> _text;
}
