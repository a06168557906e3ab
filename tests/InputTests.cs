/*
 * Checks how keys and touches become steering and braking, and how InputManager picks a scheme
 * from the platform and the saved control type. Keys go through the stub Input and time passes in
 * 1/60 s frames through Seconds, so ramped values are read after a known number of frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InputTests : GameTest
{
	[Fact]
	public void TheKeyboardSteersOnTheDesktopAndTouchIsChosenOnAPhone()
	{
		BaseGameInput input = InputManager.Instance.CurrentGameInput;
		Assert.IsType<KeyboardGameInput>(input);
		Input.SetKey(KeyCode.RightArrow, true);
		Seconds(0.5f);
		Assert.True(input.Steering > 0.5f);
		Input.SetKey(KeyCode.RightArrow, false);
		Seconds(0.2f);
		Assert.True(input.Steering < 0.01f);

		NewRun();
		// Set in the new run before InputManager.Instance is read there.
		Application.platform = RuntimePlatform.Android;
		Assert.IsType<TouchGameInput>(InputManager.Instance.CurrentGameInput);
	}

	[Fact]
	public void SteeringAndBrakingRampUpWhileHeldAndRightWinsOverLeft()
	{
		BaseGameInput input = InputManager.Instance.CurrentGameInput;
		Input.SetKey(KeyCode.LeftArrow, true);
		Input.SetKey(KeyCode.RightArrow, true);
		Input.SetKey(KeyCode.DownArrow, true);
		// Fifteen frames in, 0.4 to 0.6 fits a ramp of about two units a second. Positive steering
		// with both arrows held means right wins. Thirty more frames must reach exactly 1.
		Seconds(0.25f);
		Assert.InRange(input.Steering, 0.4f, 0.6f);
		Assert.InRange(input.Braking, 0.4f, 0.6f);
		Seconds(0.5f);
		Assert.Equal(new[] { 1f, 1f }, new[] { input.Steering, input.Braking });
	}

	[Fact]
	public void TheSavedControlTypeChoosesAmongSeveralSchemesAndOnlyAChangeIsAnnounced()
	{
		var keyboard = new KeyboardGameInput();
		// The same type twice, so Assert.Same tells by reference which entry the saved Touch
		// choice picked.
		var secondKeyboard = new KeyboardGameInput();
		var data = (PossibleInputData)Activator.CreateInstance(typeof(PossibleInputData), true);
		Scenes.Set(data, "_possibleInputs", new Dictionary<ControlType, BaseGameInput> { { ControlType.Keyboard, keyboard }, { ControlType.Touch, secondKeyboard } });
		PlayerPrefs.SetString("controlType", "Touch");
		InputManager inputManager = null;
		EngineHost.Build(() => inputManager = Scenes.Set(new GameObject("InputManager", typeof(InputManager)).GetComponent<InputManager>(), "_possibleInputsData", data));
		Assert.Same(secondKeyboard, inputManager.CurrentGameInput);

		int changes = 0;
		inputManager.OnInputChanged += () => changes++;
		// Keyboard gives the same input type as the current one and Gyroscope has no entry, so
		// neither is expected to raise OnInputChanged. A new TouchGameInput raises it once and
		// saves Touch.
		inputManager.SwitchInput(ControlType.Keyboard);
		inputManager.SwitchInput(ControlType.Gyroscope);
		Assert.Equal(0, changes);
		inputManager.SwitchInput(new TouchGameInput());
		Assert.Equal(1, changes);
		Assert.Equal("Touch", PlayerPrefs.GetString("controlType"));
	}

	[Fact]
	public void TouchButtonsShareTheirPressedStateByNameAndSteerOnAPhone()
	{
		Application.platform = RuntimePlatform.Android;
		BaseGameInput input = InputManager.Instance.CurrentGameInput;
		var pointer = new PointerEventData(null);
		TouchInputButton left = new GameObject("LeftButton", typeof(TouchInputButton)).GetComponent<TouchInputButton>();
		// The name differs by a space and queries use other letter cases, yet both buttons are
		// expected to share one state.
		TouchInputButton twin = new GameObject("Left Button", typeof(TouchInputButton)).GetComponent<TouchInputButton>();

		left.OnPointerDown(pointer);
		Seconds(0.5f);
		Assert.True(input.Steering < -0.5f);
		twin.OnPointerUp(pointer);
		Assert.True(TouchInputButton.GetButtonUp("left"));
		twin.OnPointerEnter(pointer);
		Assert.True(TouchInputButton.GetButtonDown("LEFT"));
		left.OnPointerExit(pointer);
		Assert.False(TouchInputButton.GetButtonDown("Left"));
		left.OnPointerDown(pointer);
		TouchInputButton.Reset();
		Assert.False(TouchInputButton.GetButtonDown("Left"));
		Assert.False(TouchInputButton.GetButtonDown("Jump"));

		TouchInputToggle toggle = new GameObject("BoostToggle", typeof(TouchInputToggle)).GetComponent<TouchInputToggle>();
		// Each pointer down flips the toggle.
		toggle.OnPointerDown(pointer);
		Assert.True(TouchInputToggle.GetToggleState("Boost"));
		toggle.OnPointerDown(pointer);
		Assert.False(TouchInputToggle.GetToggleState("Boost"));
	}
}
