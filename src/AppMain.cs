/*
 * Boots the game in stages and then runs the frame loop. A loading scene is shown first and pumped
 * on its own until it reports it is loaded. Then UI, audio and Game are set up while full frames
 * run, until Game.StandBy turns true from its loader thread. After Game's second phase the loading
 * scene stays up until its SceneTime has advanced 5 past that point. Then its logo is hidden, its
 * updates stop and the title starts.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;

namespace net.calverex.packetqueen
{
	public class AppMain
	{
		public const string AppRootPath = "/Application";
		static uint SpriteCapacity = 500;
		static uint DrawHelperCapacity = 400;
		static GraphicsContext GContext = new GraphicsContext();
		static LoadingWaitScene LoadWait;
		public static void Main (string[] args)
		{
			LoadWaitScreen();
			
			// Pumps only the Director, since UISystem and AudioManager are not initialized until
			// Initialize runs, so Update would reach them too early.
			UpdateWaitScreen();
			LoadWait.AddLoadIndicator();
			while (!LoadWait.ScreenLoaded) {
				UpdateWaitScreen();
			}
			
			Initialize();
			
			while(!Game.Instance.StandBy){
				UpdateAll();
			}
			Game.Instance.InitSecondPhase();
			// Measured against the loading scene's own clock, so the wait counts scene time rather
			// than frames.
			double startTick = LoadWait.SceneTime;
			while(LoadWait.SceneTime < startTick + 5){
				UpdateAll();
			}
			LoadWait.HideLogo();
			Scheduler.Instance.UnscheduleUpdateForTarget(LoadWait);
			UpdateAll();
			Game.Instance.FinishInit();
			
			// kicking main update loop
			while (true) {
				SystemEvents.CheckEvents();
				Update ();
				Render ();
			}
		}
		
		public static void LoadWaitScreen(){
			Director.Initialize(SpriteCapacity, DrawHelperCapacity, GContext);
			Director.Instance.GL.Context.SetClearColor(Colors.Black);
			LoadWait = new LoadingWaitScene();
			Director.Instance.RunWithScene(LoadWait, true);
			Director.Instance.Update();
			Director.Instance.Render();
			// Registers the loading scene's per-frame update; Main removes it again once loading
			// is over.
			Scheduler.Instance.ScheduleUpdateForTarget(LoadWait, 0, false);
		}
		
		public static void UpdateWaitScreen(){
			SystemEvents.CheckEvents();
			Director.Instance.Update();
			Director.Instance.Render ();
			
			// swap data area
			Director.Instance.GL.Context.SwapBuffers();
			Director.Instance.PostSwap();
		}
		
		public static void UpdateAll(){
			SystemEvents.CheckEvents();
			Update ();
			Render ();
		}
		
		public static void Initialize()
		{
			// new framework for UI
			UISystem.Initialize(GContext);
			UISystem.SetScene(new Sce.PlayStation.HighLevel.UI.Scene());
			
			// BGM & SE
			AudioManager.Instance = new AudioManager();
			AudioManager.Instance.Initialize();
			LoadWait.StartLoading();
			
			Game.Instance = new Game();
			Game.Instance.Initialize();
		}

		public static void Update ()
		{
			// Query gamepad for current state
			var gamePadData = GamePad.GetData (0);
			var touches = Touch.GetData(0);

			Director.Instance.Update();
			UISystem.Update(touches, ref gamePadData);
			
			// BGM & SE
			AudioManager.Instance.Update();
		}
		
		public static void Render ()
		{
			Director.Instance.Render ();
			UISystem.Render();
			
			// swap data area
			Director.Instance.GL.Context.SwapBuffers();
			Director.Instance.PostSwap();
		}
	}
}
