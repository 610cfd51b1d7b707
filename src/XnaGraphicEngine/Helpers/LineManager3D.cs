/*
 * Collects colored 3D line segments each frame and draws them as one line list with a
 * caller-supplied effect. AddLine writes into slots that persist between frames and flags a
 * rebuild only when a line differs from the one last frame in the same slot, so an unchanging set
 * of lines is converted to vertices once. Render rebuilds the vertex array when needed, draws it
 * with every pass of the "LineRendering3D" technique, and then resets the line count. Lines must
 * therefore be added again before every Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    class LineManager3D
    {
        /// <summary>
        /// Per-frame cap. AddLine ignores any line past it, and the vertex array holds two vertices
        /// for each line.
        /// </summary>
        protected const int MaxNumOfLines = 4096;
        private struct Line
        {
            public Vector3 startPoint, endPoint;
            public Color startColor, endColor;

            public Line(Vector3 setStartPoint, Color setStartColor, Vector3 setEndPoint, Color setEndColor)
            {
                startPoint = setStartPoint;
                startColor = setStartColor;
                endPoint = setEndPoint;
                endColor = setEndColor;
            }
            /// <summary>
            /// Exact component-wise equality. AddLine uses it to detect a changed slot, so any
            /// movement or color change triggers a rebuild.
            /// </summary>
            public static bool operator ==(Line a, Line b)
            {
                return (a.startPoint == b.startPoint) && (a.endPoint == b.endPoint)
                && (a.startColor == b.startColor) && (a.endColor == b.endColor);
            }
            public static bool operator !=(Line a, Line b)
            {
                return (a.startPoint != b.startPoint) || (a.endPoint != b.endPoint)
                || (a.startColor != b.startColor) || (a.endColor != b.endColor);
            }
            /// <summary>
            /// A boxed Line matches only when its runtime type is Line; it is then compared field
            /// by field.
            /// </summary>
            public override bool Equals(object a)
            {
                if (a.GetType() == typeof(Line))
                    return ((Line)a == this);
                else
                    return false;
            }
            public override int GetHashCode()
            {
                return 0;
            }
        }

        /// <summary>
        /// Slots reused across frames. The list grows up to MaxNumOfLines and is never shortened.
        /// </summary>
        private List<Line> lines = new List<Line>();
        private VertexPositionColor[] lineVertices = new VertexPositionColor[MaxNumOfLines * 2];
        /// <summary>
        /// Number of lines added since the last Render; Render sets it back to 0 at the end.
        /// </summary>
        private int numOfLines;
        private bool buildVertexBuffer;
        /// <summary>
        /// Number of lines currently built into lineVertices. It differs from numOfLines when this
        /// frame added a different count than was last built.
        /// </summary>
        private int numOfPrimitives;

        private VertexDeclaration decl;
        private GraphicsDevice device;

        protected Effect effect;
        protected EffectParameter worldViewProj;

        /// <summary>
        /// A null effect is accepted, but then worldViewProj stays null and Render only logs a
        /// message and clears the lines. Update dereferences the effect, so it needs a non-null
        /// one.
        /// </summary>
        public LineManager3D(GraphicsDevice inDevice, Effect inEffect)
        {
            device = inDevice;
            decl = VertexPositionColor.VertexDeclaration;
            effect = inEffect;
            if (effect != null)
                GetParameters();
        }

        /// <summary>
        /// Updates any effect-specific elements of the line manager.
        /// </summary>
        public void Update()
        {
            effect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>
        /// Virtual so a subclass can fetch other parameters. The lookup yields null if the effect
        /// has no "worldViewProj", and SetParameters then skips setting it.
        /// </summary>
        protected virtual void GetParameters()
        {
            worldViewProj = effect.Parameters["worldViewProj"];
        }

        public virtual void SetParameters(Matrix inMatrix)
        {
            if (worldViewProj != null)
                worldViewProj.SetValue(inMatrix);
        }

        public void AddLine(Vector3 startPoint, Color startColor, Vector3 endPoint, Color endColor)
        {
            // Lines beyond the cap are dropped without notice, and numOfLines stays at the cap.
            if (numOfLines >= MaxNumOfLines)
                return;

            Line newLine = new Line(startPoint, startColor, endPoint, endColor);
            // Reuse path: the slot at numOfLines holds last frame's line at this position.
            // Overwriting it only when it differs keeps buildVertexBuffer false for an unchanged
            // scene.
            if (lines.Count > numOfLines)
            {
                if (lines[numOfLines] != newLine)
                {
                    lines[numOfLines] = newLine;
                    buildVertexBuffer = true;
                }
            }
            else
            {
                lines.Add(newLine);
                buildVertexBuffer = true;
            }
            numOfLines++;
        }

        public void AddLine(Vector3 startPoint, Vector3 endPoint, Color color)
        {
            AddLine(startPoint, color, endPoint, color);
        }

        protected void UpdateVertexBuffer()
        {
            // When there is nothing to draw, or fewer stored lines than counted, it reports zero
            // primitives so Render skips drawing.
            if (numOfLines == 0 || lines.Count < numOfLines)
            {
                numOfPrimitives = 0;
                return;
            }

            for (int i = 0; i < numOfLines; i++)
            {
                Line currentLine = lines[i];
                lineVertices[i * 2] = new VertexPositionColor(currentLine.startPoint, currentLine.startColor);
                lineVertices[i * 2 + 1] = new VertexPositionColor(currentLine.endPoint, currentLine.endColor);
            }

            numOfPrimitives = numOfLines;
            buildVertexBuffer = false;
        }

        public void Render(Matrix inMatrix)
        {
            // The count check catches frames where every added line matched its slot but a
            // different number was added. With 5 lines last frame and the same first 3 this frame,
            // buildVertexBuffer stays false, yet 3 != 5 forces a rebuild.
            if (buildVertexBuffer || numOfPrimitives != numOfLines)
                UpdateVertexBuffer();

            if (numOfPrimitives > 0)
            {
                try
                {
                    device.BlendState = BlendState.NonPremultiplied;
                    device.DepthStencilState = DepthStencilState.Default;

                    if (effect == null)
                    {
                        Log.Write("LineManager3D.Render失败. numOfPrimitives=" + numOfPrimitives + ", numOfLines=" + numOfLines
                            + ". Error: effect == null");
                        // The count is cleared before the early return, so this frame's lines are
                        // discarded as on a normal Render.
                        numOfLines = 0;
                        return;
                    }
                    SetParameters(inMatrix);

                    effect.CurrentTechnique = effect.Techniques["LineRendering3D"];
                    // Every pass of the technique draws the same vertices once, with
                    // numOfPrimitives lines read from index 0.
                    for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                    {
                        EffectPass pass = effect.CurrentTechnique.Passes[i];
                        pass.Apply();
                        device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, lineVertices, 0, numOfPrimitives, decl);
                    }
                }
                catch (Exception exception)
                {
                    // Drawing errors are logged and not rethrown, so the count is still cleared
                    // below and the next frame starts empty.
                    Log.Write("LineManager3D.Render failed. numOfPrimitives=" + numOfPrimitives + ", numOfLines=" + numOfLines
                        + ". Error: " + exception.ToString());
                }
            }

            // Only the count is cleared; the list slots stay so the next frame's AddLine calls can
            // be compared against them.
            numOfLines = 0;
        }
    }
}
