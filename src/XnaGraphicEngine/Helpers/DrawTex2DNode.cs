/*
 * Holds one deferred SpriteBatch call. The public fields carry every argument any supported
 * overload needs, and drawType picks which overload Draw replays: 1 to 7 draw a texture and 8
 * draws text, while any other value draws nothing. The second Draw overload treats positions as
 * world coordinates. It skips texture types whose box misses the camera rectangle Cam, and
 * subtracts Cam's top-left so the result lands in screen space.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    public class DrawTex2DNode
    {
        public int drawType;
        public int drawLevel;

        public Texture2D tex;
        public Vector2 destPos = Vector2.Zero;
        public Rectangle destRect = new Rectangle();
        /// <summary>
        /// Null means the whole texture for the overloads that take a source rectangle.
        /// </summary>
        public Rectangle? sourRect = null;
        public float angle;
        public Vector2 rotationMid = Vector2.Zero;
        public float scale = 1f;
        /// <summary>
        /// Per-axis scale used only by type 7; type 6 uses the uniform scale field instead.
        /// </summary>
        public Vector2 v2Scale=Vector2.One;
        public SpriteEffects eff;
        public Color color = Color.White;

        public SpriteFont font;
        public String text;

        /// <summary>
        /// Neighbour links for chaining nodes; neither Draw overload follows them.
        /// </summary>
        public DrawTex2DNode next;
        public DrawTex2DNode front;

        public DrawTex2DNode()
        {

        }

        /// <summary>
        /// Replays the stored call in whatever coordinates the fields already hold. Types 5 to 7
        /// pass layer depth 0, and type 5 stretches to destRect rather than taking a scale factor.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            switch (drawType)
            {
                case 1:
                    spriteBatch.Draw(tex, destPos, color);
                    break;
                case 2:
                    spriteBatch.Draw(tex, destRect, color);
                    break;
                case 3:
                    spriteBatch.Draw(tex, destPos, sourRect, color);
                    break;
                case 4:
                    spriteBatch.Draw(tex, destRect, sourRect, color);
                    break;
                case 5:
                    spriteBatch.Draw(tex, destRect, sourRect, color,
                        angle, rotationMid, eff, 0);
                    break;
                case 6:
                    spriteBatch.Draw(tex, destPos, sourRect, color,
                    angle, rotationMid, scale, eff, 0);
                    break;
                case 7:
                    spriteBatch.Draw(tex, destPos, sourRect, color,
                   angle, rotationMid, v2Scale, eff, 0);
                    break;
                case 8:
                    spriteBatch.DrawString(font, text, destPos,color);
                    break;
            }
        }

        /// <summary>
        /// Cam is the visible area in world units. Example for type 1: destPos (500, 300), a 64x64
        /// texture and Cam (400, 200, 800, 600) give the box (500, 300, 64, 64). That box
        /// intersects Cam, so the texture is drawn at (100, 100).
        /// </summary>
        public void Draw(SpriteBatch spriteBatch,Rectangle Cam)
        {
            switch(drawType)
            {
                case 1:
                       // Types 1 and 3 cull with the full texture size, whatever sourRect holds.
                       Rectangle re1 = new Rectangle((int)destPos.X, (int)destPos.Y, this.tex.Width, this.tex.Height);
                        if (Cam.Intersects(re1))
                        {
                            spriteBatch.Draw(tex, destPos-new Vector2(Cam.X,Cam.Y), color);
                    }
                    break;
                case 2:
                    
                        if (Cam.Intersects(destRect))
                        {
                            // This writes into the stored destRect, so after a visible draw the
                            // node holds screen coordinates, and drawing it again with a camera
                            // subtracts the offset a second time.
                            destRect.X -= Cam.X;
                            destRect.Y -= Cam.Y;
                            spriteBatch.Draw(tex, destRect, color);
                        }
                    break;
                case 3:
                       Rectangle re3 = new Rectangle((int)destPos.X, (int)destPos.Y, this.tex.Width, this.tex.Height);
                        if (Cam.Intersects(re3))
                        {
                            spriteBatch.Draw(tex, destPos - new Vector2(Cam.X, Cam.Y), sourRect, color);
                        }
                    break;
                case 4:
                    
                        if (Cam.Intersects(destRect))
                        {
                            destRect.X -= Cam.X;
                            destRect.Y -= Cam.Y;
                            spriteBatch.Draw(tex, destRect, sourRect, color);
                        }
                    break;
                case 5:
                    
                        if (Cam.Intersects(destRect))
                        {
                            destRect.X -= Cam.X;
                            destRect.Y -= Cam.Y;
                            spriteBatch.Draw(tex, destRect, sourRect, color, angle, rotationMid, eff, 0f);
                        }
                    break;
                case 6:
                        // Cases 6 and 7 cull with sourRect, or the whole texture where it is null.
                        // The cull box ignores scale, rotation and origin.
                        Rectangle re6 = new Rectangle((int)destPos.X, (int)destPos.Y, (sourRect ?? tex.Bounds).Width, (sourRect ?? tex.Bounds).Height);
                        if (Cam.Intersects(re6))
                        {
                            spriteBatch.Draw(tex, destPos - new Vector2(Cam.X, Cam.Y), sourRect, color, angle, rotationMid, scale, eff, 0f);
                        }
                    break;
                case 7:
                        Rectangle re7 = new Rectangle((int)destPos.X, (int)destPos.Y, (sourRect ?? tex.Bounds).Width, (sourRect ?? tex.Bounds).Height);
                        if (Cam.Intersects(re7))
                        {
                            spriteBatch.Draw(tex, destPos - new Vector2(Cam.X, Cam.Y), sourRect, color, angle, rotationMid, v2Scale, eff, 0f);
                        }
                    break;
                case 8:
                    // Text is never culled; it is only shifted by the camera offset.
                    spriteBatch.DrawString(font, text, destPos - new Vector2(Cam.X, Cam.Y), color);
                    break;
            }
        }
    }
}
