/*
 * Shows a background image and a non-looping gameover track, then returns to the title on a
 * face-button press or a tap. Initialize must run before the scene is shown so the background
 * sprite exists. Update starts the music once, and GoToTitle's IsBusy flag keeps the title scene
 * from being started twice.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
    public class RetireScene : Scene
    {
        private string BgImagePath = "/Application/assets/bg_gameover.png";

        string BgmPath = "/Application/audio/gameover.mp3";

        private TextureInfo BgTexture = null;
        private SpriteUV BackGround;
        
        private bool BgmStarted;
        private bool IsBusy;
        
        // Constructor
        public RetireScene() : base()
        {
            Camera.SetViewFromViewport ();
            // Scale and position come from Game.Instance at construction time. A scene built
            // before those values change keeps the old ones.
            this.Scale = new Sce.PlayStation.Core.Vector2(Game.Instance.ScreenScale);
            this.Position = Game.Instance.AdjustedScenePosition;
       }
        public void Initialize()
        {
            // The texture is created only once per scene instance, but each Initialize call adds a
            // new sprite as a child.
            if(BgTexture == null)
            {
                BgTexture = new TextureInfo(new Sce.PlayStation.Core.Graphics.Texture2D(BgImagePath, false));
            }
            BackGround = new SpriteUV(BgTexture);
            BackGround.Quad.S = BgTexture.TextureSizef;
            this.AddChild(BackGround);
            
            IsBusy = false;
        }
        
        public override void Update (float dt)
        {
            base.Update (dt);
            
            // Music starts on the first Update rather than in the constructor or Initialize.
            // BgmStarted is never cleared, so it plays once per instance.
            if(!BgmStarted)
            {
                BgmStarted = true;
                AudioManager.Instance.PlayNewBgm(BgmPath, false);
            }
            
            // すべてのボタンで飛ばせる
            var gdata = Input2.GamePad0;
            // Press fires only on the frame a button or touch goes down, so one still held from
            // the last scene does not skip this screen.
            if(gdata.Circle.Press || gdata.Cross.Press || gdata.Square.Press || gdata.Triangle.Press)
            {
                GoToTitle();
            }
            
            // タップでも可
            if(Input2.Touch00.Press)
            {
                GoToTitle();
            }
        }
        
        private void GoToTitle()
        {
            // A pad press and a tap in the same frame both call this method, and the flag makes
            // the second call return before the title scene is started again.
            if(IsBusy)return;
            AudioManager.Instance.StopBgm();
            AudioManager.Instance.PlaySE(AssetCatalog.BasicOperationSePath);
            IsBusy = true;
            Game.Instance.StartTitleScene();
        }
    }
}
