/*
 * Shows the failure screen as one full-screen image and maps a fresh left click to a code: 1 for
 * the upper button box, 2 for the lower one, 0 otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaGraphicEngine.Helpers;
namespace testBallGame1
{
    class FailMuen
    {
        Texture2D bgTex;

        public FailMuen()
        {
            bgTex = Tex2DManager.GetTex2D("failMenu");
        }

        public int UpDate(GameTime gameTime)
        {
            if (Input.LeftButtonJustPressed())
            {
                if(Input.MouseInBox(new Rectangle(418,405,227,75)))
                {
                    SoundManager.PlaySound("Click");
                    return 1;
                }
                if(Input.MouseInBox(new Rectangle(418,504,227,75)))
                {
                    SoundManager.PlaySound("Click");
                    return 2;
                }
            }
            return 0;
        }

        public void Draw()
        {
            // The buttons exist only in this image, so the boxes in UpDate must match its art.
            DrawHelper.AddDrawTex(bgTex, Vector2.Zero, Color.White, 2);
        }
    }
}
