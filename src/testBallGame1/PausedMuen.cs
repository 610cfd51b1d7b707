/*
 * Shows the pause screen as one full-screen image and maps a fresh left click to 1, 2 or 3 for
 * three stacked 227x75 boxes, top to bottom, or to 0 when no box is hit.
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
    class PausedMuen
    {
        Texture2D bgTex;

        public PausedMuen()
        {
            bgTex = Tex2DManager.GetTex2D("paused");
        }

        public int UpDate(GameTime gameTime)
        {
            if(Input.LeftButtonJustPressed())
            {
                // The boxes are 99 px apart; the lower two sit at the same positions as the two
                // boxes on the failure screen.
                if(Input.MouseInBox(new Rectangle(418,306,227,75)))
                {
                    SoundManager.PlaySound("Click");
                    return 1;
                }
                if (Input.MouseInBox(new Rectangle(418, 405, 227, 75)))
                {
                    SoundManager.PlaySound("Click");
                    return 2;
                }
                if (Input.MouseInBox(new Rectangle(418, 504, 227, 75)))
                {
                    SoundManager.PlaySound("Click");
                    return 3;
                }
            }
            return 0;
        }
        public void Draw()
        {
            DrawHelper.AddDrawTex(bgTex,Vector2.Zero,Color.White,2); 
        }
    }
}
