/*
 * Draws integers and digit strings from one Random created when the class loads, so every call
 * continues the same sequence.
 */
using System;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 随机数帮助类
    /// </summary>
    class RandomHelper
    {
        static Random random = new Random();

        /// <summary>
        /// 返回 0 到 max-1 的随机整数
        /// </summary>
        public static int GetRandomInt(int max)
        {
            return random.Next(max);
        }

        /// <summary>
        /// 返回指定长度的随机数字串
        /// </summary>
        public static string GetRandomNumString(int length)
        {
            string result = "";
            for (int i = 0; i < length; i++)
            {
                // Each pass appends one digit from 0 to 9, so length 4 can give "0371". Leading
                // zeros are kept, and a length of zero or less skips the loop.
                result += random.Next(10).ToString();
            }
            return result;
        }
    }
}
