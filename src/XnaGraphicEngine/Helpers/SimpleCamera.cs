/*
 * Keeps a camera's position, look-at point, direction, up and right vectors together with its view
 * and projection matrices, so callers read ready-made matrices instead of building them. Each
 * property setter and each move or rotate method that changes the pose re-derives the dependent
 * vectors, then rebuilds the view matrix with Matrix.CreateLookAt. The four lens setters rebuild
 * the projection matrix with Matrix.CreatePerspectiveFieldOfView. The direction is stored
 * unnormalized as look-at minus position, so its length is the distance to the look-at point.
 * Right and up are kept perpendicular to it by two cross products, and because all members share
 * these fields, a change through one property shows in the others at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 摄影机类
    /// 
    /// 主要是角度的计算和世界坐标转换为屏幕坐标
    /// </summary>
    class SimpleCamera
    {
        /// <summary>
        /// Set by the constructors and SetSameTo, and rebuilt from position, look-at and up by each
        /// pose setter and each move and rotate method; read-only from outside.
        /// </summary>
        private Matrix cameraViewMatrix;
        public Matrix CameraViewMatrix
        {
            get
            {
                return cameraViewMatrix;
            }
        }
        /// <summary>
        /// Set only by the constructors, SetSameTo and the four lens setters, so moving or rotating
        /// the camera leaves it as it is.
        /// </summary>
        private Matrix cameraProjectionMatrix;
        public Matrix CameraProjectionMatrix
        {
            get
            {
                return cameraProjectionMatrix;
            }
        }

        private Vector3 cameraPos;
        public Vector3 CameraPos
        {
            get
            {
                return cameraPos;
            }
            set
            {
                cameraPos = value;
                // The direction is kept, so the look-at point moves with the position and the
                // camera slides without turning.
                cameraLookAtPos = cameraDir + cameraPos;
                cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                     cameraLookAtPos, cameraUp);
            }
        }
        private Vector3 cameraLookAtPos;
        public Vector3 CameraLookAtPos
        {
            get
            {
                return cameraLookAtPos;
            }
            set
            {
                cameraLookAtPos = value;
                // Position stays and the view turns toward the new point, then right and up are
                // re-derived so both stay perpendicular to the new direction. A look-at point
                // equal to the position, or a direction parallel to the current up, gives a zero
                // cross product that cannot be normalized.
                cameraDir = cameraLookAtPos - cameraPos;
                cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
                cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
                cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                    cameraLookAtPos, cameraUp);
            }
        }
        private Vector3 cameraUp;
        public Vector3 CameraUp
        {
            get
            {
                return cameraUp;
            }
            set
            {
                // The assigned up acts as a hint: after the two cross products only its part
                // perpendicular to the direction remains, e.g. assigning (0,1,1) while looking
                // along (0,0,10) stores (0,1,0).
                cameraUp = Vector3.Normalize(value);
                cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
                cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
                cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                    cameraLookAtPos, cameraUp);
            }
        }
        private Vector3 cameraDir;
        public Vector3 CameraDir
        {
            get
            {
                return cameraDir;
            }
            set
            {
                // Right and up are re-derived before the look-at point is placed at position plus
                // direction, so the assigned vector's length becomes the look-at distance while
                // the position stays.
                cameraDir = value;
                cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
                cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
                cameraLookAtPos = cameraDir + cameraPos;
                cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                    cameraLookAtPos, cameraUp);
            }
        }
        private Vector3 cameraRight;
        public Vector3 CameraRight
        {
            get
            {
                return cameraRight;
            }
            set
            {
                cameraRight = value;
                // Up is taken from the assigned right and the current direction without
                // normalizing, so its length follows theirs; direction and look-at are left
                // unchanged, and MoveAlongUp normalizes up before using it.
                cameraUp = Vector3.Cross(cameraRight, cameraDir);
                cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                    cameraLookAtPos, cameraUp);
            }
        }

        private float cameraWideAngle;
        public float CameraWideAngle
        {
            get
            {
                return cameraWideAngle;
            }
            set
            {
                // Each lens setter rebuilds the projection from all four fields, so values take
                // effect one at a time: XNA rejects a field of view outside (0, π) or clip
                // distances unless 0 < near < far, meaning that with far at 10000, setting near to
                // 20000 fails unless far is raised first.
                cameraWideAngle = value;
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                cameraWideAngle, cameraProjection, cameraNearClip, cameraFarClip);
            }
        }
        /// <summary>
        /// Passed as the aspect ratio argument, width divided by height.
        /// </summary>
        private float cameraProjection;
        public float CameraProjection
        {
            get
            {
                return cameraProjection;
            }
            set
            {
                cameraProjection = value;
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                cameraWideAngle, cameraProjection, cameraNearClip, cameraFarClip);
            }
        }
        private float cameraNearClip;
        public float CameraNearClip
        {
            get
            {
                return cameraNearClip;
            }
            set
            {
                cameraNearClip = value;
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                cameraWideAngle, cameraProjection, cameraNearClip, cameraFarClip);
            }
        }
        private float cameraFarClip;
        public float CameraFarClip
        {
            get
            {
                return cameraFarClip;
            }
            set
            {
                cameraFarClip = value;
                cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                cameraWideAngle, cameraProjection, cameraNearClip, cameraFarClip);
            }
        }

        //初始化为默认值
        public SimpleCamera()
        {
            cameraPos = new Vector3(0, 10, -10);
            cameraLookAtPos = new Vector3(0, 10, 0);
            cameraUp = new Vector3(0, 1, 0);
            // With these defaults: direction (0,0,10), right = normalize((0,0,10)×(0,1,0)) =
            // (-1,0,0), and up = normalize(right×direction) = (0,1,0), so the starting up survives
            // unchanged.
            cameraDir = cameraLookAtPos - cameraPos;
            cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
            cameraWideAngle = MathHelper.PiOver4;
            // The cast makes the division floating point; 16 / 9 in integers would give 1.
            cameraProjection = (float)16 / 9;
            cameraNearClip = 1;
            cameraFarClip = 10000;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(cameraWideAngle,
                cameraProjection, cameraNearClip, cameraFarClip);
        }
        //设置初始摄影机位置和观察点
        public SimpleCamera(Vector3 inPos, Vector3 inLookAtPos)
        {
            // Only position and target come from the caller; up starts as world Y and lens values
            // match the parameterless constructor, so inLookAtPos must differ from inPos and not
            // lie straight above or below it.
            cameraPos = inPos;
            cameraLookAtPos = inLookAtPos;
            cameraUp = new Vector3(0, 1, 0);
            cameraDir = cameraLookAtPos - cameraPos;
            cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
            cameraWideAngle = MathHelper.PiOver4;
            cameraProjection = (float)16 / 9;
            cameraNearClip = 1;
            cameraFarClip = 10000;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(cameraWideAngle,
                cameraProjection, cameraNearClip, cameraFarClip);
        }
        //初始化所有参数
        public SimpleCamera(float inWideAngle,float inProjection,float inNearClip,float inFarClip)
        {
            cameraPos = new Vector3(0, 10, -10);
            cameraLookAtPos = new Vector3(0, 10, 0);
            cameraUp = new Vector3(0, 1, 0);
            cameraDir = cameraLookAtPos - cameraPos;
            cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
            // The field of view is in radians, like the default MathHelper.PiOver4; the pose is
            // the same as in the parameterless constructor.
            cameraWideAngle=inWideAngle;
            cameraProjection = inProjection;
            cameraNearClip = inNearClip;
            cameraFarClip = inFarClip;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(cameraWideAngle,
                cameraProjection, cameraNearClip, cameraFarClip);
        }
        //克隆属性
        public void SetSameTo(SimpleCamera op1)
        {
            // Fields are copied directly rather than through the setters, so nothing is re-derived
            // and both matrices are taken as they are; Vector3 and Matrix are structs, so the two
            // cameras share no state afterwards.
            cameraPos = op1.CameraPos;
            cameraLookAtPos = op1.CameraLookAtPos;
            cameraUp = op1.CameraUp;
            cameraDir = op1.CameraDir;
            cameraRight = op1.CameraRight;
            cameraWideAngle = op1.CameraWideAngle;
            cameraProjection = op1.CameraProjection;
            cameraNearClip = op1.CameraNearClip;
            cameraFarClip = op1.CameraFarClip;
            cameraViewMatrix = op1.CameraViewMatrix;
            cameraProjectionMatrix = op1.CameraProjectionMatrix;
        }

        //摄影机移动
        public void Move(Vector3 length)
        {
            // Shifting position and look-at by the same amount keeps direction, up and right, so
            // only the view matrix needs rebuilding.
            cameraPos += length;
            cameraLookAtPos += length;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }
        //沿摄影机方向移动
        public void MoveAlongDir(float length)
        {
            // The direction is normalized first, so length is a world distance whatever the stored
            // direction's length: with direction (0,0,10), MoveAlongDir(2) shifts both points by
            // (0,0,2). A negative length moves backward.
            cameraPos += Vector3.Normalize(cameraDir) * length;
            cameraLookAtPos += Vector3.Normalize(cameraDir) * length;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }
        //沿摄影机上方向移动
        public void MoveAlongUp(float length)
        {
            // As in MoveAlongDir, the axis is normalized so length is a world distance.
            cameraPos += Vector3.Normalize(cameraUp) * length;
            cameraLookAtPos += Vector3.Normalize(cameraUp) * length;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }
        //沿摄影机右方向移动
        public void MoveAlongRight(float length)
        {
            cameraPos += Vector3.Normalize(cameraRight) * length;
            cameraLookAtPos += Vector3.Normalize(cameraRight) * length;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }

        //摄影机观察方向旋转
        public void RotateWithUp(float angle)
        {
            // Yaw: the direction turns about up by angle radians; up needs no update because
            // turning about it keeps it perpendicular, and right is re-derived from the turned
            // direction.
            Matrix rotateMat = Matrix.CreateFromAxisAngle(Vector3.Normalize(cameraUp), angle);
            cameraDir = Vector3.Transform(cameraDir, rotateMat);
            cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
            cameraLookAtPos = cameraDir + cameraPos;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }//沿着摄影机右旋转
        public void RotateWithRight(float angle)
        {
            // Pitch: the direction turns about right, right stays fixed, and up is rebuilt from
            // right and the new direction so all three stay mutually perpendicular.
            Matrix rotateMat = Matrix.CreateFromAxisAngle(Vector3.Normalize(cameraRight), angle);
            cameraDir = Vector3.Transform(cameraDir, rotateMat);
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, cameraDir));
            cameraLookAtPos = cameraDir + cameraPos;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }//沿摄影机方向旋转
        public void RotateWithDir(float angle)
        {
            // Roll: the look-at point and direction are unchanged, only up and right turn.
            Matrix rotateMat = Matrix.CreateFromAxisAngle(Vector3.Normalize(cameraDir), angle);
            cameraUp = Vector3.Normalize(Vector3.Transform(cameraUp, rotateMat));
            // The direction is unchanged, so right only needs re-deriving from the turned up.
            cameraRight = Vector3.Normalize(Vector3.Cross(cameraDir, cameraUp));
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }
        
        //自定义摄影机旋转
        public void RotateWithAnyAxis(Vector3 axis, float angle)
        {
            // Direction and up turn by the same matrix and so stay perpendicular; right is
            // recomputed from both, and the look-at point follows the turned direction at the same
            // distance.
            Matrix rotateMat = Matrix.CreateFromAxisAngle(axis, angle);
            cameraDir = Vector3.Transform(cameraDir, rotateMat);
            cameraUp = Vector3.Normalize(Vector3.Transform(cameraUp, rotateMat));
            cameraRight = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(cameraDir), cameraUp));
            cameraLookAtPos = cameraDir + cameraPos;
            cameraViewMatrix = Matrix.CreateLookAt(cameraPos,
                cameraLookAtPos, cameraUp);
        }
    }
}
