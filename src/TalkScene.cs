/*
 * Runs a scenario dialogue scene. TalkScene builds the background, layered images, buttons and two
 * text labels, and hands them to a ScenarioConductor. Update then drives the scene in stages: it
 * installs the UI text panels, waits one second of accumulated time, and loads the scenario file
 * for the current ID. After that it ticks the conductor until Finishing is set, then waits again
 * and starts the scene named by NextScene. OnExit tears down the children and the conductor's
 * references so that Initialize can rebuild them. ScenarioTextPanel is a label whose position,
 * size and font size are given in scene units and scaled to the screen.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen
{
	public class TalkScene : Sce.PlayStation.HighLevel.GameEngine2D.Scene
	{
		TextureInfo BgTexture;
		SpriteUV BackGround;
		string BackGroundImagePath = "/Application/assets/bg_talk.png";

		ScenarioConductor Conductor;
		public bool WidgetStarted = false;

		ScenarioTextPanel TextPanel;
		ScenarioTextPanel NamePanel;
		ScenarioImage CharImage;
		/// <summary>
		/// Number of sub images. Index 0 is layered under the character image and the rest above it
		/// (see Initialize).
		/// </summary>
		int SubImageCount = 3;
		List<ScenarioImage> SubImages = new List<ScenarioImage>();

		public int CurrentScenarioID {
			get;
			set;
		}

		TextureInfo NextButtonTexture;
		SpriteUV NextButton;

		string GoOnButtonPath = "/Application/assets/bt_talknext.png";
		Vector2 GoOnButtonPosition = new Vector2(725.0f, 30.0f);

		TextureInfo SkipButtonTexture;
		SpriteUV SkipButton;

		string SkipButtonPath = "/Application/assets/bt_talkskip.png";
		Vector2 SkipButtonPosition = new Vector2(827.0f, 401.0f);

		public string NextScene = "";

		string FilePathFormat = "/Application/scenario/{0}.txt";
		/// <summary>
		/// The constructor indexes this list by the integer value of Game.Instance.Lang, so its
		/// order must follow that enum's values.
		/// </summary>
		List<string> FilePathFormatList = new List<string>(){
			"/Application/scenario/{0}.txt",
			"/Application/scenario_en/{0}.txt",
		};
		public bool ScenarioLoaded = false;
		public bool Finishing = false;
		float LoadWaitCount = 0.0f;
		/// <summary>
		/// Seconds of accumulated Update time before the first scenario load. The same value is
		/// reused as the wait after Finishing is set.
		/// </summary>
		float LoadWait = 1.0f;
		float FinishWaitCount = 0.0f;

		public TalkScene()
		{
			// -1 means no scenario has been loaded yet; the parameterless LoadScenario turns it
			// into 0.
			CurrentScenarioID = -1;
			FilePathFormat = FilePathFormatList[(int)Game.Instance.Lang];
			Camera.SetViewFromViewport();
			Scale = new Vector2(Game.Instance.ScreenScale);
			Position = Game.Instance.AdjustedScenePosition;
		}

		public void Initialize()
		{
			if (Conductor == null)
			{
				Conductor = new ScenarioConductor();
			}
			Conductor.Initialize();

			// Textures are created only on the first Initialize and reused on later entries;
			// OnExit does not dispose them.
			if (BgTexture == null)
			{
				BgTexture = new TextureInfo(new Texture2D(BackGroundImagePath, false));
				NextButtonTexture = new TextureInfo(new Texture2D(GoOnButtonPath, false));
				SkipButtonTexture = new TextureInfo(new Texture2D(SkipButtonPath, false));
			}

			BackGround = new SpriteUV(BgTexture);
			BackGround.Quad.S = BgTexture.TextureSizef;
			AddChild(BackGround);

			// OnExit clears SubImages, so each Initialize starts from an empty list and adds
			// exactly SubImageCount fresh images.
			for (int i = 0 ; i < SubImageCount ; i++)
			{
				ScenarioImage img = new ScenarioImage();
				SubImages.Add(img);
			}
			// Children are layered in the order they are added. SubImages[0] goes before CharImage
			// and the remaining sub images after it, so only the first sub image sits behind the
			// character.
			BackGround.AddChild(SubImages[0]);

			CharImage = new ScenarioImage();
			BackGround.AddChild(CharImage);

			for (int i = 1 ; i < SubImageCount ; i++)
			{
				BackGround.AddChild(SubImages[i]);
			}

			NextButton = new SpriteUV(NextButtonTexture);
			NextButton.Quad.S = NextButtonTexture.TextureSizef;
			NextButton.Position = GoOnButtonPosition;
			NextButton.Visible = false;
			AddChild(NextButton);

			SkipButton = new SpriteUV(SkipButtonTexture);
			SkipButton.Quad.S = SkipButtonTexture.TextureSizef;
			SkipButton.Position = SkipButtonPosition;
			SkipButton.Visible = false;
			AddChild(SkipButton);

			Conductor.SubImages = SubImages;
			Conductor.CharImage = CharImage;
			Conductor.NextButton = NextButton;
			Conductor.SkipButton = SkipButton;
			Conductor.SkipButtonPosition = SkipButtonPosition;

			// Resets per-run state so a re-entered scene waits, loads and finishes from scratch.
			NextScene = "";
			ScenarioLoaded = false;
			Finishing = false;
			LoadWaitCount = 0.0f;
			FinishWaitCount = 0.0f;
		}

		public override void OnExit()
		{
			Cleanup();

			Conductor.SubImages = null;
			Conductor.CharImage = null;
			Conductor.NextButton = null;
			SubImages.Clear();

			BackGround.RemoveAllChildren(true);
			RemoveAllChildren(true);

			// Clearing WidgetStarted makes the next Update call SetTextPanels again.
			WidgetStarted = false;
			ScenarioLoaded = false;
			LoadWaitCount = 0.0f;
		}

		public void SetTextPanels()
		{
			// The labels are created once; later calls only reapply layout and attach them to a
			// new UI scene.
			if (TextPanel == null)
			{
				NamePanel = new ScenarioTextPanel(AssetCatalog.DefaultFontPath);
				TextPanel = new ScenarioTextPanel(AssetCatalog.DefaultFontPath);
			}

			// Coordinates are in scene units; ScenarioTextPanel scales them by ScreenScale and
			// adds the scene offset.
			NamePanel.SetPosition(0.0f, 325.0f);
			NamePanel.SetSize(640.0f, 36.0f);
			NamePanel.VerticalAlignment = VerticalAlignment.Middle;
			NamePanel.HorizontalAlignment = HorizontalAlignment.Right;
			NamePanel.SetFontStyles(NamePanel.FontPath, NamePanel.FontSize, FontStyle.Bold);
			NamePanel.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			NamePanel.Anchors = Anchors.Top;

			TextPanel.SetPosition(75.0f, 400.0f);
			TextPanel.SetSize(670.0f, 100.0f);
			if (Game.Instance.Lang == Game.SystemLocale.English)
			{
				TextPanel.LineBreak = LineBreak.Word;
			}

			Sce.PlayStation.HighLevel.UI.Scene scene = new Sce.PlayStation.HighLevel.UI.Scene();
			scene.RootWidget.AddChildLast(TextPanel);
			scene.RootWidget.AddChildLast(NamePanel);

			// Replaces the current UI scene; UnsetTextPanels pops it.
			UISystem.SetScene(scene);

			Conductor.NamePanel = NamePanel;
			Conductor.TextPanel = TextPanel;

			WidgetStarted = true;
		}

		public void UnsetTextPanels()
		{
			Conductor.NamePanel = null;
			Conductor.TextPanel = null;
			UISystem.PopScene();
			WidgetStarted = false;
		}

		public void LoadScenario()
		{
			// Post-increment advances the ID. From -1 it becomes 0, and any negative previous ID
			// is forced to 0, so the first call loads scenario 0.
			int previousID = CurrentScenarioID++;
			if (previousID < 0)
			{
				CurrentScenarioID = 0;
			}
			InternalLoadScenario();
		}

		public void LoadScenario(int id)
		{
			// Negative IDs are clamped to 0.
			id = System.Math.Max(id, 0);
			CurrentScenarioID = id;
			InternalLoadScenario();
		}

		void InternalLoadScenario()
		{
			// Example: ID 3 with the second path format gives /Application/scenario_en/3.txt.
			string filepath = string.Format(FilePathFormat, CurrentScenarioID);
			if (!File.Exists(filepath))
			{
				throw new System.Exception(string.Format("シナリオファイル '{0}' が見付かりません。", filepath));
			}
			// Marked as loaded before processing, so later Updates tick the conductor instead of
			// loading again.
			ScenarioLoaded = true;
			Conductor.Process(filepath);
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			// The first frame only installs the text panels; loading waits for later frames.
			if (!WidgetStarted)
			{
				SetTextPanels();
				return;
			}

			// LoadWaitCount is not reset here, so once a second has passed this gate stays open
			// until Initialize or OnExit clears it.
			LoadWaitCount += dt;
			if (LoadWaitCount < LoadWait)
			{
				return;
			}

			if (!ScenarioLoaded)
			{
				LoadScenario();
				return;
			}

			// While Finishing is true the conductor is no longer ticked. After another LoadWait
			// seconds, the scene named in NextScene is started.
			if (Finishing)
			{
				FinishWaitCount += dt;
				if (FinishWaitCount < LoadWait)
				{
					return;
				}

				// Unrecognised names, including the empty default, return without changing scene,
				// so every later Update comes back here.
				switch(NextScene)
				{
					case "game":
						Game.Instance.StartGameScene();
						return;
					case "title":
						Game.Instance.StartTitleScene();
						return;
					case "endroll":
						Game.Instance.StartEndRollScene();
						return;
				}
				return;
			}

			Conductor.TickConductor(dt);
		}
	}

	public class ScenarioTextPanel : Sce.PlayStation.HighLevel.UI.Label
	{
		string _fontpath = "";
		public string FontPath
		{
			get
			{
				return _fontpath;
			}
			set
			{
				// Paths that do not exist are ignored and the previous value is kept. Starting
				// from empty, this leaves the system font selected in SetFontStyles.
				if (File.Exists(value))
				{
					_fontpath = value;
				}
			}
		}
		public int FontSize = 36;
		public FontStyle TextStyle;

		public ScenarioTextPanel()
		{
			Initialize("");
		}

		public ScenarioTextPanel(string path)
		{
			Initialize(path);
		}

		public void Initialize(string path)
		{
			// Runs from both constructors with the default size 36 and TextStyle's default value.
			SetFontStyles(path, FontSize, TextStyle);
			VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Top;
		}

		public override void SetPosition(float x, float y)
		{
			// Example: with ScreenScale 1.5 and offset (10, 0), x 100 becomes 100 * 1.5 + 10 =
			// 160.
			x = (x * Game.Instance.ScreenScale) + Game.Instance.AdjustedScenePosition.X;
			y = (y * Game.Instance.ScreenScale) + Game.Instance.AdjustedScenePosition.Y;
			base.SetPosition(x, y);
		}

		public override void SetSize(float x, float y)
		{
			x *= Game.Instance.ScreenScale;
			y *= Game.Instance.ScreenScale;
			base.SetSize(x, y);
		}

		public void SetFontStyles(string path, int size, FontStyle style)
		{
			FontPath = path;
			FontSize = size;
			TextStyle = style;
			// Pixel font size. For example, FontSize 36 at ScreenScale 1.5 gives 54, and LineGap
			// below becomes 27.
			int fontSize = (int)FMath.Round(FontSize * Game.Instance.ScreenScale);
			if (string.IsNullOrEmpty(FontPath))
			{
				Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, fontSize, TextStyle);
			}
			else
			{
				Font = new Sce.PlayStation.HighLevel.UI.UIFont(FontPath, fontSize, TextStyle);
			}
			LineGap = fontSize * 0.5f;
		}

	}
}
