// Stand-in for the console runtime's device (pad, touch screen and screen), which nothing here
// serves. Standard input is the pad and the touch screen, one command a line, read a frame at a
// time by SystemEvents.CheckEvents; the screen is printed as text by the "screen" command.
//   wait N | press B [B ...] | hold B [B ...] N | tap X Y | flick X1 Y1 X2 Y2 | until SCENE | screen
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using UI = Sce.PlayStation.HighLevel.UI;

namespace Sce.PlayStation.Core.Environment
{
	internal static class Device
	{
		internal const float ScreenWidth = 960f;
		internal const float ScreenHeight = 544f;
		const int UntilLimit = 36000;
		const int FlickMoveFrames = 3;

		/// <summary>Bit i of the button mask is ButtonNames[i].</summary>
		static readonly string[] ButtonNames = {
			"up", "down", "left", "right", "square", "cross", "circle", "triangle", "l", "r", "start", "select"
		};

		internal static uint Buttons;
		internal static uint PrevButtons;
		internal static bool TouchDown;
		internal static bool PrevTouchDown;
		internal static float TouchX;
		internal static float TouchY;
		static int Frame;

		struct Step
		{
			public uint Buttons;
			public bool Touch;
			public bool Moves;
			public float X, Y;
		}

		static Queue<Step> Steps = new Queue<Step>();
		static string Until;
		static int UntilFrames;

		/// <summary>Starts the next frame: the buttons and touch that the script gives it.</summary>
		internal static void NextFrame()
		{
			PrevButtons = Buttons;
			PrevTouchDown = TouchDown;
			Frame++;
			while (Steps.Count == 0) {
				if (Until != null) {
					if (ReachedUntil()) {
						Until = null;
						continue;
					}
					if (++UntilFrames > UntilLimit) {
						Console.WriteLine("until {0}: not reached", Until);
						System.Environment.Exit(1);
					}
					Buttons = 0;
					TouchDown = false;
					return;
				}
				string line = Console.In.ReadLine();
				if (line == null) {
					Console.Out.Flush();
					System.Environment.Exit(0);
				}
				Run(line.Trim());
			}
			Step step = Steps.Dequeue();
			Buttons = step.Buttons;
			TouchDown = step.Touch;
			if (step.Moves) {
				TouchX = step.X;
				TouchY = step.Y;
			}
		}

		static bool ReachedUntil()
		{
			Scene scene = Director.Instance == null ? null : Director.Instance.CurrentScene;
			return scene != null && scene.GetType().Name == Until;
		}

		static void Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) {
				return;
			}
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (w[0]) {
					case "wait":
						Repeat(new Step(), int.Parse(w[1]));
						break;
					case "press":
						Steps.Enqueue(new Step { Buttons = Mask(w, 1, w.Length) });
						Steps.Enqueue(new Step());
						break;
					case "hold":
						Repeat(new Step { Buttons = Mask(w, 1, w.Length - 1) }, int.Parse(w[w.Length - 1]));
						Steps.Enqueue(new Step());
						break;
					case "tap":
						Touch(true, float.Parse(w[1]), float.Parse(w[2]));
						Touch(false, float.Parse(w[1]), float.Parse(w[2]));
						break;
					case "flick":
						float x1 = float.Parse(w[1]), y1 = float.Parse(w[2]), x2 = float.Parse(w[3]), y2 = float.Parse(w[4]);
						Touch(true, x1, y1);
						for (int i = 1; i <= FlickMoveFrames; i++) {
							Touch(true, x1 + (x2 - x1) * i / FlickMoveFrames, y1 + (y2 - y1) * i / FlickMoveFrames);
						}
						Touch(false, x2, y2);
						break;
					case "until":
						Until = w[1];
						UntilFrames = 0;
						break;
					case "screen":
						PrintScreen();
						break;
					default:
						throw new FormatException();
				}
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				Console.Error.WriteLine("bad input line: " + line);
				System.Environment.Exit(2);
			}
		}

		static void Repeat(Step step, int frames)
		{
			for (int i = 0; i < frames; i++) {
				Steps.Enqueue(step);
			}
		}

		static void Touch(bool down, float x, float y)
		{
			Steps.Enqueue(new Step { Touch = down, Moves = true, X = x, Y = y });
		}

		static uint Mask(string[] words, int from, int to)
		{
			uint mask = 0;
			for (int i = from; i < to; i++) {
				int bit = Array.IndexOf(ButtonNames, words[i].ToLowerInvariant());
				if (bit < 0) {
					throw new FormatException();
				}
				mask |= 1u << bit;
			}
			return mask;
		}

		/// <summary>
		/// The frame and the current scene, then the visible texts in drawing order (the 2D
		/// scene's labels, then the UI's labels and buttons with their rectangles), then the
		/// visible sprites and UI images by image file with a count each.
		/// </summary>
		static void PrintScreen()
		{
			Scene scene = Director.Instance == null ? null : Director.Instance.CurrentScene;
			Console.WriteLine("screen frame {0} {1}", Frame, scene == null ? "-" : scene.GetType().Name);
			var fade = scene as TransitionSolidFade;
			var sprites = new List<string>();
			var counts = new Dictionary<string, int>();
			if (scene != null) {
				PrintNode(fade != null ? fade.NextScene : scene, sprites, counts);
			}
			foreach (UI.PlacedWidget p in UI.UISystem.VisibleWidgets()) {
				var label = p.Widget as UI.Label;
				var button = p.Widget as UI.Button;
				var image = p.Widget as UI.ImageBox;
				if (label != null && !string.IsNullOrEmpty(label.Text)) {
					Console.WriteLine("text " + Escape(label.Text));
				} else if (button != null) {
					Console.WriteLine("button {0},{1} {2}x{3} {4}", (int)p.X, (int)p.Y, (int)button.Width, (int)button.Height, Escape(button.Text ?? ""));
				} else if (image != null && image.Image != null) {
					Count(image.Image.FileName, sprites, counts);
				}
			}
			foreach (string name in sprites) {
				Console.WriteLine("sprite {0} x{1}", name, counts[name]);
			}
		}

		static void PrintNode(Node node, List<string> sprites, Dictionary<string, int> counts)
		{
			if (!node.Visible) {
				return;
			}
			var label = node as Label;
			var sprite = node as SpriteBase;
			if (label != null && !string.IsNullOrEmpty(label.Text)) {
				Console.WriteLine("text " + Escape(label.Text));
			} else if (sprite != null) {
				var list = node.Parent as SpriteList;
				TextureInfo info = sprite.TextureInfo ?? (list != null ? list.TextureInfo : null);
				Count(info == null ? "-" : info.Texture.FileName, sprites, counts);
			}
			foreach (Node child in node.Children) {
				PrintNode(child, sprites, counts);
			}
		}

		static void Count(string file, List<string> sprites, Dictionary<string, int> counts)
		{
			string name = System.IO.Path.GetFileName(file);
			if (!counts.ContainsKey(name)) {
				sprites.Add(name);
				counts[name] = 0;
			}
			counts[name]++;
		}

		static string Escape(string text)
		{
			return text.Replace("\n", "\\n");
		}
	}
}
