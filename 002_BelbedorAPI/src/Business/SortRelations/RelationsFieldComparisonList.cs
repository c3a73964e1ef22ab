namespace Belbedor.API.Business.SortRelations
{
    using System.Collections.Generic;

    /// <summary>
    /// An ordered list of field comparisons; earlier entries take priority over later ones.
    /// </summary>
    class RelationsFieldComparisonList : List<RelationsFieldComparison>
    {
        /// <summary>
        /// Compares two objects in a weighted manner depending on what sort fields
        /// we are using and in what order.
        /// </summary>
        /// <param name="x">An object.</param>
        /// <param name="y">An object.</param>
        /// <returns>Integer result of comparison.</returns>
        public int Compare(BelbeDor.Relation x, BelbeDor.Relation y)
        {
            int result = 0;

            foreach (RelationsFieldComparison comparison in this)
            {
                result = comparison.Compare(x, y);
                if (result != 0)
                {
                    // Quit when we have determined a result
                    return result;
                }
            }

            // Returns 0 only when every field is equal, or when the list is empty.
            return result;
        }

    }
}
