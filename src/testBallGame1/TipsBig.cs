/*
 * Plays a banner in timed phases stored in myType: a black band opens over 300 ms, a text strip
 * slides in from the right over 700 ms, holds for just over 2000 ms, then slides out left over 700
 * ms, after which myType returns to -1. SetShowStart starts the sequence and picks which 126-pixel
 * row of the "tipsWord" texture is shown. UpDate advances time and phase, Draw queues the band and
 * text for the current phase, and IsOver reports when the sequence has finished or has not been
 * started.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class TipsBig
    {
        private Texture2D bgTex = Tex2DManager.GetTex2D("blackSlip");
        private Texture2D wordTex = Tex2DManager.GetTex2D("tipsWord");
        /// <summary>
        /// -1 means idle; starting idle makes IsOver true until SetShowStart is called.
        /// </summary>
        private int myType = -1;
        private int showType;
        private float time = 0;
        public TipsBig()
        {

        }
        public void UpDate(GameTime gameTime)
        {
            // Time keeps growing while idle; SetShowStart resets it before the next run.
            time += gameTime.ElapsedGameTime.Milliseconds;
            switch (myType)
            {
                case 0:
                    if (time >= 300)
                    {
                        time = 0;
                        myType = 1;
                    }
                    break;
                case 1:
                    if (time >= 700)
                    {
                        time = 0;
                        myType = 2;
                    }
                    break;
                case 2:
                    if (time > 2000)
                    {
                        time = 0;
                        myType = 3;
                    }
                    break;
                case 3:
                    if (time >= 700)
                    {
                        time = 0;
                        myType = -1;
                    }
                    break;
                default:
                    break;
            }
        }

        public void Draw()
        {
            switch (myType)
            {
                case 0:
                    Rectangle rect = new Rectangle(0, 0, 1024, 0);
                    // The band opens outward from a centre line: at time 0 it is 0 high at y 283,
                    // and at 300 ms it is 163 high at y 202, matching the fixed band drawn in
                    // later phases.
                    rect.Y = 360 - (int)(time / 300 * 81) - 77;
                    rect.Height = (int)(time / 300 * 163);
                    DrawHelper.AddDrawTex(bgTex, rect, Color.White, 20);
                    break;
                case 1:
                    DrawHelper.AddDrawTex(bgTex, new Vector2(0, 202), Color.White, 20);
                    Rectangle rect2 = new Rectangle(0, 227, 460, 126);
                    // Slides from x 1024, off the right edge, to 1024 - 742 = 282, the resting x
                    // used in phase 2.
                    rect2.X=1024-(int)(time / 700 * 742);
                    DrawHelper.AddDrawTex(wordTex,rect2, new Rectangle(0,showType*126,460,126), Color.White, 21);
                    break;
                case 2:
                    DrawHelper.AddDrawTex(bgTex, new Vector2(0, 202), Color.White, 20);
                    DrawHelper.AddDrawTex(wordTex, new Rectangle(282, 227, 460, 126), new Rectangle(0, showType * 126, 460, 126), Color.White, 21);
                    break;
                case 3:
                    DrawHelper.AddDrawTex(bgTex, new Vector2(0, 202), Color.White, 20);
                    Rectangle rect3 = new Rectangle(0, 227, 460, 126);
                    // Keeps the same speed leftward from 282 to 282 - 742 = -460, which places the
                    // 460-wide strip just off the left edge.
                    rect3.X = 282 - (int)(time / 700 * 742);
                    DrawHelper.AddDrawTex(wordTex, rect3, new Rectangle(0, showType * 126, 460, 126), Color.White, 21);
                    break;
                default:
                    break;
            }
        }

        public bool IsOver
        {
            get
            {
                if (myType == -1)
                {
                    return true;
                }
                return false;
            }
        }

        public void SetShowStart(int tipsType)
        {
            time = 0;
            myType = 0;
            showType = tipsType;
        }
    }
}
