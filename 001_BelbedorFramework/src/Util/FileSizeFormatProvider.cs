/*
 * String.Format asks GetFormat for an ICustomFormatter and gets this instance, then calls Format
 * for each argument. Only the "fs" format is handled here. Any other format, a string argument or
 * a value that cannot become a decimal goes through the value's own IFormattable formatting.
 */
using System;

namespace Belbedor.Framework.Util
{
    /// <summary>
    /// Formats a byte count with the "fs" format as B, kB, MB or GB, with two decimals. Example:
    /// 1536 with "{0:fs}" gives "1.50 kB".
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string FileSizeFormat = "fs";
        private static readonly string[] Units = new[] { "B", "kB", "MB", "GB" };

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // A string is formatted as written even with "fs", because Convert.ToDecimal would
            // otherwise parse numeric text as a size.
            if (format != FileSizeFormat || arg is string)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;
            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            int unit = 0;
            // Division stops at GB, the last unit. Example: 5 × 1024⁴ bytes is divided three times
            // and shows as 5,120.00 GB, not in TB.
            while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            // N2 is given no provider, so grouping and decimal marks follow the current culture.
            return String.Format("{0:N2} {1}", size, Units[unit]);
        }

        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            var formattable = arg as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, formatProvider);
            }
            return arg != null ? arg.ToString() : String.Empty;
        }
    }
}
