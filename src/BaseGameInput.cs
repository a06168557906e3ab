/*
 * Defines a control scheme: subclasses report raw states, and Update, which InputManager calls
 * each frame for the current input, turns them into smoothed Steering in [-1, 1] and Braking in
 * [0, 1]. Equality is by concrete type, so any two instances of one subclass are equal and hash
 * alike.
 */
using System;
using FullInspector;
using FullSerializer;
using UnityEngine;

[Serializable]
public abstract class BaseGameInput : BaseObject, IEquatable<BaseGameInput>
{
	[fsIgnore]
	public abstract bool IsAvailable { get; }

	[fsIgnore]
	public abstract bool Respawn { get; }

	[fsIgnore]
	public abstract bool Pause { get; }

	[fsIgnore]
	public abstract bool IsSteeringLeft { get; }

	[fsIgnore]
	public abstract bool IsSteeringRight { get; }

	[fsIgnore]
	public abstract bool IsBraking { get; }

	[fsIgnore]
	public float Steering { get; set; }

	[fsIgnore]
	public float Braking { get; set; }

	/// <summary>
	/// These four tuning values have no fsIgnore, so FullSerializer saves and loads them, while the
	/// runtime state above is skipped.
	/// </summary>
	public float SteeringSmoothSpeedMultiplier { get; set; }

	public float SteeringSmoothSpeedToRest { get; set; }

	public float BrakingSmoothSpeedMultiplier { get; set; }

	public float BrakingSmoothSpeedToRest { get; set; }

	public bool Equals(BaseGameInput other)
	{
		return GetType() == other.GetType();
	}

	public void Update()
	{
		if (IsSteeringRight || IsSteeringLeft)
		{
			// Right wins when both sides are held. Example: multiplier 2 and deltaTime 0.02 add
			// 0.04 per frame, so Steering goes from 0 to 1 in 25 frames.
			float direction = IsSteeringRight ? 1 : -1;
			Steering += SteeringSmoothSpeedMultiplier * Time.deltaTime * direction;
			Steering = Mathf.Clamp(Steering, -1f, 1f);
		}
		else
		{
			float velocity = 0f;
			Steering = Mathf.SmoothDamp(Steering, 0f, ref velocity, SteeringSmoothSpeedToRest);
		}

		if (IsBraking)
		{
			Braking += BrakingSmoothSpeedMultiplier * Time.deltaTime;
			Braking = Mathf.Clamp(Braking, 0f, 1f);
		}
		else
		{
			float velocity = 0f;
			Braking = Mathf.SmoothDamp(Braking, 0f, ref velocity, BrakingSmoothSpeedToRest);
		}
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj))
		{
			return false;
		}

		return ReferenceEquals(this, obj) || Equals((BaseGameInput)obj);
	}

	public override int GetHashCode()
	{
		return GetType().FullName.GetHashCode();
	}

	/// <summary>
	/// object.Equals(left, right) handles null and same-reference cases first, then calls
	/// Equals(object), so == compares concrete types.
	/// </summary>
	public static bool operator ==(BaseGameInput left, BaseGameInput right)
	{
		return Equals(left, right);
	}

	public static bool operator !=(BaseGameInput left, BaseGameInput right)
	{
		return !Equals(left, right);
	}
}
