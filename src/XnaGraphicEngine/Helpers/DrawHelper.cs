/*
 * Queues textures and strings during a frame into a pooled, doubly linked list of DrawTex2DNode
 * kept sorted by drawLevel, then draws them in one SpriteBatch pass. Each AddDrawTex or
 * AddDrawString overload takes a node from GetNewNode, fills it, and hands it to ChangeDrawTexNode
 * for placement. The static head, end, hasTexNum and needDrawNum are shared by all callers. Nodes
 * are never freed, so the pool grows to the largest count queued in one frame. A Draw call must
 * end each frame, because it resets the count so the next frame reuses the nodes from head on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 按层级排序后统一绘制的帮助类
    /// </summary>
    public class DrawHelper
    {
        // 链表头
        static DrawTex2DNode head;
        // 本帧最后一个要绘制的节点
        static DrawTex2DNode end;
        // 已创建的节点数
        static int hasTexNum;
        // 本帧需要绘制的数量
        static int needDrawNum;

        /// <summary>
        /// All members are static, so the class is used without instances.
        /// </summary>
        private DrawHelper()
        {
        }

        // 按 drawLevel 把节点放到链表中合适的位置
        private static void ChangeDrawTexNode(DrawTex2DNode inNode)
        {
            // The first node of a frame becomes both head and end. needDrawNum is already 1 here
            // because GetNewNode ran first, and a node reused at that point is head itself.
            if (head == null || needDrawNum == 1)
            {
                head = inNode;
                end = inNode;
                return;
            }
            DrawTex2DNode node = end;
            // A node at or above the last queued level is appended, so equal levels keep call
            // order. For a reused node this only sets its front link, since it already follows
            // end.
            if (inNode.drawLevel >= node.drawLevel)
            {
                inNode.front = node;
                node.next = inNode;
                end = inNode;
                return;
            }
            // 从尾部取出该节点, 再向前查找插入位置
            end.next = inNode.next;
            // end.next now skips the node, so the unused pool stays reachable behind end. The walk
            // starts at end.front because end was already compared.
            for (node = node.front; node != null; node = node.front)
            {
                // The node is inserted after the last node whose level is not greater. With levels
                // 2,5,7 queued and a 4 arriving, the walk passes 5, stops at 2, and gives 2,4,5,7.
                if (inNode.drawLevel >= node.drawLevel)
                {
                    inNode.front = node;
                    inNode.next = node.next;
                    node.next.front = inNode;
                    node.next = inNode;
                    return;
                }
            }
            // 放到链表头
            head.front = inNode;
            // Every queued level is above the new one, so the new node becomes head.
            inNode.next = head;
            inNode.front = null;
            head = inNode;
        }

        // 取一个可用节点, 不够时新建
        private static DrawTex2DNode GetNewNode()
        {
            DrawTex2DNode node;
            // The count is raised before choosing, so it equals the node's position this frame,
            // e.g. 3 on the third call.
            needDrawNum++;
            if (needDrawNum > hasTexNum)
            {
                // All pooled nodes are in use, so the pool grows by one; hasTexNum never
                // decreases.
                node = new DrawTex2DNode();
                hasTexNum++;
            }
            else if (needDrawNum == 1)
            {
                // A new frame restarts from head, which Draw left as the first pooled node.
                node = head;
            }
            else
            {
                // The next pooled node after the last queued one is reused and keeps whatever
                // field values it had from an earlier frame.
                node = end.next;
            }
            return node;
        }

        /// <summary>
        /// Each overload tags the node with its own drawType (1 to 7 for textures, 8 for all three
        /// string methods) and sets only the fields its form needs. Fields it skips keep their
        /// values from the node's earlier use.
        /// </summary>
        public static void AddDrawTex(Texture2D tex, Vector2 pos, Color color, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 1;
            node.tex = tex;
            node.destPos = pos;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Rectangle rect, Color color, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 2;
            node.tex = tex;
            node.destRect = rect;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Vector2 pos, Rectangle? sRect, Color color, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 3;
            node.tex = tex;
            node.destPos = pos;
            node.sourRect = sRect;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Rectangle dRect, Rectangle? sRect, Color color, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 4;
            node.tex = tex;
            node.destRect = dRect;
            node.sourRect = sRect;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Rectangle dRect, Rectangle? sRect, Color color,
                                      float angle, Vector2 rPos, SpriteEffects eff, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 5;
            node.tex = tex;
            node.destRect = dRect;
            node.sourRect = sRect;
            node.color = color;
            node.angle = angle;
            node.rotationMid = rPos;
            node.eff = eff;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Vector2 dpos, Rectangle? sRect, Color color,
                                      float angle, Vector2 rPos, float scale, SpriteEffects eff, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 6;
            node.tex = tex;
            node.destPos = dpos;
            node.sourRect = sRect;
            node.color = color;
            node.angle = angle;
            node.rotationMid = rPos;
            node.scale = scale;
            node.eff = eff;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawTex(Texture2D tex, Vector2 dpos, Rectangle? sRect, Color color,
                                      float angle, Vector2 rPos, Vector2 scale, SpriteEffects eff, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 7;
            node.tex = tex;
            node.destPos = dpos;
            node.sourRect = sRect;
            node.color = color;
            node.angle = angle;
            node.rotationMid = rPos;
            node.v2Scale = scale;
            node.eff = eff;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void AddDrawString(SpriteFont font, string text, Vector2 dpos, Color color, int level)
        {
            DrawTex2DNode node = GetNewNode();
            node.drawType = 8;
            node.font = font;
            node.destPos = dpos;
            node.text = text;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        // 右对齐文字
        public static void AddDrawStringRight(SpriteFont font, string text, Vector2 dpos, Color color, int level)
        {
            // The text is measured so it ends at dpos.X. For example, dpos.X 400 and a width of
            // 120 give a start of 280; Y is kept as given.
            Vector2 textPos = font.MeasureString(text);
            textPos.X = dpos.X - textPos.X;
            textPos.Y = dpos.Y;
            DrawTex2DNode node = GetNewNode();
            node.drawType = 8;
            node.font = font;
            node.destPos = textPos;
            node.text = text;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        // 居中文字
        public static void AddDrawStringMid(SpriteFont font, string text, Vector2 dpos, Color color, int level)
        {
            // Half the measured width is subtracted to center the text on dpos.X: a width of 120
            // at 400 starts at 340.
            Vector2 textPos = font.MeasureString(text);
            textPos.X = dpos.X - textPos.X / 2f;
            textPos.Y = dpos.Y;
            DrawTex2DNode node = GetNewNode();
            node.drawType = 8;
            node.font = font;
            node.destPos = textPos;
            node.text = text;
            node.color = color;
            node.drawLevel = level;
            ChangeDrawTexNode(node);
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            // Deferred mode keeps call order, so walking from head draws lower levels first and
            // higher levels over them.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawTex2DNode node = head;
            // Only needDrawNum nodes are visited, so pooled nodes past end from larger frames are
            // not drawn.
            for (int i = 0; i < needDrawNum; i++)
            {
                if (node == null)
                {
                    break;
                }
                node.Draw(spriteBatch);
                node = node.next;
            }
            spriteBatch.End();
            // Resetting the count and pointing end at head lets the next frame's GetNewNode reuse
            // the pool from its start.
            needDrawNum = 0;
            end = head;
        }

        /// <summary>
        /// Same pass as the other Draw, except each node also receives the cam rectangle.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Rectangle cam)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawTex2DNode node = head;
            for (int i = 0; i < needDrawNum; i++)
            {
                if (node == null)
                {
                    break;
                }
                node.Draw(spriteBatch, cam);
                node = node.next;
            }
            spriteBatch.End();
            needDrawNum = 0;
            end = head;
        }
    }
}
