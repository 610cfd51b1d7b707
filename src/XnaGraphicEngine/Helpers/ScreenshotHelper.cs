/*
 * Saves the current back buffer as numbered JPEG files, named after the game, in the screenshots
 * directory. The first MakeScreenshot call creates that directory if needed and scans the existing
 * files once for the highest number in use. After that, the static counter carries on from there
 * for the rest of the run.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// Class helping to save Screenshots
    /// </summary>
    internal class ScreenshotHelper
    {
        /// <summary>
        /// -1 means the scan has not run yet; afterwards it holds the number the next file gets.
        /// </summary>
        static int screenshotNum = -1;

        static string ScreenshotNameBuilder(int num,string gameName)
        {
            return Path.Combine(Directories.ScreenshotsDirectory, gameName + "_" + num.ToString("0000") + ".jpg");
        }

        /// <summary>
        /// Finds the last file in an unbroken run from 0000 by probing one decimal digit at a time,
        /// thousands first. Each loop stops at the first missing name and steps back one. Example:
        /// with 0000 to 0042 present, 1000 and 0100 are missing, so t0 and t1 are 0. Then 0010 to
        /// 0040 exist and 0050 does not, so t2 is 4. Finally 0041 and 0042 exist, so t3 is 2 and 42
        /// is returned. Without 0000 the result is -1, so numbering starts at 0.
        /// </summary>
        static int GetCurrentScreenshotNum(string gameName)
        {
            int t0 = 0;
            int t1 = 0;
            int t2 = 0;
            int t3 = -1;
            
            if(File.Exists(ScreenshotHelper.ScreenshotNameBuilder(0,gameName)))
            {
                t0 = 1;
                for(; t0 < 10; t0++)
                {
                    if(!File.Exists(ScreenshotNameBuilder(t0*1000, gameName)))
                    {
                        break;
                    }
                }
                t0--;

                t1 = 1;
                for (; t1 < 10; t1++)
                {
                    if (!File.Exists(ScreenshotNameBuilder(t0 * 1000 + t1 * 100, gameName)))
                    {
                        break;
                    }
                }
                t1--;

                t2 = 1;
                for (; t2 < 10; t2++)
                {
                    if (!File.Exists(ScreenshotNameBuilder(t0 * 1000 + t1 * 100 + t2 * 10, gameName)))
                    {
                        break;
                    }
                }
                t2--;

                t3 = 1;
                for (; t3 < 10; t3++)
                {
                    if (!File.Exists(ScreenshotNameBuilder(t0 * 1000 + t1 * 100 + t2 * 10 + t3, gameName)))
                    {
                        break;
                    }
                }

                t3--;
            }
            

            return t0 * 1000 + t1 * 100 + t2 * 10 + t3;
        }

        public static void MakeScreenshot(GraphicsDevice device, string gameName)
        {
            try
            {
                if(screenshotNum < 0)
                {
                    if (!Directory.Exists(Directories.ScreenshotsDirectory))
                    {
                        Directory.CreateDirectory(Directories.ScreenshotsDirectory);
                    }
                    screenshotNum = ScreenshotHelper.GetCurrentScreenshotNum(gameName) + 1;
                }

                int width = device.PresentationParameters.BackBufferWidth;
                int height = device.PresentationParameters.BackBufferHeight;
                using(Texture2D screen = new Texture2D(device,width,height,false,SurfaceFormat.Color))
                using(FileStream file = File.Create(ScreenshotNameBuilder(screenshotNum,gameName)))
                {
                    Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[width * height];
                    device.GetBackBufferData(data);
                    screen.SetData(data);
                    screen.SaveAsJpeg(file,width,height);
                }

                // Skipped when saving throws, so the next call retries the same number.
                screenshotNum++;
            }
            catch (Exception ex)
            {
                Log.Write("Failed to save Screenshot: " + ex.ToString());
            }
        }
    }
}
