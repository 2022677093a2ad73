/*
 * Shows either the prize list or the manual over a full-screen background, choosing the UI widget
 * by the type passed to Initialize. Update runs a start-up sequence before it polls the pad: a
 * half-second wait, one frame opening the busy dialog, then one frame initializing the chosen
 * widget. Pressing Triangle plays a sound, finishes the widget and returns to the title scene.
 * OnExit tears down children and pending work.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen {
	public class PrizeListScene : Sce.PlayStation.HighLevel.GameEngine2D.Scene {
		public enum SceneType {
			PrizeList,
			Manual,
		}
		public PrizeListScene.SceneType UIType;

		private string BackGroundImagePath = "/Application/assets/bg_prizelist.png";
		private TextureInfo BackGroundTexture;
		private SpriteUV BackGround;
		private PrizeListUIScene PrizeListWidget;
		private ManualUIScene ManualWidget;
		private float WaitCount = 0f;
		private float WaitTime = 0.5f;
		private bool StandBy = false;
		private bool WidgetStarted = false;
		private bool IsBusy = false;

		public PrizeListScene() {
			// カメラ調整
			Camera.SetViewFromViewport();
			this.Scale = new Vector2(Game.Instance.ScreenScale);
			this.Position = Game.Instance.AdjustedScenePosition;
		}

		public void Initialize(PrizeListScene.SceneType type) {
			if (this.BackGroundTexture == null) {
				// The texture is loaded only on the first Initialize and reused by later calls.
				this.BackGroundTexture = new TextureInfo(new Texture2D(BackGroundImagePath, false));
			}
			this.UIType = type; // 必ず最初に
			// UIによって、SpriteもWidgetも変える
			switch (type) {
				case PrizeListScene.SceneType.PrizeList:
					this.PrizeListWidget = new PrizeListUIScene();
					break;
				case PrizeListScene.SceneType.Manual:
					this.ManualWidget = new ManualUIScene();
					break;
				default:
					// An undefined type leaves the scene without background or widget and without
					// resetting its flags.
					return;
			}
			this.BackGround = new SpriteUV(BackGroundTexture);
			this.BackGround.Quad.S = BackGroundTexture.TextureSizef;
			this.BackGround.Position = new Vector2(0f, 0f);
			this.AddChild(this.BackGround);
			// Resetting the counters restarts the start-up sequence in Update.
			this.WaitCount = 0f;
			this.StandBy = false;
			this.WidgetStarted = false;
			this.IsBusy = false;
		}

		public override void OnExit() {
			// NOTE: ここでRemove…しないと残ってるイベントが実行されます
			this.Cleanup();
			this.RemoveAllChildren(true);
		}

		public void Finish() {
			AudioManager.Instance.PlaySE(Game.Instance.SeBasicPress);
			switch (UIType) {
				case PrizeListScene.SceneType.PrizeList:
					this.PrizeListWidget.FinishScene();
					break;
				case PrizeListScene.SceneType.Manual:
					this.ManualWidget.FinishScene();
					break;
			}
			Game.Instance.StartTitleScene();
		}

		public override void Update(float dt) {
			base.Update(dt);

			// うまくシーンが動くのを待ってからダイアログ開始
			this.WaitCount += dt;
			// At about 60 frames per second the wait ends after roughly 30 frames. The busy dialog
			// opens on the next frame and the widget initializes on the one after, so input is
			// read only from the frame after that.
			if (this.WaitCount < WaitTime) {
				return;
			} else if (this.StandBy == false) {
				this.StandBy = true;
				Game.Instance.ShowBusyDialog();
				return;
			} else if (this.WidgetStarted == false) {
				this.WidgetStarted = true;
				switch (UIType) {
					case PrizeListScene.SceneType.PrizeList:
						this.PrizeListWidget.Initialize();
						break;
					case PrizeListScene.SceneType.Manual:
						this.ManualWidget.Initialize();
						break;
				}
				return;
			}
			
			// 入力受け付け開始
			PadTest();
		}

		private void PadTest()
		{
			Input2.GamePadData currentPad = Input2.GamePad0;
			// IsBusy latches on the first Triangle press, so later presses cannot call Finish
			// twice; only Initialize clears it.
			if (IsBusy == false && currentPad.Triangle.Press) {
				IsBusy = true;
				Finish();
			}
		}
	} // PrizeListScene
} // namespace net.calverex.packetqueen
