/*
 * Turns UI buttons into named on/off switches. Each pointer down flips the instance's own state
 * and writes it to a static entry. The key is the object name, lowercased, with "toggle" removed
 * and trimmed. GetToggleState reads the entry case-insensitively and returns false for unknown
 * names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchInputToggle : Button
{
	[NonSerialized]
	private static Dictionary<string, bool> _touchInputStates;

	[NonSerialized]
	private string _inputName;

	[NonSerialized]
	private bool _toggleState;

	public static bool GetToggleState(string buttonName)
	{
		if (_touchInputStates == null)
			return false;

		buttonName = buttonName.ToLower();
		if (!_touchInputStates.ContainsKey(buttonName))
			return false;

		return _touchInputStates[buttonName];
	}

	protected override void Awake()
	{
		_inputName = name.ToLower().Replace("toggle", string.Empty).Trim();

		if (_touchInputStates == null)
			_touchInputStates = new Dictionary<string, bool>();

		// Unlike TouchInputButton, an existing entry keeps its value, while each new instance's
		// own state starts false, so its first press writes true.
		if (!_touchInputStates.ContainsKey(_inputName))
		{
			_touchInputStates.Add(_inputName, false);
		}

		base.Awake();
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		_toggleState = !_toggleState;
		_touchInputStates[_inputName] = _toggleState;
		base.OnPointerDown(eventData);
	}
}
