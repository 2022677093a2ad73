/*
 * Shows the end-of-stage result screen. After a one-second pause per step it reveals the player,
 * rival and difference scores. It then counts the stage score and a tenfold difference bonus into
 * the total, frame by frame, then stamps clear or failure, awards and saves trophies, and lays out
 * newly won stickers. Initialize must run before the scene updates, since it builds every sprite
 * and label from the scores in Game.Instance. Update drives the sequence through LineCounter, and
 * AddTotalScore advances it itself once counting ends. After input a cleared stage moves to the
 * talk scene, while a failed one opens a retry dialog whose Hidden event picks retry or retire.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Label = Sce.PlayStation.HighLevel.GameEngine2D.Label;
using Scene = Sce.PlayStation.HighLevel.GameEngine2D.Scene;


namespace net.calverex.packetqueen
{
    public class ResultScene : Scene
    {
        /// <summary>
        /// Set true by Initialize and false on exit or after the first accepted input, so TouchTest
        /// acts at most once per showing.
        /// </summary>
        public bool SceneEnabled;
        /// <summary>
        /// Right edge that the score labels are aligned to; ShowCapturedStickers also wraps a
        /// sticker row once X passes it.
        /// </summary>
        float LabelRightPosition = 690.0f;
        /// <summary>
        /// Y of the top label row; each following row sits LineMargin lower, giving rows at 360,
        /// 290, 220 and 150.
        /// </summary>
        float LabelTopPosition = 360.0f;
        float LineMargin = 70.0f;
        float ButtonMargin = 20.0f;
        float NextLineWaitTime = 1.0f;

        Label PlayerScoreLabel;
        Label RivalScoreLabel;
        Label DifferenceLabel;
        Label TotalScoreLabel;

        SpriteUV BackGround;
        SpriteUV NextButton;
        SpriteTile Stamp;

        /// <summary>
        /// Sequence step: 0 to 2 reveal labels, 3 is a silent pause, 4 counts scores, 5 stamps and
        /// awards, 6 shows the button, 7 and above wait for input.
        /// </summary>
        int LineCounter;
        /// <summary>
        /// Seconds accumulated toward the next step; reset to zero each time a step fires.
        /// </summary>
        float NextLineWaiter;
        int StageScore;
        /// <summary>
        /// Points moved per frame while counting the stage score and the difference bonus, picked
        /// by GetScoreCountPoint.
        /// </summary>
        int StageScoreCountPoint;
        int BonusScoreCountPoint;
        /// <summary>
        /// Player score minus rival score, clamped at zero, then drained to zero during counting.
        /// </summary>
        int ScoreDiffernce;
        /// <summary>
        /// Kept so relabelled text can be right-aligned again at the same height.
        /// </summary>
        float DiffernceLabelPosY;
        float TotalScoreLabelPosY;

        string BgImagePath = "/Application/assets/bg_result.png";
        string StampImagePath = "/Application/assets/q_stamp.png";
        string StageClearBgmPath = "/Application/audio/stage_clear.mp3";
        string StageFailedBgmPath = "/Application/audio/stage_failed.mp3";
        FontMap LabelFontMap;
        TextureInfo ButtonTexture;
        TextureInfo BackGroundTexture;
        TextureInfo StampTexture;
        public bool MissionComplete { get; private set; }
        ConfirmDialog Dialog;
        bool GoRetry;
		
		/// <summary>
		/// Sticker textures keyed by sticker type, loaded together with the other textures; the
		/// sprite lists below are rebuilt on each Initialize and cleared in OnExit.
		/// </summary>
		Dictionary<string, TextureInfo> StickerTextureInfo = new Dictionary<string, TextureInfo>();
		Dictionary<string, SpriteList> StickerSpriteList = new Dictionary<string, SpriteList>();
		List<SpriteTile> Stickers = new List<SpriteTile>();
		Vector2 StickerStartPoint = new Vector2(273.0f, 100.0f);
		Vector2 StickerMargin = new Vector2(5.0f, 10.0f);//Actual scale applied
		float StickerScale = 0.25f;
		
		/// <summary>
		/// Smallest per-frame count step, used for amounts under 1,000.
		/// </summary>
		int MinimamCountPoint = 100;
		/// <summary>
		/// Only times ProcessPrize for the console log.
		/// </summary>
		System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();

        public ResultScene()
        {
            // Fits the camera to the viewport, then scales and offsets the whole scene by the
            // game's screen scale and adjusted position.
            Camera.SetViewFromViewport();
            Scale = new Vector2(Game.Instance.ScreenScale);
            Position = Game.Instance.AdjustedScenePosition;
        }

        public void Initialize()
        {
            // Textures are created only when none exist yet or the background texture has been
            // disposed, so a repeated Initialize reuses them.
            if(BackGroundTexture == null || BackGroundTexture.Disposed)
            {
                BackGroundTexture = new TextureInfo(new Texture2D(BgImagePath, false));
                LabelFontMap = new FontMap(new Font(AssetCatalog.DefaultFontPath, 48 * 1, FontStyle.Bold), 512);
                
                // The stamp texture is a 1 by 2 tile grid; row 1 is shown on clear and row 0 on
                // failure.
                StampTexture = new TextureInfo(new Texture2D(StampImagePath, false), new Vector2i(1, 2));
                ButtonTexture = new TextureInfo(new Texture2D(AssetCatalog.TapToGoOnButtonImagePath, false));
				foreach(string k in AssetCatalog.StickerTypes)
				{
					StickerTextureInfo.Add(k, new TextureInfo(new Texture2D(AssetCatalog.StickerImagePath[k], false), AssetCatalog.StickerIndex[k]));
				}
            }
            
            // Cleared when the player ties or beats the rival, but a noise rate of 100 or more
            // fails the stage whatever the score.
            if(Game.Instance.PlayerCurrentScore >= Game.Instance.RivalScore)
            {
                MissionComplete = true;
            }
            else
            {
                MissionComplete = false;
            }
            
            if(Game.Instance.NoizRate >= 100.0f)
            {
                MissionComplete = false;
            }

            BackGround = new SpriteUV(BackGroundTexture);
            BackGround.Quad.S = BackGroundTexture.TextureSizef;
            AddChild(BackGround);

            float TopPosition = LabelTopPosition;
           
            // Score labels start hidden and are revealed one per step by Update; each is
            // right-aligned by subtracting its width from LabelRightPosition.
            PlayerScoreLabel = new Label(Game.Instance.PlayerCurrentScore.ToString(), LabelFontMap);
            PlayerScoreLabel.Position = new Vector2(GetLabelLeftPosition(PlayerScoreLabel), TopPosition);
            PlayerScoreLabel.Color = Colors.White;
            PlayerScoreLabel.Visible = false;
			
            TopPosition -= LineMargin;
            RivalScoreLabel = new Label(Game.Instance.RivalScore.ToString(), LabelFontMap);
            RivalScoreLabel.Position = new Vector2(GetLabelLeftPosition(RivalScoreLabel), TopPosition);
            RivalScoreLabel.Color = Colors.White;
            RivalScoreLabel.Visible = false;
			
            TopPosition -= LineMargin;
            // A losing player gets a difference of 0, so no bonus is counted.
            ScoreDiffernce = Game.Instance.PlayerCurrentScore - Game.Instance.RivalScore;
            if(ScoreDiffernce < 0)
            {
                ScoreDiffernce = 0;
            }
            DifferenceLabel = new Label(ScoreDiffernce.ToString(), LabelFontMap);
            DifferenceLabel.Position = new Vector2(GetLabelLeftPosition(DifferenceLabel), TopPosition);
            DifferenceLabel.Color = Colors.White;
            DifferenceLabel.Visible = false;
            DiffernceLabelPosY = TopPosition;
			
            TopPosition -= LineMargin;
            // The total row stays visible from the start so it can be watched rising during
            // counting.
            TotalScoreLabel = new Label(Game.Instance.PlayerTotalScore.ToString(), LabelFontMap);
            TotalScoreLabel.Position = new Vector2(GetLabelLeftPosition(TotalScoreLabel), TopPosition);
            TotalScoreLabel.Color = Colors.White;
            TotalScoreLabelPosY = TopPosition;
			
            // One SpriteList per sticker type batches that type's stickers; OnExit clears the
            // dictionary so these Add calls meet no existing keys on the next Initialize.
            foreach(string k in AssetCatalog.StickerTypes)
            {    
				StickerSpriteList.Add(k, new SpriteList(StickerTextureInfo[k]));
				AddChild(StickerSpriteList[k]);
            }
			
			Stamp = new SpriteTile(StampTexture);
			// The stamp covers the full 960 by 544 screen and stays hidden until step 5 picks its
			// tile.
			Stamp.Quad.S = new Vector2(960.0f, 544.0f);
			Stamp.TileIndex2D = new Vector2i(0, 1);
			Stamp.Visible = false;
			
			NextButton = new SpriteUV(ButtonTexture);
			NextButton.Quad.S = ButtonTexture.TextureSizef;
			// Places the button ButtonMargin in from the right edge and ButtonMargin up from the
			// bottom of the screen.
			NextButton.Position = new Vector2(Game.Instance.ScreenWidth - (NextButton.Quad.S.X + ButtonMargin), ButtonMargin);
            NextButton.Visible = false;

            AddChild(PlayerScoreLabel);
            AddChild(RivalScoreLabel);
            AddChild(DifferenceLabel);
            AddChild(TotalScoreLabel);
            AddChild(Stamp);
            AddChild(NextButton);				
			
            LineCounter = 0;
            SceneEnabled = true;
            // StageScore keeps the stage score before counting drains PlayerCurrentScore, so
            // stage-score trophies still see the original value.
            StageScore = Game.Instance.PlayerCurrentScore;
            // Count steps are fixed here from the starting amounts; for example 23,456 counts in
            // steps of 1,000 and finishes in 24 frames.
            StageScoreCountPoint = GetScoreCountPoint(StageScore);
            BonusScoreCountPoint = GetScoreCountPoint(ScoreDiffernce);
			
        }
        
        /// <summary>
        /// Removes and cleans up every sticker sprite and child, and disables input so a later
        /// TouchTest call does nothing.
        /// </summary>
        public override void OnExit()
        {
            foreach(string t in AssetCatalog.StickerTypes)
            {
                StickerSpriteList[t].RemoveAllChildren(true);
            }
            StickerSpriteList.Clear();
			RemoveAllChildren(true);
            SceneEnabled = false;
        }

        /// <summary>
        /// Returns the X that puts the label's right edge on LabelRightPosition; a label 120 wide
        /// starts at 570.
        /// </summary>
        float GetLabelLeftPosition(Label obj)
        {
            return LabelRightPosition - obj.GetlContentLocalBounds().Size.X;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            
            // Steps 4 and 7 onward run every frame without the one-second wait.
            if(LineCounter >= 7)
            {
                TouchTest();
                return;
            }
            
            if(LineCounter == 4)
            {
                // AddTotalScore moves LineCounter to 5 itself when nothing is left to count.
                AddTotalScore();
                return;
            }
                        
            NextLineWaiter += dt;
            if(NextLineWaiter < NextLineWaitTime)
            {
                return;
            }
            NextLineWaiter = 0.0f;
                
            // The post-increment means step 3, which has no case, is just a one-second pause
            // before counting starts.
            switch(LineCounter++)
            {
                case 0:
                ChangeLabelVisibleState(PlayerScoreLabel);
                break;
                case 1:
                ChangeLabelVisibleState(RivalScoreLabel);
                break;
                case 2:
                ChangeLabelVisibleState(DifferenceLabel);
                break;
                case 5:
                    Vector2i TilePosition = new Vector2i(0, 0);
                    string BgmPath = StageFailedBgmPath;
                    if(MissionComplete)
                    {
                        TilePosition = new Vector2i(0,1);
                        BgmPath = StageClearBgmPath;
                    }
                    AudioManager.Instance.PlayNewBgm(BgmPath, false);
                    Stamp.TileIndex2D = TilePosition;
                    Stamp.Visible = true;
                    
                    // The stopwatch is never reset, so the time is taken as the difference around
                    // ProcessPrize.
                    Timer.Start();
                    long time = Timer.ElapsedMilliseconds;
                    // Runs after counting, so PlayerTotalScore already includes this stage's score
                    // and bonus when total-score trophies are checked.
                    ProcessPrize();
                    System.Console.WriteLine(string.Format("Last image loading time: {0}ms.", Timer.ElapsedMilliseconds - time));
                break;
                case 6:
                    NextButton.Visible = true;
                break;
                default:
                break;
            }
        }
        
        /// <summary>
        /// Awards every trophy this result earns, keeping only those AddTrophy reports as new, then
        /// saves and shows the new ones as stickers.
        /// </summary>
        void ProcessPrize()
        {
            List<GameResultContainer.Trophy> NewPrizeSytickers = new List<GameResultContainer.Trophy>();
            
            //Step 1. give trophy and collect stickers
            //Step 1-1. Stage Clear Stickers
            if(MissionComplete)
            {
                var trophy = GameResultContainer.StageTrophy[Game.Instance.CurrentStage];
                if(Game.Instance.ResultContainer.AddTrophy(trophy))
                {
                    NewPrizeSytickers.Add(trophy);
                }
            }
			

			
            //Step 1-2. Ticker for every GameJudge.Hands you used in this stage
			var handCheck = new List<GameJudge.Hands>();
			
            // handCheck collects each distinct hand used this stage, so each hand's trophy is
            // tried once.
            foreach(GameJudge.Hands h in Game.Instance.StageHandsHistory)
            {
				if(!handCheck.Contains(h))
				{
					handCheck.Add(h);
                    var trophy = GameJudge.HandTrophy[h];
                    if(Game.Instance.ResultContainer.AddTrophy(trophy))
                    {
                        NewPrizeSytickers.Add(trophy);
                    }//Otherwise trophy already exists
				}
            }
			
            //Step 1-3. Ticker for every GameJudge.Hands you used

            int HandTrophyCount = 0;
            foreach(KeyValuePair<GameJudge.Hands, GameResultContainer.Trophy> pair in GameJudge.HandTrophy)
            {    
                if(Game.Instance.ResultContainer.PlayerTrophies.ContainsKey(pair.Value))
                {
                    HandTrophyCount++;
                }
            }
            // HandComplete needs every hand trophy owned across play, while HandStageComplete
            // needs as many distinct hands this stage as there are hand trophies.
            if(HandTrophyCount >= GameJudge.HandTrophy.Count)
            {
                if(Game.Instance.ResultContainer.AddTrophy(GameResultContainer.Trophy.HandComplete))
                {
                    NewPrizeSytickers.Add(GameResultContainer.Trophy.HandComplete);
                }
            }
            if(handCheck.Count >= GameJudge.HandTrophy.Count)
            {
                if(Game.Instance.ResultContainer.AddTrophy(GameResultContainer.Trophy.HandStageComplete))
                {
                    NewPrizeSytickers.Add(GameResultContainer.Trophy.HandStageComplete);
                }
            }
            
            //Step 1-4. Ticker for Total Score if any thresholds are met
            for(int i = 0; i < GameResultContainer.TotalScoreTrophy.Count; i++)
            {
                // Trophy i needs (i + 1) times TotalScoreTrophyOrder, so all lower tiers are
                // awarded together when a high total is first reached.
                if(Game.Instance.PlayerTotalScore >= (i + 1) * GameResultContainer.TotalScoreTrophyOrder)
                {
                    var trophy = GameResultContainer.TotalScoreTrophy[i];
                    if(Game.Instance.ResultContainer.AddTrophy(trophy))
                    {
                        NewPrizeSytickers.Add(trophy);
                    }//Otherwise trophy already exists
                }
            }
            
            if(Game.Instance.PlayerTotalScore >= 9999999)
            {
                var trophy = GameResultContainer.Trophy.TotalPointCounterStop;
                if(Game.Instance.ResultContainer.AddTrophy(trophy))
                {
                    NewPrizeSytickers.Add(trophy);
                }//Otherwise trophy already exists
            }
            
            //Step 1-5. Ticker for Stage Score if any thresholds are met
            for(int i = 0; i < GameResultContainer.StageScoreTrophyThreshold.Count; i++)
            {
                // Compares against StageScore, not PlayerCurrentScore, which counting has already
                // drained to zero.
                if(StageScore >= GameResultContainer.StageScoreTrophyThreshold[i])
                {
                    var trophy = GameResultContainer.StageScoreTrophy[i];
                    if(Game.Instance.ResultContainer.AddTrophy(trophy))
                    {
                        NewPrizeSytickers.Add(trophy);
                    }//Otherwise trophy already exists
                }
            }
            //Step 1-6. Ticker for Clear without continue at Stage 9
            if(Game.Instance.CurrentStage == 8 && Game.Instance.ContinueCount < 1 && MissionComplete)
            {
                var trophy = GameResultContainer.Trophy.ClearWithoutContinue;
                if(Game.Instance.ResultContainer.AddTrophy(trophy))
                {
                    NewPrizeSytickers.Add(trophy);
                }//Otherwise trophy already exists
            }
                    
            //Step 2. Save! Save please!
            Game.Instance.SaveResults();
            
            //Step 3. Show new prizes to player
            ShowCapturedStickers(NewPrizeSytickers);
        }
        
        /// <summary>
        /// Plays the operation sound with each reveal.
        /// </summary>
        void ChangeLabelVisibleState(Label obj)
        {
            AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
            obj.Visible = true;
        }
        
        /// <summary>
        /// Called every frame at step 4. It first moves up to StageScoreCountPoint from the stage
        /// score into the total, then drains the difference at BonusScoreCountPoint, adding ten
        /// total points per difference point. With a difference of 3,000 and a step of 100, each
        /// frame adds 1,000 to the total over 30 frames.
        /// </summary>
        void AddTotalScore()
        {
            int CountPoint = 100;
            if(Game.Instance.PlayerCurrentScore > 0)
            {
                CountPoint = StageScoreCountPoint;
                // The last step is capped to what remains: with 456 left and a step of 1,000, only
                // 456 moves.
                if(CountPoint > Game.Instance.PlayerCurrentScore)
                {
                    CountPoint = Game.Instance.PlayerCurrentScore;
                }
                Game.Instance.PlayerCurrentScore -= CountPoint;
                Game.Instance.PlayerTotalScore += CountPoint;
                PlayerScoreLabel.Text = Game.Instance.PlayerCurrentScore.ToString();
                // Re-aligned after each text change because the label's width changes.
                PlayerScoreLabel.Position = new Vector2(GetLabelLeftPosition(PlayerScoreLabel), LabelTopPosition);
            }
            else if(ScoreDiffernce > 0)
            {
                CountPoint = BonusScoreCountPoint;
                if(CountPoint > ScoreDiffernce)
                {
                    CountPoint = ScoreDiffernce;
                }
                ScoreDiffernce -= CountPoint;
                Game.Instance.PlayerTotalScore += CountPoint * 10;
                DifferenceLabel.Text = ScoreDiffernce.ToString();
                DifferenceLabel.Position = new Vector2(GetLabelLeftPosition(DifferenceLabel), DiffernceLabelPosY);
            }
            else
            {
                LineCounter++; //CounterUpdate is needed since AddTotalScore is repeated on every loop of LineCount 4
                AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
            }
            
            TotalScoreLabel.Text = Game.Instance.PlayerTotalScore.ToString();
            TotalScoreLabel.Position = new Vector2(GetLabelLeftPosition(TotalScoreLabel), TotalScoreLabelPosY);
        }
        
        /// <summary>
        /// Returns a tenth of the largest power of ten from 1,000 to 1,000,000 that the score
        /// reaches: 23,456 gives 1,000, 1,500,000 gives 100,000, and anything under 1,000 gives
        /// MinimamCountPoint.
        /// </summary>
        int GetScoreCountPoint(int score)
        {
            int ret = MinimamCountPoint;
            for (int threshold = 1000000; threshold > 100; threshold /= 10)
            {
                if(score >= threshold)
                {
                    ret = threshold / 10;
                    break;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// A Circle press or a touch press advances; SceneEnabled is cleared first so later frames
        /// ignore input.
        /// </summary>
        void TouchTest()
        {
            if(!SceneEnabled)
            {
                return;
            }
            
            bool GoNextScene = false;
            
            Input2.GamePadData gamepadData = Input2.GamePad0;
            if(gamepadData.Circle.Press)
            {
                GoNextScene = true;
            }
            
            if(!GoNextScene)
            {
                Input2.TouchData touchData = Input2.Touch00;
				
                if(touchData.Press)
                {
                    GoNextScene = true;
                }
            }
            
            if(GoNextScene)
            {
                SceneEnabled = false;
                // A cleared stage goes to the talk scene; otherwise the player is asked whether to
                // retry.
                if(MissionComplete)
                {
                    AudioManager.Instance.StopBgm();
                    AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
                    Game.Instance.StartTalkScene();
                }
                else
                {
                    ConfirmToRetry();
                }
            }
        }
        
        /// <summary>
        /// GoRetry starts false for each dialog; the Hidden handler reads it to choose the next
        /// scene.
        /// </summary>
        void ConfirmToRetry()
        {
            GoRetry = false;
            Dialog = new ConfirmDialog();
            Dialog.ButtonYes.ButtonAction += OnActionButtonYes;
            Dialog.ButtonNo.ButtonAction += OnActionButtonNo;
            Dialog.Hidden += HandleDialogHidden;
            Dialog.Show();
        }

        void OnActionButtonNo(object sender, TouchEventArgs e)
        {
            HideDialog(false);
        }

        void OnActionButtonYes(object sender, TouchEventArgs e)
        {
            HideDialog(true);
        }
        /// <summary>
        /// Stores the choice before hiding, because the scene switch happens in HandleDialogHidden
        /// once the dialog is gone.
        /// </summary>
        void HideDialog(bool ret)
        {
            AudioManager.Instance.StopBgm();
            AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
            GoRetry = ret;
            Dialog.Hide();
        }

        void HandleDialogHidden(object sender, DialogEventArgs e)
        {
            if(GoRetry)
            {
                Game.Instance.StartGameSceneAsRetry();
            }
            else
            {
                 Game.Instance.StartRetireScene();
            }
        }
		
        /// <summary>
        /// Lays stickers left to right from StickerStartPoint, wrapping to a lower row when the
        /// next X passes LabelRightPosition. The row step uses the stage sticker's height for every
        /// type. Quad sizes are already scaled, so a sticker 200 wide at scale 0.25 advances X by
        /// 55.
        /// </summary>
        void ShowCapturedStickers(List<GameResultContainer.Trophy> prlist)
        {
        	if(prlist.Count < 1)
			{
				return;
			}
			
			float PosX = StickerStartPoint.X;
			float PosY = StickerStartPoint.Y;
			
            Vector2 CurrentPos = new Vector2(PosX, PosY);
			
            for(int i = 0; i < prlist.Count; i++)
            {
                var s = GetStickerByTrophyId(prlist[i]);
				s.Position = CurrentPos;
				PosX += s.Quad.S.X + StickerMargin.X;
				// The check follows the advance, so a sticker that starts left of the limit may
				// extend past it.
				if(PosX > LabelRightPosition)
				{
					PosX = StickerStartPoint.X;
					PosY -= AssetCatalog.StickerSize["stage"].Y * StickerScale + StickerMargin.Y;
				}
				CurrentPos = new Vector2(PosX, PosY);
            }			
        }
        
        /// <summary>
        /// Maps a trophy id to a sticker type and tile row. StickerThreshold gives each type, in
        /// StickerTypes order, an exclusive upper id bound, and the row is the id minus the
        /// previous type's bound. With bounds 10 then 30, id 12 picks the second type and row 2.
        /// </summary>
        SpriteTile GetStickerByTrophyId(GameResultContainer.Trophy prize)
        {
            int id = (int)prize;            //Trophy i.d.
            string type = "";  //Trophy type
			
			SpriteTile ret = new SpriteTile();
			
            int stickerBaseIndex = id;
            for (int i = 0; i < AssetCatalog.StickerTypes.Count; i++)
            {
                string k = AssetCatalog.StickerTypes[i];
                if(id < AssetCatalog.StickerThreshold[k])
                {
                    type = k;
                    if(i > 0)
                    {
                        stickerBaseIndex -= AssetCatalog.StickerThreshold[AssetCatalog.StickerTypes[i - 1]];
                    }
                    break;
                }
            }
            
            // The tile has no texture of its own; as a child of the type's SpriteList it draws
            // with that list's texture.
            StickerSpriteList[type].AddChild(ret);
			
            ret.Quad.S = new Vector2(AssetCatalog.StickerSize[type].X * StickerScale, AssetCatalog.StickerSize[type].Y * StickerScale);
			ret.TileIndex2D = new Vector2i(0, stickerBaseIndex);
			
			return ret;
        }
		
    }
}
