// Stand-in for the console SDK's Sce.PlayStation.HighLevel.UI, which no registry serves.
// Nothing is drawn, but widgets are laid out and take touches: a touch pressed and released on a
// visible button raises its ButtonAction, a shown dialog is centred, on top and modal, a vertical
// flick scrolls a ScrollPanel and a horizontal flick turns a PagePanel's page.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum LayoutOrientation { Horizontal, Vertical }
	public enum Anchors { None, Top }
	public enum LineBreak { Character, Word, Glyph }
	public enum HorizontalAlignment { Center, Right }
	public enum VerticalAlignment { Top, Middle, Bottom }
	public enum DialogBackgroundStyle { Custom }
	public enum ButtonStyle { Custom }
	public enum ScrollBarVisibility { ScrollingVisible }
	public enum FocusStyle { Wrap }

	public struct UIColor
	{
		internal float R, G, B, A;

		public UIColor(float r, float g, float b, float a)
		{
			R = r; G = g; B = b; A = a;
		}
	}

	public struct ImageRect
	{
		internal int X, Y, Width, Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x; Y = y; Width = width; Height = height;
		}
	}

	public struct NinePatchMargin
	{
		internal int Left, Top, Right, Bottom;

		public NinePatchMargin(int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}
	}

	public class UIFont
	{
		internal Font Font;

		public UIFont(FontAlias alias, float size, FontStyle style)
		{
			Font = new Font(alias, (int)size, style);
		}

		public UIFont(string filename, float size, FontStyle style)
		{
			Font = new Font(filename, (int)size, style);
		}
	}

	public class ImageAsset : IDisposable
	{
		internal string FileName;
		public int Width { get; private set; }
		public int Height { get; private set; }

		public ImageAsset(string filename) : this(filename, false)
		{
		}

		/// <summary>
		/// The asynchronous flag is ignored and only the PNG's size is read, at once. The SDK's
		/// ImageAsset loads the image itself, in the background when asked.
		/// </summary>
		public ImageAsset(string filename, bool asynchronous)
		{
			int[] size = PngFile.ReadSize(filename);
			FileName = filename;
			Width = size[0];
			Height = size[1];
		}

		public void UnloadFromCache()
		{
		}

		public void Dispose()
		{
		}
	}

	public class CustomButtonImageSettings
	{
		public ImageAsset BackgroundNormalImage { get; set; }
		public ImageAsset BackgroundPressedImage { get; set; }
	}

	public class TouchEventArgs : EventArgs
	{
	}

	public class DialogEventArgs : EventArgs
	{
	}

	/// <summary>An animation for showing or hiding a dialog; there is nothing to animate.</summary>
	public class Effect
	{
	}

	public class BunjeeJumpEffect : Effect
	{
	}

	public class TiltDropEffect : Effect
	{
	}

	public class Widget : IDisposable
	{
		internal List<Widget> Children = new List<Widget>();

		public string Name { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public Anchors Anchors { get; set; }
		public FocusStyle FocusStyle { get; set; }

		public virtual void SetPosition(float x, float y)
		{
			X = x;
			Y = y;
		}

		public virtual void SetSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public void AddChildFirst(Widget child)
		{
			Children.Insert(0, child);
		}

		public void AddChildLast(Widget child)
		{
			Children.Add(child);
		}

		public void RemoveChild(Widget child)
		{
			Children.Remove(child);
		}

		public void Dispose()
		{
		}
	}

	public class Label : Widget
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public LineBreak LineBreak { get; set; }
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public float LineGap { get; set; }
	}

	public class Button : Widget
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont TextFont { get; set; }
		public ButtonStyle Style { get; set; }
		public CustomButtonImageSettings CustomImage { get; set; }
		public event EventHandler<TouchEventArgs> ButtonAction;

		public Button()
		{
			SetSize(214f, 56f);
		}

		internal void RaiseAction()
		{
			if (ButtonAction != null) {
				ButtonAction(this, new TouchEventArgs());
			}
		}
	}

	public class ImageBox : Widget
	{
		public ImageAsset Image { get; set; }
		public ImageRect CropArea { get; set; }
	}

	public class Panel : Widget
	{
	}

	/// <summary>Shows a PanelWidth x PanelHeight area through its own size, scrolled by flicks.</summary>
	public class ScrollPanel : Panel
	{
		internal float ScrollX;
		internal float ScrollY;

		public float PanelWidth { get; set; }
		public float PanelHeight { get; set; }
		public bool HorizontalScroll { get; set; }
		public bool VerticalScroll { get; set; }
		public ScrollBarVisibility ScrollBarVisibility { get; set; }
	}

	/// <summary>Shows one of its pages; a horizontal flick turns to the next or previous one.</summary>
	public class PagePanel : Widget
	{
		int _current;

		public int PageCount { get { return Children.Count; } }

		public int CurrentPageIndex
		{
			get { return _current; }
			set { _current = System.Math.Max(0, System.Math.Min(value, PageCount - 1)); }
		}

		public void AddPage(Panel page)
		{
			AddChildLast(page);
		}

		public void RemovePage(Panel page)
		{
			RemoveChild(page);
			CurrentPageIndex = _current;
		}
	}

	public class Dialog : Widget
	{
		public Effect ShowEffect { get; set; }
		public Effect HideEffect { get; set; }
		public DialogBackgroundStyle BackgroundStyle { get; set; }
		public ImageAsset CustomBackgroundImage { get; set; }
		public NinePatchMargin CustomBackgroundNinePatchMargin { get; set; }
		public UIColor CustomBackgroundColor { get; set; }
		public Widget DefaultFocusWidget { get; set; }
		public event EventHandler<DialogEventArgs> Hidden;

		public Dialog(Effect showEffect, Effect hideEffect)
		{
			ShowEffect = showEffect;
			HideEffect = hideEffect;
		}

		/// <summary>Centres the dialog on the screen, on top of everything.</summary>
		public void Show()
		{
			SetPosition((Device.ScreenWidth - Width) * 0.5f, (Device.ScreenHeight - Height) * 0.5f);
			UISystem.Dialogs.Remove(this);
			UISystem.Dialogs.Add(this);
		}

		public void Hide()
		{
			if (UISystem.Dialogs.Remove(this) && Hidden != null) {
				Hidden(this, new DialogEventArgs());
			}
		}
	}

	public class Scene
	{
		public Widget RootWidget { get; private set; }

		public Scene()
		{
			RootWidget = new Widget();
			RootWidget.SetSize(Device.ScreenWidth, Device.ScreenHeight);
		}
	}

	/// <summary>A visible widget with its place on the screen and the part of it that shows.</summary>
	internal struct PlacedWidget
	{
		public Widget Widget;
		public float X, Y;
		public float ClipX0, ClipY0, ClipX1, ClipY1;

		public bool Contains(float x, float y)
		{
			return x >= ClipX0 && x < ClipX1 && y >= ClipY0 && y < ClipY1;
		}
	}

	/// <summary>Shows the scene set last and the shown dialogs over it, and hands them the touches.</summary>
	public static class UISystem
	{
		const float FlickThreshold = 30f;

		static List<Scene> Scenes = new List<Scene>();
		internal static List<Dialog> Dialogs = new List<Dialog>();
		static Button Pressed;
		static float StartX;
		static float StartY;

		public static bool FocusActive { get; set; }

		/// <summary>
		/// The graphics context is ignored here, while the SDK's UISystem renders with it.
		/// </summary>
		public static void Initialize(GraphicsContext context)
		{
			Scenes.Clear();
			Dialogs.Clear();
		}

		/// <summary>
		/// This pushes onto a stack that PopScene undoes, whereas the SDK's SetScene replaces the
		/// current scene.
		/// </summary>
		public static void SetScene(Scene scene)
		{
			Scenes.Add(scene);
		}

		/// <summary>Takes the scene set last off the screen.</summary>
		public static void PopScene()
		{
			if (Scenes.Count > 0) {
				Scenes.RemoveAt(Scenes.Count - 1);
			}
		}

		/// <summary>
		/// The game pad data is ignored and only the first touch is read. In the SDK the pad also
		/// drives focus and buttons.
		/// </summary>
		public static void Update(List<TouchData> touches, ref GamePadData gamePadData)
		{
			if (touches.Count < 1) {
				return;
			}
			TouchData touch = touches[0];
			if (touch.Status == TouchStatus.Down) {
				Pressed = WidgetAt<Button>(touch.X, touch.Y);
				StartX = touch.X;
				StartY = touch.Y;
			} else if (touch.Status == TouchStatus.Up) {
				Button pressed = Pressed;
				Pressed = null;
				if (pressed != null && WidgetAt<Button>(touch.X, touch.Y) == pressed) {
					pressed.RaiseAction();
				} else {
					Flick(touch.X - StartX, touch.Y - StartY);
				}
			}
		}

		/// <summary>Nothing is drawn.</summary>
		public static void Render()
		{
		}

		static void Flick(float dx, float dy)
		{
			var scroll = WidgetAt<ScrollPanel>(StartX, StartY);
			var pages = WidgetAt<PagePanel>(StartX, StartY);
			if (System.Math.Abs(dy) >= System.Math.Abs(dx)) {
				if (scroll != null && scroll.VerticalScroll && System.Math.Abs(dy) > FlickThreshold) {
					scroll.ScrollY = Clamp(scroll.ScrollY - dy, scroll.PanelHeight - scroll.Height);
				}
			} else if (System.Math.Abs(dx) > FlickThreshold) {
				if (scroll != null && scroll.HorizontalScroll) {
					scroll.ScrollX = Clamp(scroll.ScrollX - dx, scroll.PanelWidth - scroll.Width);
				} else if (pages != null) {
					pages.CurrentPageIndex += dx < 0 ? 1 : -1;
				}
			}
		}

		static float Clamp(float value, float max)
		{
			return System.Math.Max(0f, System.Math.Min(value, max));
		}

		/// <summary>The topmost visible widget of type T under the point; a shown dialog is modal.</summary>
		static T WidgetAt<T>(float x, float y) where T : Widget
		{
			T found = null;
			List<PlacedWidget> placed = VisibleWidgets();
			Dialog modal = Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] : null;
			bool inModal = modal == null;
			foreach (PlacedWidget p in placed) {
				if (p.Widget == modal) {
					inModal = true;
				}
				if (inModal && p.Widget is T && p.Contains(x, y)) {
					found = (T)p.Widget;
				}
			}
			return found;
		}

		/// <summary>The visible widgets in drawing order: the scene set last, then the shown dialogs.</summary>
		internal static List<PlacedWidget> VisibleWidgets()
		{
			var placed = new List<PlacedWidget>();
			var screen = new PlacedWidget { ClipX1 = Device.ScreenWidth, ClipY1 = Device.ScreenHeight };
			if (Scenes.Count > 0) {
				Place(Scenes[Scenes.Count - 1].RootWidget, 0f, 0f, screen, placed);
			}
			foreach (Dialog dialog in Dialogs) {
				Place(dialog, 0f, 0f, screen, placed);
			}
			return placed;
		}

		static void Place(Widget widget, float originX, float originY, PlacedWidget clip, List<PlacedWidget> placed)
		{
			if (!widget.Visible) {
				return;
			}
			var p = new PlacedWidget {
				Widget = widget, X = originX + widget.X, Y = originY + widget.Y,
				ClipX0 = System.Math.Max(clip.ClipX0, originX + widget.X),
				ClipY0 = System.Math.Max(clip.ClipY0, originY + widget.Y),
				ClipX1 = System.Math.Min(clip.ClipX1, originX + widget.X + System.Math.Max(widget.Width, 1f)),
				ClipY1 = System.Math.Min(clip.ClipY1, originY + widget.Y + System.Math.Max(widget.Height, 1f)),
			};
			if (p.ClipX0 < p.ClipX1 && p.ClipY0 < p.ClipY1) {
				placed.Add(p);
			}
			var scroll = widget as ScrollPanel;
			var pages = widget as PagePanel;
			if (scroll != null) {
				foreach (Widget child in scroll.Children.ToArray()) {
					Place(child, p.X - scroll.ScrollX, p.Y - scroll.ScrollY, p, placed);
				}
			} else if (pages != null) {
				if (pages.PageCount > 0) {
					Place(pages.Children[pages.CurrentPageIndex], p.X, p.Y, p, placed);
				}
			} else {
				foreach (Widget child in widget.Children.ToArray()) {
					Place(child, p.X, p.Y, clip, placed);
				}
			}
		}
	}
}
