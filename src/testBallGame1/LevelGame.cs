/*
 * Runs one playable level of a pocket-ball game. Init reads a map file in the editor's line layout
 * and sets up holes, balls, prop balls and the side menu. UpDate drives a state machine over
 * LevelType. L_STATE records the balls and moves on. L_PLAYERMOVE waits for the cue to fire.
 * L_BALLMOVE simulates wall, ball, hole and prop-ball contact until no live ball is moving.
 * L_COMPUTE scores the shot in sub-steps and either returns to L_PLAYERMOVE or reaches L_END. The
 * per-shot flags are set during ball movement and read during compute. UpDate returns true once
 * the level has ended, and hasWin then holds the result.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using XnaGraphicEngine.Helpers;
namespace testBallGame1
{
    class LevelGame
    {
        /// <summary>
        /// Each Rectangle stores a wall segment rather than a box: X,Y is one endpoint and
        /// Width,Height is the other, as passed to TestPengZhuangLine. For example, (60,499,60,101)
        /// is the vertical segment at x=60 from y 499 to y 101.
        /// </summary>
        List<Rectangle> wallLines = new List<Rectangle>();
        List<ballClass> ballList = new List<ballClass>();
        List<PropBall> propBallList = new List<PropBall>();
        Hole[] holes = new Hole[6];

        private LevelType myType;
        /// <summary>
        /// The ball loaded with type 0; if the map holds several, the last one read is kept.
        /// </summary>
        private ballClass whiteBall;

        private Texture2D tableBgTex;
        private Texture2D tableLineTex;
        private CueClass cue;
        private levelmenu lmenu;

        /// <summary>
        /// bHasStar records whether a star hole was granted and should be kept; ChangeAllHole
        /// reverts type-2 holes when it is false.
        /// </summary>
        private bool bHasStar;
        /// <summary>
        /// These three flags and iHowManyBallInHole are reset when each shot fires, set during ball
        /// movement, and read in compute step 0.
        /// </summary>
        private bool bHasCollideBall;
        private bool bHasBallInHole;
        private bool bCueHasInHole;
        private int iHowManyBallInHole;

        TipsBig tipsBig = new TipsBig();
        List<TipsSmall> tipsSmallList = new List<TipsSmall>();
        /// <summary>
        /// Sub-step of L_COMPUTE, from 0 to 3.
        /// </summary>
        private int levelComputeType;

        public bool hasWin;
        public int numOfBall = 0;

        public int leftNum
        {
            get { return lmenu.leftNum; }
        }
        public int maxCombe
        {
            get { return lmenu.maxCombeNum; }
        }
        public int score
        {
            get { return lmenu.Score; }
        }

        public LevelGame()
        {
            // Eighteen segments that trace the cushions and the pocket mouths in the same screen
            // coordinates as the hole positions.
            wallLines.Add(new Rectangle(101, 538, 60, 577));
            wallLines.Add(new Rectangle(547, 538, 536, 549));
            wallLines.Add(new Rectangle(479, 538, 489, 549));
            wallLines.Add(new Rectangle(962, 499, 998, 538));
            wallLines.Add(new Rectangle(919, 538, 962, 577));
            wallLines.Add(new Rectangle(547, 61, 536, 50));
            wallLines.Add(new Rectangle(962, 101, 998, 61));
            wallLines.Add(new Rectangle(919, 61, 962, 25));
            wallLines.Add(new Rectangle(479, 61, 489, 50));
            wallLines.Add(new Rectangle(101, 61, 60, 25));
            wallLines.Add(new Rectangle(60, 499, 25, 539));  
            wallLines.Add(new Rectangle(60, 101, 25, 61));
            wallLines.Add(new Rectangle(60, 499, 60, 101));
            wallLines.Add(new Rectangle(101, 61, 479, 61));
            wallLines.Add(new Rectangle(547, 61, 919, 61));
            wallLines.Add(new Rectangle(962, 101, 962, 499));
            wallLines.Add(new Rectangle(919, 538, 547, 538));
            wallLines.Add(new Rectangle(479, 538, 101, 538));

            tableLineTex = Tex2DManager.GetTex2D("tableLine");
            cue = new CueClass();
            lmenu = new levelmenu();
        }

        public bool Init(int levelNum)
        {
            // Picks a background by bands of 30 levels: levels 1–30 use tableBg1, 31–60 use
            // tableBg2, and so on up to 121–150 using tableBg5. Levels outside these bands match
            // no case and leave tableBgTex as it was.
            switch ((levelNum - 1) / 30)
            {
                case 0:
                    tableBgTex = Tex2DManager.GetTex2D("tableBg1");
                    break;
                case 1:
                    tableBgTex = Tex2DManager.GetTex2D("tableBg2");
                    break;
                case 2:
                    tableBgTex = Tex2DManager.GetTex2D("tableBg3");
                    break;
                case 3:
                    tableBgTex = Tex2DManager.GetTex2D("tableBg4");
                    break;
                case 4:
                    tableBgTex = Tex2DManager.GetTex2D("tableBg5");
                    break;
            }

            myType = LevelType.L_STATE;
            ballList.Clear();
            propBallList.Clear();

            string levelMapFileName = levelNum.ToString()+".map";
            string[] mapLines = FileHelper.GetLines(levelMapFileName, "maps");
            for (int i = 0; i < 6; i++)
            {
                string temp=mapLines[i];
                string ssi = "";
                //x
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                Vector2 v2 = new Vector2();
                // A field that fails to parse becomes 0, or false for booleans, because TryParse
                // writes the default value on failure.
                float.TryParse(ssi, out v2.X);
                //y
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                float.TryParse(ssi, out v2.Y);
                //ctype
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                int ctype;
                int.TryParse(ssi, out ctype);
                //ismove
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                bool isMove;
                bool.TryParse(ssi, out isMove);

                holes[i] = new Hole(v2, ctype, isMove);
            }
            int.TryParse(mapLines[6], out numOfBall);
            for (int i = 7; i < numOfBall + 7; i++)
			{
                string temp = mapLines[i];
                string ssi = "";
                //x
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                Vector2 v2 = new Vector2();
                float.TryParse(ssi, out v2.X);
                //y
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                float.TryParse(ssi, out v2.Y);
                //ctype
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                int ctype;
                int.TryParse(ssi, out ctype);
                ballClass bc = new ballClass(v2, ctype);
                if (ctype == 0)
                {
                    whiteBall = bc;
                }
                ballList.Add(bc);
			}
            int numOfPropBall;
            int.TryParse(mapLines[numOfBall + 7], out numOfPropBall);
            for (int i = numOfBall+8; i < numOfBall + 8 + numOfPropBall; i++)
            {
                string temp = mapLines[i];
                string ssi = "";
                //x
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                Vector2 v2 = new Vector2();
                float.TryParse(ssi, out v2.X);
                //y
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                float.TryParse(ssi, out v2.Y);
                //ctype
                NetHelper.CutStringInCharPos(temp, ',', out ssi, out temp);
                int ctype;
                int.TryParse(ssi, out ctype);
                PropBall pb = new PropBall(ctype, v2);
                propBallList.Add(pb);
            }

            // The first two arguments are the chapter and the level within that chapter. Level 45
            // gives chapter 2, level 15; level 30 gives chapter 1, level 30.
            lmenu.Init((levelNum - 1) / 30 + 1, levelNum - ((levelNum - 1) / 30) * 30, 15);

            tipsSmallList.Clear();

            // Resets the cue; DoingLevelPlayerMove waits for cueType to become 3.
            cue.cueType = 0;

            return true;
        }

        public bool UpDate(GameTime gameTime)
        {
            // In L_END this returns true at once, skipping the menu, hole, prop-ball and tip
            // updates below.
            switch (myType)
            {
                case LevelType.L_STATE:
                    DoingLevelState(gameTime);
                    break;
                case LevelType.L_PLAYERMOVE:
                    DoingLevelPlayerMove(gameTime);
                    break;
                case LevelType.L_BALLMOVE:
                    DoingLevelBallMove(gameTime);
                    break;
                case LevelType.L_COMPUTE:
                    DoingLevelCompute(gameTime);
                    break;
                case LevelType.L_END:
                    return true;
            }

            // Pressing D5 while D1 is held sets islive false on every ball, including the white
            // ball; the win check in compute step 2 then finds no live non-white ball.
            if (Input.KeyJustPressed(Keys.D5) && Input.KeyPressed(Keys.D1))
            {
                foreach (ballClass item in ballList)
                {
                    item.islive = false;
                }
            }

            lmenu.UpDate(gameTime);
            for (int i = 0; i < 6; i++)
            {
                holes[i].UpDate(gameTime);
            }
            foreach (PropBall item in propBallList)
            {
                item.UpDate(gameTime);
            }
            tipsBig.UpDate(gameTime);

            // Finished tips are removed after the loop, because removing inside the foreach would
            // throw.
            List<TipsSmall> deleteTipsSmall = new List<TipsSmall>();
            foreach (TipsSmall ts in tipsSmallList)
            {
                ts.UpDate(gameTime);
                if (ts.isOver)
                {
                    deleteTipsSmall.Add(ts);
                }
            }
            foreach (TipsSmall ts in deleteTipsSmall)
            {
                tipsSmallList.Remove(ts);
            }

            return false;
        }

        public void Draw()
        {
            DrawHelper.AddDrawTex(tableBgTex, new Vector2(23, 21), new Color(128, 128, 128), 1);
            DrawHelper.AddDrawTex(tableBgTex, new Vector2(23, 21), new Color(128, 128, 128), 1);

            lmenu.Draw();
            foreach (ballClass item in ballList)
            {
                item.Draw();
            }
            foreach (PropBall item in propBallList)
            {
                item.Draw();
            }
            // Table lines are drawn over the balls, and the cue, holes and tips are drawn over the
            // table lines.
            DrawHelper.AddDrawTex(tableLineTex, Vector2.Zero, Color.White, 11);
            cue.Draw();
            for (int i = 0; i < 6; i++)
            {
                holes[i].Draw();
            }
            foreach (TipsSmall item in tipsSmallList)
            {
                item.Draw();
            }
            tipsBig.Draw();
        }

        //--------------------------------------------------------------------
        private void DoingLevelState(GameTime gameTime)
        {
            // Stores each ball's record before the first shot. Compute step 1 calls ReSetOfRecord
            // after a foul, and step 2 records again at the start of each new turn.
            RecordBall();
            myType = LevelType.L_PLAYERMOVE;
        }

        private void DoingLevelPlayerMove(GameTime gameTime)
        {
            cue.UpDate(gameTime, whiteBall,ballList,propBallList);
            // cueType 3 fires the shot and starts ball movement. bHasStar is not reset here, so a
            // star hole can carry across shots.
            if (cue.cueType == 3)
            {
                //球被击
                SoundManager.PlaySound("Hit02");
                // Shot speed is the cue direction times power times 840. Normalize yields NaN when
                // cue.length is zero.
                whiteBall.SetSpeed(Vector2.Normalize(cue.length) * lmenu.power * 840);
                myType = LevelType.L_BALLMOVE;
                bHasCollideBall = false;
                bHasBallInHole = false;
                bCueHasInHole = false;
                iHowManyBallInHole = 0;
            }
        }

        private void DoingLevelBallMove(GameTime gameTime)
        {
            cue.UpDate(gameTime, whiteBall, ballList, propBallList);
            // This check runs before this frame's ball updates, so the phase ends on the frame
            // after the last live ball stops. Dead balls that are still moving are ignored.
            bool noBallMove = true;
            foreach (ballClass item in ballList)
            {
                if (item.isMove && item.islive)
                {
                    noBallMove = false;
                    break;
                }
            }
            if (noBallMove)
            {
                myType = LevelType.L_COMPUTE;
                levelComputeType = 0;

                return;
            }

            foreach (ballClass item in ballList)
            {
                item.Update(gameTime);
                //检查碰撞
                if (item.islive && item.isMove)
                {
                    // Wall testing stops at the first segment that reports contact, so a ball gets
                    // at most one wall response per frame.
                    foreach (Rectangle rt in wallLines)
                    {
                        if (item.TestPengZhuangLine(new Vector2(rt.X, rt.Y), new Vector2(rt.Width, rt.Height)))
                            break;
                    }
                }
            }

            //检查碰撞球-球---------------------------------------
            for (int i = 0; i < ballList.Count; i++)
            {
                // Starting j at i+1 tests each unordered pair once; 4 balls give 6 pairs. Any
                // ball-to-ball hit sets bHasCollideBall, which compute step 0 needs to avoid a
                // foul.
                for (int j = i + 1; j < ballList.Count; j++)
                {
                    if (ballList[i].TestPengZhuangBall(ballList[j], i, j))
                    {
                        SoundManager.PlaySound("Hit01");
                        bHasCollideBall = true;
                    }
                }
            }
            //---------------------------------------

            //判断是否有球掉入洞内--------------------------
            for (int i = 0; i < ballList.Count; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    // -1 means no pocketing. The other return values drive the switch: 1
                    // decrements leftNum, and 2 increments it and clears bHasStar.
                    int hasHole = ballList[i].TestPengZhuangHole(holes[j]);
                    if (hasHole != -1)
                    {
                        SoundManager.PlaySound("Fall");
                        bHasBallInHole = true;
                        if (ballList[i] == whiteBall)
                        {
                            bCueHasInHole = true;
                        }
                        else//非白球掉入洞
                        {
                            iHowManyBallInHole++;
                            // The combo grows with each non-white ball pocketed and adds combo ×
                            // 100 to the score, so three in a row add 100 + 200 + 300. At combo 5,
                            // 10, 15 and so on, a star hole is requested.
                            lmenu.combeNum++;
                            if (lmenu.combeNum % 5 == 0)
                            {
                                bHasStar = AddAStarHole();                             
                            }
                            if (lmenu.combeNum > lmenu.maxCombeNum)
                            {
                                lmenu.maxCombeNum = lmenu.combeNum;
                            }
                            lmenu.Score += lmenu.combeNum*100;
                            tipsSmallList.Add(new TipsSmall(j, 0, 0, lmenu.combeNum, lmenu.combeNum*100));
                        }
                        switch (hasHole)
                        {
                            case 1:
                                lmenu.leftNum--;
                                tipsSmallList.Add(new TipsSmall(6, 0, 1, 0, 0));
                                break;
                            case 2:
                                lmenu.leftNum++;
                                tipsSmallList.Add(new TipsSmall(6, 1, 0, 0, 0));
                                bHasStar = false;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            //--------------------------------------------------------
            for (int i = 0; i < ballList.Count; i++)
            {
                foreach (PropBall pbb in propBallList)
                {
                    // Every ball is tested against every prop ball on each frame of movement.
                    pbb.TestCollideWithBall(ballList[i]);
                }
            }
        }

        private void DoingLevelCompute(GameTime gameTime)
        {
            // Step 0 judges the shot; steps 1 and 3 wait for the big tip to finish; step 2 decides
            // loss, win or next turn.
            switch (levelComputeType)
            {
                case 0:
                    // Foul: there was no ball contact, or the white ball was pocketed. It costs
                    // two from leftNum and breaks the combo. A legal shot that pockets nothing
                    // costs one and also breaks the combo.
                    if (!bHasCollideBall || bCueHasInHole)
                    {
                        tipsSmallList.Add(new TipsSmall(6, 0, 2, 0, 0));
                        tipsBig.SetShowStart(4);
                        lmenu.leftNum-=2;
                        levelComputeType = 1;
                        lmenu.combeNum = 0;
                        bHasStar = false;
                    }
                    else
                    {
                        if (!bHasBallInHole)
                        {
                            tipsSmallList.Add(new TipsSmall(6, 0, 1, 0, 0));
                            lmenu.leftNum--;
                            levelComputeType = 1;
                            lmenu.combeNum = 0;
                            bHasStar = false;
                        }
                        else
                        {
                            // Three or more pockets in one shot add one to leftNum and request a
                            // star hole, and two pockets request a star hole only. With one
                            // pocket, nothing extra happens and the combo continues.
                            if (iHowManyBallInHole >= 3)
                            {
                                tipsBig.SetShowStart(2);
                                tipsSmallList.Add(new TipsSmall(6, 1, 0, 0, 0));
                                lmenu.leftNum += 1;
                                levelComputeType = 1;
                                bHasStar = AddAStarHole();  
                            }
                            else if (iHowManyBallInHole >= 2)
                            {
                                tipsBig.SetShowStart(3); 
                                levelComputeType = 1;
                                bHasStar = AddAStarHole();
                            }
                            
                            levelComputeType = 1;
                        }
                    }
                    break;
                case 1:
                    if (tipsBig.IsOver)
                    {
                        if (!bHasCollideBall || bCueHasInHole)
                        {
                            // After a foul, every ball is reset to its record.
                            ReSetRecordBall();
                        }
                        levelComputeType = 2;
                    }

                    break;
                case 2:
                    // The loss check comes first, so running out of leftNum on the same shot that
                    // clears the table still loses.
                    if (lmenu.leftNum <= 0)
                    {
                        tipsBig.SetShowStart(0);
                        levelComputeType = 3;
                        hasWin = false;
                    }
                    else
                    {
                        bool allBallInHole = true;
                        for (int i = 0; i < ballList.Count; i++)
                        {
                            if (ballList[i].islive && ballList[i] != whiteBall)
                            {
                                allBallInHole = false;
                                break;
                            }
                        }
                        if (allBallInHole)
                        {
                            tipsBig.SetShowStart(1);
                            levelComputeType = 3;
                            hasWin = true;
                        }
                        else
                        {
                            // Next turn: holes are reshuffled, balls are recorded again, and every
                            // prop ball gets EndTurn.
                            myType = LevelType.L_PLAYERMOVE;
                            cue.cueType = 0;
                            ChangeAllHole();
                            levelComputeType = 0;
                            RecordBall();
                            foreach (PropBall item in propBallList)
                            {
                                item.EndTurn();
                            }
                        }
                    }

                    break;
                case 3:
                    if (tipsBig.IsOver)
                    {
                        myType = LevelType.L_END;
                    }
                    break;
            }

        }

        private void RecordBall()
        {
            foreach (ballClass item in ballList)
            {
                item.Record();
            }
        }

        private void ReSetRecordBall()
        {
            foreach (ballClass item in ballList)
            {
                item.ReSetOfRecord();
            }
        }

        /// <summary>
        /// Only the lowest-index hole with curType 0 is marked to become type 2 and to move.
        /// Returns false when no hole has curType 0.
        /// </summary>
        private bool AddAStarHole()
        {
            for (int i = 0; i < 6; i++)
            {
                if (holes[i].curType == 0)
                {
                    holes[i].isMove = true;
                    holes[i].nextType = 2;
                    return true;
                }
            }
            return false;
        }

        private void ChangeAllHole()
        {
            // Without a pending star, every current type-2 hole reverts to type 0 before the
            // reshuffle.
            if (!bHasStar)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (holes[i].curType==2)
                    {
                        holes[i].curType = 0;
                    }
                }
            }

            for (int i = 0; i < 6; i++)
            {
                if (holes[i].curType ==0)
                    continue;
                // A moving hole with a non-zero type passes its type and isMove to another hole.
                // The scan starts iChange places ahead and wraps through all six indices, skipping
                // the hole itself. For example, i=1 and iChange=2 try 3, 4, 5, 0, then 2. The
                // first pass wants a hole with nextType 0 and a different current type; the
                // fallback accepts any hole with nextType 0.
                if (holes[i].isMove)
                {
                    bool hasChange = false;
                    int iChange = RandomHelper.GetRandomInt(5) + 1;
                    for (int j = 0; j < 6; j++)
                    {
                        int loc = (i + iChange+j) % 6;
                        if (loc != i && holes[loc].nextType == 0 && holes[loc].curType != holes[i].curType )
                        {
                            holes[loc].nextType = holes[i].curType;
                            holes[loc].isMove = holes[i].isMove;
                            hasChange = true;
                            break;
                        }
                    }
                    if (!hasChange)
                    {
                        for (int j = 0; j < 6; j++)
                        {
                            int loc = (i + iChange+j) % 6;
                            if (loc != i && holes[loc].nextType == 0)
                            {
                                holes[loc].nextType = holes[i].curType;
                                holes[loc].isMove = holes[i].isMove;
                                hasChange = true;
                                break;
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < 6; i++)
            {
                // Change is applied only after every nextType has been assigned, so all holes
                // switch together.
                holes[i].Change();
            }
        }
    }
}
