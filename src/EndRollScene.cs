/*
 * Plays the ending credits as a scene driven by a step counter that Update advances: a title logo
 * fades out as the background and Juno fade in, then staff entries change every eight seconds,
 * Juno2 slides off the left edge, a closing credit appears, the music fades, and the title scene
 * starts. A single elapsed-time counter paces every step, and only some transitions reset it. From
 * the staff phase 2 step through the closing-credit wait, packet sprites spawn at the left edge
 * and drift right. Initialize must run before the first Update, and OnExit releases what
 * Initialize created.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen {
	public class EndRollScene : Scene {

		//----- TITLE LAYER -----
		TextureInfo TitleTexture;
		SpriteUV TitleLogo;
		String TitleImagePath;
		
		//----- JUNO BACK LAYER -----
		TextureInfo BgTexture;
		SpriteUV BackGround;
		String BgImagePath;
		
		TextureInfo JunoTexture;
		SpriteTile Juno;
		SpriteTile Juno2;
		String JunoImagePath;
		
		TextureInfo BgPacketTexture;
		SpriteList BgPacketSpriteList;
		List<StagePacketBase> BgPackets;
		String PacketImagePath;
		Vector2i PacketIndex;
		float PacketSizeRate;
		/// <summary>
		/// Packets found past the right edge are parked here and removed later by RemoveUsedPacket,
		/// because BgPackets cannot change inside MoveBgPackets' foreach.
		/// </summary>
		Queue<StagePacketBase> BgPacketRemoveQueue;

		Vector2 JunoPosition;
		float JunoFloatLength;

		//---- STAFF ROLL LAYER -----
		FontMap StaffTitleFont;
		FontMap StaffNameFont;
		Label StaffTitle;
		Label StaffName;
		Vector2 StaffTitlePosition;
		Vector2 StaffNamePosition;

		//----- ROLL LAYER DATA -----
		List<String> TitleList;		
		List<String> NameList;
		int SequenceCount;
		/// <summary>
		/// Values that SequenceCount is compared with in Update; after the last step it reaches 8,
		/// which matches no branch, so Update then does nothing further.
		/// </summary>
		Dictionary<String, int> SequenceNumber = new Dictionary<String, int>() {
			{"title", 0},
			{"staff_phase1", 1},
			{"staff_phase2", 2},
			{"juno_going", 3},
			{"copyright",4},
			{"waitclick",5},
			{"waitfade",6},
			{"lastwait",7},
		};
		/// <summary>
		/// Indexes TitleList and NameList together.
		/// </summary>
		int StaffCursor;

		//----- CONDUCTOR DATA -----
		float ConductorWaitCount = 0f;
		Dictionary<String, float> ConductorWaitTimes = new Dictionary<String, float>() {
			{"title",5f},
			{"staff",8f},
		};

		float PacketSpawnInterval = 2.5f;
		float PacketSpawnWaitCount = 0f;
		/// <summary>
		/// Used as a speed in units per second for the packets and for Juno2's exit: at dt = 0.016
		/// that is 3.2 units per frame.
		/// </summary>
		float PacketMoveDuration = 200f;

		/// <summary>
		/// Juno2's scheduled update reads this X every frame; FeedOutJuno lowers it to slide Juno2
		/// out.
		/// </summary>
		float JunoPosXForMoveOut;
		float FadeDuration = 5f;

		//---- GamePad
		Input2.GamePadData Pad = Input2.GamePad0;
		bool SkipEnabled = false;

		public EndRollScene() {
			
			//---- JUNO BACK LAYER -----
			TitleImagePath = "/Application/assets/endroll_title.png";
			BgImagePath = "/Application/assets/bg_endroll.png";
			JunoImagePath = "/Application/assets/endroll_juno.png";
			BgPackets = new List<StagePacketBase>();

			PacketImagePath = "/Application/assets/packets.png";
			PacketIndex = new Vector2i(5, 7);
			PacketSizeRate = 0.8f;

			BgPacketRemoveQueue = new Queue<StagePacketBase>();

			JunoPosition = new Vector2(87.5f, 50f);
			JunoFloatLength = 20f;

			//----- STAFF ROLL LAYER -----
			StaffTitlePosition = new Vector2(480f, 302f);
			StaffNamePosition = new Vector2(480f, 252f);

			//----- ROLL LAYER DATA -----
			TitleList = new List<String>() {
				"", //NL
				"Writer of the Original Work", //1
				"Scenario Writer", //2
				"Voice Actress", //3
				"Composer",	//4
				"Artist", //5
				"Programmer", //6
				"Test Players",	//7
				""	//NL
			};
			NameList = new List<String>() {
				"       STAFF",
				"Alex Rowan",
				"Sam Carter",
				"Lumen",
				"Quietwave",
				"Alex Rowan",
				"Sam Carter",
				"Kestrel\nMarlow",
				"Thank you for Playing!"
			};

			Camera.SetViewFromViewport();
			Scale = new Vector2(Game.Instance.ScreenScale);
			Position = Game.Instance.AdjustedScenePosition;
			
		}

		/// <summary>
		/// Builds new textures, sprites and labels on every call; the tick methods and OnExit use
		/// them, so this must precede the first Update.
		/// </summary>
		public void Initialize () {
			
			BgPackets.Clear();

			SetUpTitleLayer();
			SetUpJunoBackLayer();
			// Reuses JunoTexture, so it must come after SetUpJunoBackLayer.
			SetUpJunoLeftLayer();
			SetUpStaffRollLayer();
			
			SequenceCount = 0;
			// Starting at -1 makes the first increment show entry 0.
			StaffCursor = -1;
			PacketSpawnWaitCount = 0f;
			ConductorWaitCount = 0f;

			SkipEnabled = Game.Instance.ResultContainer.HasClearedAllStage();


		}

		public override void OnExit () {

			// Actions and scheduled lambdas stop first, then sprites and labels are removed, and
			// only after that are their textures and fonts disposed.
			this.Cleanup();
			BgPacketSpriteList.RemoveAllChildren(true);
			RemoveAllChildren(true);
			BgPackets.Clear();
			TitleTexture.Dispose();
			BgTexture.Dispose();
			JunoTexture.Dispose();

			BgPacketTexture.Dispose();
			StaffTitleFont.Dispose();
			StaffNameFont.Dispose();

		}

		//----------------------------------------------------------------------
		//------------------------------ SCHEDULE ------------------------------

		//====== ROLL LAYER ======
		public override void Update (float dt) {

			base.Update (dt);

			// Time left over carries into the next step when no reset happens: title to phase 1 is
			// not reset, so when the title fade ends at about 10 s the counter already exceeds 8 s
			// and the first entry appears at once.
			ConductorWaitCount += dt;

			if (SequenceCount == SequenceNumber["title"]) {
				if (TickTitleLayer()) SequenceCount++;
			} else 

			if (SequenceCount == SequenceNumber["staff_phase1"]) {
				if (TickRollPhase1(dt)) SequenceCount++;
			} else 

			if (SequenceCount == SequenceNumber["staff_phase2"]) {
				
				if (TickRollPhase2(dt)) {
					SequenceCount++;
					ConductorWaitCount = 0f;
				}

			} else 

			if (SequenceCount == SequenceNumber["juno_going"]) {
				
				// The closing credit is set up hidden; TickCopyright makes it visible two seconds
				// later.
				if (FeedOutJuno(dt)) {
					
					SequenceCount++;
					ConductorWaitCount = 0f;
					StaffTitle.Visible = false;
					StaffName.Visible = false;
					StaffTitle.Text = "Produced by";
					StaffName.Text = "Northwind Works";
					// Centres the name: a ScreenWidth of 960 and a text width of 300 give X = 330;
					// the title takes the same X so the two lines align.
					StaffName.Position = new Vector2((Game.Instance.ScreenWidth - StaffName.GetlContentLocalBounds().Size.X)*0.5f, StaffName.Position.Y);
					StaffTitle.Position = new Vector2(StaffName.Position.X, StaffTitle.Position.Y);

				}

			} else

			if (SequenceCount == SequenceNumber["copyright"]) {
				if (TickCopyright(dt)) {
					SequenceCount++;
					ConductorWaitCount = 0f;
				}
			} else

			if (SequenceCount == SequenceNumber["waitclick"]) {
				// After TickLastWait's 8 s wait, the music fades over 5 s; waitfade keeps moving
				// packets but spawns none.
				if (TickLastWait(dt)) {
					SequenceCount++;
					AudioManager.Instance.FadeOutBgm(5f);
				}

			} else 

			if (SequenceCount == SequenceNumber["waitfade"]) {
				
				MoveBgPackets(dt);

				if (!AudioManager.Instance.IsFadingBgm) {
					ConductorWaitCount = 0f;
					SequenceCount++;
				}

			} else 

			if (SequenceCount == SequenceNumber["lastwait"] && ConductorWaitCount > 1f) {
				SequenceCount++;
				Game.Instance.StartTitleScene();
				
			}

		}

		bool TickTitleLayer () {

			if (ConductorWaitCount < ConductorWaitTimes["title"]) {
				return false;
			}

			// After 5 s the logo fades to transparent while the background and Juno fade to
			// opaque, over FadeDuration; true is returned in the same frame.
			TitleLogo.RunAction(new TintTo(new Vector4(1f, 1f, 1f, 0f), FadeDuration));
			BackGround.RunAction(new TintTo(new Vector4(1f, 1f, 1f, 1f), FadeDuration));
			Juno.RunAction(new TintTo(new Vector4(1f, 1f, 1f, 1f), FadeDuration));
			return true;
		}

		bool TickRollPhase1 (float dt) {

			// The background scrolls from Y 28 down to 0 at 1 unit per second, clamped at 0, and
			// keeps moving while entries wait.
			if (BackGround.Position.Y > 0f) {
				float Ypos = BackGround.Position.Y - 1f*dt;
				if (Ypos < 0f) {
					Ypos = 0f;
				}
				BackGround.Position = new Vector2(BackGround.Position.X, Ypos);

			}

			// Entries wait until the logo fade has finished.
			if (TitleLogo.NumRunningActions() > 0) {
				return false;
			}

			if (ConductorWaitCount < ConductorWaitTimes["staff"]) {
				return false;
			}

			StaffCursor++;
			// When the cursor reaches 4, Juno swaps for Juno2 and the cursor steps back to 3, so
			// phase 2's first increment shows entry 4; the counter is not reset, so that happens
			// on the next frame.
			if (StaffCursor >= NameList.Count / 2) {
				Juno.RunAction(new TintTo(new Vector4(1f, 1f, 1f, 0f), FadeDuration));
				Juno2.RunAction(new TintTo(new Vector4(1f, 1f, 1f, 1f), FadeDuration));
				StaffCursor--;
				return true;
			}
			
			// The reset happens only when an entry changes, so each entry stays for 8 s.
			ConductorWaitCount = 0f;
			StaffTitle.Text = TitleList[StaffCursor];
			StaffName.Text = NameList[StaffCursor];

			return false;
		}

		bool TickRollPhase2 (float dt) {

			SpawnBgPacket(dt);
			MoveBgPackets(dt);

			if (ConductorWaitCount < ConductorWaitTimes["staff"]) {
				return false;
			}

			StaffCursor++;
			// After entry 8 has been shown for 8 s the cursor reaches 9, the labels are cleared,
			// and Update resets the counter.
			if (StaffCursor >= NameList.Count) {
				StaffTitle.Text = "";
				StaffName.Text = "";
				return true;
			}

			ConductorWaitCount = 0f;
			StaffTitle.Text = TitleList[StaffCursor];
			StaffName.Text = NameList[StaffCursor];

			return false;
		}

		bool FeedOutJuno (float dt) {

			SpawnBgPacket(dt);
			MoveBgPackets(dt);

			JunoPosXForMoveOut -= PacketMoveDuration*dt;
			// Finishes once Juno2 is fully past the left edge: with a width of 300, starting from
			// 87.5 this takes (87.5+300)/200 ≈ 1.94 s.
			if (JunoPosXForMoveOut < Juno2.Quad.S.X * -1f) {
				return true;
			}
			return false;
		}

		bool TickCopyright (float dt) {

			SpawnBgPacket(dt);
			MoveBgPackets(dt);
			
			if (ConductorWaitCount < 2f) {
				return false;
			}
			
			StaffTitle.Visible = true;
			StaffName.Visible = true;

			return true;
		}

		bool TickLastWait (float dt) {
			
			SpawnBgPacket(dt);
			MoveBgPackets(dt);

			if(ConductorWaitCount > ConductorWaitTimes["staff"]) {
				return true;
			}
			return false;
		}

		//---- BACKGROUND PACKET SPAWNING ----
		void SpawnBgPacket (float dt) {
			
			// At most one spawn per 2.5 s; time past the interval is dropped by the reset to 0.
			PacketSpawnWaitCount += dt;
			if(PacketSpawnWaitCount < PacketSpawnInterval) {
				return;
			}
			// Draining here, outside the foreach, removes each packet from both the list and the
			// sprite list.
			RemoveUsedPacket();
			PacketSpawnWaitCount = 0f;

			int indexSize = PacketIndex.X*PacketIndex.Y;
			// A float in [0, 35) chooses a tile of the 5x7 grid: r = 17.3 gives row floor(17.3/5)
			// = 3, column 17.3 % 5 = 2.3, truncated to tile (2, 3).
			float randIndex = Game.Instance.Dice.NextFloat(0f, (float)indexSize);
			float barY = FMath.Floor(randIndex/PacketIndex.X);
			float barX = randIndex % PacketIndex.X;
			
			float posX = Game.Instance.PacketWidth*-1f;
			float posY = Game.Instance.Dice.NextFloat(0f, Game.Instance.ScreenHeight);
			if (BgPackets.Count > 0) {
				// Y is rerolled until it is at least one packet width from the last packet added.
				while(FMath.Abs(posY - BgPackets[BgPackets.Count-1].Position.Y) < Game.Instance.PacketWidth) {
					posY = Game.Instance.Dice.NextFloat(0f, Game.Instance.ScreenHeight);
				}
			}

			Vector2i type = new Vector2i((int)barX, (int)barY);

			StagePacketBase packet = new StagePacketBase();
			packet.SetType(type);
			packet.SetSizeToDefault();
			packet.SetScaleTo(PacketSizeRate);
			packet.Position = new Vector2(posX, posY);

			BgPackets.Add(packet);
			BgPacketSpriteList.AddChild(packet);
		}

		void MoveBgPackets (float dt) {
			// A packet past ScreenWidth stays in the list and is queued again on each frame until
			// the next spawn drains the queue.
			foreach(StagePacketBase packet in BgPackets) {
				packet.Position = new Vector2(packet.Position.X + PacketMoveDuration*dt, packet.Position.Y);
				if (packet.Position.X > Game.Instance.ScreenWidth) {
					BgPacketRemoveQueue.Enqueue(packet);
				}
			}
		}

		void RemoveUsedPacket () {
			while(BgPacketRemoveQueue.Count > 0) {
				StagePacketBase packet = BgPacketRemoveQueue.Dequeue();
				BgPackets.Remove(packet);
				BgPacketSpriteList.RemoveChild(packet, true);
			}
		}
		
		//====== TITLE LAYER ======
		void SetUpTitleLayer () {

			TitleTexture = new TextureInfo(new Texture2D(TitleImagePath, false));
			TitleLogo = new SpriteUV(TitleTexture);
			TitleLogo.Quad.S = TitleTexture.TextureSizef;
			TitleLogo.Position = new Vector2((Game.Instance.ScreenWidth - TitleLogo.Quad.S.X)*0.5f, (Game.Instance.ScreenHeight - TitleLogo.Quad.S.Y)*0.5f);

			AddChild(TitleLogo);
		}

		//====== JUNO BACK LAYER ======
		void SetUpJunoBackLayer () {

			//---- BG TEXTURE ----
			BgTexture = new TextureInfo(new Texture2D(BgImagePath, false));
			BackGround = new SpriteUV(BgTexture);
			BackGround.Quad.S = BgTexture.TextureSizef;
			// Starts transparent; TickTitleLayer fades it in.
			BackGround.Color.A = 0f;
			BackGround.Position = new Vector2(0f, 28f);
						
			//---- PACKET TEXTURE ----
			BgPacketTexture = new TextureInfo(new Texture2D(PacketImagePath, false), PacketIndex);
			BgPacketSpriteList = new SpriteList(BgPacketTexture);

			//---- JUNO
			JunoTexture = new TextureInfo(new Texture2D(JunoImagePath, false), new Vector2i(2, 1));
			Juno = new SpriteTile(JunoTexture);
			Juno.Quad.S = new Vector2(JunoTexture.TextureSizef.X * 0.5f, JunoTexture.TextureSizef.Y);
			Juno.TileIndex2D = new Vector2i(0, 0);
			Juno.Position = JunoPosition;
			Juno.Color.A = 0f;

			Juno.Schedule((float dt) => {
				// Bobs by sin(SceneTime)*20 around JunoPosition.Y with a period of 2π seconds;
				// both Junos share the formula, so they move in step.
				float floatDistance = FMath.Sin((float)SceneTime) * JunoFloatLength;
				Juno.Position = new Vector2(JunoPosition.X, JunoPosition.Y + floatDistance);
			});

			AddChild(BackGround);
			AddChild(BgPacketSpriteList);
			AddChild(Juno);
		}

		void SetUpJunoLeftLayer () {
			//---- JUNO LEFT
			Juno2 = new SpriteTile(JunoTexture);
			Juno2.Quad.S = new Vector2(JunoTexture.TextureSizef.X * 0.5f, JunoTexture.TextureSizef.Y);
			Juno2.TileIndex2D = new Vector2i(1, 0);
			Juno2.Position = JunoPosition;
			Juno2.Color.A = 0f;
			// The slide-out starts from the same X as Juno.
			JunoPosXForMoveOut = JunoPosition.X;

			Juno2.Schedule((float dt) => {
				float floatDistance = FMath.Sin((float)SceneTime) * JunoFloatLength;
				Juno2.Position = new Vector2(JunoPosXForMoveOut, JunoPosition.Y + floatDistance);
			});

			AddChild(Juno2);
		}

		//====== STAFF ROLL LAYER ======
		void SetUpStaffRollLayer () {

			StaffTitleFont = new FontMap (new Font (FontAlias.System, 20, FontStyle.Bold), 512);
			StaffTitle = new Label ("", StaffTitleFont);
			StaffTitle.Position = StaffTitlePosition;
			StaffTitle.Color = CalverexColors.LightBlue;
			
			StaffNameFont = new FontMap (new Font (FontAlias.System, 40, FontStyle.Regular), 512);
			StaffName = new Label ("", StaffNameFont);
			StaffName.Position = StaffNamePosition;
			StaffName.Color = CalverexColors.LightBlue;

			AddChild(StaffTitle);
			AddChild(StaffName);
		}
	}
}
