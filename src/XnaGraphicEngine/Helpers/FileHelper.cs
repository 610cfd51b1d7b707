/*
 * Reads and writes whole text files. Each public call first maps backslashes to the platform
 * separator, and the two-argument read joins folder and name before that.
 */
using System.IO;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 文本文件读写帮助类, 路径相对于工作目录, '\' 按系统分隔符处理
    /// </summary>
    class FileHelper
    {
        public static string[] GetLines(string path)
        {
            return File.ReadAllLines(ToSystemPath(path));
        }

        public static string[] GetLines(string fileName, string folder)
        {
            return GetLines(Path.Combine(folder, fileName));
        }

        public static void SaveTextFile(string path, string text)
        {
            File.WriteAllText(ToSystemPath(path), text);
        }

        static string ToSystemPath(string path)
        {
            // On Linux "maps\1.map" becomes "maps/1.map"; on Windows the separator is already '\'
            // so the path is unchanged.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
