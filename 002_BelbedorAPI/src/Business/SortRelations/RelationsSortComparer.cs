/*
 * Orders Relation objects for a chosen sort column and direction. The constructor turns the column
 * into an ordered list of field comparisons: a primary field followed by tie-breakers. Compare
 * hands both relations to that list, which returns the first non-zero field result. A descending
 * sort comes from swapping the two relations before the list sees them, so the whole chain
 * reverses at once. The list is built once per comparer and is not changed afterwards.
 */
namespace Belbedor.API.Business.SortRelations
{
    using Belbedor.API.Dto;

    /// <summary>
    /// Generic sort comparison class - sorts on a specific object property in a specific direction.
    /// </summary>
    class RelationsSortComparer
    {
        /// <summary>
        /// _sortBy is read only by the switch in the constructor; Compare depends on the list built
        /// from it and on _sortDirection.
        /// </summary>
        Belbedor.API.Dto.ObjectListSort _sortBy;
        Belbedor.API.Dto.SortDirection _sortDirection;
        /// <summary>
        /// Order matters here: the first entry decides the order, and each later entry is consulted
        /// only when every earlier one returns 0.
        /// </summary>
        RelationsFieldComparisonList _relationFieldComparisonList;

        /// <summary>
        /// Initializes a new instance of the RelationsSortComparer class.
        /// </summary>
        /// <param name="sortBy">The property to sort by.</param>
        /// <param name="sortDirection">The direction to sort in.</param>
        public RelationsSortComparer(ObjectListSort sortBy, SortDirection sortDirection)
        {
            _sortBy = sortBy;
            _sortDirection = sortDirection;
            _relationFieldComparisonList = new RelationsFieldComparisonList();
            // Every branch adds at least one comparison, so the list is never empty; a column with
            // no case of its own falls to the default of ObjectType then Description.
            switch (_sortBy)
            {
                // For BasedOn, two relations with equal BasedOnText are told apart by BasedOnId,
                // and only if that also ties, by Description.
                case ObjectListSort.BasedOn:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.BasedOnText));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.BasedOnId));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                case ObjectListSort.ModifiedByDate:
                    // Both modified-by sorts break ties on Description.
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Modified));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                case ObjectListSort.ModifiedByUsername:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ModifiedBy));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                // ObjectId has no tie-breaker, so equal IDs compare as 0.
                case ObjectListSort.ObjectId:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ObjectId));
                    break; 
                case ObjectListSort.ObjectCode:
                    // Code sorts by object key, then version, so versions of the same key sit
                    // together in version order.
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ObjectKey));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Version));
                    break;
                case ObjectListSort.ReleaseState:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ReleaseStateName));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ObjectType));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                case ObjectListSort.Version:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Version));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ObjectType));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                case ObjectListSort.Description:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                case ObjectListSort.StructureValidity:
                   _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.StructureIsValid));
                   _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
                default:
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.ObjectType));
                    _relationFieldComparisonList.Add(new RelationsFieldComparison(RelationsFieldComparison.RelationSortField.Description));
                    break;
            }
        }

        /// <summary>
        /// Compares two objects.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>Integer result of comparison.</returns>
        public int Compare(BelbeDor.Relation x, BelbeDor.Relation y)
        {
            // Here based on the sort column we assign the 
            // relative comparison methods and priority of comparison
            BelbeDor.Relation objectX = x;
            BelbeDor.Relation objectY = y;

            // Swapping the operands reverses every field in the chain, tie-breakers included; for
            // example, Description also runs descending when sorting by ReleaseState descending.
            if (_sortDirection == Dto.SortDirection.Descending)
            {
                objectX = y;
                objectY = x;
            }

            // Returns 0 only when every configured field ties.
            return _relationFieldComparisonList.Compare(objectX, objectY);
        }
    }
}
