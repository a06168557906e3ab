/*
 * On non-mobile platforms, held arrow keys steer and brake. R respawns, and P or Escape pauses, on
 * the frame the key goes down. The touch buttons also respawn or pause, once per press.
 */
using System;
using FullSerializer;
using UnityEngine;

[Serializable]
public class KeyboardGameInput : BaseGameInput
{
	[fsIgnore]
	public override bool IsAvailable
	{
		get { return !Application.isMobilePlatform; }
	}

	[fsIgnore]
	public override bool Respawn
	{
		get { return Input.GetKeyDown(KeyCode.R) || TouchInputButton.GetButtonPressed("Respawn"); }
	}

	[fsIgnore]
	public override bool Pause
	{
		get
		{
			return Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape) ||
				TouchInputButton.GetButtonPressed("Pause");
		}
	}

	[fsIgnore]
	public override bool IsSteeringLeft
	{
		get { return Input.GetKey(KeyCode.LeftArrow); }
	}

	[fsIgnore]
	public override bool IsSteeringRight
	{
		get { return Input.GetKey(KeyCode.RightArrow); }
	}

	[fsIgnore]
	public override bool IsBraking
	{
		get { return Input.GetKey(KeyCode.DownArrow); }
	}
}
