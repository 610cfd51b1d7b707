/*
 * Offers static 2D vector math: the angle between vectors, point-to-line distance, rotation about
 * a point or an axis, splitting a vector into a part along a direction plus the remainder, and a
 * halving search for a point on a segment at a given distance. FenJieAVector2WithVector2 builds on
 * GetAngleBetweenVectors and DistanceToLine. No state is shared. When given a degenerate input,
 * RotationVector2FromAngle and FenJieAVector2WithVector2 return zero vectors or the input rather
 * than throwing.
 */
using System;
using Microsoft.Xna.Framework;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    ///     二维向量相关计算辅助类
    /// </summary>
    class Vector2Helper
    {
        /// <summary>
        ///     获取两个向量间的夹角
        /// </summary>
        /// <param name="vec1">向量1</param>
        /// <param name="vec2">向量2</param>
        /// <returns>夹角（弧度）</returns>
        public static float GetAngleBetweenVectors(Vector2 vec1, Vector2 vec2)
        {
            Vector2 v1 = Vector2.Normalize(vec1);
            Vector2 v2 = Vector2.Normalize(vec2);
            // Clamping keeps a dot product that rounding has pushed just past ±1 inside Acos's
            // domain. The result lies in [0, π] and carries no sign.
            return (float)Math.Acos(MathHelper.Clamp(Vector2.Dot(v1, v2), -1f, 1f));
        }

        /// <summary>
        ///     获取一个点到一条直线的距离
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="linePos1">直线上一点</param>
        /// <param name="linePos2">直线上另一点</param>
        /// <returns>距离</returns>
        public static float DistanceToLine(Vector2 point, Vector2 linePos1, Vector2 linePos2)
        {
            // Lifting to 3D lets the cross product's length give the parallelogram area, and
            // dividing by the base gives the height. For line (0,0)-(2,0) and point (1,3), the
            // cross length is 6 and 6/2 = 3.
            Vector3 linev3 = new Vector3(linePos2.X, linePos2.Y, 0) - new Vector3(linePos1.X, linePos1.Y, 0);
            Vector3 v1 = new Vector3(linePos1.X, linePos1.Y, 0) - new Vector3(point.X, point.Y, 0);
            return Vector3.Cross(linev3, v1).Length() / linev3.Length();
        }

        /// <summary>
        ///     获取向量绕一个点旋转angle角度后的向量
        /// </summary>
        /// <param name="inVector2">初始旋转向量</param>
        /// <param name="posVector2">旋转中心点</param>
        /// <param name="angle">旋转角</param>
        /// <returns>旋转后的向量</returns>
        /// <remarks>
        ///     默认旋转方向为顺时针
        /// </remarks>
        public static Vector2 RotationVector2FromAngle(Vector2 inVector2, Vector2 posVector2, float angle)
        {
            Vector2 outVector2;
            Vector2 v = Vector2.Normalize(inVector2); //用于计算长度
            // Goes on only if normalizing gave a near-unit vector, otherwise returns Zero.
            if (v.Length() > 1.1f || v.Length() < 0.9f)
            {
                return Vector2.Zero;
            }

            // Offsets from the centre, applies the 2D rotation, and shifts back. With input (1,0),
            // centre (0,0) and angle π/2, this gives (0,1).
            outVector2.X = (inVector2.X - posVector2.X) * (float)Math.Cos(angle) -
                           (inVector2.Y - posVector2.Y) * (float)Math.Sin(angle) + posVector2.X;
            outVector2.Y = (inVector2.Y - posVector2.Y) * (float)Math.Cos(angle) +
                           (inVector2.X - posVector2.X) * (float)Math.Sin(angle) + posVector2.Y;
            return outVector2;
        }

        public static Vector2 RotationVector2WithVector2FromAngle(Vector2 inVector2, Vector2 zhouVector2, float angle)
        {
            Vector3 v31 = new Vector3(inVector2.X, inVector2.Y, 0);
            Vector3 v32 = new Vector3(zhouVector2.X, zhouVector2.Y, 0);
            // The axis lies in the XY plane, so the rotation can tilt the vector out of it, and
            // the returned X,Y is only its projection. Rotating (0,1) about axis (1,0) by π/2
            // moves it onto the Z axis, so the result is (0,0).
            Matrix matrix = Matrix.CreateFromAxisAngle(Vector3.Normalize(v32), angle);
            Vector3 r = Vector3.Transform(v31, matrix);
            return new Vector2(r.X, r.Y);
        }

        /// <summary>
        ///     将一个向量分解至两个方向，一个向量和给定方向相等，一个垂直的向量
        /// </summary>
        /// <param name="inVector2">输入的向量</param>
        /// <param name="fangxiang1">给定的方向</param>
        /// <param name="outFenliang1">和给定方向向量相同的分量</param>
        /// <param name="outFenliang2">与给定方向垂直的方向</param>
        public static void FenJieAVector2WithVector2(Vector2 inVector2, Vector2 fangxiang1, out Vector2 outFenliang1, out Vector2 outFenliang2)
        {
            Vector2 v = Vector2.Normalize(inVector2); //用于计算长度
            Vector2 fang1 = Vector2.Normalize(fangxiang1);
            //垂直分量的值
            float result;
            if (v.Length() > 1.1f || v.Length() < 0.9f || fang1.Length() > 1.1f || fang1.Length() < 0.9f)
            {
                //如果为零向量或非单位矢量
                //分量直接给值
                outFenliang1 = Vector2.Zero;
                outFenliang2 = inVector2;
                return;
            }
            //求出向量夹角
            float angle = GetAngleBetweenVectors(v, fang1);
            // Within 0.15 rad of a right angle, the input is treated as having no part along the
            // direction.
            if (angle >= MathHelper.PiOver2 - 0.15)
            {
                //如果向量夹角太大
                //分量直接给值
                outFenliang1 = Vector2.Zero;
                outFenliang2 = inVector2;
                return;
            }
            //求出垂直距离
            float distance = DistanceToLine(inVector2, Vector2.Zero, fangxiang1);

            // Uses Pythagoras. The distance to the line through the origin is the perpendicular
            // part, so sqrt(|in|² − d²) is the parallel length. For in (3,4) and direction (1,0):
            // d = 4 and sqrt(25 − 16) = 3, which gives (3,0) and a remainder of (0,4).
            result = (float)(Math.Pow(inVector2.Length(), 2) - Math.Pow(distance, 2));
            if (result > 0)
            {
                outFenliang1 = (float)Math.Sqrt(result) * fang1;
            }
            else
            {
                outFenliang1 = Vector2.Zero;
            }
            // The remainder makes the two outputs sum exactly to the input.
            outFenliang2 = inVector2 - outFenliang1;
        }

        /// <summary>
        ///     获取直线上距离给定点指定长度的点
        /// </summary>
        /// <param name="startPos">直线初始点</param>
        /// <param name="endPos">直线终点</param>
        /// <param name="inPos">给定点</param>
        /// <param name="distance">长度值</param>
        /// <param name="outPos">输出点</param>
        /// <returns>outPos与inPos的距离</returns>
        public static int GetPosInLineWithInPosAndInDistance(Vector2 startPos, Vector2 endPos, Vector2 inPos, int distance, out Vector2 outPos)
        {
            Vector2 v = startPos - endPos;
            int start;
            int end;
            Vector2 vtemp;
            Vector2 vs;
            Vector2 ve;
            // Base case: once the segment is shorter than 1, picks the endpoint whose truncated
            // distance to inPos is nearer the target.
            if (v.Length() < 1)
            {
                vs = startPos - inPos;
                start = (int)vs.Length();
                ve = endPos - inPos;
                end = (int)ve.Length();
                if (Math.Abs(start - distance) <= Math.Abs(end - distance))
                {
                    outPos = startPos;
                    return start;
                }

                outPos = endPos;
                return end;
            }

            vtemp = startPos - inPos;
            start = (int)vtemp.Length();
            end = (int)(endPos - inPos).Length();
            // An exact integer match at either end returns straight away.
            if (start == distance)
            {
                outPos = startPos;
                return distance;
            }
            if (end == distance)
            {
                outPos = endPos;
                return distance;
            }

            // v points from end to start, so this is the segment's midpoint.
            Vector2 midPos = endPos + v / 2;

            // Keeps the half on the side of the endpoint whose distance is closer to the target.
            // Each call halves the length, so a segment of length 100 reaches the base case after
            // 7 halvings (about 0.78).
            if (Math.Abs(start - distance) <= Math.Abs(end - distance))
            {
                //如果开始点离给定点的距离差的绝对值小
                return GetPosInLineWithInPosAndInDistance(startPos, midPos, inPos, distance, out outPos);
            }
            else
            {
                //如果结束点离给定点的距离差的绝对值小
                return GetPosInLineWithInPosAndInDistance(midPos, endPos, inPos, distance, out outPos);
            }
        }
    }
}
