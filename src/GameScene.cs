/*
 * Runs one stage of the packet game. Initialize loads textures and fonts once and rebuilds the
 * sprite tree on every call. Update then runs a stand-by delay (PrepareStage), then hands control
 * to Game.StartStageMainLoop through WaitForStandingBy. After that, TickScene handles timer, lane
 * feeding, noise packets, hand results and touch or gamepad input, and TickFinishing steps through
 * the end-of-stage calls before the result scene. MainLane.Enabled is the shared gate: clearing it
 * during a hand display or pause freezes the timer and automatic noise spawning.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
	/// <summary>
	/// Scene for a running stage; OnExit tears the node tree down while keeping textures, and
	/// DisposeAll releases them.
	/// </summary>
	public class GameScene : Scene
	{
		/// <summary>
		/// Set by PrepareStage once the stand-by delay has passed and the lane is built; until then
		/// Update keeps calling PrepareStage.
		/// </summary>
		public bool IsInitialized;
		/// <summary>
		/// Set by WaitForStandingBy; once both flags are true, Update only updates children.
		/// </summary>
		public bool StandBy;
		public bool Finished;
		/// <summary>
		/// Latched when the result scene is requested, so TickFinishing requests it only once.
		/// </summary>
		private bool Finishing;

		/// <summary>
		/// Seconds between automatic noise packet spawns; Initialize overwrites it per stage.
		/// </summary>
		public float InvalidPacketAutoSpawnWait = 9.0f;
		/// <summary>
		/// Accumulates frame time in TickScene while the lane is enabled and resets to zero on each
		/// automatic spawn.
		/// </summary>
		private float InvalidPacketAutoSpawnCount = 0.0f;
		private float InvalidPacketAutoSpawnDefaultWait = 9.0f;
		
		/// <summary>
		/// Seconds PrepareStage waits before initializing the lane.
		/// </summary>
		private float StandByWait = 1.5f;
		private float StandByCount = 0.0f;
		
		private TextureInfo BackGroundTexture;
		private SpriteUV BackGround;
		
		private FontMap ScoreFont;
		private Label PlayerScoreLabel;
		/// <summary>
		/// Right-edge anchor: the label's X is this X minus its content width, so numbers stay
		/// right-aligned as they grow.
		/// </summary>
		private Vector2 PlayerScoreLabelRightPosition = new Vector2(860.0f, 475.0f);
		/// <summary>
		/// Byte colour components divided by 255 to get the 0..1 range the renderer uses.
		/// </summary>
		private Vector4 ScoreTextColor = new Vector4((231.0f/255.0f), (255.0f/255.0f), (29.0f/255.0f), 1);
		private FontMap RivalScoreFont;
		private Label RivalScoreLabel;
		private Vector2 RivalScoreLabelRightPosition = new Vector2(170.0f, 5.0f);
		private FontMap TimerFont;
		private Label TimerLabel;
		private Vector2 TimerLabelRightPosition = new Vector2(940.0f, 403.0f);
		private Vector4 TimerTextColor = new Vector4((255.0f/255.0f), (38.0f/255.0f), (166.0f/255.0f), 1);
		/// <summary>
		/// Total stage seconds; time extensions lower StageTimerSpended instead of raising this.
		/// </summary>
		public float StageTimerLimit = 90.0f;
		/// <summary>
		/// Elapsed seconds; it can go negative after a time extension.
		/// </summary>
		private float StageTimerSpended = 0.0f;
		/// <summary>
		/// Throttles label refreshes to one every StageTimerInterval (0.5 s) of accumulated time.
		/// </summary>
		private float StageTimerTempDuration = 0.0f;
		private float StageTimerInterval = 0.50f;
		
		private StageMainLane MainLane;
		private List<StagePacket> CorrectPacketIndicators = new List<StagePacket>();

		private string BackGroundImagePath = AppMain.AppRootPath + "/assets/bg_stage.png";
		
		private string QueenImagePath = AppMain.AppRootPath + "/assets/st_queen.png";
		private Vector2 QueenPosition = new Vector2(540.5f, 213.5f);
		private TextureInfo QueenTexture;
		private SpriteTile GateQueen;
		
		/// <summary>
		/// One track per stage band; Initialize picks the index from the current stage.
		/// </summary>
		private List<string> StageBgmList = new List<string>(new string[]{
			AppMain.AppRootPath + "/audio/stage1_gapless.mp3",
			AppMain.AppRootPath + "/audio/stage2_gapless.mp3",
			AppMain.AppRootPath + "/audio/stage3_gapless.mp3"
		});
		private int CurrentBgm;
		
		/// <summary>
		/// True from the first touch-down frame until release, so the drag start point is captured
		/// once per touch.
		/// </summary>
		private bool IsDragging = false;
		private Node InvalidPacketBase;
		/// <summary>
		/// Cap on live noise packets; both spawn overloads return silently once the stack holds
		/// this many.
		/// </summary>
		private int InvalidPacketMaxCount = 100;
		private string InvalidPacketFilePath = AppMain.AppRootPath + "/assets/pc_invalid.png";
		private Vector2 InvalidPacketSpawnPosition = new Vector2(739.0f, 270.0f);
		/// <summary>
		/// Upper bound passed to the random lane pick; the float result is truncated to an int lane
		/// index.
		/// </summary>
		private float InvalidPacketLaneMax = 20;
		private TextureInfo InvalidPacketTextureInfo;
		private SpriteList InvalidPacketList;
		/// <summary>
		/// Every live noise packet, newest on top; its Count is the visible noise amount, and
		/// sweeps remove the newest first.
		/// </summary>
		private System.Collections.Stack InvalidPacketStack = new System.Collections.Stack();
		
		/// <summary>
		/// Smoke particles from InvalidPacketBanSmoke; they are pruned in TickScene once their
		/// actions finish.
		/// </summary>
		private List<StagePacket> ParticleList = new List<StagePacket>();
		private int ParticleCount = 6;
		private float ParticleRadius = 90.0f;
		private float ParticleMoveDuration = 0.4f;
		
		private string HandPanelFilePath = AppMain.AppRootPath + "/assets/hands.png";
		/// <summary>
		/// The hand panel sits off the right edge (X 960), slides to X 0 when shown and to X -960
		/// when hidden, then snaps back here.
		/// </summary>
		private Vector2 HandPanelDefaultPosition = new Vector2(960.0f, 140.0f);
		private Vector2 HandPanelShownPosition = new Vector2(960.0f * 0.0f, 140.0f);
		private Vector2 HandPanelHiddenPosition = new Vector2(960.0f * -1.0f, 140.0f);
		private Vector4 HandPanelShownColor = new Vector4(1, 1, 1, 1);
		/// <summary>
		/// All components zero, so the panel is fully transparent while hidden.
		/// </summary>
		private Vector4 HandPanelHiddenColor = new Vector4(1 * 0, 1 * 0, 1 * 0, 0);
		private TextureInfo HandPanelTexInfo;
		private SpriteTile HandPanel;
		/// <summary>
		/// Hand panel state for MoveHandPanel: 0 idle, 1 sliding in or on display, 2 sliding out.
		/// </summary>
		private int HandPanelPhase = 0;
		private float HandPanelMoveDuration = 0.35f;
		private float HandPanelShowTime = 0.7f;
		private float HandPanelShowWait = 0.0f;
		
		/// <summary>
		/// Minimum drag distance, in screen-size coordinates, for a release to count as a flick.
		/// </summary>
		private float TargetFlickThreshold = 30.0f;
		private Vector2 TargetDragStartPosition;
		
		/// <summary>
		/// TickFinishing advances FinishPhase once per FinishWaitTime seconds, using FinishWaiter
		/// as the accumulator.
		/// </summary>
		private float FinishWaitTime = 1.0f;
		private float FinishWaiter = 0.0f;
		private int FinishPhase = 0;
		
		private string InvalidPacketSpawnSePath = AppMain.AppRootPath + "/assets/fault.wav";
		private string InvalidPacketBarnSePath = AppMain.AppRootPath + "/assets/exp.wav";
		
		private string TimeExtendEmptySePath = AppMain.AppRootPath + "/voices/v_empty.wav";
		private string TimeUpAlertSePath = AppMain.AppRootPath + "/voices/v_pretimeup.wav";
		private string TimeExtendSePath = AppMain.AppRootPath + "/voices/v_timeext.wav";
		
		/// <summary>
		/// The warning voice plays when the rounded-up remaining seconds equal this value.
		/// </summary>
		private int TimeUpAlertTime = 10; // * 1 second;
		private bool AlertedTimeUp = false;
		
		
		/// <summary>
		/// Points for the hand on display; set in ClearPacketBuffer and used for the score text and
		/// the result sound tier.
		/// </summary>
		private int CurrentHandPoint = 0;
		private GameJudge.Hands CurrentHand;
		private string HandVoiceFormat = AppMain.AppRootPath + "/voices/{0}.wav";

		/// <summary>
		/// Indexed by the integer value of the hand, so these ten entries cover hands 0 to 9;
		/// ClearPacketBuffer returns before indexing for 10 and above.
		/// </summary>
		private List<string> HandVoices = new List<string>(new string[]{
			"v_truecolor",		// FullColor
			"v_onesame",		// OneSameRun
			"v_twosame",		// TwinsSameRun
			"v_triple",				// TripleRun
			"v_colorcoll",		// ColorCollect
			"v_shapecoll",		// ShapeCollect
			"v_happysym",		// HappySymmetric
			"v_pentacle",		// PentCollect
			"v_packetqueen",		// PacketQueen
			"v_omegadomi",			// OmegaDominant
		});
		
		/// <summary>
		/// Formatted with the overdrive level computed in ClearPacketBuffer.
		/// </summary>
		private string OverDriveVoiceFormat = AppMain.AppRootPath + "/voices/v_overdrive{0}.wav";
		
		private StageNoizeGauge NoizeGauge;
		private Vector2 NoizeGaugePosition = new Vector2(20.0f, 481.0f);
		private StageTimeExtendGauge TimeExtendGauge;
		private Vector2 TimeExtendGaugePosition = new Vector2(870.0f, 315.0f);
		private SpriteUV TimeExtendButton;
		private string TimeExtButtonImagePath = AppMain.AppRootPath + "/assets/bt_exttime.png";
		private TextureInfo TimeExtButtonTexture;
		private Vector2 TimeExtButtonPosition = new Vector2(827.0f, 335.0f);
		/// <summary>
		/// Touch rectangle for the time-extend button: X,Y is the low corner and Z,W the high
		/// corner.
		/// </summary>
		private Vector4 TimeExtendButtonZone = new Vector4(825.0f, 295.0f, 960.0f, 370.0f);
		
		private bool PauseGame = false;
		
		private TextureInfo QueenCallTexture;
		private SpriteTile QueenCall;
		private string QueenCallImagePath = AppMain.AppRootPath + "/assets/q_call.png";
		/// <summary>
		/// Each value is the tile of the queen-call strip; the texture is split into one column and
		/// one row per entry.
		/// </summary>
		private Dictionary<string, Vector2i> QueenCallList = new Dictionary<string, Vector2i>{
			{"pause", new Vector2i(0, 5)},
			{"ready", new Vector2i(0, 4)},
			{"go", new Vector2i(0, 3)},
			{"timeup", new Vector2i(0, 2)},
			{"noizefull", new Vector2i(0, 1)},
			{"finish", new Vector2i(0, 0)}
		};
		
		private TextureInfo RivalFaceTexture;
		private SpriteTile RivalFaceIcon;
		private string RivalFaceIconPath = AppMain.AppRootPath + "/assets/rival_badge.png";
		/// <summary>
		/// Tile grid of the rival badge: column 0 is the normal face, column 1 is used once the
		/// player leads, and the row is the stage.
		/// </summary>
		private Vector2i RivalFaceIndex = new Vector2i(2, 9);
		private Vector2 RivalFaceSize = new Vector2(140.0f, 143.0f);
		private Vector2 RivalFaceIconPosition = new Vector2(20.0f, 50.0f);

		private TextureInfo OverDriveTexture;
		private SpriteTile OverDrive;
		private string OverDriveImagePath = AppMain.AppRootPath + "/assets/tx_overdrive.png";
		/// <summary>
		/// One column of ten rows; UpdateOverrideMonitor shows row 10 minus the overdrive level.
		/// </summary>
		private Vector2i OverDriveIndex = new Vector2i(1, 10);
		private Vector2 OverDriveSize = new Vector2(194.0f, 63.0f);
		private Vector2 OverDrivePosition = new Vector2(383.0f, 102.0f);
		
		private FontMap HandScoreFont;
		private Label HandScore;
		private Vector4 HandScoreColor = Colors.White;
		private Vector2 HandScorePosition = new Vector2(620.0f, 120.0f);
		private string HandScoreFormat = "+{0}pts";
		
		/// <summary>
		/// Result sound tiers chosen in MoveHandPanel: index 0 below 3000 points, 1 from 3000, 2
		/// from 7000.
		/// </summary>
		private List<string> HandResultSePath = new List<string>(new string[]{
			AppMain.AppRootPath + "/assets/h_normal.wav",	// 0
			AppMain.AppRootPath + "/assets/h_over3000.wav",	// 1
			AppMain.AppRootPath + "/assets/h_over7000.wav"	// 2
		});
		
		
		/// <summary>
		/// Set when a touch hits the time-extend button and cleared on release, so a held touch
		/// triggers ExtendTimeLimit only once.
		/// </summary>
		private bool TimeExtending;
		
		/// <summary>
		/// Fits the camera to the viewport and applies the game's screen scale and offset to the
		/// whole scene.
		/// </summary>
		public GameScene()
		{
			Camera.SetViewFromViewport();
			Scale = new Vector2(Game.Instance.ScreenScale);
			Position = Game.Instance.AdjustedScenePosition;
		}
		
		/// <summary>
		/// Asset loading is guarded by BackGroundTexture being null, which holds on the first call
		/// or after DisposeAll. The nodes are recreated on every call because OnExit removes them,
		/// and then the stage flags and timers are reset.
		/// </summary>
		public void Initialize ()
		{
			if(BackGroundTexture == null)
			{
				BackGroundTexture = new TextureInfo(new Texture2D(BackGroundImagePath, false));
				QueenTexture = new TextureInfo(new Texture2D(QueenImagePath, false), new Vector2i(4, 1));
				
				ScoreFont = new FontMap(new Font(AssetCatalog.DefaultFontPath, 63, FontStyle.Regular), 512);
				RivalScoreFont = new FontMap(new Font(AssetCatalog.DefaultFontPath, 48, FontStyle.Regular), 512);
				TimerFont = new FontMap(new Font(AssetCatalog.DefaultFontPath, 63, FontStyle.Bold), 512);
				
				InvalidPacketTextureInfo = new TextureInfo(new Texture2D(InvalidPacketFilePath, false));
				HandPanelTexInfo = new TextureInfo(new Texture2D(HandPanelFilePath, false), new Vector2i(1, 10));

				TimeExtButtonTexture = new TextureInfo(new Texture2D(TimeExtButtonImagePath, false));
				
				RivalFaceTexture = new TextureInfo(new Texture2D(RivalFaceIconPath, false), RivalFaceIndex);
				QueenCallTexture = new TextureInfo(new Texture2D(QueenCallImagePath, false), new Vector2i(1, QueenCallList.Count));
				
				OverDriveTexture = new TextureInfo(new Texture2D(OverDriveImagePath, false), OverDriveIndex);
				
				HandScoreFont = new FontMap(new Font(AssetCatalog.DefaultFontPath, 24, FontStyle.Bold), 512);
			}
			
			BackGround = new SpriteUV(BackGroundTexture);
			BackGround.Quad.S = BackGroundTexture.TextureSizef;
			AddChild(BackGround);
			
			GateQueen = new SpriteTile(QueenTexture);
			// The queen texture has four columns; the quad is one tile wide, and ChangeQueenState
			// picks the column.
			GateQueen.Quad.S = new Vector2((QueenTexture.TextureSizef.X / 4), (QueenTexture.TextureSizef.Y));
			GateQueen.TileIndex2D = new Vector2i(0,0);
			GateQueen.Position = QueenPosition;
			// Bobs the queen vertically by up to 10 units, following a sine of scene time.
			GateQueen.Schedule((dt) => {
				GateQueen.Position = new Vector2(QueenPosition.X, QueenPosition.Y + (Sce.PlayStation.Core.FMath.Sin((float)SceneTime * 1.5f) * 10.0f));
			});
			BackGround.AddChild(GateQueen);
			
			MainLane = new StageMainLane(BackGround);
			
			PlayerScoreLabel = new Label("", ScoreFont);
			PlayerScoreLabel.Color = ScoreTextColor;
			RivalScoreLabel = new Label("", RivalScoreFont);
			RivalScoreLabel.Color = ScoreTextColor;
			TimerLabel = new Label("", TimerFont);
			TimerLabel.Color = TimerTextColor;
			AddChild(PlayerScoreLabel);
			AddChild(RivalScoreLabel);
			AddChild(TimerLabel);
			
			InvalidPacketBase = new Node();
			AddChild(InvalidPacketBase);
			InvalidPacketList = new SpriteList(InvalidPacketTextureInfo);
			InvalidPacketBase.AddChild(InvalidPacketList);
			
			NoizeGauge = new StageNoizeGauge();
			NoizeGauge.Initialize();
			NoizeGauge.Position = NoizeGaugePosition;
			BackGround.AddChild(NoizeGauge);
			
			TimeExtendGauge = new StageTimeExtendGauge();
			TimeExtendGauge.Initialize();
			TimeExtendGauge.Position = TimeExtendGaugePosition;
			BackGround.AddChild(TimeExtendGauge);
			
			TimeExtendButton = new SpriteUV(TimeExtButtonTexture);
			TimeExtendButton.Quad.S = TimeExtButtonTexture.TextureSizef;
			TimeExtendButton.Position = TimeExtButtonPosition;
			// Needs TimeExtendButton and TimeExtendGauge to exist, since it sets the button's
			// visibility and refreshes the gauge.
			UpdateTimeExtendGauge();
			BackGround.AddChild(TimeExtendButton);
			
			RivalFaceIcon = new SpriteTile(RivalFaceTexture);
			RivalFaceIcon.Quad.S = RivalFaceSize;
			RivalFaceIcon.Position = RivalFaceIconPosition;
			
			BackGround.AddChild(RivalFaceIcon);
			
			QueenCall = new SpriteTile(QueenCallTexture);
			// Row 4 is the "ready" call.
			QueenCall.TileIndex2D = new Vector2i(0, 4);
			QueenCall.Quad.S = new Vector2(819.0f, 101.0f);
			QueenCall.Position = new Vector2(70.5f, 221.5f);
			AddChild(QueenCall);
			
			HandPanel = new SpriteTile(HandPanelTexInfo);
			HandPanel.Quad.S = (new Vector2(960.0f, 57.0f));
			HandPanel.Position = HandPanelDefaultPosition;
			// The panel starts transparent at the off-screen default position.
			HandPanel.Color = HandPanelHiddenColor;
			AddChild(HandPanel);
			
			OverDrive = new SpriteTile(OverDriveTexture);
			OverDrive.Quad.S = OverDriveSize;
			OverDrive.Position = OverDrivePosition;
			OverDrive.Visible = false;
			AddChild(OverDrive);
			
			HandScore = new Label("", HandScoreFont);
			HandScore.Color = HandScoreColor;
			HandScore.Position = HandScorePosition;
			AddChild(HandScore);
			
			IsInitialized = false;
			StandBy = false;
			Finished = false;
			Finishing = false;
			StandByCount = 0.00f;
			
			StageTimerSpended = 0.0f;
			AlertedTimeUp = false;
			TimeExtending = false;
			
			// With dt 0 and IsInitialized false, no time is added; if the lane is enabled, the
			// label refreshes at once to show the full limit.
			StageTimerUpdate(0.0f);
			UpdatePlayerScore();
			SetRivalScore();
			// Column 0 is the normal rival face; UpdatePlayerScore switches to column 1 when the
			// player leads.
			RivalFaceIcon.TileIndex2D = new Vector2i(0, Game.Instance.CurrentStage);
			
			QueenCall.TileIndex2D = new Vector2i(0, 4);
			QueenCall.Visible = true;
			
			// Stages above 7 use the third track, stages 5 to 7 the second, and the rest the
			// first.
			if(Game.Instance.CurrentStage > 7)
			{
				CurrentBgm = 2;
			}
			else if(Game.Instance.CurrentStage > 4)
			{
				CurrentBgm = 1;
			}
			else
			{
				CurrentBgm = 0;
			}
			
			// Half a second shorter per stage; for example, stage 4 gives 9 - 2 = 7 seconds
			// between spawns.
			InvalidPacketAutoSpawnWait = InvalidPacketAutoSpawnDefaultWait - Game.Instance.CurrentStage * 0.5f;
			
			AudioManager.Instance.PlayNewBgm(StageBgmList[CurrentBgm], true);
		}
		
		/// <summary>
		/// Cleanup stops this node's scheduled callbacks and actions, such as the queen bobbing,
		/// before the nodes are removed. Textures and fonts stay loaded for reuse.
		/// </summary>
		public override void OnExit()
		{
			this.Cleanup();
			
			// Inner containers are emptied before their parents are removed.
			InvalidPacketList.RemoveAllChildren(true);
			BackGround.RemoveAllChildren(true);
			RemoveAllChildren(true);
			
			MainLane.RemoveAll();
			InvalidPacketStack.Clear();
		}
		
		/// <summary>
		/// A no-op when assets are not loaded. Clearing BackGroundTexture at the end makes the next
		/// Initialize reload everything.
		/// </summary>
		public void DisposeAll()
		{
			if(BackGroundTexture == null)
			{
				return;
			}
			
			MainLane.DisposeAll();
			BackGroundTexture.Dispose();
			QueenTexture.Dispose();
			InvalidPacketTextureInfo.Dispose();
			HandPanelTexInfo.Dispose();
			TimeExtButtonTexture.Dispose();
			RivalFaceTexture.Dispose();
			QueenCallTexture.Dispose();
			OverDriveTexture.Dispose();
			
			ScoreFont.Dispose();
			RivalScoreFont.Dispose();
			TimerFont.Dispose();
			HandScoreFont.Dispose();
			BackGroundTexture = null;
		}
		
		/// <summary>
		/// Runs from Update each frame until IsInitialized is true. Once StandByWait seconds have
		/// accumulated, it builds the lane and spawns the floor of NoizRate noise packets from
		/// outside the screen; for example, NoizRate 3.7 gives 3.
		/// </summary>
		public void PrepareStage(float dt)
		{
			StandByCount = StandByCount + dt;
			if(StandByCount < StandByWait)
			{
				return;
			}
			
			MainLane.Initialize();

			int currentNoisePoint = (int)Sce.PlayStation.Core.FMath.Floor(Game.Instance.NoizRate);
			for(int i = 0; i < currentNoisePoint; i++)
			{
				SpawnInvalidPacketFromOutside();
			}
			
			IsInitialized = true;
		}
		
		/// <summary>
		/// Spawns at spawnPos and heads to the given start point, with no sound; the outside-spawn
		/// path uses this one.
		/// </summary>
		public void SpawnNewInvalidPacket(Vector2 spawnPos, Vector2 startPos)
		{
			if(InvalidPacketStack.Count >= InvalidPacketMaxCount)
			{
				return;
			}
			
			StageInvalidPacket packet = new StageInvalidPacket();
			InvalidPacketList.AddChild(packet);
			
			packet.SetSizeToDefault();
			packet.Position = spawnPos;
			packet.SetStartPosition(startPos);
			
			InvalidPacketStack.Push(packet);
		}
		
		/// <summary>
		/// Spawns on a random lane, optionally with the spawn sound.
		/// </summary>
		public void SpawnNewInvalidPacket(Vector2 spawnPos, bool withSE=true)
		{
			if(InvalidPacketStack.Count >= InvalidPacketMaxCount)
			{
				return;
			}
			
			if(withSE)
			{
				AudioManager.Instance.PlaySE(InvalidPacketSpawnSePath);
			}
			
			int lane = (int)Game.Instance.Dice.NextFloat(0, InvalidPacketLaneMax);
			
			StageInvalidPacket packet = new StageInvalidPacket();
			InvalidPacketList.AddChild(packet);
			
			packet.SetSizeToDefault();
			packet.Position = spawnPos;
			packet.SetStartPositionAsRandom(lane);
			
			InvalidPacketStack.Push(packet);
		}
		
		/// <summary>
		/// The random value picks an edge: below 0.25 is right of the screen, 0.25 to 0.5 left, 0.5
		/// to 0.75 beyond ScreenHeight, and the rest below Y 0. The spawn point sits one
		/// PacketWidth outside that edge, and the start point is clamped to a PacketWidth margin
		/// inside the screen. For example, a value of 0.6 gives a random X, Y = ScreenHeight +
		/// PacketWidth, and a start Y of ScreenHeight - PacketWidth.
		/// </summary>
		private void SpawnInvalidPacketFromOutside()
		{
			float x = (Game.Instance.PacketWidth * -1.0f);
			float y = (Game.Instance.PacketWidth * -1.0f);
			float sx = 0.0f;
			float sy = 0.0f;
			
			float threshxs = Game.Instance.PacketWidth;
			float threshxe = Game.Instance.ScreenWidth - Game.Instance.PacketWidth;
			float threshys = Game.Instance.ScreenHeight - Game.Instance.PacketWidth;
			
			float side = Game.Instance.Dice.NextFloat0_1();
			if(side < 0.5f)
			{
				y = Game.Instance.Dice.NextFloat(y, (float)(Game.Instance.ScreenHeight));
				sx = threshxs;
				sy = y;
				
				if(sy < threshxs)
				{
					sy = threshxs;
				}
				else if(sy > threshys)
				{
					sy = threshys;
				}
				
				if(side < 0.25f)
				{
					x = (Game.Instance.ScreenWidth + Game.Instance.PacketWidth);
					sx = threshxe;
				}
			}
			else
			{
				x = Game.Instance.Dice.NextFloat(x, (float)(Game.Instance.ScreenWidth));
				sx = x;
				sy = threshxs;
				
				if(sx < threshxs)
				{
					sx = threshxs;
				}
				else if(sx > threshxe)
				{
					sx = threshxe;
				}
				
				if(side < 0.75f)
				{
					y = (Game.Instance.ScreenHeight + Game.Instance.PacketWidth);
					sy = threshys;
				}
			}
			
			// Fewer packets are spawned than requested once the stack is at InvalidPacketMaxCount.
			SpawnNewInvalidPacket(new Vector2(x, y), new Vector2(sx, sy));
		}
		
		public int GetInvalidPacketCount()
		{
			return InvalidPacketStack.Count;
		}
		
		/// <summary>
		/// Pops count packets, newest first, each leaving a smoke burst; the sound plays once per
		/// call. count must not exceed the stack size, because Stack.Pop throws on an empty stack.
		/// </summary>
		public void SweepInvalidPackets (int count, bool withSe=true)
		{
			for(int i = 0; i < count; i++)
			{
				if(i == 0)
				{
					if(withSe)
					{
						AudioManager.Instance.PlaySE(InvalidPacketBarnSePath);
					}
				}
				
				StageInvalidPacket ipkt = (StageInvalidPacket)InvalidPacketStack.Pop();
				
				InvalidPacketBanSmoke(ipkt.Position);
				
				ipkt.StepOut();
				
				// The removal passes cleanup true, so the packet's actions are also stopped.
				InvalidPacketList.RemoveChild(ipkt, true);
			}
		}
		
		/// <summary>
		/// Hand values of 10 or more only change the queen's face and clear the buffer, with no
		/// panel or voice. Otherwise, repeating the previous hand plays the overdrive voice, and
		/// the panel then slides in with the lane disabled. The timer and auto-spawns stay frozen
		/// until MoveHandPanel re-enables the lane.
		/// </summary>
		public void ClearPacketBuffer(GameJudge.Hands hand)
		{
			if((int)hand >= 10)
			{
				ChangeQueenState(2);
				MainLane.ClearBuffer();
				return;
			}
			
			if(hand == Game.Instance.PreviousHand)
			{
				// The voice level is the next overdrive level, capped at 10 and raised to 2 below
				// 5; for example, level 3 gives 4, which becomes 2, while level 6 gives 7.
				int overdriveLevel = Game.Instance.OverdriveLevel + 1;
				
				if(overdriveLevel > 10)
				{
					overdriveLevel = 10;
				}
				else if(overdriveLevel < 5)
				{
					overdriveLevel = 2;
				}
				
				AudioManager.Instance.PlayVoice(string.Format(OverDriveVoiceFormat, overdriveLevel));
			}
			else
			{
				AudioManager.Instance.PlayVoice(string.Format(HandVoiceFormat, HandVoices[(int)hand]));
			}
			
			ChangeQueenState(3);
			// The panel row equals the hand value, matching the order of HandVoices.
			HandPanel.TileIndex2D = new Vector2i(0, (int)hand);
			HandPanel.RunAction(new MoveTo(HandPanelShownPosition, HandPanelMoveDuration));
			HandPanel.RunAction(new TintTo(HandPanelShownColor, HandPanelMoveDuration));
			HandPanelPhase = 1;
			MainLane.Enabled = false;
			CurrentHand = hand;
			CurrentHandPoint = Game.Instance.GetHandPointWithOverDriveLevel(hand);
		}
		
		/// <summary>
		/// The rival badge flips to the "beaten" column once the player leads; only Initialize sets
		/// it back.
		/// </summary>
		public void UpdatePlayerScore()
		{
			PlayerScoreLabel.Text = Game.Instance.PlayerCurrentScore.ToString();
			PlayerScoreLabel.Position = new Vector2(PlayerScoreLabelRightPosition.X - PlayerScoreLabel.GetlContentLocalBounds().Size.X, PlayerScoreLabelRightPosition.Y);
			
			if(Game.Instance.PlayerCurrentScore > Game.Instance.RivalScore)
			{
				RivalFaceIcon.TileIndex2D = new Vector2i(1, Game.Instance.CurrentStage);
			}
		}
		
		public void SetRivalScore()
		{
			RivalScoreLabel.Text = Game.Instance.RivalScore.ToString();
			RivalScoreLabel.Position = new Vector2(RivalScoreLabelRightPosition.X - RivalScoreLabel.GetlContentLocalBounds().Size.X, RivalScoreLabelRightPosition.Y);
		}
		
		/// <summary>
		/// Level 2 shows row 8 and level 10 shows row 0; levels of 1 or below hide the indicator.
		/// </summary>
		public void UpdateOverrideMonitor()
		{
			if(Game.Instance.OverdriveLevel > 1)
			{
				OverDrive.TileIndex2D = new Vector2i(0, OverDriveIndex.Y - Game.Instance.OverdriveLevel);
				OverDrive.Visible = true;
			}
			else
			{
				OverDrive.Visible = false;
			}
		}
		
		public void UpdateNoizeGauge()
		{
			NoizeGauge.UpdateNoizeRate();
		}
		
		/// <summary>
		/// The button shows only while some extension rate remains.
		/// </summary>
		public void UpdateTimeExtendGauge()
		{
			if(Game.Instance.TimeExtendRate > 0.0f)
			{
				TimeExtendButton.Visible = true;
			}
			else
			{
				TimeExtendButton.Visible = false;
			}
			
			TimeExtendGauge.UpdateRate();
		}
		
		/// <summary>
		/// Returns at once while the lane is disabled, so pauses and hand displays stop the clock.
		/// A positive dt adds time but refreshes only every 0.5 s, and dt 0 forces a refresh.
		/// Remaining is the ceiling of limit minus spent; for example, 90 - 80.3 gives 10 and fires
		/// the alert. Because of the ceiling, the value goes negative only once spent exceeds the
		/// limit by at least one second; the lane is then told to go final and the label stays as
		/// it was.
		/// </summary>
		public void StageTimerUpdate(float dt)
		{
			if(MainLane.Enabled == false)
			{
				return;
			}
			
			if(IsInitialized && dt > 0.0f)
			{
				StageTimerSpended = StageTimerSpended + dt;
				StageTimerTempDuration = StageTimerTempDuration + dt;
				if(StageTimerTempDuration < StageTimerInterval)
				{
					return;
				}
			}
			
			StageTimerTempDuration = 0.0f;
			
			int timerCleard = (int)FMath.Ceiling(StageTimerLimit - StageTimerSpended);
			if(timerCleard < 0)
			{
				MainLane.GoFinal = true;
				return;
			}
			
			TimerLabel.Text = timerCleard.ToString();
			TimerLabel.Position = new Vector2(TimerLabelRightPosition.X - TimerLabel.GetlContentLocalBounds().Size.X, TimerLabelRightPosition.Y);
			
			// Hides the "go" call after the first second; Abs covers negative elapsed time after
			// an extension.
			if(FMath.Abs(StageTimerSpended) >= 1.0f)
			{
				QueenCall.Visible = false;
			}
            
            
            // Plays once per arming; ExtendTimeLimit re-arms the alert.
            if(timerCleard == TimeUpAlertTime && !AlertedTimeUp)
            {
                AlertedTimeUp = true;
                AudioManager.Instance.PlayVoice(TimeUpAlertSePath);
            }
            
		}
		
		/// <summary>
		/// Clamps the face to the four queen tile columns, 0 to 3.
		/// </summary>
		public void ChangeQueenState(int face)
		{
			if(face < 0)
			{
				face = 0;
			}
			
			if(face >= 4)
			{
				face = 3;
			}
			
			GateQueen.TileIndex2D = new Vector2i(face, 0);
		}
		
		/// <summary>
		/// Shows the "go" call (row 3) and sets the lane level by integer division, so stages 0 to
		/// 2 give 0 and 3 to 5 give 1.
		/// </summary>
		public void WaitForStandingBy()
		{
			QueenCall.TileIndex2D = new Vector2i(0, 3);
			FinishPhase = 0;
			StandBy = true;
			
			MainLane.SetStageLevel(Game.Instance.CurrentStage/3);
			Game.Instance.StartStageMainLoop();
		}
 
		/// <summary>
		/// Drives only the setup phases; gameplay runs through TickScene and TickFinishing.
		/// </summary>
		public override void Update (float dt)
		{
			// Call base.Update to invoke the Update of all children.
			base.Update (dt);
			
			if(IsInitialized == false)
			{
				PrepareStage(dt);
				return;
			}
			
			if(StandBy == false)
			{
				WaitForStandingBy();
				return;
			}
		}
		
		/// <summary>
		/// Order per frame: move packets, advance the timer, feed the lane, animate the hand panel,
		/// auto-spawn noise, then read input. The gamepad takes priority over touch.
		/// </summary>
		public void TickScene(float dt)
		{
			base.Update (dt);
			
			MoveInvalidPackets(dt);
			
			StageTimerUpdate(dt);
			
			MainLane.OnTimerFeedLane(dt);
			
			MoveHandPanel(dt);
			
			int i;
			if(MainLane.Enabled)
			{
				InvalidPacketAutoSpawnCount += dt;
				if(InvalidPacketAutoSpawnCount > InvalidPacketAutoSpawnWait)
				{
					InvalidPacketAutoSpawnCount = 0.0f;
					Game.Instance.AddNoizRate(1.0f);
					SpawnInvalidPacketFromOutside();
					
					// Finished particles are pruned only when an automatic spawn happens, so they
					// stay in the list between spawns.
					for(i = ParticleList.Count - 1; i >= 0; i--)
					{
						if(ParticleList[i].NumRunningActions() < 1)
						{
							InvalidPacketList.RemoveChild(ParticleList[i], false);
							ParticleList.RemoveAt(i);
						}
					}
				}
			}
			
			Input2.GamePadData gamepad = Input2.GamePad0;
			Input2.TouchData touch0 = Input2.Touch00;
			
			// When the gamepad handled something, touch input is skipped for this frame.
			if(GamePadTest(gamepad))
			{
				return;
			}
			
			if( touch0.Down )
			{
				Vector2 touchDownPos = Utility.GetTouchPositionOnScreenSize(touch0.Pos);
				// A touch that applied a time extension is consumed and starts no drag.
				if(TestOnScreenButtons(touchDownPos))
				{
					return;
				}
				
				if(IsDragging == false)
				{
					IsDragging = true;
					TargetDragStartPosition = touchDownPos;
				}
			}
			
			if(touch0.Release)
			{
				Vector2 touchUpPos = Utility.GetTouchPositionOnScreenSize(touch0.Pos);
				// Deltas are start minus end. A vertical delta of -30 or less moves the target to
				// the upper lane, +30 or more moves it to the buffer, and a horizontal delta of
				// -30 or less feeds manually. Vertical wins, so (-40 horizontal, 35 vertical)
				// moves to the buffer.
				float touchVStart = (TargetDragStartPosition.Y - touchUpPos.Y);
				float touchHStart = (TargetDragStartPosition.X - touchUpPos.X);
				IsDragging = false;
				bool UseAction = false;
				
				if(MainLane.IsFeeding == false && PauseGame == false)
				{
					if(touchVStart <= (TargetFlickThreshold * -1))
					{
						MainLane.MoveTargetToUpperLane();
						UseAction = true;
					}
					else if(touchVStart >= (TargetFlickThreshold))
					{
						MainLane.MoveTargetToBuffer();
						UseAction = true;
					}
					else if(touchHStart <= (TargetFlickThreshold * -1))
					{
						MainLane.FeedManually();
						UseAction = true;
					}
				}
				
				// A horizontal delta of +30 or more toggles pause. No lane action is possible
				// while paused, so this is the touch way to resume.
				if(!UseAction)
				{
					if(touchHStart >= (TargetFlickThreshold))
					{
						SwitchPause();
					}
				}
				
				// Any release re-enables the time-extend button for the next touch.
				TimeExtending = false;
			}
		}
		
		/// <summary>
		/// Every FinishWaitTime seconds, the next phase runs. Phase 0 does nothing. Phase 1 fades
		/// the music and shows "noizefull", wiping the score if noise reached 100, or otherwise
		/// "timeup". Phase 2 shows "finish". Phases 3 and 4 wait, and phase 5 starts the result
		/// scene and latches Finishing.
		/// </summary>
		public void TickFinishing(float dt)
		{
			base.Update (dt);
			
			MoveInvalidPackets(dt);
			
			if(Finishing)
			{
				return;
			}
			
			FinishWaiter = FinishWaiter + dt;
			if(FinishWaiter < FinishWaitTime)
			{
				return;
			}
			
			FinishWaiter = 0.0f;
			
			switch(FinishPhase++)
			{
				case 1:
					AudioManager.Instance.FadeOutBgm(3.0f);
					AudioManager.Instance.PlaySE(AppMain.AppRootPath + "/assets/pickup.wav");
					if(Game.Instance.NoizRate >= 100.0f)
					{
						Game.Instance.ResetPlayerCurrentScore();
						QueenCall.TileIndex2D = QueenCallList["noizefull"];
					}
					else
					{
						QueenCall.TileIndex2D = QueenCallList["timeup"];
					}
					QueenCall.Visible = true;
					break;
				case 2:
					AudioManager.Instance.PlaySE(AppMain.AppRootPath + "/assets/pickup.wav");
					QueenCall.TileIndex2D = QueenCallList["finish"];
					QueenCall.Visible = true;
					break;
				case 5:
					Finishing = true;
					Game.Instance.StartResultScene();
					break;
			}
		}
		
		
		/// <summary>
		/// Only packets still in the stack are updated; swept ones have been popped.
		/// </summary>
		private void MoveInvalidPackets(float dt)
		{
			foreach(StageInvalidPacket ipkt in InvalidPacketStack)
			{
				ipkt.Update(dt);
			}
		}
		
		/// <summary>
		/// Refused while TimeExtending is set. With some rate left, the extension is subtracted
		/// from elapsed time, the label refreshes at once and the time-up alert is re-armed;
		/// otherwise the "empty" voice plays.
		/// </summary>
		private bool ExtendTimeLimit()
		{
			if(TimeExtending)
			{
				return false;
			}
			
			if(Game.Instance.TimeExtendRate > 0.0f)
			{
				AudioManager.Instance.PlayVoice(TimeExtendSePath);
				
				float et = Game.Instance.GetExtendTime(StageTimerLimit);
				
				StageTimerSpended = StageTimerSpended - et;
				
				StageTimerUpdate(0.0f);
				AlertedTimeUp = false;
				return true;
			}
			
			AudioManager.Instance.PlayVoice(TimeExtendEmptySePath);
			return false;
		}
		
		// true: go to next,  false: go through below 
		private bool GamePadTest(Input2.GamePadData pad)
		{
			bool skip = false;
			if(MainLane.IsFeeding == false && PauseGame == false)
			{
				if(pad.Up.Down || pad.Circle.Down)
				{
					MainLane.MoveTargetToUpperLane();
					skip = true;
				}
				else if(pad.Down.Down || pad.Cross.Down)
				{
					MainLane.MoveTargetToBuffer();
					skip = true;
				}
				else if(pad.Right.Down)
				{
					MainLane.FeedManually();
					skip = true;
				}
			}
			
			if(PauseGame == false)
			{
				if(pad.Triangle.Press)
				{
					skip = ExtendTimeLimit();
				}
			}
			
			if(skip == false)
			{
				if(pad.Start.Press)
				{
					SwitchPause();
					skip = true;
				}
			}
			
			return skip;
		}
		
		/// <summary>
		/// Spreads ParticleCount particles at equal angles (60 degrees apart for six), each moving
		/// ParticleRadius outward while shrinking to zero over ParticleMoveDuration. Sin drives X
		/// and Cos drives Y, so particle 0 moves along +Y.
		/// </summary>
		private void InvalidPacketBanSmoke(Vector2 pos)
		{
			for(int i = 0; i < ParticleCount; i++)
			{
				StagePacket packet = new StagePacket();
				InvalidPacketList.AddChild(packet);
				ParticleList.Add(packet);
				
				packet.SetSizeToDefault();
				packet.Position = pos;
				
				float th = (i * (FMath.PI * 2.0f)) / ParticleCount;
				
				packet.RunAction(new MoveBy(new Vector2(FMath.Sin(th) * ParticleRadius, FMath.Cos(th) * ParticleRadius), ParticleMoveDuration));
				packet.RunAction(new ScaleTo(new Vector2(0.0f), ParticleMoveDuration));
			}
		}
		
		/// <summary>
		/// Frozen while paused. In phase 1, after the slide-in ends, it shows the points and
		/// overdrive, waits HandPanelShowTime, then plays the result tier, slides out, feeds the
		/// buffer and applies the hand reaction. In phase 2, after the slide-out, it resets the
		/// panel and re-enables the lane.
		/// </summary>
		private void MoveHandPanel(float dt)
		{
			if(PauseGame)
			{
				return;
			}
			
			if(HandPanelPhase == 1 && HandPanel.NumRunningActions() < 1)
			{
				HandScore.Text = string.Format(HandScoreFormat, CurrentHandPoint);
				UpdateOverrideMonitor();
				HandPanelShowWait = HandPanelShowWait + dt;
				if(HandPanelShowWait >= HandPanelShowTime)
				{
					int resultsnd = 0;
					
					if(CurrentHandPoint >= 7000)
					{
						resultsnd = 2;
					}
					else if(CurrentHandPoint >= 3000)
					{
						resultsnd = 1;
					}
					AudioManager.Instance.PlaySE(HandResultSePath[resultsnd]);
					
					HandScore.Text = "";
					HandPanel.RunAction(new MoveTo(HandPanelHiddenPosition, HandPanelMoveDuration));
					HandPanel.RunAction(new TintTo(HandPanelHiddenColor, HandPanelMoveDuration));
					HandPanelPhase = 2;
					HandPanelShowWait = 0.0f;
					MainLane.FeedBuffer();

					int currentStackCount = GetInvalidPacketCount();
					int currentNoisePoint = (int)Sce.PlayStation.Core.FMath.Ceiling(Game.Instance.NoizRate);
					
					// Sweeps packets above the rounded-up noise rate; for example, 8 packets with
					// NoizRate 5.2 (ceiling 6) removes 2.
					if(currentStackCount > currentNoisePoint)
					{
						SweepInvalidPackets((currentStackCount - currentNoisePoint), true);
					}
					
					Game.Instance.DoHandReaction(CurrentHand);
				}
			}
			else if(HandPanelPhase == 2 && HandPanel.NumRunningActions() < 1)
			{
				ChangeQueenState(0);
				HandPanel.Position = HandPanelDefaultPosition;
				HandPanelPhase = 0;
				MainLane.Enabled = true;
			}
		}
		
		/// <summary>
		/// Outside pause, a touch inside the button rectangle tries an extension and sets
		/// TimeExtending. It returns true only when the extension applied, so a refused press falls
		/// through to start a drag.
		/// </summary>
		private bool TestOnScreenButtons(Vector2 pos)
		{
			float x = pos.X;
			float y = pos.Y;
			
			if(!PauseGame && x >= TimeExtendButtonZone.X && x <= TimeExtendButtonZone.Z && y >= TimeExtendButtonZone.Y && y <= TimeExtendButtonZone.W)
			{
				bool res = ExtendTimeLimit();
				TimeExtending = true;
				return res;
			}
			
			return false;
		}
		
		/// <summary>
		/// Pausing disables the lane, which stops the timer, feeding, auto-spawns and hand panel,
		/// and pauses the music with the pause call shown; resuming reverses each of these.
		/// </summary>
		private void SwitchPause()
		{
			AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
			
			PauseGame = !PauseGame;
			MainLane.Enabled = (!PauseGame);
			if(PauseGame)
			{
				AudioManager.Instance.PauseBgm();
				QueenCall.TileIndex2D = QueenCallList["pause"];
				QueenCall.Visible = true;
			}
			else
			{
				QueenCall.Visible = false;
				AudioManager.Instance.ResumeBgm();
			}
		}
		
	}
}
