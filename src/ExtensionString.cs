/*
 * Converts a string to T with Convert.ChangeType and casts the result.
 */
using System;

namespace Zensaro.Common.Data.Configurations
{
    internal static class ExtensionString
    {
        public static T To<T>(this string text)
        {
            return (T)Convert.ChangeType(text, typeof(T));
        }
    }
}
