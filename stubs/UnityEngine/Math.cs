// Stand-in for the engine's math types (UnityEngine): vectors, rotations, colours, boxes and the
// seeded random generator, with the engine's conventions (left-handed, y up, degrees).
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0f)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f);
		public static Vector3 right => new Vector3(1f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		/// <summary>
		/// A zero vector gives NaN components here, while Unity returns the zero vector for a very
		/// short one.
		/// </summary>
		public Vector3 normalized => this / magnitude;

		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
		public static Vector3 operator /(Vector3 v, float f) => new Vector3(v.x / f, v.y / f, v.z / f);

		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		/// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
		public static Quaternion Euler(float x, float y, float z) => Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);

		static Quaternion Axis(float x, float y, float z, float degrees)
		{
			float s = (float)Math.Sin(degrees * Math.PI / 360), c = (float)Math.Cos(degrees * Math.PI / 360);
			return new Quaternion(x * s, y * s, z * s, c);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public Vector3 eulerAngles => new Vector3(
			Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
			Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
			Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

		static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
		}
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

		/// <summary>Lerps the other way round the circle where that is shorter.</summary>
		public static float LerpAngle(float a, float b, float t) => a + (((b - a) % 360 + 540) % 360 - 180) * Math.Clamp(t, 0f, 1f);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Bounds
	{
		public Vector3 min, max;

		public Vector3 size => max - min;

		/// <summary>The eight corners of the unit box from 0 to 1, mapped.</summary>
		internal static Vector3[] Corners(Func<Vector3, Vector3> map) => Enumerable.Range(0, 8).Select(i => map(new Vector3(i & 1, i >> 1 & 1, i >> 2))).ToArray();

		internal static Bounds Around(Vector3[] p) => new Bounds
		{
			min = new Vector3(p.Min(v => v.x), p.Min(v => v.y), p.Min(v => v.z)),
			max = new Vector3(p.Max(v => v.x), p.Max(v => v.y), p.Max(v => v.z))
		};
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		/// <summary>
		/// Uses System.Random, so a given seed gives a different sequence from Unity's own
		/// generator.
		/// </summary>
		public static void InitState(int seed) => generator = new System.Random(seed);

		/// <summary>The maximum is excluded.</summary>
		public static int Range(int min, int max) => generator.Next(min, max);

		/// <summary>
		/// NextDouble stays below 1, so max is never returned here, whereas Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}
}
