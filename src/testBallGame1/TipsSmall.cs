/*
 * Shows one floating notice for a life gain, a life loss or a combo at one of seven fixed screen
 * spots, drifting upward for about 2000 ms and then marking itself over. The constructor picks the
 * spot and stores the counts, UpDate moves it and sets isOver, and Draw queues a label texture
 * plus its digits. DrawNum draws each digit as one 15×30 cell cut from a vertical strip of digit
 * images.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class TipsSmall
    {
        private Texture2D lifeAddTex = Tex2DManager.GetTex2D("lifeAdd");
        private Texture2D lifeSubTex = Tex2DManager.GetTex2D("lifeSub");
        private Texture2D lifeAddNumTex = Tex2DManager.GetTex2D("lifeAddNum");
        private Texture2D lifeSubNumTex = Tex2DManager.GetTex2D("lifeSubNum");
        private Texture2D combeTipTex = Tex2DManager.GetTex2D("combeTip");
        private Texture2D combeTipNumTex = Tex2DManager.GetTex2D("combeTipNum");

        private Vector2 startPos = Vector2.Zero;
        private float time;

        private int addlifeNum;
        private int sublifeNum;
        private int combeNum;
        private int scoreNum;

        public bool isOver = false;

        public TipsSmall(int pos,int inAddlifeNum,int inSublifeNum,int inCombeNum,int inScoreNum)
        {
            // pos 0–5 form two rows of three, at y 39 and y 503, and 6 is at (239, 627); any other
            // value leaves startPos at (0,0).
            switch (pos)
            {
                case 0:
                    startPos = new Vector2(16, 39);
                    break;
                case 1:
                    startPos = new Vector2(445, 39);
                    break;
                case 2:
                    startPos = new Vector2(851, 39);
                    break;
                case 3:
                    startPos = new Vector2(16, 503);
                    break;
                case 4:
                    startPos = new Vector2(445, 503);
                    break;
                case 5:
                    startPos = new Vector2(851, 503);
                    break;
                case 6:
                    startPos = new Vector2(239, 627);
                    break;
            }
            addlifeNum = inAddlifeNum;
            sublifeNum = inSublifeNum;
            combeNum = inCombeNum;
            scoreNum = inScoreNum;

            time = 0;
            isOver = false;
            
        }

        public void UpDate(GameTime gameTime)
        {
            if (time < 2000)
            {
                time += gameTime.ElapsedGameTime.Milliseconds;
                // Rises 0.05 pixels per millisecond, about 100 pixels over the 2000 ms life.
                startPos.Y -= gameTime.ElapsedGameTime.Milliseconds * 0.05f;
            }
            else
            {
                // Set on the first update after time reaches 2000; from then on Draw returns at
                // once.
                isOver = true;
            }
        }

        public void Draw()
        {
            if (isOver)
            {
                return;
            }
            // Only one notice kind is drawn, checked in the order life gain, life loss, combo;
            // with all three counts at zero nothing is drawn.
            if (addlifeNum > 0)
            {
                DrawHelper.AddDrawTex(lifeAddTex, startPos, Color.White, 20);
                DrawNum(addlifeNum, lifeAddNumTex, startPos + new Vector2(85, 3));
            }
            else if (sublifeNum > 0)
            {
                DrawHelper.AddDrawTex(lifeSubTex, startPos, Color.White, 20);
                DrawNum(sublifeNum, lifeSubNumTex, startPos + new Vector2(85, 3));
            }
            else if (combeNum > 0)
            {
                DrawHelper.AddDrawTex(combeTipTex, startPos, Color.White, 20);
                DrawNum(combeNum, combeTipNumTex, startPos + new Vector2(110, 5));
                DrawNum(scoreNum, combeTipNumTex, startPos + new Vector2(95, 40));
            }
        }

        private void DrawNum(int num, Texture2D inTex, Vector2 inPos)
        {
            // Counts the digits first; num 0 or below gives c = 0, so nothing is drawn.
            int t = num;
            int c = 0;
            while (t > 0)
            {
                t /= 10;
                c++;
            }

            // Scaling by 10 lets digit i be read as t / 10^(c-i). For 47: c = 2 and t = 470; i = 0
            // gives 4 (strip row y 120) and t becomes 70; i = 1 gives 7 (row y 210), since each
            // digit's row is digit × 30.
            t = num*10;
            Rectangle rect = new Rectangle(0, 0, 15, 30);
            for (int i = 0; i < c; i++)
            {
                rect.Y = ((int)(t / Math.Pow(10, c - i))*30);
                t %= (int)Math.Pow(10,c-i);
                DrawHelper.AddDrawTex(inTex, new Rectangle((int)inPos.X + i * 15, (int)inPos.Y, 15, 30), rect, Color.White, 20);
            }
        }

    }
}
