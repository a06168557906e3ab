/*
 * Steers from device tilt and takes brake, respawn and pause from on-screen touch buttons, with
 * Escape also pausing.
 */
using System;
using FullSerializer;
using UnityEngine;

[Serializable]
public class GyroscopeGameInput : BaseGameInput
{
	public float GyroAccelerationEpsilon { get; set; }

	[fsIgnore]
	public override bool IsAvailable
	{
		// InputManager.Initialise leaves out inputs whose IsAvailable is false, so this scheme is
		// never added there.
		get { return false; }
	}

	[fsIgnore]
	public override bool Respawn
	{
		get { return TouchInputButton.GetButtonPressed("Respawn"); }
	}

	[fsIgnore]
	public override bool Pause
	{
		get { return TouchInputButton.GetButtonPressed("Pause") || Input.GetKeyDown(KeyCode.Escape); }
	}

	[fsIgnore]
	public override bool IsSteeringLeft
	{
		// GyroAccelerationEpsilon is a dead zone: with 0.1, an x of -0.3 steers left, while 0.05
		// steers neither way.
		get { return Input.acceleration.x < -GyroAccelerationEpsilon; }
	}

	[fsIgnore]
	public override bool IsSteeringRight
	{
		get { return Input.acceleration.x > GyroAccelerationEpsilon; }
	}

	[fsIgnore]
	public override bool IsBraking
	{
		get { return TouchInputButton.GetButtonDown("Brake"); }
	}
}
