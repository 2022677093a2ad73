/*
 * Draws a noise gauge as a base image with a bar on top whose width follows Game.Instance.NoizRate
 * as a percentage. Initialize must run before UpdateNoizeRate, which the owner calls again
 * whenever the rate changes. OnExit disposes both textures, so the node needs Initialize again
 * before reuse.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
    public class StageNoizeGauge : Node
    {
        string BaseTexturePath = "/Application/assets/g_noize_base.png";
        string GaugeTexturePath = "/Application/assets/g_noizerate.png";

        SpriteUV GaugeBase;
        SpriteUV Gauge;

        TextureInfo BaseTexture;
        TextureInfo GaugeTexture;

        public StageNoizeGauge()
        {
        }

        public override void OnExit()
        {
            base.RemoveAllChildren(true);
            BaseTexture.Dispose();
            GaugeTexture.Dispose();
        }

        public void Initialize()
        {
            BaseTexture = new TextureInfo(new Texture2D(BaseTexturePath, false));
            GaugeTexture = new TextureInfo(new Texture2D(GaugeTexturePath, false));

            GaugeBase = new SpriteUV(BaseTexture);
            GaugeBase.Quad.S = BaseTexture.TextureSizef;

            Gauge = new SpriteUV(GaugeTexture);
            Gauge.Quad.S = GaugeTexture.TextureSizef;
            // The bar sits one unit in from the base's corner.
            Gauge.Position = new Vector2(1.0f, 1.0f);
            UpdateNoizeRate();

            AddChild(GaugeBase);
            AddChild(Gauge);
        }

        public void UpdateNoizeRate()
        {
            // Horizontal scale only: a rate of 50 draws the bar at half width, 100 at full width.
            Gauge.Scale = new Vector2(Game.Instance.NoizRate * 0.01f, 1);
        }

    }
}
