/*
 * Reads on-screen buttons on mobile platforms: "Left", "Right" and "Down" count for as long as
 * they are held, while "Respawn" and "Pause" fire once per press, with Escape also pausing.
 */
using System;
using FullSerializer;
using UnityEngine;

[Serializable]
public class TouchGameInput : BaseGameInput
{
	[fsIgnore]
	public override bool IsAvailable
	{
		get { return Application.isMobilePlatform; }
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
		get { return TouchInputButton.GetButtonDown("Left"); }
	}

	[fsIgnore]
	public override bool IsSteeringRight
	{
		get { return TouchInputButton.GetButtonDown("Right"); }
	}

	[fsIgnore]
	public override bool IsBraking
	{
		get { return TouchInputButton.GetButtonDown("Down"); }
	}
}
