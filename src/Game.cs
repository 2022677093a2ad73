/*
 * Holds the run-wide game state as a singleton and drives the scene flow and scoring rules.
 * Initialize picks the UI language and starts a background thread that builds every scene and
 * loads saved results, flagging StandBy when done. Each Start*Scene method skips if its scene is
 * already current, clears scheduled callbacks, initializes the scene and fades into it. During a
 * stage, the Test* and hand methods judge packets through GameJudge, adjust score, noise,
 * time-extend rate and overdrive, and call back into the GameScene to refresh its gauges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;

namespace net.calverex.packetqueen
{
	public class Game
	{
		public enum SystemLocale {
			Japanese, English
		}
		
		public SystemLocale Lang {get; private set;} // 0.ja, 1.en
		
		public const int OverdriveMaxLevel = 10;
		
		public static Game Instance;
		public Vector2 AdjustedScenePosition = new Vector2(0);
		
		public float ScreenWidth {get; private set;}
		public float ScreenHeight {get; private set;}
		public float ScreenScale {get; private set;}
		
		public BusyWait BusyDialog;
		
		public bool StandBy {get; private set;}
		
		// shared object
		public Math.RandGenerator Dice;
		public GameResultContainer ResultContainer; 
		public string SeBasicPress = "/Application/assets/pickup.wav";
		public float FadeDuration = 1.0f;
		
		public int SpecialPacketSpawnCursor;
		public int PacketColorVariations = 7;
		public int PacketShapeVariations = 5;
		public int EveryPacketCount = 4;
		public float PacketWidth = 60f;
		public int CurrentTargetColor;
		
		public int CurrentStage {get; private set;}
		public int ContinueCount {get; private set;}
		public float NoizRate {get; private set;}
		public float TimeExtendRate {get; private set;}
		float TimeExtendRatePreStage = 0.25f;
		
		int _cScore;
		/// <summary>
		/// Clamped to 0..9999999 on every assignment, so adding to it can't go negative or exceed
		/// seven digits.
		/// </summary>
		public int PlayerCurrentScore {
			set {
				_cScore = value;
				if(_cScore < 0) {
					_cScore = 0;
				}
				if(_cScore > 9999999) {
					_cScore = 9999999;
				}
			} get {
				return _cScore;
			}
		}
		
		int _tScore;
		/// <summary>
		/// Each assignment is passed to ResultContainer.SetHighestScore and then clamped to
		/// 0..9999999, so ResultContainer must already be loaded before the first assignment.
		/// </summary>
		public int PlayerTotalScore {
			set {
				_tScore = value;
				ResultContainer.SetHighestScore(_tScore);
				if(_tScore < 0) {
					_tScore = 0;
				}
				if(_tScore > 9999999) {
					_tScore = 9999999;
				}
			} get {
				return _tScore;
			}
		}
		
		public int RivalScore {get; private set;}
		public List<GameJudge.Hands> StageHandsHistory = new List<GameJudge.Hands>();
		List<StagePacket> PacketBuffer = new List<StagePacket>();
		
		TitleScene Title;
		TalkScene Talk;
		GameScene Stage;
		ResultScene Result;
		PrizeListScene PrizeList;
		RetireScene GameOver;
		EndRollScene EndRoll;
		Scene TransitionNextScene;
		TransitionSolidFade CurrentSolidTransition;
		float TransitionTime = 2.0f;

		public int OverdriveLevel {get; private set;}
		public GameJudge.Hands PreviousHand {get; private set;}
		GameJudge Judge = new GameJudge();
		
		GameResultStorager ResultStorager;
		
		string ResultSaveFilePath = null;
		
		const string PreferenceJapanese = "ja-JP";
		
		#region param and const
		List <int> StageBorderScores = new List<int>(){
			0, 1000, 2000, 3000, 5000, 8000, 13000, 18000, 24000, 99999
		};
		#endregion param and const
		
		public Game ()
		{
			// const params
			ResultSaveFilePath =  "/Documents/fsppacketqueenplayerresults.dat";
			ScreenWidth = 960;
			ScreenHeight = 544;
		}
		
		Stopwatch Timer = new Stopwatch();
		
		public void Initialize(){
			Timer.Start();
			
			long t0 = Timer.ElapsedMilliseconds;
			
			// load system locale
			if(Sce.PlayStation.Core.Environment.SystemParameters.Language == PreferenceJapanese){
				Lang = Game.SystemLocale.Japanese;
				UIStringTable.UILanguage = UILanguage.Japanese;
			} else {
				Lang = Game.SystemLocale.English;
				UIStringTable.UILanguage = UILanguage.English;
			}

			BusyDialog = new BusyWait();
			
			// shared object
			Dice = new Math.RandGenerator(DateTime.Now.Millisecond);
			ResultStorager = new GameResultStorager(ResultSaveFilePath);
			
			// Scene construction and result loading run off the main thread while AppMain keeps
			// rendering the loading scene; AppMain polls StandBy to learn when they are done, and
			// only then calls InitSecondPhase.
			Thread LThread = new Thread(LoadComponentsByThread);
			LThread.Start();
			TimeExtendRate = 0.25f;
			CurrentStage = 0;
			ScreenScale = Utility.GetScreenScale();
			AdjustedScenePosition = Utility.GetAdjustedScenePosition();
			Timer.Stop();
		}
		
		public void InitSecondPhase(){
			Title.Initialize();
			Result.Initialize();
		}
		
		public void FinishInit(){
			StartTitleScene();
		}
		
		public void ShowBusyDialog(){
			BusyDialog.Show();
		}
		
		public void HideBusyDialog(){
			BusyDialog.Hide();
		}
		
		bool PreLoadComplete;
		private void LoadComponentsByThread(){
			if(Title == null){
				Title = new TitleScene();
				Talk = new TalkScene();
				Stage = new GameScene();
				Result = new ResultScene();
				PrizeList = new PrizeListScene();
				GameOver = new RetireScene();
				EndRoll = new EndRollScene();
			}
			LoadResluts();
			StandBy = true;
		}

		public void SaveResults(){
			long t0 = Timer.ElapsedMilliseconds;
			StringBuilder sb = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(sb)) {
				DataContractSerializer serializer = new DataContractSerializer(typeof(GameResultContainer));
				serializer.WriteObject(writer, ResultContainer);
				writer.Close();
			}
			ResultStorager.WriteTextToStorage(sb.ToString());
		}
		
		// Preparing result instance in the memory.
		// It may be loaded by various way via filesystem or else.
		// How to do should be hidden into here depending on the end of platform bridge.
		private void LoadResluts(){
			long t0 = Timer.ElapsedMilliseconds;
			
			// Starts from a fresh container, so a missing save file or empty text yields default
			// results; only non-empty text is deserialized to replace it.
			ResultContainer = new GameResultContainer();
			
			// load exist instance when its state is saved.
			if(File.Exists(ResultSaveFilePath)){
				string actual = ResultStorager.ReadTextFromStorage();
				if(actual != ""){
					StringReader strReader = new StringReader(actual);
					using (XmlReader reader = XmlReader.Create(strReader)) {
						DataContractSerializer deserializer = new DataContractSerializer(typeof(GameResultContainer));
						ResultContainer = (GameResultContainer)deserializer.ReadObject(reader);
						reader.Close();
					}
					strReader.Close();
					strReader.Dispose();
				}
			}
		}
		
		// reset stored results
		public void ResetResults(){
			ResultContainer.ResetResults();
		}
		
		TransitionSolidFade PrepareLinearTransition(Scene next){
			return PrepareLinearTransition(next, FadeDuration);
		}
		
		/// <summary>
		/// A negative duration falls back to FadeDuration. The fade runs at a linear rate from
		/// whatever scene the Director currently shows into next.
		/// </summary>
		TransitionSolidFade PrepareLinearTransition(Scene next, float duration){
			if(duration < 0) {
				duration = FadeDuration;
			}
			TransitionSolidFade r = new TransitionSolidFade(next);
			r.PreviousScene = Director.Instance.CurrentScene;
			r.Duration = duration;
			r.Tween = new DTween(Math.Linear);
			return r;
		}
		
		/// <summary>
		/// Polled every frame on the incoming scene; once the fade has fully completed it removes
		/// itself, starts the scene's regular update, and forces a full garbage collection, which
		/// GC.GetTotalMemory(true) does before returning.
		/// </summary>
		void WaitTransition(float dt){
			if(CurrentSolidTransition.FadeCompletion >= 1f){
				Scheduler.Instance.Unschedule(TransitionNextScene,WaitTransition);
				TransitionNextScene.ScheduleUpdate(0);
				GC.GetTotalMemory(true);
			}
		}
		
		void StartTransitionToNextScene(Scene ns){
			TransitionNextScene = ns;
			CurrentSolidTransition = PrepareLinearTransition(TransitionNextScene, TransitionTime);
			Director.Instance.ReplaceScene(CurrentSolidTransition);
			Scheduler.Instance.Schedule (TransitionNextScene, WaitTransition, 0, false, 0);
		}
		
		/// <summary>
		/// Returning to the title ends the run: audio is released, score, continues and time-extend
		/// rate are reset, the talk scenario becomes -1 and the stage's resources are disposed.
		/// Title is reinitialized only when its StandBy is false.
		/// </summary>
		public void StartTitleScene(){
			if(Director.Instance.CurrentScene == Title) {
				return;
			}
			if(!PreLoadComplete) {
				PreLoadComplete = true;
			}
			AudioManager.Instance.DisposeAll();
			PlayerTotalScore = 0;
			ContinueCount = 0;
			TimeExtendRate = 0.25f;
			Talk.CurrentScenarioID = -1;
			if(Stage != null) {
				Stage.DisposeAll();
			}
			if(!Title.StandBy) {
				Scheduler.Instance.UnscheduleAll();
				Title.Initialize();
			}
			StartTransitionToNextScene(Title);
		}
		
		public void StartPrizeListScene(PrizeListScene.SceneType type){
			if(Director.Instance.CurrentScene == PrizeList) {
				return;
			}
			Scheduler.Instance.UnscheduleAll();
			PrizeList.Initialize(type);
			StartTransitionToNextScene(PrizeList);
		}
		
		public void FinishPrizeList(){
			PrizeList.Finish();
		}
		
		public void StartRetireScene(){
			if(Director.Instance.CurrentScene == GameOver) {
				return;
			}
			Scheduler.Instance.UnscheduleAll();
			GameOver.Initialize();
			StartTransitionToNextScene(GameOver);
		}
		
		public void StartTalkScene() {
			if(Director.Instance.CurrentScene == Talk) {
				return;
			}
			Scheduler.Instance.UnscheduleAll();
			Talk.Initialize();
			StartTransitionToNextScene(Talk);
		}
		
		public void FinishTalk(string next) {
			if(Director.Instance.CurrentScene != Talk) {
				return;
			}
			Talk.UnsetTextPanels();
			Talk.NextScene = next;
			Talk.Finishing = true;
		}
		
		public void LoadTalkScene(string id) {
			Talk.LoadScenario(Int32.Parse(id));
		}
		
		/// <summary>
		/// Disposes every cached texture before the result scene loads, so sprites built from those
		/// textures by earlier scenes must not be drawn afterwards.
		/// </summary>
		public void StartResultScene() {
			if(Director.Instance.CurrentScene == Result) {
				return;
			}
			GraphicManager.ClearCache();
			Scheduler.Instance.UnscheduleAll();
			Result.Initialize();
			StartTransitionToNextScene(Result);
		}
		
		public void StartEndRollScene() {
			if(Director.Instance.CurrentScene == EndRoll) {
				return;
			}
			Scheduler.Instance.UnscheduleAll();
			EndRoll.Initialize();
			StartTransitionToNextScene(EndRoll);
		}
		
		/// <summary>
		/// Saves the current time-extend rate so a retry can restore it, and draws a new rival
		/// score from the border score of CurrentStage.
		/// </summary>
		public void StartGameScene(){
			if(Director.Instance.CurrentScene == Stage) {
				return;
			}
			TimeExtendRatePreStage = TimeExtendRate;
			RivalScore = SetRivalScoreWithRandom(StageBorderScores[CurrentStage]);
			InternalStartGame();
		}
		
		/// <summary>
		/// A retry keeps the rival score, halves the total score (integer division, so 5001 becomes
		/// 2500), restores the time-extend rate saved when the stage first started and counts one
		/// more continue.
		/// </summary>
		public void StartGameSceneAsRetry(){
			if(Director.Instance.CurrentScene == Stage) {
				return;
			}
			PlayerTotalScore = (int)PlayerTotalScore / 2;
			TimeExtendRate = TimeExtendRatePreStage;
			ContinueCount ++;
			InternalStartGame();
		}
		
		private void InternalStartGame(){
			// Set directly rather than through AddNoizRate, so no clamp applies and the gauge is
			// not refreshed here; stage 3 starts at 8.
			NoizRate = (5 + CurrentStage);
			Scheduler.Instance.UnscheduleAll();
			Stage.Initialize();
			ResetOverdriveLevel();
			StageHandsHistory.Clear();
			StartTransitionToNextScene(Stage);
		}
		
		/// <summary>
		/// For a base of 3000: 3000 * 0.001 = 3, so the ceiling of a draw in [0, 3) gives up to 300
		/// in steps of 100, negated half the time; the draw modulo 2 truncates to 0 or 1, adding 0
		/// or 50. The result lies between 2700 and 3350.
		/// </summary>
		private int SetRivalScoreWithRandom(int score){
			int r = ((int)FMath.Ceiling(Dice.NextFloat(0f, (score * 0.001f))))*100;
			int r2 = (int)(Dice.NextFloat(0,255) % 2)*50;
			if(Dice.NextFloat0_1() < 0.5f){
				r *= -1;
			}
			return score + r + r2;
		}
		
		public void StartStageMainLoop(){
			Scheduler.Instance.UnscheduleUpdateForTarget(Stage);
			Scheduler.Instance.Schedule(Stage, TickGame, 0, false, 0);
		}
		
		void TickGame(float dt){
			Stage.TickScene(dt);
		}
		
		void TickFinishGame(float dt){
			Stage.TickFinishing(dt);
		}
		
		#region game function
		public void AddPlayerCurrentScore(int point){
			PlayerCurrentScore += point;
			if(Director.Instance.CurrentScene == Stage) {
				Stage.UpdatePlayerScore();
			}
		}
		
		public void SetCorrectPackets(){
			Judge.ShuffleCorrectPackets();
		}
		
		/// <summary>
		/// A passed packet must be correct. A wrong pass sets the queen state to 1, spawns an
		/// invalid packet where it was and adds 1 to the noise rate; a right pass sets state 0
		/// without scoring.
		/// </summary>
		public bool TestPassingPacket(StagePacket target){
			bool corr = Judge.IsCorrectPacket(target);
			if(!corr){
				Stage.ChangeQueenState(1);
				Stage.SpawnNewInvalidPacket(target.Position, true);
				AddNoizRate(1f);
			} else {
				Stage.ChangeQueenState(0);
			}
			return corr;
		}
		
		/// <summary>
		/// The inverse check: filtering is right when the packet is not correct, which earns 5
		/// points and lowers noise by 0.05. Either way the invalid-packet count is then trimmed to
		/// the noise threshold.
		/// </summary>
		public bool TestFilteringPacket(StagePacket target){
			bool corr = !Judge.IsCorrectPacket(target);
			if(!corr){
				Stage.ChangeQueenState(1);
				Stage.SpawnNewInvalidPacket(target.Position, true);
				AddNoizRate(1f);
			} else {
				Stage.ChangeQueenState(0);
				AddPlayerCurrentScore(5);
				AddNoizRate(-0.05f);
			}
			SweepInvalidPacketsByNoizRate();
			return corr;
		}
		
		/// <summary>
		/// Valid only when no packet is correct; the loop stops at the first correct one, and an
		/// empty buffer counts as valid. On failure each packet spawns an invalid packet, only the
		/// first with true as the second argument, each adding 1 noise, and overdrive resets.
		/// </summary>
		public bool TestPacketBuffer(List<StagePacket> buf) {
			
			bool valid = true;
			foreach(StagePacket p in buf){
				valid = !Judge.IsCorrectPacket(p);
				if(!valid){
					break;
				}
			}
			
			int count = 0;
			if(!valid){
				Stage.ChangeQueenState(1);
				foreach(StagePacket p in buf){
					if(count++ < 1){
						Stage.SpawnNewInvalidPacket(p.Position, true);
					} else {
						Stage.SpawnNewInvalidPacket(p.Position, false);
					}
					AddNoizRate(1f);
				}
				ResetOverdriveLevel();
			}
			return valid;
		}
		
		/// <summary>
		/// NoHands penalizes like a failed buffer test and also applies the time-extend rate listed
		/// for NoHands; any other hand is appended to StageHandsHistory. The buffer is cleared in
		/// both cases.
		/// </summary>
		public void TestBuffetSet(List<StagePacket> buf) {
			GameJudge.Hands judgeResult = Judge.JudgeBufferSet(buf);
			
			if(judgeResult == GameJudge.Hands.NoHands) {
				int count = 0;
				foreach(StagePacket p in buf){
					if(count++ < 1){
						Stage.SpawnNewInvalidPacket(p.Position, true);
					} else {
						Stage.SpawnNewInvalidPacket(p.Position, false);
					}
					AddNoizRate(1f);
				}
				
				ResetOverdriveLevel();
				
				AddTimeExtendRate(Judge.TimeExtAddRate[judgeResult]);
			} else {
				StageHandsHistory.Add(judgeResult);
			}
			Stage.ClearPacketBuffer(judgeResult);
		}
		
		/// <summary>
		/// Repeating the previous hand raises the overdrive level by one, up to 10, before scoring;
		/// the multiplier is at least 1. A hand worth 100 repeated at level 2 yields 300.
		/// </summary>
		public int GetHandPointWithOverDriveLevel(GameJudge.Hands hand){
			if(hand == PreviousHand) {
				OverdriveLevel ++;
				if(OverdriveLevel > OverdriveMaxLevel){
					OverdriveLevel = OverdriveMaxLevel;
				}
			}
			int lv = OverdriveLevel;
			if(lv < 1){
				lv = 1;
			}
			return GameJudge.PointOfHand[hand] * lv;
		}
		
		/// <summary>
		/// Applies a hand at the current level without raising it: points, noise reduction and time
		/// extension all scale by the level. A hand differing from the previous one resets the
		/// level to 1 afterwards, then becomes PreviousHand.
		/// </summary>
		public void DoHandReaction(GameJudge.Hands hand){
			int lv = OverdriveLevel;
			if(lv < 1){
				lv = 1;
			}
			int point = GameJudge.PointOfHand[hand] * lv;
			AddNoizRate(Judge.NoizClearRate[hand] * (-1) * lv);
			AddPlayerCurrentScore(point);
			AddTimeExtendRate(Judge.TimeExtAddRate[hand] * lv);
			if(hand != PreviousHand) {
				ResetOverdriveLevel();
			}
			PreviousHand = hand;
			Stage.UpdateOverrideMonitor();
			SweepInvalidPacketsByNoizRate(false);
		}
		
		private void ResetOverdriveLevel(){
			PreviousHand = GameJudge.Hands.NoHands;
			OverdriveLevel = 1;
			Stage.UpdateOverrideMonitor();
		}
		
		/// <summary>
		/// Keeps at most ceil(NoizRate) invalid packets: with NoizRate 6.2 the threshold is 7, so
		/// 10 invalid packets sweep 3.
		/// </summary>
		public void SweepInvalidPacketsByNoizRate(bool withSe = true){
			int invc = Stage.GetInvalidPacketCount();
			int threshold = (int)FMath.Ceiling(NoizRate);
			if(invc > threshold){
				Stage.SweepInvalidPackets(invc - threshold, withSe);
			}
		}
		
		/// <summary>
		/// Clamped to 0..100; exceeding 100 ends the stage through FinishStage. The stage's gauge
		/// is refreshed after every change.
		/// </summary>
		public void AddNoizRate(float rate){
			NoizRate += rate;
			if(NoizRate > 100 ) {
				NoizRate = 100;
				FinishStage();
			}
			if(NoizRate < 0 ) {
				NoizRate = 0;
			}
			Stage.UpdateNoizeGauge();
		}
		
		public void AddTimeExtendRate(float rate){
			TimeExtendRate += rate;
			if(TimeExtendRate > 1 ) {
				TimeExtendRate = 1;
			} else if(TimeExtendRate < 0 ) {
				TimeExtendRate = 0;
			}
			Stage.UpdateTimeExtendGauge();
		}
		
		public void FinishStage(){
			Stage.Finished = true;
			if(Result.SceneEnabled) {
				Result.OnExit();
			}
			Scheduler.Instance.Unschedule(Stage, TickGame);
			Scheduler.Instance.Schedule(Stage, TickFinishGame, 0, false, 0);
		}
		
		/// <summary>
		/// Converts and consumes the rate: limit 10 with rate 0.5 gives 10 * 0.25 = 2.5, and the
		/// rate drops to 0.
		/// </summary>
		public float GetExtendTime(float limit){
			float r = limit * FMath.Pow(TimeExtendRate, 2f);
			TimeExtendRate = 0;
			Stage.UpdateTimeExtendGauge();
			return r;
		}
		
		/// <summary>
		/// Clamps only the upper end to the last border index, so level 12 becomes 9.
		/// </summary>
		public void SetStageLevel(int level){
			CurrentStage = level;
			if(CurrentStage >= StageBorderScores.Count){
				CurrentStage = StageBorderScores.Count - 1;
			}
		}
		
		public void ResetPlayerCurrentScore(){
			PlayerCurrentScore = 0;
		}
		
		#endregion game function
	}
}
