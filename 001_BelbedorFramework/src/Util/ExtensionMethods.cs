/*
 * Formats an Int64 with FileSizeFormatProvider using the custom "fs" format string.
 */
using System;

namespace Belbedor.Framework.Util
{
    public static class ExtensionMethods
    {
        public static string ToFileSize(this Int64 l)
        {
            return String.Format(new FileSizeFormatProvider(), "{0:fs}", l);
        }
    }
}
