/*
 * Static Vector3 helpers for the angle between vectors, point-to-line distance and signed
 * point-to-plane distance.
 */
using System;
using Microsoft.Xna.Framework;

namespace XnaGraphicEngine.Helpers
{
    class Vector3Helper
    {
        /// <summary>
        /// Returns radians. The dot product is the cosine only when both vectors have unit length.
        /// </summary>
        public static float GetAngleBetweenVectors(Vector3 vec1, Vector3 vec2)
        {
            return (float)Math.Acos(Vector3.Dot(vec1, vec2));
        }

        public static float DistanceToLine(Vector3 point, Vector3 linePos1, Vector3 linePos2)
        {
            Vector3 v1 = linePos2 - linePos1;
            Vector3 v2 = linePos1 - point;
            return Vector3.Cross(v1, v2).Length() / v1.Length();
        }

        /// <summary>
        /// Positive when the point lies on the side opposite the normal, since v points from the
        /// point toward the plane. The result is a true distance only for a unit-length normal.
        /// </summary>
        public static float SignedDistanceToPlane(Vector3 point, Vector3 planePosition, Vector3 planeNormal)
        {
            Vector3 v = planePosition - point;
            return Vector3.Dot(planeNormal, v);
        }
    }
}
