// Stand-in for the console SDK's Sce.PlayStation.HighLevel.GameEngine2D.Base, which no registry
// serves: maths helpers, tweens, quads and Input2, which reads the device on standard input.
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public delegate float DTween(float t);

	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y) { X = x; Y = y; }
	}

	public static class Math
	{
		public static float Linear(float t)
		{
			return t;
		}

		public class RandGenerator
		{
			Random Random;

			public RandGenerator(int seed)
			{
				Random = new Random(seed);
			}

			/// <summary>A float from min (included) to max (excluded).</summary>
			public float NextFloat(float min, float max)
			{
				return min + (float)Random.NextDouble() * (max - min);
			}

			public float NextFloat0_1()
			{
				return (float)Random.NextDouble();
			}
		}
	}

	/// <summary>A quad: T its offset from the node's position, S its size.</summary>
	public struct TRS
	{
		internal Vector2 T;
		public Vector2 S;

		public static TRS Quad0_1 { get { return new TRS { S = new Vector2(1f) }; } }
	}

	public struct Bounds2
	{
		internal Vector2 Min;
		internal Vector2 Max;

		internal Bounds2(Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}

		public Vector2 Size { get { return Max - Min; } }
	}

	public static class Input2
	{
		public struct ButtonState
		{
			public bool Down;
			public bool Press;
		}

		public struct GamePadData
		{
			public ButtonState Up, Down, Left, Right, Square, Cross, Circle, Triangle, L, R, Start, Select;
		}

		/// <summary>The first finger: Pos runs from -1 to 1 on both axes, with y upward.</summary>
		public struct TouchData
		{
			public bool Down;
			public bool Press;
			public bool Release;
			public Vector2 Pos;
		}

		public static class GamePad
		{
			public static GamePadData GetData(int index)
			{
				return new GamePadData {
					Up = Button(0), Down = Button(1), Left = Button(2), Right = Button(3),
					Square = Button(4), Cross = Button(5), Circle = Button(6), Triangle = Button(7),
					L = Button(8), R = Button(9), Start = Button(10), Select = Button(11),
				};
			}

			static ButtonState Button(int bit)
			{
				bool now = (Device.Buttons & (1u << bit)) != 0;
				bool before = (Device.PrevButtons & (1u << bit)) != 0;
				return new ButtonState { Down = now, Press = now && !before };
			}
		}

		public static GamePadData GamePad0 { get { return GamePad.GetData(0); } }

		public static TouchData Touch00
		{
			get {
				return new TouchData {
					Down = Device.TouchDown,
					Press = Device.TouchDown && !Device.PrevTouchDown,
					Release = !Device.TouchDown && Device.PrevTouchDown,
					Pos = new Vector2(Device.TouchX / Device.ScreenWidth * 2f - 1f, 1f - Device.TouchY / Device.ScreenHeight * 2f),
				};
			}
		}
	}
}
