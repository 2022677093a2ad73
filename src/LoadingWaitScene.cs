/*
 * Shows a loading screen: a logo drawn from a two-tile texture, plus an optional spinning
 * indicator. After 1 s of updates ScreenLoaded becomes true and stays true. StartLoading switches
 * the logo to its second tile and shows the indicator, so AddLoadIndicator must be called first;
 * Update also needs the indicator once ScreenPhase is above 0. Both textures are disposed when the
 * scene exits.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen {
	public class LoadingWaitScene : Scene {
		public bool ScreenLoaded = false;
		public int ScreenPhase = 0;
		
		SpriteTile Logo;
		SpriteUV LoadIndicator;
		Vector2 LogoPosition = new Vector2(491f, 272f);
		Vector2 IndicatorPosition = new Vector2(480f, 130f);
		
		float WaitCount = 0f;
		float WaitTime = 1f;

		public LoadingWaitScene () {

			Camera.SetViewFromViewport();

			float screenScale = Utility.GetScreenScale();
			Scale = new Vector2(screenScale);

			String logopath = "/Application/assets/nowloading.png";
			TextureInfo logotexture = new TextureInfo(new Texture2D(logopath, false), new Vector2i(2, 1));

			Logo = new SpriteTile(logotexture);
			Logo.Quad.S = new Vector2(362f, 92f);
			Logo.CenterSprite();
			// ScreenPhase is 0 here, so the first tile is shown.
			Logo.TileIndex2D = new Vector2i(ScreenPhase, 0);
			Logo.Position = LogoPosition;

			AddChild(Logo);
			RegisterDisposeOnExit(logotexture);
		}

		public void AddLoadIndicator() {

			String indicatorpath = "/Application/assets/loadwait.png";
			TextureInfo indicatortexture = new TextureInfo(new Texture2D(indicatorpath, false));
			LoadIndicator = new SpriteUV(indicatortexture);
			LoadIndicator.Position = IndicatorPosition;
			LoadIndicator.Quad.S = indicatortexture.TextureSizef;
			LoadIndicator.CenterSprite();
			LoadIndicator.Visible = false;

			AddChild(LoadIndicator);
			RegisterDisposeOnExit(indicatortexture);
		}

		public override void Update (float dt) {

			base.Update (dt);

			WaitCount += dt;
			if (WaitCount < WaitTime) {
				return;
			}

			ScreenLoaded = true;

			if (ScreenPhase > 0) {
				// Turns by a fixed -0.15 on each Update call, not scaled by dt, so the spin speed
				// follows the frame rate.
				LoadIndicator.Rotate (-0.15f);
			}

		}

		public void StartLoading () {
			ScreenPhase = 1;
			Logo.TileIndex2D = new Vector2i(ScreenPhase, 0);
			LoadIndicator.Visible = true;
		}

		public void HideLogo () {
			Logo.Visible = false;
			LoadIndicator.Visible = false;
		}
	}
}
