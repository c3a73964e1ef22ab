using System;
using Belbedor.API.Dto;

namespace Belbedor.API.Business
{
    internal class CoreDataConverter
    {
        /// <summary>
        /// Parse a core GUID into a .NET GUID (format "N" in core, NoDashes in .NET)
        /// </summary>
        public static Guid ParseCoreGuid(string coreGuid)
        {
            // Accepts any format the Guid constructor parses, not only "N"; a null string or
            // malformed text throws.
            return new Guid(coreGuid);
        }

        /// <summary>
        /// Get a core GUID from a .NET GUID (format "N" in core, NoDashes in .NET)
        /// </summary>
        public static string GetCoreGuid(Guid guid)
        {
            // "N" gives 32 lowercase hex digits with no dashes or braces, for example
            // 0f8fad5bd9cb469fa16570867728950e.
            return guid.ToString("N");
        }

        /// <summary>
        /// Returns true if the core (byte) representation equals 1, false otherwise
        /// </summary>
        public static bool ConvertCoreBool(byte coreBool)
        {
            // Only 1 maps to true; 0, 2 and 255 all give false, so GetCoreBool(ConvertCoreBool(x))
            // returns x only when x is 0 or 1.
            return coreBool == 1;
        }

        /// <summary>
        /// Converts a .NET (bool) representation of a value to a core (byte) representation
        /// </summary>
        public static byte GetCoreBool(bool boolValue)
        {
            return boolValue ? ((byte)1) : ((byte)0);
        }

        /// <summary>
        /// The strings returned here are capitalised; ConvertCoreFileWebAlignment accepts them in
        /// any case.
        /// </summary>
        public static string GetCoreFileWebAlignment(FileWebAlignment alignment)
        {
            switch (alignment)
            {
                case FileWebAlignment.Bottom:
                    return "Bottom";

                case FileWebAlignment.Left:
                    return "Left";

                case FileWebAlignment.Middle:
                    return "Middle";

                case FileWebAlignment.Right:
                    return "Right";

                case FileWebAlignment.Top:
                    return "Top";

                default:
                    throw new ArgumentOutOfRangeException("alignment");
            }
        }

        public static FileWebAlignment ConvertCoreFileWebAlignment(string alignment)
        {
            // Matching ignores case, so "TOP" and "top" both map to Top. ToLower uses the current
            // culture, and a null string throws before the switch.
            switch (alignment.ToLower())
            {
                case "bottom":
                    return FileWebAlignment.Bottom;

                case "left":
                    return FileWebAlignment.Left;

                case "middle":
                    return FileWebAlignment.Middle;

                case "right":
                    return FileWebAlignment.Right;

                case "top":
                    return FileWebAlignment.Top;

                default:
                    throw new ArgumentOutOfRangeException("alignment");
            }
        }
    }
}
