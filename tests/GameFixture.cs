using System;
using System.Threading;
using net.calverex.packetqueen;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace Tests
{
	/// <summary>The game set up in this process as AppMain sets it up, with frames run by hand.</summary>
	public class GameFixture
	{
		public GameFixture()
		{
			GameProcess.DeleteSave();
			Director.Initialize(500, 400, new GraphicsContext());
			UISystem.Initialize(null);
			UISystem.SetScene(new Sce.PlayStation.HighLevel.UI.Scene());
			AudioManager.Instance = new AudioManager();
			AudioManager.Instance.Initialize();
			Game.Instance = new Game();
			Game.Instance.Initialize();
			while (!Game.Instance.StandBy) {
				Thread.Sleep(5);
			}
			Game.Instance.InitSecondPhase();
			Game.Instance.FinishInit();
			Frames(130);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++) {
				Director.Instance.Update();
			}
		}

		/// <summary>A stage in play: the current one, or a new one started from wherever the game is.</summary>
		public GameScene Stage()
		{
			for (int i = 0; i < 100; i++) {
				Sce.PlayStation.HighLevel.GameEngine2D.Scene scene = Director.Instance.CurrentScene;
				var stage = scene as GameScene;
				if (stage != null && stage.StandBy && !stage.Finished) {
					return stage;
				}
				if (stage != null && stage.Finished) {
					Game.Instance.StartResultScene();
				} else if (stage == null && !(scene is TransitionSolidFade)) {
					Game.Instance.StartGameScene();
				}
				Frames(10);
			}
			throw new InvalidOperationException("no stage started");
		}

		/// <summary>The result scene, reached from a stage.</summary>
		public void Result()
		{
			Stage();
			Game.Instance.StartResultScene();
			Frames(130);
			Assert.IsType<ResultScene>(Director.Instance.CurrentScene);
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
