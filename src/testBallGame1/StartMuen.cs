/*
 * Runs a start screen with three states held in curType: 0 shows the menu image, 1 the
 * "teachingPic" image and 2 the "takeWord" image. UpDate turns left clicks into state changes and
 * returns true only on the frame the first menu button is clicked; Draw queues the texture for the
 * current state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class StartMuen
    {
        private Texture2D startTex;
        private Texture2D teacherTex;
        private Texture2D takeWordTex;

        public StartMuen()
        {
            startTex = Tex2DManager.GetTex2D("startMuen");
            teacherTex = Tex2DManager.GetTex2D("teachingPic");
            takeWordTex = Tex2DManager.GetTex2D("takeWord");
        }

        /// <summary>
        /// 0 is the menu and 1 and 2 are full-screen images; any other value ignores input and
        /// draws nothing.
        /// </summary>
        private int curType = 0;

        public bool UpDate(GameTime gameTime)
        {
            switch (curType)
            {
                case 0:
                    if (Input.LeftButtonJustPressed())
                    {
                        // The three buttons share x 418 and size 227×75 and sit 99 pixels apart
                        // vertically; a click outside all of them does nothing.
                        if (Input.MouseInBox(new Rectangle(418, 306, 227, 75)))
                        {
                            SoundManager.PlaySound("Click");
                            // Reports the click to the caller without changing state, so the menu
                            // is still in state 0 if UpDate runs again.
                            return true;
                        }
                        else if (Input.MouseInBox(new Rectangle(418, 405, 227, 75)))
                        {
                            SoundManager.PlaySound("Click");
                            curType = 1;
                        }
                        else if (Input.MouseInBox(new Rectangle(418, 504, 227, 75)))
                        {
                            SoundManager.PlaySound("Click");
                            curType = 2;
                        }
                    }
                    break;
                case 1:
                    // Any left click, anywhere on screen, returns to the menu.
                    if (Input.LeftButtonJustPressed())
                    {
                        SoundManager.PlaySound("Click");
                        curType = 0;
                    }
                    break;
                case 2:
                    if (Input.LeftButtonJustPressed())
                    {
                        SoundManager.PlaySound("Click");
                        curType = 0;
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        public void Draw()
        {
            switch (curType)
            {
                case 0:
                    DrawHelper.AddDrawTex(startTex, new Vector2(191, 81), Color.White, 10);
                    break;
                case 1:
                    DrawHelper.AddDrawTex(teacherTex, Vector2.Zero, Color.White, 10);
                    break;
                case 2:
                    DrawHelper.AddDrawTex(takeWordTex, Vector2.Zero, Color.White, 10);
                    break;
                default:
                    break;
            }
        }
    }
}
