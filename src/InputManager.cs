/*
 * Holds the control schemes usable on this platform and the one in use, and ticks that one's
 * smoothing each frame. Initialise builds AvailableInputs from PossibleInputData. It takes the
 * only scheme if there is one and otherwise restores the choice saved under "controlType". Both
 * SwitchInput overloads save the new choice and raise OnInputChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using RuntimeUtils;
using UnityEngine;

[ScriptOrder(-1000)]
public class InputManager : SingletonBaseBehavior<InputManager>
{
	[SerializeField] private PossibleInputData _possibleInputsData;

	public event Action OnInputChanged;

	[fsIgnore]
	public Dictionary<ControlType, BaseGameInput> AvailableInputs { get; private set; }

	[fsIgnore]
	public BaseGameInput CurrentGameInput { get; private set; }

	private void Update()
	{
		if (CurrentGameInput == null)
			return;

		CurrentGameInput.Update();
	}

	protected override void Initialise()
	{
		if (_possibleInputsData == null)
		{
			_possibleInputsData = Resources.Load<PossibleInputData>("PossibleInputs");
			if (_possibleInputsData == null)
				return;
		}

		AvailableInputs = new Dictionary<ControlType, BaseGameInput>();
		foreach (var pair in _possibleInputsData.PossibleInputs)
		{
			// Null entries and schemes unavailable on this platform are left out, for example
			// keyboard on mobile.
			if (pair.Value == null || !pair.Value.IsAvailable)
				continue;

			AvailableInputs.Add(pair.Key, pair.Value);
		}

		if (AvailableInputs.Count == 1)
		{
			SwitchInput(AvailableInputs.First().Value);
		}
		else
		{
			// With nothing saved this parses ControlType.None, which selects nothing unless None
			// is a key in AvailableInputs.
			string controlTypeString = PlayerPrefs.GetString("controlType", ControlType.None.ToString());
			var controlType = (ControlType)Enum.Parse(typeof(ControlType), controlTypeString);
			SwitchInput(controlType);
		}
	}

	protected override void CleanUp()
	{
		OnInputChanged = null;
	}

	public void SwitchInput(ControlType controlType)
	{
		if (!AvailableInputs.ContainsKey(controlType))
			return;

		// The comparison is by concrete type, so choosing the scheme already in use neither saves
		// nor raises the event.
		if (CurrentGameInput == AvailableInputs[controlType])
			return;

		CurrentGameInput = AvailableInputs[controlType];

		PlayerPrefs.SetString("controlType", controlType.ToString());

		if (OnInputChanged != null)
		{
			OnInputChanged();
		}
	}

	public void SwitchInput(BaseGameInput input)
	{
		if (CurrentGameInput == input)
			return;

		CurrentGameInput = input;

		try
		{
			// First throws when the input is not a value in AvailableInputs; the input is still
			// made current and the event still fires, and only the save is skipped.
			ControlType controlType = AvailableInputs.First(pair => pair.Value == input).Key;
			PlayerPrefs.SetString("controlType", controlType.ToString());
		}
		catch (InvalidOperationException)
		{
			Debug.Log("Control type was not found in the available inputs.");
		}

		if (OnInputChanged != null)
		{
			OnInputChanged();
		}
	}
}
