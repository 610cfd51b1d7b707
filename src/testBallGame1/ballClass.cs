/*
 * Simulates the pieces of a ball game on a flat table: balls that slide with friction, holes that
 * capture or deflect them, and pillar props that bounce them. ballClass.Update advances a moving
 * ball each frame. The TestPengZhuang methods and PropBall.TestCollideWithBall resolve contacts by
 * moving balls and changing their speeds through SetSpeed. Record and ReSetOfRecord snapshot and
 * restore a ball's position and live state, and each type writes itself as a comma-separated line
 * through GetSaveString.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class ballClass
    {
        public Vector2 pos;
        /// <summary>
        /// Position at the end of the previous Move, used to measure the distance covered in each
        /// frame.
        /// </summary>
        public Vector2 oldpos;
        public Vector2 speed;
        /// <summary>
        /// Added to speed only for the direction test in TestPengZhuangLine; line contact and reset
        /// zero it.
        /// </summary>
        public Vector2 s_speed;
        public float subSpeed;

        public string GetSaveString()
        {
            return pos.X + "," + pos.Y + "," + myColor;
        }

        

        public Texture2D tex=null;

        public bool islive;
        public bool isMove;
        public float moveLength;

        /// <summary>
        /// range is the collision radius every contact test uses; halfSize offsets the drawn
        /// texture so pos sits 15 units in from its top-left corner.
        /// </summary>
        public float range;
        public float halfSize;

        Vector2 recordPos;
        bool recordLive;

        int myColor;
        /// <summary>
        /// iColor 0 to 3 picks the texture; other values leave tex null but are still stored and
        /// saved.
        /// </summary>
        public ballClass(Vector2 inpos,int iColor)
        {
            switch (iColor)
            {
                case 0: tex = Tex2DManager.GetTex2D("ball11");
                    break;
                case 1: tex = Tex2DManager.GetTex2D("ball21");
                    break;
                case 2: tex = Tex2DManager.GetTex2D("ball31");
                    break;
                case 3: tex = Tex2DManager.GetTex2D("ball41");
                    break;
                default:
                    break;
            }
            myColor = iColor;
            pos = oldpos = inpos;
            speed = s_speed = Vector2.Zero;
            subSpeed = 2.5f;
            isMove = false;
            moveLength = 0;
            islive = true;
            range = 11.5f;
            halfSize = 15f;
           
        }

        public void Update(GameTime gameTime)
        {
            if (!islive)
            {
                return;
            }

            if (isMove)
            {
                Move(gameTime);
            }
        }

        /// <summary>
        /// Advances pos by speed in units per second, using the Milliseconds part of the frame
        /// time, then applies friction in proportion to the distance just covered. Example: speed
        /// 500 along X over a 16 ms frame moves 8 units, so speed drops by 8 / 10 * 2.5 = 2, to
        /// 498. Once the speed is 5 or less the ball stops.
        /// </summary>
        void Move(GameTime gameTime)
        {
            pos.X += speed.X * gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            pos.Y += speed.Y * gameTime.ElapsedGameTime.Milliseconds * 0.001f;
            

            moveLength = (oldpos - pos).Length();
           
            speed -= (moveLength / 10f) * subSpeed * Vector2.Normalize(speed);

            if (speed.Length() <= 5f)
            {
               speed= Vector2.Zero;
                isMove = false;
            }
            oldpos = pos;
            
        }

        public void SetSpeed(Vector2 inSpeed)
        {
           
            // Out-of-range requests are ignored and leave speed and isMove as they were, so a
            // contact whose result has length 1 or less does not stop a ball. Lengths above 1000
            // are scaled down, so (3000, 4000) becomes (600, 800).
            if (inSpeed.Length()>10000||inSpeed.Length() <= 1f)
            {
                return;
            }
            if (inSpeed.Length() > 1000f)
            {
                inSpeed = Vector2.Normalize(inSpeed) * 1000f;
            }
            isMove = true;
            speed =inSpeed;
        }

        public void SetSpeed(float power,float angle)
        {
            // Same limits as the vector overload, applied to power as the length.
            if (power > 10000 || power <= 1f)
            {
                 return;
            }
            if (power > 1000f)
            {
                power= 1000f;
            }
            speed = Vector2Helper.RotationVector2FromAngle(new Vector2(0, power), Vector2.Zero, angle);
            isMove = true;

        }


        /// <summary>
        /// Returns true when the ball touches the segment from linePos1 to linePos2. On contact it
        /// pushes the ball back to exactly range from the line and, if the ball was heading into
        /// the line, reflects its speed.
        /// </summary>
        public bool TestPengZhuangLine(Vector2 linePos1,Vector2 linePos2)
        {
            if (!islive || !isMove)
            {
                return false;
            }

            float pengzhuangNum = Vector2Helper.DistanceToLine(this.pos, linePos1, linePos2);
            if (pengzhuangNum > this.range + 1f)
            {
                return false;
            }

            // Away from both end points, contact also needs the ball to lie alongside the segment:
            // each split's heZuoYong length must not exceed the segment length. Near an end point
            // this check is skipped and the ball counts as touching.
            if(Vector2.Distance(this.pos, linePos1) > this.range + 1f 
                && Vector2.Distance(this.pos, linePos2) > this.range + 2f)
            {
                Vector2 heZuoYong1;
                Vector2 ziZuoYong1;
                float abs1;

                Vector2 heZuoYong2;
                Vector2 ziZuoYong2;
                float abs2;

                Vector2Helper.FenJieAVector2WithVector2(this.pos - linePos1, linePos2 - linePos1, out heZuoYong1, out ziZuoYong1);
                abs1 = heZuoYong1.Length();
                if (abs1 == 0 && ziZuoYong1.Length() > 0)
                {
                    return false;
                }

                Vector2Helper.FenJieAVector2WithVector2(this.pos - linePos2 , linePos1 - linePos2, out heZuoYong2, out ziZuoYong2);

                 abs2 = heZuoYong2.Length();
                if (abs2 == 0 && ziZuoYong2.Length() > 0)
                {
                    return false;
                }

                if (abs1 > (linePos1 - linePos2).Length() || abs2 > (linePos1 - linePos2).Length())
                {
                    return false;
                }
            }
            
                Vector2 newsp = this.s_speed + this.speed;
                // A point one unit ahead along the current motion, taken before the push, tells
                // whether the ball is moving toward the line.
                Vector2 newsp1 = this.pos + Vector2.Normalize(newsp);

                // Normal to the segment, flipped to point to the ball's side. With range 11.5 and
                // a distance of 10, the ball moves out 1.5; at a distance of 12 it moves 0.5
                // toward the line.
                Vector2 lineNormal = Vector2.Normalize(new Vector2(linePos1.Y - linePos2.Y, linePos2.X - linePos1.X));
                if (Vector2.Dot(lineNormal, this.pos - linePos1) < 0)
                    lineNormal = -lineNormal;
                this.pos += lineNormal * (range - pengzhuangNum);
                this.s_speed = Vector2.Zero;
                float newpnum = Vector2Helper.DistanceToLine(newsp1, linePos1, linePos2);

                // Reflects only when the look-ahead point is closer to the line, so a ball already
                // moving away is not turned back into it.
                if (newpnum < pengzhuangNum)
                 {
                 this.speed = Vector2Helper.RotationVector2WithVector2FromAngle(this.speed, linePos1 - linePos2, 3.1415926f);
                     SoundManager.PlaySound("Hit01");
                 }
            
            return true;

        }

        /// <summary>
        /// Resolves contact between two live balls when at least one of them moves and their
        /// centres are within the summed ranges plus 1, which is 24 units for two default balls.
        /// </summary>
        public bool TestPengZhuangBall(ballClass testBall,int iball1,int iball2)
        {
           if (testBall == null||! testBall.islive || !islive)
           {
                return false;
            }
            if (!testBall.islive || (!testBall.isMove && !this.isMove))
            {
                return false;
            }

            if (testBall.range + this.range + 1f < Vector2.Distance(testBall.pos, this.pos))
            {
                return false;
            }

            // Each speed is split against the line between the two centres. Each ball keeps its
            // ziZuoYong part plus a tenth of its heZuoYong part, and receives nine tenths of the
            // other ball's heZuoYong part. Both splits are taken before either SetSpeed, so the
            // order of the two calls does not change the result.
            if (testBall.isMove)
            {
                Vector2 myspeed = this.speed;
                Vector2 ballspeed = testBall.speed;

                Vector2 heZuoYong1;
                Vector2 ziZuoYong1;
                Vector2 heZuoYong2;
                Vector2 ziZuoYong2;

                Vector2 sp = testBall.pos - this.pos;

                Vector2Helper.FenJieAVector2WithVector2(myspeed, sp, out heZuoYong1, out ziZuoYong1);
                ziZuoYong1 += heZuoYong1 * 0.1f;
                heZuoYong1 *= 0.9f;

                sp = -sp;
                Vector2Helper.FenJieAVector2WithVector2(ballspeed, sp, out heZuoYong2, out ziZuoYong2);
                ziZuoYong2 += heZuoYong2 * 0.1f;
                heZuoYong2 *= 0.9f;

                testBall.SetSpeed(ziZuoYong2 + heZuoYong1);
                 SetSpeed(ziZuoYong1 + heZuoYong2);
            }
            else
            {
                // A still testBall gets nine tenths of this ball's heZuoYong part; this ball keeps
                // the remaining tenth plus its ziZuoYong part.
                Vector2 sp = testBall.pos - this.pos;

                Vector2 heZuoYong1;
                Vector2 ziZuoYong1;

                Vector2Helper.FenJieAVector2WithVector2(this.speed, sp, out heZuoYong1, out ziZuoYong1);
                testBall.SetSpeed(heZuoYong1 * 0.9f);

                 SetSpeed(heZuoYong1 * 0.1f+ ziZuoYong1);
            }

            return true;
        }

        /// <summary>
        /// Returns -1 when nothing is captured. Type 3 reverses the ball's heZuoYong part relative
        /// to the hole centre, bouncing it away; any other type stops and hides the ball and
        /// returns that type. Contact distance is hole.range + range + 1, which is 27.5 for a type
        /// 1 hole and a default ball.
        /// </summary>
        public int TestPengZhuangHole(Hole hole)
        {
            if (!islive||!isMove)
            {
                return -1;
            }
            if (hole.range + this.range +  1f < Vector2.Distance(hole.pos, this.pos))
            {
                return -1;
            }

            if (hole.curType == 3)
            {
                Vector2 sp = hole.pos - this.pos;

                Vector2 heZuoYong1;
                Vector2 ziZuoYong1;

                Vector2Helper.FenJieAVector2WithVector2(this.speed, sp, out heZuoYong1, out ziZuoYong1);
                SetSpeed(heZuoYong1 * (-1f) + ziZuoYong1);
            }
            else
            {
                speed = Vector2.Zero;
                islive = false;
                isMove = false;
                return hole.curType;
            }

            return -1;
        }

        public void Record()
        {
            recordPos = pos;
            recordLive = islive;
        }

        /// <summary>
        /// Clears both speeds and stops the ball, so the restored state starts at rest.
        /// </summary>
        public void ReSetOfRecord()
        {
            pos = oldpos = recordPos;
            islive = recordLive;
            speed = s_speed = Vector2.Zero;
            isMove = false;
        }

        public void Draw()
        {
            if (!islive)
            {
                return;
            }


            DrawHelper.AddDrawTex(tex, pos-new Vector2(halfSize,halfSize),Color.White, 10);
        }

        
    }

    /// <summary>
    /// curType sets a hole's texture, radius and effect; nextType is what the next Change applies.
    /// </summary>
    class Hole
    {
        public int curType;
        public int nextType;
        Texture2D drawTex=null;

        public Vector2 pos = Vector2.Zero;
        public float range = 1f;
        float time = 0;
        float alpha = 0;

        public bool isMove = false;

        public Hole(Vector2 inPos,int type,bool move)
        {
            pos= inPos;
            nextType = type;
            isMove = move;
            Change();
        }

        public string GetSaveString()
        {
            return pos.X + "," + pos.Y + "," + curType + "," + isMove ;
        }

        public void UpDate(GameTime gameTime)
        {
            // Types 1 and 2 pulse: time wraps every 3000 ms, and alpha rises from 0 to 1 over the
            // first half and falls back over the second. Example: time 2250 gives 1 - 750 / 1500 =
            // 0.5.
            if (curType == 1 || curType == 2)
            {
                time += gameTime.ElapsedGameTime.Milliseconds;
                if (time >3000)
                {
                    time -= 3000f;
                }
                if (time < 1500)
                {
                    alpha = time / 1500;
                }
                else
                {
                    alpha = 1 - (time - 1500) / 1500;
                }
            }
            else 
            {
                alpha =1 ;
            }
        }

        public void Draw()
        {
            if (drawTex == null ) return;

            // Draws a 62x62 source area centred on pos through origin (31, 31).
            DrawHelper.AddDrawTex(drawTex, pos,
                new Rectangle(0, 0, 62, 62),
                new Color(Color.White, alpha), 0f,
                new Vector2(31, 31), 1f, SpriteEffects.None, 2);
        }

        public void ChangeType(int type,bool move)
        {
            nextType = type;
            isMove = move;
            Change();
        }

        /// <summary>
        /// Applies nextType; for a moving hole nextType is then set to 0, so the following Change
        /// empties it. Types outside 0 to 3 keep the previous texture and range.
        /// </summary>
        public void Change()
        {
            curType = nextType;
            if (isMove)
            {
                nextType = 0;
            }

            switch (curType)
            {
                case 3:
                    drawTex = Tex2DManager.GetTex2D("cover");
                    range = 27;
                    break;
                case 1:
                    drawTex = Tex2DManager.GetTex2D("bone");
                    range = 15;
                    break;
                case 2:
                    drawTex = Tex2DManager.GetTex2D("star");
                    range = 15;
                    break;
                case 0:
                    range = 15;
                    drawTex = null;
                    break;
            }
        }
    }

    /// <summary>
    /// A 96-unit pillar where pos stores the top-left corner and Pos the centre.
    /// </summary>
    class PropBall
    {
        public Vector2 pos = Vector2.Zero;
        float range=1f;

        Texture2D myTex;
        int myType;

        /// <summary>
        /// Every hit on a type 1 pillar is added here, duplicates included, until EndTurn clears
        /// the list.
        /// </summary>
        List<ballClass> collideBallList = new List<ballClass>();
        float time = 0;

        public Vector2 Pos
        {
            get 
            {
                return pos+new Vector2(48,48);
            }
        }

        public float Range
        {
            get { return range; }
        }

        public PropBall(int inType,Vector2 inPos)
        {
            myType = inType;
            pos=inPos- new Vector2(48, 48);

            collideBallList.Clear();

            switch (myType)
            {
                case 0: myTex = Tex2DManager.GetTex2D("Tpillar");
                    range = 48f;
                    break;
                case 1: myTex = Tex2DManager.GetTex2D("Xpillar");
                    range = 48f;
                    break;
                default:
                    break;
            }
        }

        public string GetSaveString()
        {
            return Pos.X + "," + Pos.Y + "," + myType;
        }

        public void UpDate(GameTime gameTime)
        {
            if (time > 0)
            {
                time -=gameTime.ElapsedGameTime.Milliseconds;
                if (time < 0)
                {
                    time = 0;
                }
            }
        }

        /// <summary>
        /// During the 300 ms flash after a hit, a grey copy grows from 96 to 110 units around the
        /// same centre and fades out. Example: at time 150 the factor is 0.5, giving an offset of
        /// 3.5 before truncation, size 103 and alpha 0.5.
        /// </summary>
        public void Draw()
        {
            DrawHelper.AddDrawTex(myTex, pos, Color.White, 3);

            if (time > 0)
            {
                Rectangle re;
                re.X = (int)(pos.X - 7f * (1f - time / 300));
                re.Y = (int)(pos.Y - 7f * (1f - time / 300));
                re.Height = (int)(96 + 14f * (1f - time / 300));
                re.Width = (int)(96 + 14f * (1f - time / 300));

                DrawHelper.AddDrawTex(myTex, re, new Color(0.5f, 0.5f, 0.5f, time / 300), 4);
            }
        }

        public void TestCollideWithBall(ballClass ball)
        {
            if (!ball.islive ||!ball.isMove)
            {
                return;
            }

            // Contact happens when the centres are within both ranges, which is 59.5 for a default
            // ball.
            Vector2 sp = this.Pos - ball.pos;
            if (sp.Length() > ball.range + this.range) return;

            Vector2 heZuoYong1;
            Vector2 ziZuoYong1;

            Vector2Helper.FenJieAVector2WithVector2(ball.speed, sp, out heZuoYong1, out ziZuoYong1);

            // Type 0 reverses the ball's heZuoYong part at three quarters strength. Type 1
            // reverses it at 1.25 for a ball's first five hits in a turn and at full strength from
            // the sixth hit on.
            if (this.myType == 0)
            {
                ball.SetSpeed(ziZuoYong1 - heZuoYong1 * 0.75f);
                SoundManager.PlaySound("porpBallS1");
            }
            else
            {
                SoundManager.PlaySound("porpBallS2");
                time = 300;

                collideBallList.Add(ball);
                int hitNum = 0;
                foreach (ballClass item in collideBallList)
                {
                    if (item == ball)
                    {
                        hitNum++;
                    }
                }
                if (hitNum > 5)
                {
                    ball.SetSpeed(ziZuoYong1 - heZuoYong1 * 1f);
                }
                else
                {
                    ball.SetSpeed(ziZuoYong1 - heZuoYong1 * 1.25f);
                }

               
            }
        }

        public void EndTurn()
        {
            collideBallList.Clear();
        }
    }
}
