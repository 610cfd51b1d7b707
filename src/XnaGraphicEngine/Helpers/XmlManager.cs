/*
 * Caches loaded XmlDocument objects in static tables by name, together with the path each was
 * loaded from, so they can be fetched and later saved back.
 */
using System.Collections;
using System.Xml;
using Microsoft.Xna.Framework;

namespace XnaGraphicEngine.Helpers
{
    // 读写 xml 管理类
    class XmlManager
    {
        // 保存xml文件
        static Hashtable myXmlTable = new Hashtable();
        // 保存Xml路径
        static Hashtable myXmlPath = new Hashtable();

        // 加载新Xml文件
        public static bool AddNewXml(string name, string path)
        {
            // A name already loaded is kept and the new path ignored. Both branches return true,
            // and a failed Load throws before anything is added.
            if (myXmlTable.ContainsKey(name))
            {
                /// 存在相同文件
                return true;
            }
            else
            {
                XmlDocument inXml = new XmlDocument();
                inXml.Load(Directories.ContentDirectory + "\\Xml\\"+path);
                myXmlTable.Add(name, inXml);
                myXmlPath.Add(name, Directories.ContentDirectory + "\\Xml\\"+path);
                return true;
            }
        }

        // 获取XmlDocument
        public static XmlDocument GetXml(string name)
        {
            if (myXmlTable.ContainsKey(name))
            {
                return (XmlDocument)myXmlTable[name];
            }
            return null;
        }

        // 保存xml
        public static void SaveXml(string name, string savePath)
        {
            if (myXmlTable.ContainsKey(name))
            {
               ((XmlDocument)myXmlTable[name]).Save(savePath);
            }
        }

        /// <summary>
        /// Writes back to the path recorded at load; an unknown name does nothing.
        /// </summary>
        public static void SaveXml(string name)
        {
            if (myXmlTable.ContainsKey(name))
            {
                ((XmlDocument)myXmlTable[name]).Save((string)(myXmlPath[name]));
            }
        }

    }
}
