/*
 * Shows the title screen in two phases held in TitlePhase. Phase 0 shows a blinking prompt, and a
 * confirm press or touch moves to phase 1, which shows the menu buttons and a cursor. Update reads
 * the game pad through PadTest first and looks at touch only when PadTest handled nothing. In
 * phase 1, touches are hit-tested against ButtonPositions. Choosing an entry plays a sound, sets
 * IsBusy so further input is ignored, and asks Game.Instance to start the next scene. Initialize
 * creates every texture and font map and OnExit disposes them, so Initialize must run again before
 * the scene is reused.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
	public class TitleScene : Scene
	{
		TextureInfo BackGroundTexture;
		SpriteUV BackGround;
		string BackGroundImagePath = "/Application/assets/bg_title.png";

		public bool WidgetStarted {
			get;
			private set;
		}
		/// <summary>
		/// Set when a menu entry is chosen; Update then ignores input until Initialize clears it.
		/// </summary>
		bool IsBusy;

		FontMap FirstFont;
		Vector4 FirstColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		string PushStart = "PRESS START or TOUCH SCREEN";
		Label PushStartButton;

		string TitleButtonImagePath = "/Application/assets/bt_title.png";
		TextureInfo TitleButtonTexture;
		SpriteList TitleButton;
		SpriteTile StartButton;
		SpriteTile RankingButton;
		SpriteTile PrizeButton;
		SpriteTile ManualButton;
		Vector2 ButtonSize = new Vector2(251.0f, 35.0f);

		string CursorImagePath = "/Application/assets/pc_redstart.png";
		TextureInfo CursorTexture;
		SpriteUV Cursor;

		/// <summary>
		/// Bottom-left corners of the menu buttons in menu order. HitTestWithButton accepts indices
		/// 0 to Count - 1.
		/// </summary>
		List<Vector2> ButtonPositions = new List<Vector2>(){
			new Vector2(510.0f, 280.0f),
			new Vector2(510.0f, 225.0f),
			new Vector2(510.0f, 170.0f),
			new Vector2(510.0f, 115.0f),
		};
		/// <summary>
		/// Each cursor spot is 41.5 units left of and 4 units above the matching ButtonPositions
		/// entry. SwitchCursor wraps within this list's count.
		/// </summary>
		List<Vector2> CursorPositions = new List<Vector2>(){
			new Vector2(468.5f, 284.0f),
			new Vector2(468.5f, 229.0f),
			new Vector2(468.5f, 174.0f),
		};

		/// <summary>
		/// 0 shows the prompt and 1 the menu. Initialize does not reset it, so re-initializing the
		/// same instance after phase 0 opens straight into the menu.
		/// </summary>
		int TitlePhase;
		int CursorAt;

		string SePush = "/Application/assets/pickup.wav";

		FontMap HighScoreFont;
		Label HighScore;
		string HighScoreFormat = "HIGH SCORE: {0}";
		Vector2 HighScoreMarginRB = new Vector2(25.0f, 50.0f);

		/// <summary>
		/// True between Initialize and OnExit.
		/// </summary>
		public bool StandBy
		{
			get;
			private set;
		}

		public TitleScene()
		{
			Camera.SetViewFromViewport();
			Scale = new Vector2(Game.Instance.ScreenScale);
			Position = Game.Instance.AdjustedScenePosition;
		}

		public void Initialize()
		{
			BackGroundTexture = new TextureInfo(new Texture2D(BackGroundImagePath, false));
			// The button image is split into a 1 by 4 tile grid, and each menu button picks its
			// tile through TileIndex2D.
			TitleButtonTexture = new TextureInfo(new Texture2D(TitleButtonImagePath, false), new Vector2i(1, 4));
			CursorTexture = new TextureInfo(new Texture2D(CursorImagePath, false));

			BackGround = new SpriteUV(BackGroundTexture);
			BackGround.Quad.S = BackGroundTexture.TextureSizef;
			AddChild(BackGround);

			FirstFont = new FontMap(new Sce.PlayStation.Core.Imaging.Font(AssetCatalog.DefaultFontPath, 24, Sce.PlayStation.Core.Imaging.FontStyle.Bold), 512);
			HighScoreFont = new FontMap(new Sce.PlayStation.Core.Imaging.Font(AssetCatalog.DefaultFontPath, 24, Sce.PlayStation.Core.Imaging.FontStyle.Regular), 512);

			PushStartButton = new Label(PushStart, FirstFont);
			PushStartButton.Color = FirstColor;
			// Centres the prompt horizontally from its measured text width, at height 100.
			PushStartButton.Position = new Vector2((Game.Instance.ScreenWidth - PushStartButton.GetlContentLocalBounds().Size.X) * 0.5f, 100.0f);
			PushStartButton.Schedule((float dt) =>
				{
					// Alpha follows cos(3t) * 0.5 + 0.5, so it swings between 0 and 1 about once
					// every 2.1 seconds.
					float c = FMath.Cos((float)SceneTime * 3.0f) * 0.5f + 0.5f;
					PushStartButton.Color = new Vector4(FirstColor.X, FirstColor.Y, FirstColor.Z, c);
				});
			AddChild(PushStartButton);

			TitleButton = new SpriteList(TitleButtonTexture);
			AddChild(TitleButton);
			TitleButton.Visible = false;

			StartButton = new SpriteTile();
			TitleButton.AddChild(StartButton);
			StartButton.Quad.S = ButtonSize;
			StartButton.TileIndex2D = new Vector2i(0, 3);
			StartButton.Position = ButtonPositions[0];

			PrizeButton = new SpriteTile();
			TitleButton.AddChild(PrizeButton);
			PrizeButton.Quad.S = ButtonSize;
			PrizeButton.TileIndex2D = new Vector2i(0, 1);
			PrizeButton.Position = ButtonPositions[1];

			ManualButton = new SpriteTile();
			TitleButton.AddChild(ManualButton);
			ManualButton.Quad.S = ButtonSize;
			ManualButton.TileIndex2D = new Vector2i(0, 0);
			ManualButton.Position = ButtonPositions[2];

			RankingButton = new SpriteTile();

			Cursor = new SpriteUV(CursorTexture);
			Cursor.Quad.S = new Vector2(30.0f);
			Cursor.Position = CursorPositions[0];
			Cursor.Visible = false;
			AddChild(Cursor);

			HighScore = new Label(string.Format(HighScoreFormat, Game.Instance.ResultContainer.HighestScore), HighScoreFont);
			// Right-aligns the score so its right edge sits HighScoreMarginRB.X inside the screen
			// width, at height HighScoreMarginRB.Y.
			HighScore.Position = new Vector2(Game.Instance.ScreenWidth - (HighScore.GetlContentLocalBounds().Size.X + HighScoreMarginRB.X), HighScoreMarginRB.Y);
			HighScore.Color = CalverexColors.LightBlue;
			AddChild(HighScore);

			CursorAt = 0;

			if (TitlePhase > 0)
			{
				PushStartButton.Visible = false;
				TitleButton.Visible = true;
				Cursor.Visible = true;
			}

			IsBusy = false;
			StandBy = true;
		}

		public override void OnExit()
		{
			// Cleanup stops the scheduled blink before the children are removed.
			Cleanup();
			TitleButton.RemoveAllChildren(true);
			RemoveAllChildren(true);
			// These are disposed here and recreated by every Initialize.
			BackGroundTexture.Dispose();
			TitleButtonTexture.Dispose();
			CursorTexture.Dispose();
			FirstFont.Dispose();
			HighScoreFont.Dispose();
			StandBy = false;
		}

		public override void Update(float dt)
		{
			base.Update(dt);

			if (IsBusy)
			{
				return;
			}

			// Pad input takes priority; a true result skips touch for this frame.
			if (PadTest())
			{
				return;
			}
				
			Input2.TouchData touch = Input2.Touch00;

			// In phase 0 any touch press opens the menu; in phase 1 the press is tested against
			// the buttons.
			if (touch.Press)
			{
				if (TitlePhase == 0)
				{
					ShowTitleMenu();
				}
				else if (TitlePhase == 1)
				{
					TestOnScreenButton(touch.Pos);
				}
			}

		}

		bool PadTest()
		{
			Input2.GamePadData gamePad = Input2.GamePad0;

			if (TitlePhase == 0)
			{
				if (gamePad.Start.Press || gamePad.Circle.Press || gamePad.Cross.Press)
				{
					ShowTitleMenu();
					return true;
				}
				else if (gamePad.L.Down && gamePad.Square.Down && gamePad.Left.Down)
				{
					// Holding L, Square and Left together on the prompt resets the stored results.
					// It repeats on every frame they stay held and does not return true.
					Game.Instance.ResetResults();
				}
			}
			else if (TitlePhase == 1)
			{
				if (gamePad.Start.Press || gamePad.Circle.Press || gamePad.Cross.Press)
				{
					// Dispatches on the highlighted entry. A confirm press in phase 1 returns true
					// even when no case matches.
					switch(CursorAt)
					{
						case 0:
							GoToGame();
							break;
						case 1:
							GoToPrizeList();
							break;
						case 2:
							GoToManual();
							break;
						case 3:
							GoToScoreRanking();
							break;

					}
					return true;
				}
				else if (gamePad.Select.Press || gamePad.Down.Press)
				{
					// Select and Down move forward and Up moves back; SwitchCursor wraps both
					// directions.
					SwitchCursor(1);
					return true;
				}
				else if (gamePad.Up.Press)
				{
					SwitchCursor(-1);
					return true;
				}
			}
			return false;
		}

		void TestOnScreenButton(Vector2 pos)
		{
			// Converted through Utility.GetTouchPositionOnScreenSize before being compared with
			// ButtonPositions.
			pos = Utility.GetTouchPositionOnScreenSize(pos);
			if (HitTestWithButton(0, pos))
			{
				GoToGame();
			}
			else if (HitTestWithButton(1, pos))
			{
				GoToPrizeList();
			}
			else if (HitTestWithButton(2, pos))
			{
				GoToManual();
			}
			else if (HitTestWithButton(3, pos))
			{
				GoToScoreRanking();
			}
		}

		bool HitTestWithButton(int id, Vector2 pos)
		{
			if (id < 0 || id >= ButtonPositions.Count)
			{
				return false;
			}
			float x = pos.X;
			float y = pos.Y;
			// Inclusive rectangle test from the button's bottom-left corner. For example, button 0
			// covers x 510 to 761 and y 280 to 315.
			if (x >= ButtonPositions[id].X && x <= ButtonPositions[id].X + ButtonSize.X
				&& y >= ButtonPositions[id].Y && y <= ButtonPositions[id].Y + ButtonSize.Y)
			{
				return true;
			}
			return false;
		}

		void ShowTitleMenu()
		{
			TitlePhase = 1;
			// Cleanup removes the blink action scheduled on the prompt before it is hidden.
			PushStartButton.Cleanup();
			PushStartButton.Visible = false;
			TitleButton.Visible = true;
			Cursor.Visible = true;
		}

		void SwitchCursor(int num)
		{
			AudioManager.Instance.PlaySE(SePush);
			CursorAt += num;
			// Wraparound with three cursor positions: +1 from 2 gives 3, which becomes 0, and -1
			// from 0 gives -1, which becomes 2.
			if (CursorAt >= CursorPositions.Count) 
			{
				CursorAt = 0;
			}
			else if (CursorAt < 0)
			{
				CursorAt = CursorPositions.Count - 1;
			}
			Cursor.Position = CursorPositions[CursorAt];
		}

		void GoToGame()
		{
			// The start entry uses the command button sound; the other entries use SePush.
			AudioManager.Instance.PlaySE(AssetCatalog.CommandButtonSePath);
			IsBusy = true;
			// Moves the cursor to the chosen entry before the scene change.
			CursorAt = 0;
			Cursor.Position = CursorPositions[CursorAt];
			Game.Instance.StartTalkScene();
		}

		void GoToPrizeList()
		{
			AudioManager.Instance.PlaySE(SePush);
			IsBusy = true;
			CursorAt = 1;
			Cursor.Position = CursorPositions[CursorAt];
			Game.Instance.StartPrizeListScene(PrizeListScene.SceneType.PrizeList);
		}

		void GoToManual()
		{
			AudioManager.Instance.PlaySE(SePush);
			IsBusy = true;
			CursorAt = 2;
			Cursor.Position = CursorPositions[CursorAt];
			Game.Instance.StartPrizeListScene(PrizeListScene.SceneType.Manual);
		}

		void GoToScoreRanking()
		{
		}

	}
}
