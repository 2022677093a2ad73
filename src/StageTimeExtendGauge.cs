/*
 * Draws a time-extend gauge as a base image with a bar whose width is Game.Instance.TimeExtendRate
 * used directly as a horizontal scale. Initialize must run before UpdateRate, which the owner
 * calls when the rate changes. OnExit disposes both textures, so the node needs Initialize again
 * before reuse.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
    public class StageTimeExtendGauge : Node
    {
        string BaseTexturePath = "/Application/assets/g_timeext_base.png";
        string GaugeTexturePath = "/Application/assets/g_timeext.png";

        SpriteUV GaugeBase;
        SpriteUV Gauge;

        TextureInfo BaseTexture;
        TextureInfo GaugeTexture;
        public StageTimeExtendGauge()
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
            Gauge.Position = new Vector2(1.0f, 1.0f);
            UpdateRate();
            
            AddChild(GaugeBase);
            AddChild(Gauge);
        }

        public void UpdateRate()
        {
            // Unlike the noise gauge, the rate is not divided by 100, so 1 is full width and 0.5
            // is half.
            Gauge.Scale = new Vector2(Game.Instance.TimeExtendRate, 1);
        }
    }
}
