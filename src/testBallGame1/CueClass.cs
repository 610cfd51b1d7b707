/*
 * Aims, places and animates a pool cue around the white ball, with cueType acting as a state
 * machine that UpDate advances and Draw reads. In states 0 and 1 the cue follows the mouse, and a
 * left click inside the registered cue rectangle moves it to state 2. State 0 also cuts the aim
 * line short at the nearest ball, the nearest prop ball or a table edge. States 2 and 3 time the
 * strike through Atime, and state 3 ends in state 4, which neither method acts on. Draw uses the
 * values UpDate left, so UpDate should run first in each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class CueClass
    {
        Texture2D cueTex = null;
        Texture2D aBallTex = null;
        Texture2D pointTex = null;
        float cueAngle = 0;

        Vector2 oldMousePos = Vector2.Zero;
        Vector2 cuepos = Vector2.Zero;
        /// <summary>
        /// Bounds that the aim end is pulled back inside: x from 73 to 951, y from 76 to 528.
        /// </summary>
        Rectangle tableRect = new Rectangle(73, 76, 878, 452);
        Vector2 endPos = Vector2.Zero;
        /// <summary>
        /// Vector from the contact point to the struck ball's centre; zero when no ball is hit.
        /// </summary>
        Vector2 collideBallV = Vector2.Zero;
        public int cueType = 0;//0.自动 1.手动 2.击打动画1 3.击打动画2

        MouseButtonRect mbr = new MouseButtonRect();

        ///<summary>球杆的x方向向量</summary>
        public Vector2 length = Vector2.Zero;


        /// <summary>
        /// Milliseconds spent in the current strike state; it is reset to zero when state 2 moves
        /// to 3 and when 3 moves to 4.
        /// </summary>
        float Atime = 0;

        public CueClass()
        {
            cueTex = Tex2DManager.GetTex2D("cue");
            aBallTex = Tex2DManager.GetTex2D("Aball");
            pointTex = Tex2DManager.GetTex2D("point");
            mbr.name = "cueRect";
            mbr.level = 0;
            mbr.rect = new Rectangle(61, 64, 900, 474);
        }

        public void Draw()
        {
            if (cueType <= 2)
            {
                Vector2 angleVect = Vector2.Zero;
                // Pull-back: up to 1000 ms the cue slides back along the aim linearly, reaching
                // 200 px at 1000 ms; for example, Atime 500 gives 100 px behind the ball.
                if (Atime > 0 && Atime <= 1500)
                {
                    angleVect = Vector2.Normalize(length) * Atime / 1000.0f * -200;
                }
                // From 1000 to 1100 ms the offset shrinks from 200 px to 0 (Atime 1050 gives 100
                // px) and overrides the first formula in that range. UpDate leaves state 2 once
                // Atime passes 1100.
                if (Atime > 1000)
                {
                    angleVect = Vector2.Normalize(length) * (1 - (Atime - 1000) / 100) * -200;
                }
                // Origin (0, 14.5) on the 586x29 cue image rotates it about the middle of its left
                // end, which is placed at cuepos.
                DrawHelper.AddDrawTex(cueTex, cuepos + angleVect, new Rectangle(0, 0, 586, 29), Color.White, cueAngle, new Vector2(0, 14.5f), 1.0f, SpriteEffects.None, 15);
            }
            if (cueType == 3)
            {
                DrawHelper.AddDrawTex(cueTex, cuepos, new Rectangle(0, 0, 586, 29), Color.White, cueAngle, new Vector2(0, 14.5f), 1.0f, SpriteEffects.None, 15);
            }
            if (cueType == 0)
            {
                DrawHelper.AddDrawTex(aBallTex, endPos - new Vector2(15, 15), Color.White, 12);
                Vector2 A2B = endPos - cuepos;
                Vector2 A2B2 = Vector2.Normalize(A2B);
                // Dots are drawn every 45 px and stop short of endPos. Adding 12 cancels the 12 px
                // pull-back that UpDate applied to cuepos, so the spacing is measured from the
                // ball centre.
                for (int i = 45; i < A2B.Length() - 12; i += 45)
                {
                    DrawHelper.AddDrawTex(pointTex, cuepos + A2B2 * i + A2B2 * 12 - new Vector2(15, 15), Color.White, 12);
                }

                // collideBallV is set only when a ball was hit, giving three dots along the
                // direction the struck ball will go.
                if (collideBallV.Length() > 0)
                {
                    A2B2 = Vector2.Normalize(collideBallV);
                    for (int i = 45; i <= 135; i += 45)
                    {
                        DrawHelper.AddDrawTex(pointTex, endPos + A2B2 * i + A2B2 * 23 - new Vector2(15, 15), Color.White, 12);
                    }
                }


            }
        }

        public void UpDate(GameTime gameTime, ballClass whiteBall, List<ballClass> BallList, List<PropBall> propBallList)
        {
            if (cueType == 0 || cueType == 1)
            {
                Input.AddMouseButtonRect(mbr);
                // The strike animation starts only when the rectangle that Input reports under the
                // mouse has this rectangle's name.
                if (Input.LeftButtonJustPressed() && Input.GetMouseInButtonRect().name == mbr.name)
                {
                    cueType = 2;
                }

                // With an unmoved mouse nothing is recomputed and the aim keeps its last values;
                // the click check above still runs first.
                if (Input.GetMousePosV2() == oldMousePos)
                {
                    return;
                }
                else
                {
                    oldMousePos = Input.GetMousePosV2();
                }

                endPos = oldMousePos;
                cuepos = whiteBall.pos;
                length = endPos - cuepos;

                // A mouse exactly on the ball centre would leave a zero vector, which
                // Vector2.Normalize turns into NaN, so the aim defaults to one pixel straight
                // down.
                if (length.Length() == 0)
                {
                    length = new Vector2(0, 1);
                    endPos = length + cuepos;
                }

                if (cueType == 0)//自动状态 轰杆
                {
                    float minDis = 10000;
                    collideBallV = Vector2.Zero;
                    //找瞄准线上离白球最近的球
                    foreach (ballClass b in BallList)
                    {
                        if (b == whiteBall || !b.islive)
                        {
                            continue;
                        }
                        Vector2 WtoB = b.pos - whiteBall.pos;

                        // Balls no closer than the current best are skipped, so after the loop the
                        // hit is the nearest ball on the line.
                        if (WtoB.Length() > minDis)
                        {
                            continue;
                        }
                        float angle = Vector2Helper.GetAngleBetweenVectors(WtoB, length);
                        if (angle < 0)
                            angle += MathHelper.TwoPi;

                        // After negative angles are wrapped into 0..2π, balls more than a quarter
                        // turn away from the aim, behind the white ball, are skipped.
                        if (angle > MathHelper.PiOver2 && angle < MathHelper.Pi + MathHelper.PiOver2)
                        {
                            continue;
                        }

                        // A ball whose centre lies within 23 px of the aim line counts as hit. A1
                        // is the point on the aim at the same distance as the ball, and the helper
                        // writes the new endPos from the line through cuepos and A1, the ball
                        // centre and 23.
                        if (Vector2Helper.DistanceToLine(b.pos, whiteBall.pos, endPos) <= 23)
                        {
                            Vector2 A1 = Vector2.Normalize(length) * WtoB.Length() + cuepos;
                            Vector2Helper.GetPosInLineWithInPosAndInDistance(cuepos, A1, b.pos, 23, out endPos);

                            length = endPos - cuepos;
                            minDis = WtoB.Length();
                            collideBallV = b.pos - endPos;
                        }
                    }

                    //找瞄准线上离白球最近的道具
                    float minPDis = 10000;
                    // Starts at 10000 px, so when no prop is hit the check below changes nothing
                    // unless the aim itself is longer than that.
                    Vector2 longLength = new Vector2(10000, 0);
                    Vector2 tempEndPos = Vector2.Zero;
                    foreach (PropBall pb in propBallList)
                    {
                        Vector2 WtoPB = pb.Pos - whiteBall.pos;
                        if (WtoPB.Length() > minPDis)
                        {
                            continue;
                        }
                        float angle = Vector2Helper.GetAngleBetweenVectors(WtoPB, length);
                        if (angle < 0)
                            angle += MathHelper.TwoPi;

                        if (angle > MathHelper.PiOver2 && angle < MathHelper.Pi + MathHelper.PiOver2)
                        {
                            continue;
                        }

                        // A prop counts as hit when the line passes within the sum of its range
                        // and the white ball's range; that sum is truncated to int for the helper.
                        if (Vector2Helper.DistanceToLine(pb.Pos, whiteBall.pos, endPos) <= pb.Range + whiteBall.range)
                        {
                            Vector2 A1 = Vector2.Normalize(length) * WtoPB.Length() + cuepos;
                            Vector2Helper.GetPosInLineWithInPosAndInDistance(cuepos, A1, pb.Pos, (int)(pb.Range + whiteBall.range), out tempEndPos);

                            longLength = tempEndPos - cuepos;
                            minPDis = WtoPB.Length();
                        }
                    }

                    // A prop nearer than the ball contact replaces it, and collideBallV is cleared
                    // so no direction dots are drawn for a ball the shot will not reach.
                    if (longLength.Length() < length.Length())
                    {
                        length = longLength;
                        collideBallV = Vector2.Zero;
                        endPos = tempEndPos;
                    }

                    //检测碰撞出界
                    int dealCueCount = 0;
                    while ((int)endPos.X > tableRect.X + tableRect.Width || (int)endPos.X < tableRect.X || (int)endPos.Y < tableRect.Y
                        || (int)endPos.Y > tableRect.Y + tableRect.Height)
                    {
                        dealCueCount++;
                        if (dealCueCount > 4)
                        {
                            break;
                        }
                        if (endPos.Y < tableRect.Y)
                        {
                            if (length.Y >= 0)
                                length.Y = -1.0f;
                            // Scales length so its Y reaches the cushion exactly; the sign is
                            // forced first so the division cannot be zero or flip direction.
                            length = (length.Y - (endPos.Y - tableRect.Y)) / length.Y * length;
                            endPos = length + cuepos;
                            continue;
                        }
                        if (endPos.Y > tableRect.Y + tableRect.Height)
                        {
                            if (length.Y <= 0)
                                length.Y = 1.0f;
                            // Bottom edge at 528, for example: cuepos.Y 400 and length.Y 200 give
                            // endPos.Y 600, factor (200 - 72) / 200 = 0.64, so length.Y becomes
                            // 128 and endPos.Y lands on 528.
                            length = (length.Y - (endPos.Y - tableRect.Y - tableRect.Height)) / length.Y * length;
                            endPos = length + cuepos;
                            continue;
                        }
                        if (endPos.X < tableRect.X)
                        {
                            if (length.X >= 0)
                                length.X = -1.0f;
                            length = (length.X - (endPos.X - tableRect.X)) / length.X * length;
                            endPos = length + cuepos;
                            continue;
                        }
                        if (endPos.X > tableRect.X + tableRect.Width)
                        {
                            if (length.X <= 0)
                                length.X = 1.0f;
                            length = (length.X - (endPos.X - tableRect.X - tableRect.Width)) / length.X * length;
                            endPos = length + cuepos;
                            continue;
                        }
                    }
                }

                // cueAngle is measured from the leftward axis and becomes 2π minus the helper's
                // angle when the aim points down the screen. cuepos then moves 12 px from the ball
                // centre against the aim, where the cue's left end is drawn.
                cueAngle = Vector2Helper.GetAngleBetweenVectors(length, new Vector2(-1, 0));
                if (length.Y > 0)
                    cueAngle = MathHelper.TwoPi - cueAngle;
                cuepos += Vector2.Normalize(length) * -12;
            }
            else if (cueType == 2)
            {
                // Accumulates frame time; once it passes 1100 ms the pull-back and return are
                // over, and state 3 starts from zero.
                Atime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (Atime > 1100)
                {
                    cueType = 3;
                    Atime = 0;
                }
            }
            else if (cueType == 3)
            {
                Atime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (Atime > 500)
                {
                    // Setting oldMousePos to (-1, -1) makes the next aiming update see a changed
                    // mouse and recompute, even if the mouse has not moved.
                    cueType = 4;
                    Atime = 0;
                    oldMousePos = new Vector2(-1, -1);
                }
            }

        }
    }
}
