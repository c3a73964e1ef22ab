/*
 * Sort direction choices, where None is the first and zero default value.
 */
namespace Belbedor.Framework.Linq
{
    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }
}
