/*
 * Clamped substring helpers; a null string throws NullReferenceException.
 */
using System;

namespace _5NetUtil
{
    public static class StringExtensions
    {
        /// <summary>
        /// The length is clamped to the range 0 to Length, so "abc".Left(5) gives "abc" and
        /// Left(-1) gives "".
        /// </summary>
        public static string Left(this string value, int length)
        {
            return value.Substring(0, Math.Max(0, Math.Min(length, value.Length)));
        }

        /// <summary>
        /// "abcdef".Right(2) starts at 6 - 2 = 4 and gives "ef".
        /// </summary>
        public static string Right(this string value, int length)
        {
            return value.Substring(value.Length - Math.Max(0, Math.Min(length, value.Length)));
        }
    }
}
