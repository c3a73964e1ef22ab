/*
 * Bit flags for the three heading kinds, so Print|Web combines to 5.
 */
using System;

namespace SyncHeadings
{
    [Flags]
    public enum HeadingType
    {
        None,
        Print=1,
        Help=2,
        Web=4
    }
}
