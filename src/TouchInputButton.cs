/*
 * Turns UI buttons into named virtual inputs held in static state. Each instance registers its
 * name in _touchInputStates on Awake and sets that entry as the pointer goes down, up, in and out.
 * Lookups ignore case and treat unknown names as not held. GetButtonPressed adds a once-per-press
 * read on top of the held state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchInputButton : Button
{
	/// <summary>
	/// Keys are GameObject names, lowercased, with "button" removed and trimmed; instances with the
	/// same name share one entry.
	/// </summary>
	[NonSerialized]
	private static Dictionary<string, bool> _touchInputStates;

	/// <summary>
	/// Names whose current press has been read by GetButtonPressed.
	/// </summary>
	[NonSerialized]
	private static readonly HashSet<string> _readPresses = new HashSet<string>();

	[NonSerialized]
	private string _inputName;

	public static bool GetButtonDown(string buttonName)
	{
		if (_touchInputStates == null)
			return false;

		buttonName = buttonName.ToLower();
		if (!_touchInputStates.ContainsKey(buttonName))
			return false;

		return _touchInputStates[buttonName];
	}

	/// <summary>
	/// True at the first read during each press, for actions such as pause that must not repeat while
	/// the button is held.
	/// </summary>
	public static bool GetButtonPressed(string buttonName)
	{
		// HashSet.Add returns false once the name is present, so only the first read during a
		// press is true; pointer down or enter removes the name to arm it again.
		return GetButtonDown(buttonName) && _readPresses.Add(buttonName.ToLower());
	}

	public static bool GetButtonUp(string buttonName)
	{
		return !GetButtonDown(buttonName);
	}

	public static void Reset()
	{
		if (_touchInputStates == null)
			return;

		// Keys are copied into a list so the dictionary is not enumerated while its values are
		// written.
		foreach (string key in new List<string>(_touchInputStates.Keys))
		{
			_touchInputStates[key] = false;
		}
	}

	protected override void Awake()
	{
		// Example: an object named "Left Button" becomes "left", which GetButtonDown("Left")
		// finds.
		_inputName = name.ToLower().Replace("button", string.Empty).Trim();

		if (_touchInputStates == null)
			_touchInputStates = new Dictionary<string, bool>();

		if (!_touchInputStates.ContainsKey(_inputName))
		{
			_touchInputStates.Add(_inputName, false);
		}
		else
		{
			// A repeated name resets the shared entry to false rather than adding a second one.
			_touchInputStates[_inputName] = false;
		}

		base.Awake();
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		_touchInputStates[_inputName] = true;
		_readPresses.Remove(_inputName);
		base.OnPointerDown(eventData);
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		_touchInputStates[_inputName] = false;
		base.OnPointerUp(eventData);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Entering counts as a press and exiting as a release, so a pointer moving onto or off the
		// button changes its state.
		_touchInputStates[_inputName] = true;
		_readPresses.Remove(_inputName);
		base.OnPointerEnter(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		_touchInputStates[_inputName] = false;
		base.OnPointerExit(eventData);
	}
}
