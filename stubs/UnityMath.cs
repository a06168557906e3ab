// Stand-in for the Unity engine's maths and small value types (Vector3, Quaternion, Mathf, Random,
// Color, Ray, Debug), written from the game's callers and Unity's documented behaviour.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(sqrMagnitude); }
		}

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1e-5f ? this / length : zero;
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		/// <summary>
		/// The angle in degrees between two directions, 0 to 180.
		/// </summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			float lengths = from.magnitude * to.magnitude;
			if (lengths < 1e-15f)
				return 0f;

			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / lengths, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return new Vector3(
				Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime),
				Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime),
				Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0, 0, 0, 1); }
		}

		/// <summary>
		/// Euler angles in degrees, 0 to 360, for rotations applied about z, then x, then y.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2 * (y * z - x * w);
				float angleX;
				float angleY;
				float angleZ;
				if (Math.Abs(m12) < 0.99999f)
				{
					angleX = (float)Math.Asin(-m12);
					angleY = (float)Math.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
					angleZ = (float)Math.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
				}
				else
				{
					angleX = (float)(-Math.Sign(m12) * Math.PI / 2);
					angleY = (float)Math.Atan2(-2 * (x * z - y * w), 1 - 2 * (y * y + z * z));
					angleZ = 0;
				}

				return new Vector3(Wrap(angleX * Mathf.Rad2Deg), Wrap(angleY * Mathf.Rad2Deg), Wrap(angleZ * Mathf.Rad2Deg));
			}
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 unit = axis.normalized;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float sin = (float)Math.Sin(half);
			return new Quaternion(unit.x * sin, unit.y * sin, unit.z * sin, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		/// <summary>
		/// The rotation whose forward axis points along the direction, with up kept as near the world's
		/// up as it can be.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 axisZ = forward.normalized;
			if (axisZ.sqrMagnitude == 0)
				return identity;

			Vector3 axisX = Vector3.Cross(Vector3.up, axisZ).normalized;
			if (axisX.sqrMagnitude == 0)
				axisX = Vector3.right;

			Vector3 axisY = Vector3.Cross(axisZ, axisX);
			float trace = axisX.x + axisY.y + axisZ.z;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				return new Quaternion((axisY.z - axisZ.y) / s, (axisZ.x - axisX.z) / s, (axisX.y - axisY.x) / s, s / 4);
			}

			if (axisX.x > axisY.y && axisX.x > axisZ.z)
			{
				float s = (float)Math.Sqrt(1 + axisX.x - axisY.y - axisZ.z) * 2;
				return new Quaternion(s / 4, (axisY.x + axisX.y) / s, (axisZ.x + axisX.z) / s, (axisY.z - axisZ.y) / s);
			}

			if (axisY.y > axisZ.z)
			{
				float s = (float)Math.Sqrt(1 + axisY.y - axisX.x - axisZ.z) * 2;
				return new Quaternion((axisY.x + axisX.y) / s, s / 4, (axisZ.y + axisY.z) / s, (axisZ.x - axisX.z) / s);
			}

			float t = (float)Math.Sqrt(1 + axisZ.z - axisX.x - axisY.y) * 2;
			return new Quaternion((axisZ.x + axisX.z) / t, (axisZ.y + axisY.z) / t, t / 4, (axisX.y - axisY.x) / t);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0)
			{
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}

			float weightA = 1 - t;
			float weightB = t;
			if (dot < 0.9995f)
			{
				double angle = Math.Acos(dot);
				double sin = Math.Sin(angle);
				weightA = (float)(Math.Sin((1 - t) * angle) / sin);
				weightB = (float)(Math.Sin(t * angle) / sin);
			}

			var result = new Quaternion(a.x * weightA + b.x * weightB, a.y * weightA + b.y * weightB, a.z * weightA + b.z * weightB, a.w * weightA + b.w * weightB);
			float length = (float)Math.Sqrt(result.x * result.x + result.y * result.y + result.z * result.z + result.w * result.w);
			return new Quaternion(result.x / length, result.y / length, result.z / length, result.w / length);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			var axis = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 twice = 2f * Vector3.Cross(axis, point);
			return point + rotation.w * twice + Vector3.Cross(axis, twice);
		}

		private static float Wrap(float degrees)
		{
			degrees %= 360f;
			return degrees < 0 ? degrees + 360f : degrees;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Sin(float radians) { return (float)Math.Sin(radians); }
		public static float Cos(float radians) { return (float)Math.Cos(radians); }

		/// <summary>
		/// 1 for zero and positive values, as in Unity.
		/// </summary>
		public static float Sign(float value)
		{
			return value >= 0f ? 1f : -1f;
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp(t, 0f, 1f);
		}

		/// <summary>
		/// Moves towards the target as a critically damped spring that settles in about smoothTime,
		/// over this frame's deltaTime, without overshooting.
		/// </summary>
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float deltaTime = Time.deltaTime;
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float output = target + (change + temp) * decay;

			if (target - current > 0f == output > target)
			{
				output = target;
				currentVelocity = deltaTime > 0 ? (output - target) / deltaTime : 0f;
			}

			return output;
		}

		/// <summary>
		/// Smooth gradient noise in 0..1 that changes gradually as the sample point moves.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			int cellX = (int)Math.Floor(x);
			int cellY = (int)Math.Floor(y);
			float fractionX = x - cellX;
			float fractionY = y - cellY;
			float fadeX = Fade(fractionX);
			float fadeY = Fade(fractionY);

			float bottom = Lerp(Gradient(cellX, cellY, fractionX, fractionY), Gradient(cellX + 1, cellY, fractionX - 1, fractionY), fadeX);
			float top = Lerp(Gradient(cellX, cellY + 1, fractionX, fractionY - 1), Gradient(cellX + 1, cellY + 1, fractionX - 1, fractionY - 1), fadeX);
			// The result is clamped to 0..1 here, unlike Unity, whose PerlinNoise can return
			// values slightly below 0 or above 1.
			return Clamp((Lerp(bottom, top, fadeY) + 1f) * 0.5f, 0f, 1f);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}

		private static float Gradient(int cellX, int cellY, float offsetX, float offsetY)
		{
			uint hash = (uint)(cellX * 374761393 + cellY * 668265263);
			hash = (hash ^ (hash >> 13)) * 1274126177;
			double angle = (hash ^ (hash >> 16)) / (double)uint.MaxValue * 2 * Math.PI;
			return (float)(Math.Cos(angle) * offsetX + Math.Sin(angle) * offsetY);
		}
	}

	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// Both ends included.
		/// </summary>
		public static float Range(float min, float max)
		{
			// NextDouble never returns 1, so in this stub max itself is never returned, unlike
			// Unity, whose float Range can return max.
			return min + (float)_random.NextDouble() * (max - min);
		}

		/// <summary>
		/// The maximum is excluded; min is returned when the range is empty.
		/// </summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
	}

	public struct Ray
	{
		private readonly Vector3 _origin;
		private readonly Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}

		/// <summary>
		/// The body is empty in this stub, so nothing is drawn, unlike Unity, which draws the line
		/// in the Scene view of the editor.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 direction, Color color)
		{
		}
	}
}
