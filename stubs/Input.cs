// Stand-in for the console SDK's Sce.PlayStation.Core.Input, which no registry serves.
// Both devices read the current frame of the device on standard input (Device.cs).
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
	public struct GamePadData
	{
		/// <summary>Buttons held this frame, one bit each in the order of Device.ButtonNames.</summary>
		internal uint Buttons;
	}

	public static class GamePad
	{
		public static GamePadData GetData(int index)
		{
			return new GamePadData { Buttons = Device.Buttons };
		}
	}

	public enum TouchStatus
	{
		Down,
		Move,
		Up
	}

	/// <summary>One finger, in screen pixels from the top left corner.</summary>
	public struct TouchData
	{
		internal TouchStatus Status;
		internal float X;
		internal float Y;
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int index)
		{
			var touches = new List<TouchData>();
			if (Device.TouchDown) {
				touches.Add(new TouchData { Status = Device.PrevTouchDown ? TouchStatus.Move : TouchStatus.Down, X = Device.TouchX, Y = Device.TouchY });
			} else if (Device.PrevTouchDown) {
				touches.Add(new TouchData { Status = TouchStatus.Up, X = Device.TouchX, Y = Device.TouchY });
			}
			return touches;
		}
	}
}
