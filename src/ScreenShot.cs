/*
 * Shuffles 0 to max-1 on random sort keys and keeps the first length; a length above max yields
 * just max values.
 */
using System;
using System.Linq;

namespace ScreenShotMethods
{
    public static class ScreenShot
    {
        static readonly Random random = new Random();

        /// <summary>
        /// 0からmax-1までの重複しない乱数をlength個返す
        /// </summary>
        public static int[] uniqRandAry(int max, int length)
        {
            return Enumerable.Range(0, max).OrderBy(i => random.Next()).Take(length).ToArray();
        }
    }
}
