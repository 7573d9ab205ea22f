using System;

namespace Melradex.Software.Shared.Cad.Common.Extensions
{
    /// <summary>
    /// Extensions for String
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a [source] into parts, uses [delemiter] as a delimiter    
        /// </summary>
        /// <param name="source">the source</param>
        /// <param name="delemiter">the seperator</param>
        /// <param name="options">the options for the split</param>
        /// <returns>array of the parts of the source</returns>
        public static string[] Split(this string source, string delemiter, StringSplitOptions options = StringSplitOptions.None)
        {
            // Allows splitting on a multi-character separator such as "\r\n". With None, adjacent
            // separators yield empty parts.
            return source.Split(new string[] { delemiter }, options);
        }
    }
}
