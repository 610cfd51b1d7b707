/*
 * Keeps two static, name-keyed caches, one of Texture2D and one of SpriteFont, each filled through
 * a ContentManager that its own SetContent stores. SetContent must run before the matching AddNew
 * method, because with no ContentManager the add returns false and loads nothing. Adding a name
 * that is already present returns true without loading, and the Get methods return the cached
 * object, or null for an unknown name. The two classes share no state, so each needs its own
 * SetContent call.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    class Tex2DManager
    {
        /// <summary>
        /// Static, so one table serves the whole program; entries are only ever added, never
        /// removed or replaced.
        /// </summary>
        static private Hashtable myTex2DTable = new Hashtable();
        static private ContentManager content = null;
        ///<summary>加载新的贴图，参数：名称，相对路径</summary>
        static public bool AddNewTex2D(String name, String path)
        {
            if (content == null)
            {
                return false;
            }

            // A cached name wins, so re-adding it with a different path keeps the first texture.
            if (myTex2DTable.ContainsKey(name))
            {
                return true;
            }
            else
            {
                // ContentManager.Load throws for an asset it cannot find, so that failure reaches
                // the caller as an exception and the table is left unchanged.
                Texture2D outTex = content.Load<Texture2D>(path);
                if (outTex == null)
                {
                    return false;
                }
                else
                {
                    myTex2DTable.Add(name, outTex);
                    return true;
                }
            }
        }
        ///<summary>获取贴图</summary>
        static public Texture2D GetTex2D(String name)
        {
            if (myTex2DTable.ContainsKey(name))
            {
                return (Texture2D)(myTex2DTable[name]);
            }
            else
            {
                return null;
            }
        }

        ///<summary>初始化ContentManager</summary>
        ///<param name="inContent">项目的ContentManager</param>
        static public void SetContent(ContentManager inContent)
        {
            content = inContent;
        }
    }

    class FontManager
    {
        static private Hashtable myFontTable = new Hashtable();
        static private ContentManager content = null;
        ///<summary>加载新的字体，参数：名称，相对路径</summary>
        static public bool AddNewFont(String name, String path)
        {
            if (content == null)
            {
                return false;
            }

            // Same rule as for textures: an existing name returns true and keeps the first font.
            if (myFontTable.ContainsKey(name))
            {
                return true;
            }
            else
            {
                SpriteFont outFont = content.Load<SpriteFont>(path);
                if (outFont == null)
                {
                    return false;
                }
                else
                {
                    myFontTable.Add(name, outFont);
                    return true;
                }
            }
        }
        ///<summary>获取字体</summary>
        static public SpriteFont GetFont(String name)
        {
            if (myFontTable.ContainsKey(name))
            {
                return (SpriteFont)(myFontTable[name]);
            }
            else
            {
                return null;
            }
        }

        ///<summary>初始化ContentManager</summary>
        ///<param name="inContent">项目的ContentManager</param>
        static public void SetContent(ContentManager inContent)
        {
            content = inContent;
        }
    }
}
