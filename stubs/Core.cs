// Stand-in for the console SDK's Sce.PlayStation.Core maths types, which no registry serves.
// Only the members that src/ calls.
namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float value) { X = value; Y = value; }
		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

		/// <summary>The alpha of a colour, the same value as W.</summary>
		public float A { get { return W; } set { W = value; } }
	}

	public static class FMath
	{
		public const float PI = (float)System.Math.PI;

		public static float Sin(float x) { return (float)System.Math.Sin(x); }
		public static float Cos(float x) { return (float)System.Math.Cos(x); }
		public static float Abs(float x) { return System.Math.Abs(x); }
		public static float Floor(float x) { return (float)System.Math.Floor(x); }
		public static float Ceiling(float x) { return (float)System.Math.Ceiling(x); }
		public static float Round(float x) { return (float)System.Math.Round(x); }
		public static float Pow(float x, float y) { return (float)System.Math.Pow(x, y); }
	}

	public static class Colors
	{
		public static readonly Vector4 Black = new Vector4(0f, 0f, 0f, 1f);
		public static readonly Vector4 White = new Vector4(1f, 1f, 1f, 1f);
	}
}
