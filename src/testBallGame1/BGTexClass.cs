/*
 * Picks one of six background textures at random and renders it through a time-driven effect into
 * an off-screen target the size of the back buffer. UpDate advances the effect clock, and
 * GetDrawBgTex draws the background into the target and returns it for the caller to draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class BGTexClass
    {
        Texture2D bgTex;
        Effect postProcessEff ;
        float time;
        RenderTarget2D renderTarget;
        GraphicsDeviceManager graphics;

        public BGTexClass(Effect eff, GraphicsDeviceManager inGraphics)
        {
            postProcessEff = eff;
            graphics = inGraphics;
            // 随机一张背景图
            switch (RandomHelper.GetRandomInt(6))
            {
                case 0:
                    bgTex = Tex2DManager.GetTex2D("bg1");
                    break;
                case 1:
                    bgTex = Tex2DManager.GetTex2D("bg2");
                    break;
                case 2:
                    bgTex = Tex2DManager.GetTex2D("bg3");
                    break;
                case 3:
                    bgTex = Tex2DManager.GetTex2D("bg4");
                    break;
                case 4:
                    bgTex = Tex2DManager.GetTex2D("bg5");
                    break;
                case 5:
                    bgTex = Tex2DManager.GetTex2D("bg6");
                    break;
            }

            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;
            // The target is created once, with the back buffer's size and the display format, and
            // reused every frame.
            renderTarget = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.None);
            
        }

        public void UpDate(GameTime gameTime)
        {
            // The clock runs at 0.75 of real time in seconds, so a 16 ms frame adds 0.012; it
            // wraps to 0 after 3600.
            time += gameTime.ElapsedGameTime.Milliseconds/1000f *0.75f;
            if (time > 3600)
            {
                time = 0;
            }
        }

        public Texture2D GetDrawBgTex(SpriteBatch spriteBatch)
        {
            graphics.GraphicsDevice.SetRenderTarget(renderTarget);
            graphics.GraphicsDevice.Clear(Color.White);
            // In Deferred mode sprites are drawn at End, so setting fTimer after Begin still
            // affects this draw.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, postProcessEff);
           
            postProcessEff.Parameters["fTimer"].SetValue(time);
            // 绘画
            spriteBatch.Draw(bgTex, new Rectangle(0, 0, 1024, 720), Color.Transparent);
            spriteBatch.End();
            // The back buffer is restored before returning, so later drawing goes to the screen.
            graphics.GraphicsDevice.SetRenderTarget(null);
            return renderTarget;
        }
    }
}
