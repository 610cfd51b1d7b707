/*
 * Runs a stage-select carousel over five stage pictures: a click on a side card starts a 450 ms
 * animation that interpolates the card rectangles toward each other's rest positions while an
 * extra card (outPic) slides in from off-screen. When it ends, ReSetPic snaps everything back to
 * rest with the pictures shifted by one. The stage index changes at the click, before the
 * animation, so SetOutPic and the title and indicator in Draw already use the new stage.
 * ReSetLevelAndStar caches per-stage totals of unlocked levels and stars, and ReSetPic or
 * ReSetLevelAndStar copy the current stage's totals into the two numbers Draw shows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGraphicEngine.Helpers;


namespace testBallGame1
{
    /// <summary>
    /// Carousel of five stages (0..4): the centre card is the current stage and the side cards are
    /// its neighbours. UpDate returns 1 to open the centre stage, -1 for back, and 0 otherwise.
    /// </summary>
    class ChooseStageMuen
    {
        Texture2D maskTex;
        Texture2D tableNameTex;
        Texture2D bgTex;
        Texture2D pointTex;
        Texture2D pic0;
        Texture2D pic1;
        Texture2D pic2;
        Texture2D pic3;
        Texture2D pic4;
        Texture2D outPic;
        Texture2D leftPic;
        Texture2D midPic;
        Texture2D rightPic;
        /// <summary>
        /// Rest positions: the side cards are 250x141 and partly off-screen, the centre card
        /// 396x225; ReSetPic restores them after every animation.
        /// </summary>
        Rectangle leftRect = new Rectangle(-68,263,250,141);
        Rectangle midRect = new Rectangle(318, 220, 396, 225);
        Rectangle rightRect = new Rectangle(851, 263, 250, 141);
        /// <summary>
        /// Position of the card entering during an animation; SetOutPic sets its X, UpDate then
        /// interpolates it, and it keeps the side-card size.
        /// </summary>
        Rectangle outRect = new Rectangle(851, 263, 250, 141);

        Texture2D numRed;
        Texture2D numBlue;
        Texture2D backTex;
        /// <summary>
        /// Totals shown by Draw; ReSetPic in the constructor replaces these starting values with
        /// the stage 0 totals.
        /// </summary>
        int starNum = 78;
        int levelNum = 29;

        /// <summary>
        /// Read-only view of the stage index, which already holds the target stage while an
        /// animation runs.
        /// </summary>
        public int ChooseStage
        {
            get
            {
                return curChooseStage;
            }
        }

        int curChooseStage;
        int curType;//0默认   1选择左边  2选择右边
        /// <summary>
        /// Milliseconds since the current animation started.
        /// </summary>
        float movetime;

        /// <summary>
        /// Per stage: count of level entries equal to 1 and sum of star values, filled by
        /// ReSetLevelAndStar and all zero until it is called.
        /// </summary>
        int[] levelPassNum = new int[5];
        int[] starHasNum = new int[5];
        public ChooseStageMuen()
        {
            
            maskTex = Tex2DManager.GetTex2D("chooseStageMask");
            tableNameTex = Tex2DManager.GetTex2D("tableName");
            bgTex = Tex2DManager.GetTex2D("chooseStageBg");
            pointTex = Tex2DManager.GetTex2D("chooseStagePoint");
            pic0 =Tex2DManager.GetTex2D("chooseStagePic0");
            pic1 = Tex2DManager.GetTex2D("chooseStagePic1");
            pic2 = Tex2DManager.GetTex2D("chooseStagePic2");
            pic3 = Tex2DManager.GetTex2D("chooseStagePic3");
            pic4 = Tex2DManager.GetTex2D("chooseStagePic4");
            numRed = Tex2DManager.GetTex2D("chooseNumRed");
            numBlue = Tex2DManager.GetTex2D("chooseNumBlue");
            backTex = Tex2DManager.GetTex2D("back");
            curChooseStage = 0;

            ReSetPic();
            curType = 0;
        }

        public int UpDate(GameTime gameTime)
        {
            switch (curType)
            {
                case 0:
                    if (Input.LeftButtonJustPressed())
                    {
                        // The hit boxes equal the rest rectangles, not the animated ones; clicks
                        // are read only while curType is 0.
                        if(Input.MouseInBox(new Rectangle(318, 220, 396, 225)))
                        {
                            SoundManager.PlaySound("Click");
                            return 1;
                        }
                        if (Input.MouseInBox(new Rectangle(854, 615, 127, 71)))
                        {
                            SoundManager.PlaySound("Click");
                            return -1;
                        }
                        // A side card exists only when there is a neighbour stage, so the index
                        // stays within 0..4. The index changes first, then SetOutPic picks the
                        // card beyond the new stage's left side.
                        if (Input.MouseInBox(new Rectangle(-68, 263, 250, 141))&& leftPic != null)
                        {
                            curChooseStage--;
                            curType = 1;
                            movetime = 0f;
                            SetOutPic(true);
                            SoundManager.PlaySound("Click");
                        }
                        // Same steps toward the right; rightPic is null only on stage 4.
                        if (Input.MouseInBox(new Rectangle(851, 263, 250, 141))&&rightPic != null)
                        {
                            curChooseStage++;
                            curType = 2;
                            movetime = 0f;
                            SetOutPic(false);
                            SoundManager.PlaySound("Click");
                        }
                    }
                    break;
                case 1:
                    // The end test comes before movetime grows, so the frame that crosses 450 ms
                    // is still interpolated with bili a little over 1; the next call restores the
                    // rest layout and returns 0.
                    if (movetime >= 450f)
                    {
                        ReSetPic();
                        curType = 0;
                        return 0;
                    }
                    movetime += gameTime.ElapsedGameTime.Milliseconds;
                    // Example at 225 ms: bili 0.5 puts leftRect at (125, 241, 323, 183), halfway
                    // to the centre rest rectangle, while midRect heads for the right slot and
                    // rightRect slides off to X 1141.
                    float bili = movetime / 450f;
                    leftRect.X =(int)MathHelper.Lerp(-68f,318f,bili);
                    leftRect.Y = (int)MathHelper.Lerp(263f, 220f, bili);
                    leftRect.Width = (int)MathHelper.Lerp(250f, 396f, bili);
                    leftRect.Height = (int)MathHelper.Lerp(141f, 225f, bili);
                    midRect.X  = (int)MathHelper.Lerp(318f, 851f, bili);
                    midRect.Y = (int)MathHelper.Lerp(220f, 263f, bili);
                    midRect.Width = (int)MathHelper.Lerp(396f, 250f, bili);
                    midRect.Height = (int)MathHelper.Lerp(225f, 141f, bili);
                    rightRect.X = (int)MathHelper.Lerp(851f, 1141f, bili);

                    // The entering card moves from -358 to the left rest X of -68, where ReSetPic
                    // then draws the same picture as the new left card.
                    outRect.X = (int)MathHelper.Lerp(-358f,-68f,bili);
                    break;
                case 2:
                    if (movetime >= 450f)
                    {
                        ReSetPic();
                        curType = 0;
                        return 0;
                    }
                    movetime += gameTime.ElapsedGameTime.Milliseconds;
                    float bili1 = movetime / 450f;
                    // Mirror of the left case: the right card grows into the centre, the centre
                    // card shrinks into the left slot and the left card leaves toward X -358.
                    rightRect.X = (int)MathHelper.Lerp(851f, 318f, bili1);
                    rightRect.Y = (int)MathHelper.Lerp(263f, 220f, bili1);
                    rightRect.Width = (int)MathHelper.Lerp(250f, 396f, bili1);
                    rightRect.Height = (int)MathHelper.Lerp(141f, 225f, bili1);
                    midRect.X = (int)MathHelper.Lerp(318f, -68f, bili1);
                    midRect.Y = (int)MathHelper.Lerp(220f, 263f, bili1);
                    midRect.Width = (int)MathHelper.Lerp(396f, 250f, bili1);
                    midRect.Height = (int)MathHelper.Lerp(225f, 141f, bili1);
                    leftRect.X = (int)MathHelper.Lerp(-68f, -358f, bili1);

                    // The entering card arrives from 1141 at the right rest X of 851.
                    outRect.X = (int)MathHelper.Lerp(1141f, 851f, bili1);
                    break;
            }
            return 0;
        }

        public void Draw()
        {
            DrawHelper.AddDrawTex(bgTex,new Vector2(0f,181f),Color.White,1);
            // The page indicator moves 44 px per stage; e.g. stage 3 puts it at X 557.
            DrawHelper.AddDrawTex(pointTex,new Vector2(curChooseStage * 44+425, 623), Color.White, 2);
            // The side and entering cards can be null at the ends of the carousel, so each is
            // drawn only when set.
            if(leftPic != null )
            DrawHelper.AddDrawTex(leftPic, leftRect, Color.White, 2);

            DrawHelper.AddDrawTex(midPic, midRect, Color.White, 2);

            if (rightPic != null)
                DrawHelper.AddDrawTex(rightPic, rightRect, Color.White, 2);

            if (outPic != null)
                DrawHelper.AddDrawTex(outPic, outRect, Color.White, 2);

            // Digits come from a vertical strip of 40 px cells, tens then ones; e.g. 29 reads
            // cells 2 and 9 at source Y 80 and 360.
            DrawHelper.AddDrawTex(numBlue, new Rectangle(410, 494, 24, 40),
                new Rectangle(0, (levelNum / 10) * 40,24,40),
                Color.White, 2);
            DrawHelper.AddDrawTex(numBlue, new Rectangle(430, 494, 24, 40),
                new Rectangle(0, (levelNum % 10) * 40, 24, 40),
                Color.White, 2);

            DrawHelper.AddDrawTex(numRed, new Rectangle(618, 494, 24, 40),
                new Rectangle(0, (starNum / 10) * 40, 24, 40),
                Color.White, 2);
            DrawHelper.AddDrawTex(numRed, new Rectangle(638, 494, 24, 40),
                new Rectangle(0, (starNum % 10) * 40, 24, 40),
                Color.White, 2);

            // Title cell taken from the same 214 px strip as on the level screen, chosen by the
            // current stage.
            DrawHelper.AddDrawTex(tableNameTex, new Rectangle(409, 72, 214, 95), new Rectangle(214 * curChooseStage, 0, 214, 95), Color.White, 4);

            DrawHelper.AddDrawTex(backTex, new Vector2(854, 615), Color.White, 4);

            // Full-screen mask drawn at layer 20, the highest layer value used on this screen.
            DrawHelper.AddDrawTex(maskTex, Vector2.Zero, Color.White, 20);

        }

        /// <summary>
        /// Returns the carousel to rest for curChooseStage: rest rectangles, no entering card, that
        /// stage's cached totals, and neighbour pictures that are null at the ends (no left card on
        /// stage 0, no right card on stage 4).
        /// </summary>
        void ReSetPic()
        {
            leftRect = new Rectangle(-68, 263, 250, 141);
            midRect = new Rectangle(318, 220, 396, 225);
            rightRect = new Rectangle(851, 263, 250, 141);
            outPic = null;
            starNum = starHasNum[curChooseStage];
            levelNum = levelPassNum[curChooseStage];
            switch (curChooseStage)
            {
                case 0:
                    leftPic = null;
                    midPic = pic0;
                    rightPic = pic1;
                    break;
                case 1:
                    leftPic = pic0;
                    midPic = pic1;
                    rightPic = pic2;
                    break;
                case 2:
                    leftPic = pic1;
                    midPic = pic2;
                    rightPic = pic3;
                    break;
                case 3:
                    leftPic = pic2;
                    midPic = pic3;
                    rightPic = pic4;
                    break;
                case 4:
                    leftPic = pic3;
                    midPic = pic4;
                    rightPic = null;
                    break;

            }
        }

        /// <summary>
        /// Picks the card that becomes the new outer neighbour, with curChooseStage already moved:
        /// picture s-1 after a left move to stage s, picture s+1 after a right move, and null where
        /// no such stage exists. X -400 keeps it off-screen for any Draw before UpDate first
        /// interpolates it.
        /// </summary>
        void SetOutPic(bool isLeft)
        {
            outRect.X = -400;
            if (isLeft)
            {
                switch (curChooseStage)
                {
                    case 0:
                        outPic = null;
                        break;
                    case 1:
                        outPic = pic0;
                        break;
                    case 2:
                        outPic = pic1;
                        break;
                    case 3:
                        outPic = pic2;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (curChooseStage)
                {
                    case 4:
                        outPic = null;
                        break;
                    case 3:
                        outPic = pic4;
                        break;
                    case 2:
                        outPic = pic3;
                        break;
                    case 1:
                        outPic = pic2;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Recounts per-stage totals, where index i belongs to stage i / 30 (e.g. index 47 to stage
        /// 1); both arrays must hold at least 150 entries. Only the displayed numbers are
        /// refreshed, not the pictures.
        /// </summary>
        public void ReSetLevelAndStar(int[] allLevel,int[] allStar)
        {
            levelPassNum[0] = 0;
            levelPassNum[1] = 0;
            levelPassNum[2] = 0;
            levelPassNum[3] = 0;
            levelPassNum[4] = 0;
            for (int i = 0; i < 150; i++)
            {
                if (allLevel[i] == 1)
                {
                    levelPassNum[i / 30]++;
                }
            }

            starHasNum[0] = 0;
            starHasNum[1] = 0;
            starHasNum[2] = 0;
            starHasNum[3] = 0;
            starHasNum[4] = 0;
            for (int i = 0; i < 150; i++)
            {
                starHasNum[i / 30] += allStar[i];
            }

            starNum = starHasNum[curChooseStage];
            levelNum = levelPassNum[curChooseStage];
        }

        /// <summary>
        /// Steps to the next stage, wrapping 4 to 0, and rebuilds the cards at rest with no
        /// animation.
        /// </summary>
        public void AddChoose()
        {
            curChooseStage++;
            if (curChooseStage > 4)
            {
                curChooseStage = 0;
            }
            ReSetPic();

        }

    }
}
