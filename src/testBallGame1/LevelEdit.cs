/*
 * An interactive table editor for building a level layout with the mouse and keyboard. The number
 * keys place balls or prop balls at the cursor, and a click within 10 pixels selects a ball, a
 * prop ball or a hole. Selected objects follow the mouse every frame until another click drops
 * them, and letter keys change the type of the selected hole. Selection is kept in three fields,
 * and at most one of them is set at any time: each key that places an object clears all three
 * first, and a click only picks something when nothing is selected. Ctrl+S writes holes, balls and
 * prop balls to a text file in the same line layout that LevelGame.Init reads.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using XnaGraphicEngine.Helpers;
namespace testBallGame1
{
    class LevelEdit
    {
        /// <summary>
        /// Balls in the order they were placed; SaveMap writes them in this order.
        /// </summary>
        List<ballClass> ballList = new List<ballClass>();
        List<PropBall> propBallList = new List<PropBall>();
        /// <summary>
        /// Six slots that Init fills at every index; UpDate, Draw and SaveMap index all six, so
        /// Init must run before them.
        /// </summary>
        Hole[] holes = new Hole[6];

        private ballClass chooseBall;
        private PropBall choosePropBall;
        /// <summary>
        /// -1 means no hole is selected; otherwise it is an index into holes.
        /// </summary>
        private int chooseHole = -1;

        private Texture2D tableBgTex;
        private Texture2D tableLineTex;

        public LevelEdit()
        {
            tableBgTex = Tex2DManager.GetTex2D("tableBg1");
            tableLineTex = Tex2DManager.GetTex2D("tableLine");
        }

        /// <summary>
        /// Clears all placed objects and rebuilds the default holes. Indices 0–2 sit along the top
        /// edge (y about 43–50) and indices 3–5 along the bottom edge, with 3 on the left and 5 on
        /// the right. The third argument is true for holes 0, 1, 2 and 5 and false for holes 3 and
        /// 4.
        /// </summary>
        public bool Init()
        {
            ballList.Clear();
            propBallList.Clear();
            chooseBall = null;
            choosePropBall = null;

            holes[0] = new Hole(new Vector2(48, 50), 0,true);
            holes[1] = new Hole(new Vector2(511, 43), 0,true);
            holes[2] = new Hole(new Vector2(973, 47), 0, true);
            holes[5] = new Hole(new Vector2(972, 552), 0, true);
            holes[4] = new Hole(new Vector2(511, 560), 0,false);
            holes[3] = new Hole(new Vector2(46, 553), 0,false);

            return true;
        }

        /// <summary>
        /// Runs once per frame in this order: Escape, left click, placement keys, hole-type keys,
        /// delete, save, hole updates, mouse following, then reset. A return partway through skips
        /// every later step for that frame, including the hole updates.
        /// </summary>
        public void UpDate(GameTime gameTime)
        {
            //escape--------------------
            if (Input.KeyJustPressed(Keys.Escape))
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
            }
            //---------------------

            if (Input.LeftButtonJustPressed())//点击 左键------
            {
                // A click while something is selected drops it at its current position and ends
                // the frame, so moving an existing object takes one click to pick it up and one to
                // drop it.
                if (chooseBall != null)
                {
                    chooseBall = null;
                    return;
                }
                if (chooseHole != -1)
                {
                    chooseHole = -1;
                    return;
                }
                if (choosePropBall != null)
                {
                    choosePropBall = null;
                    return;
                }

                // Balls are searched first, then prop balls, then holes, and the first object
                // within 10 pixels wins. For example, a ball at (100,100) with the mouse at
                // (106,108) is exactly 10 away, so it is not picked.
                Vector2 mousePos = Input.GetMousePosV2();
                float mousePos2Other = 0;
                foreach (ballClass bc in ballList)
                {
                    mousePos2Other = Vector2.Distance(bc.pos, mousePos);
                    if (mousePos2Other < 10)
                    {
                        chooseBall = bc;
                        return;
                    }
                }
                foreach (PropBall pb in propBallList)
                {
                    mousePos2Other = Vector2.Distance(pb.Pos , mousePos);
                    if (mousePos2Other < 10)
                    {
                        choosePropBall = pb;
                        return;
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    mousePos2Other = Vector2.Distance(holes[i].pos, mousePos);
                    if (mousePos2Other < 10)
                    {
                        chooseHole = i;
                        return;
                    }
                }

            }//---------------------------------- 左键

            // The new object starts at the cursor and becomes the selection at once, so it follows
            // the mouse until the next click.
            Vector2 mp = Input.GetMousePosV2();
            if (Input.KeyJustPressed(Keys.D1))//添加 黄球---------------------
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                // Type 0 is the ball type that LevelGame.Init stores as its whiteBall.
                chooseBall = new ballClass(mp, 0);
                ballList.Add(chooseBall);
            }//-------------------------------------------

            if (Input.KeyJustPressed(Keys.D2))//5号 球----------------------
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                chooseBall = new ballClass(mp, 1);
                ballList.Add(chooseBall);
            }//-------------------------------------------

            if (Input.KeyJustPressed(Keys.D3))//紫球
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                chooseBall = new ballClass(mp, 2);
                ballList.Add(chooseBall);
            }//----------------------

            if (Input.KeyJustPressed(Keys.D4))//蓝球
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                chooseBall = new ballClass(mp, 3);
                ballList.Add(chooseBall);
            }//---------

            if (Input.KeyJustPressed(Keys.D5))//P+球
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                // PropBall takes the type first and the position second, the reverse of the
                // ballClass argument order; D5 gives type 1 and D6 gives type 0.
                choosePropBall = new PropBall(1,mp);
                propBallList.Add(choosePropBall);
            }

            if (Input.KeyJustPressed(Keys.D6))//P-球
            {
                chooseBall = null;
                choosePropBall = null;
                chooseHole = -1;
                choosePropBall = new PropBall(0, mp);
                propBallList.Add(choosePropBall);
            }

            //改变洞的属性---------------------
            if (Input.KeyJustPressed(Keys.Q) && chooseHole >= 0 && chooseHole < 6)
            {
                holes[chooseHole].ChangeType(0, true);
            }

            if (Input.KeyJustPressed(Keys.W) && chooseHole >= 0 && chooseHole < 6)
            {
                holes[chooseHole].ChangeType(1, true);               
            }

            if (Input.KeyJustPressed(Keys.E) && chooseHole >= 0 && chooseHole < 6)
            {
                holes[chooseHole].ChangeType(3, true);
            }

            if (Input.KeyJustPressed(Keys.R) && chooseHole >= 0 && chooseHole < 6)
            {
                holes[chooseHole].ChangeType(1, false);
            }
            if (Input.KeyJustPressed(Keys.T) && chooseHole >= 0 && chooseHole < 6)
            {
                holes[chooseHole].ChangeType(3, false);
            }
            //-----------------------------------
            //删除球和 非球------------
            if (Input.KeyJustPressed(Keys.Space))
            {
                // Space releases a held ball or prop ball without deleting it.
                chooseBall = null;
                choosePropBall = null;
            }
            if (Input.KeyJustPressed(Keys.Back))
            {
                // A selected ball is removed in preference to a prop ball. The ball branch also
                // returns, so hole updates and saving are skipped for that frame.
                if (chooseBall != null)
                {
                    ballList.Remove(chooseBall);
                    chooseBall = null;
                    return;
                }
                else if (choosePropBall != null)
                {
                    propBallList.Remove(choosePropBall);
                    choosePropBall = null;
                }
            }//--------------------

            // Left Control must be held down while S goes down.
            if (Input.KeyPressed(Keys.LeftControl)&&Input.KeyJustPressed(Keys.S))//保存地图
            {
                SaveMap();
            }

            for (int i = 0; i < 6; i++)
            {
                holes[i].UpDate(gameTime);
            }
            if (chooseBall != null)
            {
                // A ball is centred on the cursor, while a prop ball's pos is set 48 pixels up and
                // left of the cursor.
                chooseBall.pos =Input.GetMousePosV2();//球跟随鼠标移动
            }
            else if (choosePropBall != null)
            {
                choosePropBall.pos = Input.GetMousePosV2() - new Vector2(48, 48);//属性球跟随鼠标移动
            }
            if (Input.KeyJustPressed(Keys.D0))
            {
                // Resets the whole layout back to the default holes.
                Init();
            }
        }

        public void Draw()
        {
            // Submission order: the background, then balls, then prop balls, then the table lines,
            // then holes last.
            DrawHelper.AddDrawTex(tableBgTex, new Vector2(23, 21), new Color(128, 128, 128), 1);
            DrawHelper.AddDrawTex(tableBgTex, new Vector2(23, 21), new Color(128, 128, 128), 1);
            foreach (ballClass bc in ballList)
            {
                bc.Draw();
            }
            foreach (PropBall pb in propBallList)
            {
                pb.Draw();
            }
            DrawHelper.AddDrawTex(tableLineTex, Vector2.Zero, Color.White, 11);
            for (int i = 0; i < 6; i++)
            {
                holes[i].Draw();
            }
        }

        /// <summary>
        /// Builds the text format: six hole lines, the ball count, one line per ball, the prop-ball
        /// count, then one line per prop ball. For example, two balls and no prop balls give 6 + 1
        /// + 2 + 1 = 10 lines. The result overwrites maps\savemap.map.
        /// </summary>
        private void SaveMap()//保存地图
        {

            string saveStr="";
            for (int i = 0; i < 6; i++)
            {
                saveStr = saveStr + holes[i].GetSaveString()+"\n";
            }
            saveStr = saveStr + ballList.Count.ToString() + "\n";

            foreach (ballClass item in ballList)
            {
                saveStr = saveStr + item.GetSaveString() + "\n";
            }

            saveStr = saveStr + propBallList.Count.ToString() + "\n";
            foreach (PropBall item in propBallList)
            {
                saveStr = saveStr + item.GetSaveString() + "\n";
            }


            string saveFile = @"maps\savemap.map";

            FileHelper.SaveTextFile(saveFile, saveStr);
            
        }
    }
}
