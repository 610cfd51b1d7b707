/*
 * Each call appends one line to the log file: the local time in the current culture's default
 * format, a space, then the message.
 */
using System;
using System.IO;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 日志类, 把信息写入游戏目录下的 Log.txt
    /// </summary>
    class Log
    {
        public static void Write(string message)
        {
            File.AppendAllText(Path.Combine(Directories.GameBaseDirectory, "Log.txt"),
                DateTime.Now.ToString() + " " + message + Environment.NewLine);
        }
    }
}
