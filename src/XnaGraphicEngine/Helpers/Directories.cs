/*
 * Builds the Content, Sounds and Screenshots folder paths by joining a fixed subfolder name onto
 * the application's base directory.
 */
using System;
using System.IO;

namespace XnaGraphicEngine.Helpers
{
    class Directories
    {
        /// <summary>
        /// Set once when the class is first used; each property below recombines it on every read
        /// instead of caching a path.
        /// </summary>
        public static readonly string GameBaseDirectory = AppContext.BaseDirectory;

        public static string ContentDirectory
        {
            get
            {
                return Path.Combine(GameBaseDirectory, "Content");
            }
        }
        public static string SoundsDirectory
        {
            get
            {
                return Path.Combine(GameBaseDirectory, "Sounds");
            }
        }
        public static string ScreenshotsDirectory
        {
            get
            {
                return Path.Combine(GameBaseDirectory, "Screenshots");
            }
        }
    }
}
