/*
 * Inspector-edited asset mapping each control type to its game input, stored through the private
 * field only.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;

[System.Serializable]
public class PossibleInputData : BaseScriptableObject
{
	[fsIgnore]
	public Dictionary<ControlType, BaseGameInput> PossibleInputs
	{
		get { return _possibleInputs; }
	}

	[SerializeField]
	private Dictionary<ControlType, BaseGameInput> _possibleInputs;
}
