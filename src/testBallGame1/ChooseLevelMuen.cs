/*
 * Runs a level-select screen for one stage: UpDate turns clicks into a level number, a back signal
 * (0) or a 500 ms page slide, and Draw lays out the centred page and its neighbours with lock and
 * star icons. Both read the two shared arrays at index curTable*30 + page*10 + cell, so for stage
 * 4 the arrays must hold at least 150 entries. The slide state (curType, time, midVector2) is
 * advanced only by UpDate and read by Draw, while Init and AddStage change the stage and page
 * without touching it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    /// <summary>
    /// Shows one stage's 30 levels as three pages of ten. UpDate returns the chosen level 1..30
    /// within the stage, 0 for back, and -1 otherwise.
    /// </summary>
    class ChooseLevelMuen
    {
        Texture2D tableNameTex;
        Texture2D bgTex;
        Texture2D starTex;
        Texture2D pic0;
        Texture2D pic1;
        Texture2D pic2;
        Texture2D lockTex;

        int curTable;//当前选择的5个关卡当中的那个
        /// <summary>
        /// Per-level flag on that indexing; 1 makes a cell clickable in UpDate, 0 draws the lock
        /// icon, and any other value does neither.
        /// </summary>
        int[] levellock;
        /// <summary>
        /// Star count per level on the same indexing; DrawLevel shows one icon for each of the
        /// thresholds 1, 2 and 3, so values above 3 still show three.
        /// </summary>
        int[] levelStar;
        /// <summary>
        /// Page 0..2 currently centred; page p holds levels p*10+1 to p*10+10 of the stage.
        /// </summary>
        int curShowLevel;
        int curType;//0 默认  1 左移动   2 右移动

        /// <summary>
        /// X is the slide offset applied to every page during an animation; Y 178 is the fixed top
        /// of the page pictures.
        /// </summary>
        Vector2 midVector2 = new Vector2(0f,178f);
        /// <summary>
        /// Milliseconds elapsed in the current slide, reset to 0 when a slide starts.
        /// </summary>
        float time;

        /// <summary>
        /// Level number within the stage, 1..30, from the last click or from AddStage.
        /// </summary>
        public int lastChoose;


        public ChooseLevelMuen(int[] allLevel,int[] allStar)
        {
            levellock = allLevel;
            levelStar = allStar;
            lockTex = Tex2DManager.GetTex2D("chooseLevelSuo");
            tableNameTex = Tex2DManager.GetTex2D("tableName");
            bgTex = Tex2DManager.GetTex2D("chooseLevelBG");
            starTex = Tex2DManager.GetTex2D("chooseLevelStar");
            pic0 = Tex2DManager.GetTex2D("chooseLevelL1");
            pic1 = Tex2DManager.GetTex2D("chooseLevelL2");
            pic2 = Tex2DManager.GetTex2D("chooseLevelL3");

        }

        public  int UpDate(GameTime gameTime)
        {
            switch (curType)
            {
                case 0:
                    if (Input.LeftButtonJustPressed())
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            // Cells form a 5x2 grid with a 188 px column and 186 px row pitch;
                            // e.g. i = 7 is column 2, row 1, giving the box (479, 384, 77, 77).
                            // Locked cells are ignored.
                            if (Input.MouseInBox(new Rectangle(103 + (i % 5) * 188, 198 + (i / 5) * 186, 77, 77))&& levellock[curTable*30+curShowLevel*10+i] == 1)
                            {
                                // Example: page 1, cell 3 gives level 14.
                                lastChoose = curShowLevel * 10 + i+1;
                                SoundManager.PlaySound("Click");
                                return lastChoose;
                            }
                        }
                        // Previous-page button, ignored on page 0; it starts a slide but does not
                        // return, so the call still ends with -1.
                        if (Input.MouseInBox(new Rectangle(85, 618, 171, 61)) && curShowLevel > 0)
                        {
                            curType = 1;
                            time = 0f;
                            SoundManager.PlaySound("Click");
                        }
                        if (Input.MouseInBox(new Rectangle(454, 618, 171, 61)))
                        {
                            SoundManager.PlaySound("Click");
                            return 0;

                        }
                        // Next-page button, ignored on the last page.
                        if (Input.MouseInBox(new Rectangle(790, 618, 171, 61)) && curShowLevel < 2)
                        {
                            curType = 2;
                            time = 0f;
                            SoundManager.PlaySound("Click");
                        }

                    }
                    break;
                case 1:
                    time += gameTime.ElapsedGameTime.Milliseconds;
                    if (time >= 500f)
                    {
                        // The offset is cleared and the page index changes in the same step, so
                        // the page that reached the centre stays where it is on screen.
                        curType = 0;
                        midVector2.X = 0f;
                        curShowLevel--;

                    }
                    else
                    {
                        // Pages move right by 1024 px over 500 ms, bringing the previous page
                        // drawn at -1024 to the centre; e.g. at 250 ms X is 512.
                        midVector2.X =1024f*time/500f;
                    }
                    break;
                case 2:
                    time += gameTime.ElapsedGameTime.Milliseconds;
                    if (time >= 500f)
                    {
                        curType = 0;
                        midVector2.X = 0f;
                        curShowLevel++;
                    }
                    else
                    {
                        // Mirror of the left slide: X runs to -1024 so the next page, drawn at
                        // +1024, arrives at the centre.
                        midVector2.X = -1024f * time / 500f;
                    }
               
                    break;
            }
            return -1;
        }

        public  void Draw()
        {
            // The stage title is cut from a horizontal strip of 214 px cells, taking cell
            // curTable.
            DrawHelper.AddDrawTex(tableNameTex, new Rectangle(409, 72, 214, 95), new Rectangle(214 * curTable, 0, 214, 95), Color.White, 4);
            DrawHelper.AddDrawTex(bgTex,new Vector2(0f,163f),Color.White,4);
            // Neighbour pages sit one screen width to each side so that a slide shows them
            // entering; the end pages have only one neighbour.
            switch (curShowLevel)
            {
                case 0:
            DrawLevel(pic0, Vector2.Zero, curTable*30+0);
            DrawLevel(pic1, new Vector2(1024f, 0f), curTable * 30 + 10);
                    break;
                case 1:
            DrawLevel(pic0, new Vector2(-1024f,0f), curTable * 30 + 0);
            DrawLevel(pic1, Vector2.Zero, curTable * 30 + 10);
            DrawLevel(pic2, new Vector2(1024f, 0f), curTable * 30 + 20);
                    break;
                case 2:
            DrawLevel(pic1, new Vector2(-1024f, 0f), curTable * 30 + 10);
            DrawLevel(pic2, Vector2.Zero, curTable * 30 + 20);
                    break;
            }

        }

        /// <summary>
        /// Selects the stage and shows its first page; lastChoose and any slide in progress are
        /// left as they are.
        /// </summary>
        public void Init(int iTable)
        {
            curTable = iTable;
            curShowLevel = 0;
        }

        /// <summary>
        /// Moves lastChoose to the next level and raises the page once it passes 10 or 20; the page
        /// is never lowered here. Past 30 it wraps to level 1 of the next stage, 4 wrapping to 0,
        /// resets the page through Init and returns true; e.g. 12 becomes 13 on page 1, while 30
        /// becomes level 1 of the next stage.
        /// </summary>
        public bool AddStage()
        {
            lastChoose = lastChoose + 1;
            if (lastChoose > 10)
            {
                curShowLevel = 1;
            }
            if (lastChoose > 20)
            {
                curShowLevel = 2;
            }
            if (lastChoose > 30)
            {
                lastChoose = 1;
                if (curTable < 4)
                {
                    curTable++;                }
                else
                {
                    curTable = 0;
                }
                Init(curTable);
                return true;    
            }
            return false ;
        }

        /// <summary>
        /// offset places this page relative to the centre page. The star and lock icons add
        /// midVector2.X by hand because they are not drawn relative to pic.
        /// </summary>
        void DrawLevel(Texture2D pic,Vector2 offset,int startlevel)
        {
            DrawHelper.AddDrawTex(pic, midVector2 + offset, Color.White, 5);
            for (int i = 0; i < 10; i++)
            {
                if (levellock[startlevel + i] == 0)
                {
                    DrawHelper.AddDrawTex(lockTex, new Vector2(125 + (i % 5) * 188 + offset.X+midVector2.X, 208 + (i / 5) * 186), Color.White, 6);
                }
                // The three stars sit at different offsets within the cell, the middle one 20 px
                // lower than the first.
                if (levelStar[startlevel + i] > 0)
                {
                    DrawHelper.AddDrawTex(starTex, new Vector2(60 + (i % 5) * 188 + offset.X + midVector2.X, 268 + (i / 5) * 186), Color.White, 6);
                }
                if (levelStar[startlevel + i] > 1)
                {
                    DrawHelper.AddDrawTex(starTex, new Vector2(118 + (i % 5) * 188 + offset.X + midVector2.X, 288 + (i / 5) * 186), Color.White, 6);
                }
                if (levelStar[startlevel + i] > 2)
                {
                    DrawHelper.AddDrawTex(starTex, new Vector2(174 + (i % 5) * 188 + offset.X + midVector2.X, 264 + (i / 5) * 186), Color.White, 6);
                }
            }
        }
    }
}
