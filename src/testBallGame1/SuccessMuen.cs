/*
 * Runs the level-complete screen. Init scores the result as zero to three stars and records it,
 * then UpDate steps curType through timed stages while Draw shows the current figures. The stages
 * wait, count up the combo, life and score values, pause, and drop in one star for each star
 * earned, jumping to stage 8 once the earned stars are shown. Stage 8 waits for a click on one of
 * three buttons and returns 1, 2 or 3; every other call returns 0. Init writes into the two arrays
 * passed to the constructor, so their owner sees the unlock and best-star changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class SuccessMuen
    {
        Texture2D bgTex = null;
        Texture2D starTex = null;
        Texture2D numTex = null;
        float passTime = 0;
        int curType = 0;
        int starNum = 0;
        int lifeNum = 0;
        int combeNum = 0;
        int scoreNum = 0;
        int showLifeNum = 0;
        int showCombeNum = 0;
        int showScoreNum = 0;
        Rectangle star1 = new Rectangle();
        Rectangle star2 = new Rectangle();
        Rectangle star3 = new Rectangle();

        int[] levellock = null;
        int[] levelStar = null;
        
        public SuccessMuen(int[] allLevel, int[] allStar)
        {
            levellock = allLevel;
            levelStar = allStar;

            bgTex = Tex2DManager.GetTex2D("successMenu");
            starTex = Tex2DManager.GetTex2D("successStar");
            numTex = Tex2DManager.GetTex2D("chooseNumBlue");
        }

        public int UpDate(GameTime gameTime)
        {
            // passTime is reset at every stage change, so each stage times itself from zero.
            passTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            switch (curType)
            {
                case 0:
                    if (passTime > 300)
                    {
                        passTime = 0;
                        curType++;
                    }
                    break;
                case 1:
                    // Equality is checked before the increment, so a value that has reached its
                    // target moves on without going past it. After 100 ms in the stage the shown
                    // value rises on every call, because passTime is not reset here.
                    if (showCombeNum == combeNum)
                    {
                        curType++;
                        passTime = 0;
                    }
                    if (passTime > 100)
                    {
                        showCombeNum++;
                    }
                    break;
                case 2:
                    if (showLifeNum == lifeNum)
                    {
                        curType++;
                        passTime = 0;
                    }
                    if (passTime > 100)
                    {
                        showLifeNum++;
                    }
                    break;
                case 3:
                    if (showScoreNum == scoreNum)
                    {
                        curType++;
                        passTime = 0;
                    }
                    if (passTime > 100)
                    {
                        // Score counts up in steps of 100 per call instead of 1.
                        showScoreNum += 100;
                    }
                    break;
                case 4:
                    if (passTime > 300)
                    {
                        passTime = 0;
                        // With no stars earned the stage jumps from 4 to 8, past all three star
                        // animations.
                        if (starNum >= 1)
                        {
                            curType++;
                        }
                        else
                        {
                            curType = curType + 4;
                        }
                    }
                    break;
                case 5:
                    if (passTime > 300)
                    {
                        passTime = 0;
                        // The final rectangle is set exactly, since the lerp below stops short of
                        // t = 1.
                        star1 = new Rectangle(295, 453, 106, 100);
                        if (starNum >= 2)
                        {
                            curType++;
                        }
                        else
                        {
                            // One star earned: 5 + 3 lands on stage 8.
                            curType = curType + 3;
                        }
                    }
                    else
                    {
                        // Shrinks the star from 265x250 at (217, 378) to 106x100 at (295, 453)
                        // over 300 ms; at passTime 150 this gives X 256, Y 415, width 185 and
                        // height 175 after truncation.
                        star1.X = (int)MathHelper.Lerp(217, 295, passTime / 300.0f);
                        star1.Y = (int)MathHelper.Lerp(378, 453, passTime / 300.0f);
                        star1.Width = (int)MathHelper.Lerp(265, 106, passTime / 300.0f);
                        star1.Height = (int)MathHelper.Lerp(250, 100, passTime / 300.0f);
                    }
                    break;
                case 6:
                    if (passTime > 300)
                    {
                        passTime = 0;
                        star2 = new Rectangle(481, 453, 106, 100);
                        if (starNum >= 3)
                        {
                            curType++;
                        }
                        else
                        {
                            // Two stars earned: 6 + 2 lands on stage 8.
                            curType = curType + 2;
                        }
                    }
                    else
                    {
                        star2.X = (int)MathHelper.Lerp(401, 481, passTime / 300.0f);
                        star2.Y = (int)MathHelper.Lerp(378, 453, passTime / 300.0f);
                        star2.Width = (int)MathHelper.Lerp(265, 106, passTime / 300.0f);
                        star2.Height = (int)MathHelper.Lerp(250, 100, passTime / 300.0f);
                    }
                    break;
                case 7:
                    if (passTime > 300)
                    {
                        passTime = 0;
                        star3 = new Rectangle(647, 453, 106, 100);
                        curType++;
                    }
                    else
                    {
                        star3.X = (int)MathHelper.Lerp(568, 647, passTime / 300.0f);
                        star3.Y = (int)MathHelper.Lerp(378, 453, passTime / 300.0f);
                        star3.Width = (int)MathHelper.Lerp(265, 106, passTime / 300.0f);
                        star3.Height = (int)MathHelper.Lerp(250, 100, passTime / 300.0f);
                    }
                    break;
                case 8:
                    // Three buttons sit side by side on one row; a click outside all of them is
                    // ignored and the stage keeps waiting.
                    if (Input.LeftButtonJustPressed())
                    {
                        if (Input.MouseInBox(new Rectangle(128, 618, 184, 63)))
                        {
                            SoundManager.PlaySound("Click");
                            return 1;
                        }
                        else if (Input.MouseInBox(new Rectangle(425, 618, 184, 63)))
                        {
                            SoundManager.PlaySound("Click");
                            return 2;
                        }
                        else if (Input.MouseInBox(new Rectangle(707, 618, 184, 63)))
                        {
                            SoundManager.PlaySound("Click");
                            return 3;
                        }
                    }
                    break;
            }
            
            return 0;
        }

        public void Draw()
        {
            DrawHelper.AddDrawTex(bgTex, Vector2.Zero, Color.White, 2);
            DrawNum(showCombeNum, new Vector2(599, 232));
            DrawNum(showLifeNum, new Vector2(599, 306));
            DrawNum(showScoreNum, new Vector2(599, 375));

            // Init parks each star at X -200, so a star is drawn only once its own stage has
            // started moving it.
            if (star1.X > 0)
            {
                DrawHelper.AddDrawTex(starTex, star1, Color.White, 3);
            }
            if (star2.X > 0)
            {
                DrawHelper.AddDrawTex(starTex, star2, Color.White, 3);
            }
            if (star3.X > 0)
            {
                DrawHelper.AddDrawTex(starTex, star3, Color.White, 3);
            }
        }

        public void Init(int curLevelNum, int life, int combe, int score, int numOfBall)
        {
            passTime = 0;
            curType = 0;
            // curLevelNum must be at least 1, since levelStar is indexed by curLevelNum - 1. This
            // writes 1 into levellock at index curLevelNum, the slot after this level's own, and
            // is skipped from level 150 upward.
            if (curLevelNum < 150)
            {
                levellock[curLevelNum] = 1;
            }
            starNum = 0;
            // One star each for life of 9 or more, combo of at least 60% of the ball count, and
            // score of at least 60% of 100 × n(n+1)/2 for n balls. For 10 balls that means combo 6
            // and score 3300.
            if (life >= 9)
            {
                starNum++;
            }
            if (combe >= numOfBall * 0.6f)
            {
                starNum++;
            }
            if (score >= (numOfBall + 1) * numOfBall * 0.5f * 0.6f * 100)
            {
                starNum++;
            }

            // The stored best only rises; a worse replay leaves it unchanged.
            if (levelStar[curLevelNum - 1] < starNum)
            {
                levelStar[curLevelNum - 1] = starNum;
            }
           
            // Resetting the shown values restarts the count-up from zero on every Init.
            showCombeNum = 0;
            showLifeNum = 0;
            showScoreNum = 0;
            lifeNum = life;
            combeNum = combe;
            scoreNum = score;

            star1.X = -200;
            star2.X = -200;
            star3.X = -200;
        }

        /// <summary>
        /// 画数字
        /// </summary>
        /// <param name="num"></param>
        /// <param name="startPos"></param>
        private void DrawNum(int num, Vector2 startPos)
        {
            // Collects digits least significant first; the do-while keeps one digit for 0, so zero
            // draws as a single digit.
            List<int> numList = new List<int>();
            int showNum = num;
            do
            {
                numList.Add(showNum % 10);
                showNum = showNum / 10;
            } while (showNum > 0);

            int j = 0;
            // Draws the digits in reverse order, 20 px apart, each cut from a vertical strip of
            // 24x40 glyphs at row digit × 40. For example, 305 is stored as 5, 0, 3 and drawn as
            // 3, 0, 5 at x + 0, 20 and 40.
            for (int i = numList.Count - 1; i >= 0; i--)
            {
                DrawHelper.AddDrawTex(numTex, new Rectangle((int)startPos.X + j * 20, (int)startPos.Y, 24, 40), new Rectangle(0, numList[i] * 40, 24, 40), Color.White, 2);
                j++;
            }
        }

    }
}
