// Stand-in for the console SDK's Sce.PlayStation.HighLevel.GameEngine2D, which no registry
// serves. It draws nothing, but it runs the game for real: one Director.Update is one frame of
// 1/60 s in which scheduled functions, running actions and the running transition advance.
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Director
	{
		internal const float FrameTime = 1f / 60f;

		public static Director Instance { get; private set; }
		public GraphicsHelpers GL { get; private set; }
		public Scene CurrentScene { get; private set; }

		public static void Initialize(uint spriteCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director { GL = new GraphicsHelpers(context) };
		}

		public void RunWithScene(Scene scene, bool manualLoop)
		{
			CurrentScene = scene;
			scene.OnEnter();
		}

		/// <summary>
		/// A fade becomes the current scene at once; the scene that leaves has its OnExit when the
		/// fade ends. Any other scene replaces the current one at once.
		/// </summary>
		public void ReplaceScene(Scene scene)
		{
			Scene leaving = CurrentScene;
			CurrentScene = scene;
			var fade = scene as TransitionSolidFade;
			if (fade != null) {
				if (fade.PreviousScene == null) {
					fade.PreviousScene = leaving;
				}
			} else if (leaving != null) {
				leaving.OnExit();
			}
			scene.OnEnter();
		}

		public void Update()
		{
			if (CurrentScene != null) {
				CurrentScene.SceneTime += FrameTime;
			}
			Scheduler.Instance.Update(FrameTime);
			ActionBase.UpdateRunning(FrameTime);
			var fade = CurrentScene as TransitionSolidFade;
			if (fade != null && fade.Advance(FrameTime)) {
				if (fade.PreviousScene != null) {
					fade.PreviousScene.OnExit();
				}
				CurrentScene = fade.NextScene;
				CurrentScene.OnEnter();
			}
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render()
		{
		}

		public void PostSwap()
		{
		}
	}

	/// <summary>The Director's drawing helpers: the context and a 960x544 viewport.</summary>
	public class GraphicsHelpers
	{
		public GraphicsContext Context { get; private set; }

		internal GraphicsHelpers(GraphicsContext context)
		{
			Context = context;
		}

		public Bounds2 GetViewportf()
		{
			return new Bounds2(new Vector2(0f), new Vector2(Device.ScreenWidth, Device.ScreenHeight));
		}
	}

	/// <summary>
	/// Calls scheduled functions once a frame. Functions may be scheduled and unscheduled from
	/// inside a tick: a new one runs in the same tick, an unscheduled one no more.
	/// </summary>
	public class Scheduler
	{
		class Entry
		{
			public Node Target;
			public Action<float> Func;
			public bool IsUpdate;
			public float Interval;
			public float Elapsed;
			public bool Paused;
			public int Priority;
			public bool Dead;
		}

		public static Scheduler Instance { get; } = new Scheduler();

		List<Entry> Entries = new List<Entry>();

		public void Schedule(Node target, Action<float> func, float interval, bool paused, int priority)
		{
			if (Entries.Exists(e => !e.Dead && e.Target == target && !e.IsUpdate && e.Func == func)) {
				return;
			}
			Entries.Add(new Entry { Target = target, Func = func, Interval = interval, Paused = paused, Priority = priority });
		}

		public void ScheduleUpdateForTarget(Node target, int priority, bool paused)
		{
			if (Entries.Exists(e => !e.Dead && e.Target == target && e.IsUpdate)) {
				return;
			}
			Entries.Add(new Entry { Target = target, Func = target.Update, IsUpdate = true, Paused = paused, Priority = priority });
		}

		public void Unschedule(Node target, Action<float> func)
		{
			Kill(e => e.Target == target && !e.IsUpdate && e.Func == func);
		}

		public void UnscheduleUpdateForTarget(Node target)
		{
			Kill(e => e.Target == target && e.IsUpdate);
		}

		public void UnscheduleAll()
		{
			Kill(e => true);
		}

		internal void UnscheduleAllForTarget(Node target)
		{
			Kill(e => e.Target == target);
		}

		void Kill(Predicate<Entry> match)
		{
			foreach (Entry e in Entries) {
				if (match(e)) {
					e.Dead = true;
				}
			}
		}

		internal void Update(float dt)
		{
			// A stable sort: lower priorities first, each in the order it was scheduled.
			Entries = Entries.Where(e => !e.Dead).OrderBy(e => e.Priority).ToList();
			for (int i = 0; i < Entries.Count; i++) {
				Entry e = Entries[i];
				if (e.Dead || e.Paused) {
					continue;
				}
				e.Elapsed += dt;
				if (e.Elapsed < e.Interval) {
					continue;
				}
				float step = e.Elapsed;
				e.Elapsed = 0f;
				e.Func(step);
			}
		}
	}

	public class Node
	{
		public Node Parent { get; private set; }
		internal List<Node> Children = new List<Node>();
		internal List<ActionBase> Actions = new List<ActionBase>();
		List<IDisposable> DisposeOnExit = new List<IDisposable>();

		public Vector2 Position;
		public Vector2 Scale = new Vector2(1f);
		internal float Angle;
		public bool Visible = true;
		public Vector4 Color = Colors.White;

		public void AddChild(Node child)
		{
			if (child.Parent != null) {
				child.Parent.RemoveChild(child, false);
			}
			Children.Add(child);
			child.Parent = this;
		}

		/// <summary>A child that is not here (or null) is ignored. Cleanup stops its subtree.</summary>
		public void RemoveChild(Node child, bool doCleanup)
		{
			if (child == null || !Children.Remove(child)) {
				return;
			}
			child.Parent = null;
			if (doCleanup) {
				child.Cleanup();
			}
			child.OnExit();
		}

		public void RemoveAllChildren(bool doCleanup)
		{
			foreach (Node child in Children.ToArray()) {
				RemoveChild(child, doCleanup);
			}
		}

		public void Rotate(float angle)
		{
			Angle += angle;
		}

		public void RunAction(ActionBase action)
		{
			action.Start(this);
		}

		public int NumRunningActions()
		{
			return Actions.Count;
		}

		public void Schedule(Action<float> func)
		{
			Scheduler.Instance.Schedule(this, func, 0f, false, 0);
		}

		public void ScheduleUpdate(int priority = 0)
		{
			Scheduler.Instance.ScheduleUpdateForTarget(this, priority, false);
		}

		/// <summary>Stops the actions and scheduled functions of this node and its subtree.</summary>
		public void Cleanup()
		{
			foreach (ActionBase action in Actions.ToArray()) {
				action.Stop();
			}
			Scheduler.Instance.UnscheduleAllForTarget(this);
			foreach (Node child in Children.ToArray()) {
				child.Cleanup();
			}
		}

		public void RegisterDisposeOnExit(IDisposable disposable)
		{
			DisposeOnExit.Add(disposable);
		}

		public virtual void OnEnter()
		{
		}

		/// <summary>Passes the exit on to the children and disposes what was registered for it.</summary>
		public virtual void OnExit()
		{
			foreach (Node child in Children.ToArray()) {
				child.OnExit();
			}
			foreach (IDisposable disposable in DisposeOnExit) {
				disposable.Dispose();
			}
			DisposeOnExit.Clear();
		}

		/// <summary>Does nothing: the game updates its children itself.</summary>
		public virtual void Update(float dt)
		{
		}
	}

	/// <summary>The camera of a scene; it shows the whole viewport.</summary>
	public class SceneCamera
	{
		internal Bounds2 View;

		public void SetViewFromViewport()
		{
			View = new Bounds2(new Vector2(0f), new Vector2(Device.ScreenWidth, Device.ScreenHeight));
		}
	}

	public class Scene : Node
	{
		public SceneCamera Camera { get; } = new SceneCamera();

		/// <summary>Seconds that this scene has been the Director's current scene.</summary>
		public double SceneTime { get; internal set; }
	}

	/// <summary>Fades to the next scene: FadeCompletion rises from 0 to 1 over Duration.</summary>
	public class TransitionSolidFade : Scene
	{
		internal Scene NextScene;
		float Elapsed;

		public Scene PreviousScene { get; set; }
		public float Duration { get; set; }
		public DTween Tween { get; set; }
		public float FadeCompletion { get; private set; }

		public TransitionSolidFade(Scene next)
		{
			NextScene = next;
			Duration = 1f;
		}

		/// <summary>Returns true once the fade is complete.</summary>
		internal bool Advance(float dt)
		{
			Elapsed += dt;
			float t = Duration > 0f ? System.Math.Min(1f, Elapsed / Duration) : 1f;
			FadeCompletion = t >= 1f ? 1f : (Tween != null ? Tween(t) : t);
			return t >= 1f;
		}
	}

	public class TextureInfo : IDisposable
	{
		internal Texture2D Texture;
		public Vector2 TextureSizef { get; private set; }
		public Vector2i NumTiles { get; private set; }
		public bool Disposed { get; private set; }

		public TextureInfo(Texture2D texture) : this(texture, new Vector2i(1, 1))
		{
		}

		public TextureInfo(Texture2D texture, Vector2i numTiles) : this(texture, numTiles, TRS.Quad0_1)
		{
		}

		/// <summary>The quad maps texture coordinates for drawing, so it is not kept.</summary>
		public TextureInfo(Texture2D texture, Vector2i numTiles, TRS textureTrs)
		{
			Texture = texture;
			TextureSizef = new Vector2(texture.Width, texture.Height);
			NumTiles = numTiles;
		}

		public void Dispose()
		{
			Texture.Dispose();
			Disposed = true;
		}
	}

	public class SpriteBase : Node
	{
		public TRS Quad;
		public TextureInfo TextureInfo { get; set; }

		/// <summary>Puts the quad's centre on the node's position.</summary>
		public void CenterSprite()
		{
			Quad.T = Quad.S * -0.5f;
		}
	}

	public class SpriteUV : SpriteBase
	{
		public SpriteUV(TextureInfo textureInfo)
		{
			TextureInfo = textureInfo;
		}
	}

	/// <summary>Shows one tile of its texture's NumTiles grid; in a SpriteList it uses the list's texture.</summary>
	public class SpriteTile : SpriteBase
	{
		public Vector2i TileIndex2D;

		public SpriteTile()
		{
		}

		public SpriteTile(TextureInfo textureInfo)
		{
			TextureInfo = textureInfo;
		}
	}

	public class SpriteList : Node
	{
		public TextureInfo TextureInfo { get; set; }

		public SpriteList(TextureInfo textureInfo)
		{
			TextureInfo = textureInfo;
		}
	}

	public class FontMap : IDisposable
	{
		internal Font Font;

		public FontMap(Font font, int charsetSize)
		{
			Font = font;
		}

		public void Dispose()
		{
		}
	}

	public class Label : Node
	{
		public string Text;
		internal FontMap FontMap;

		public Label(string text, FontMap fontMap)
		{
			Text = text;
			FontMap = fontMap;
		}

		/// <summary>An estimate: each character is 0.6 of the font size wide, each line one size high.</summary>
		public Bounds2 GetlContentLocalBounds()
		{
			string[] lines = (Text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = System.Math.Max(longest, line.Length);
			}
			float size = FontMap.Font.Size;
			return new Bounds2(new Vector2(0f), new Vector2(longest * size * 0.6f, lines.Length * size));
		}
	}

	/// <summary>An action changes its node from where it is when it first runs, linearly over its duration.</summary>
	public abstract class ActionBase
	{
		static List<ActionBase> Running = new List<ActionBase>();

		protected Node Target;
		float Duration;
		float Elapsed;
		bool Begun;

		protected ActionBase(float duration)
		{
			Duration = duration;
		}

		internal void Start(Node target)
		{
			Target = target;
			target.Actions.Add(this);
			Running.Add(this);
		}

		internal void Stop()
		{
			Target.Actions.Remove(this);
			Running.Remove(this);
		}

		internal static void UpdateRunning(float dt)
		{
			foreach (ActionBase action in Running.ToArray()) {
				if (!Running.Contains(action)) {
					continue;
				}
				if (!action.Begun) {
					action.Begun = true;
					action.Begin();
				}
				action.Elapsed += dt;
				float t = action.Duration > 0f ? System.Math.Min(1f, action.Elapsed / action.Duration) : 1f;
				action.Apply(t);
				if (t >= 1f) {
					action.Stop();
				}
			}
		}

		protected abstract void Begin();
		protected abstract void Apply(float t);

		protected static Vector2 Lerp(Vector2 from, Vector2 to, float t)
		{
			return from + (to - from) * t;
		}
	}

	public class MoveTo : ActionBase
	{
		Vector2 From;
		Vector2 To;

		public MoveTo(Vector2 target, float duration) : base(duration)
		{
			To = target;
		}

		protected override void Begin() { From = Target.Position; }
		protected override void Apply(float t) { Target.Position = Lerp(From, To, t); }
	}

	public class MoveBy : ActionBase
	{
		Vector2 From;
		Vector2 Delta;

		public MoveBy(Vector2 delta, float duration) : base(duration)
		{
			Delta = delta;
		}

		protected override void Begin() { From = Target.Position; }
		protected override void Apply(float t) { Target.Position = From + Delta * t; }
	}

	public class ScaleTo : ActionBase
	{
		Vector2 From;
		Vector2 To;

		public ScaleTo(Vector2 target, float duration) : base(duration)
		{
			To = target;
		}

		protected override void Begin() { From = Target.Scale; }
		protected override void Apply(float t) { Target.Scale = Lerp(From, To, t); }
	}

	public class TintTo : ActionBase
	{
		Vector4 From;
		Vector4 To;

		public TintTo(Vector4 target, float duration) : base(duration)
		{
			To = target;
		}

		protected override void Begin() { From = Target.Color; }

		protected override void Apply(float t)
		{
			Target.Color = new Vector4(From.X + (To.X - From.X) * t, From.Y + (To.Y - From.Y) * t,
				From.Z + (To.Z - From.Z) * t, From.W + (To.W - From.W) * t);
		}
	}
}
