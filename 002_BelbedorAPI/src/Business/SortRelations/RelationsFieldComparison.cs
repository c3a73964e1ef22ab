/*
 * Orders two BelbeDor.Relation objects by one field chosen at construction, returning a negative,
 * zero or positive int in the usual Compare style, so one instance can drive the sorting of a
 * relation list. The field is stored once in _field, and Compare switches on it and hands each
 * case to that field's own CompareTo.
 */
using System;

namespace Belbedor.API.Business.SortRelations
{
    internal class RelationsFieldComparison
    {
        /// <summary>
        /// Each member has a matching case in Compare; a member added without a case makes Compare
        /// throw InvalidOperationException.
        /// </summary>
        internal enum RelationSortField
        {
            ObjectId, ObjectType, ObjectKey, Version, Description, Modified, ModifiedBy, BasedOnText, BasedOnId, ReleaseStateName, StructureIsValid
        }

        private RelationSortField _field;

        public RelationsFieldComparison(RelationSortField field)
        {
            _field = field;
        }

        public int Compare(BelbeDor.Relation x, BelbeDor.Relation y)
        {
            // Null relations are refused instead of being ordered first or last, so sorting a list
            // that contains null throws.
            if (x == null) throw new ArgumentNullException("x");
            if (y == null) throw new ArgumentNullException("y");

            switch (_field)
            {
                case RelationSortField.Description:
                    return x.Description.CompareTo(y.Description);
                case RelationSortField.ObjectId:
                    return x.ObjectID.CompareTo(y.ObjectID);
                case RelationSortField.ObjectType:
                    return x.ObjectType.CompareTo(y.ObjectType);
                case RelationSortField.ObjectKey:
                    return x.ObjectKey.CompareTo(y.ObjectKey);
                case RelationSortField.Version:
                    return x.Version.CompareTo(y.Version);
                case RelationSortField.Modified:
                    return x.Modified.CompareTo(y.Modified);
                case RelationSortField.ModifiedBy:
                    return x.ModifiedBy.CompareTo(y.ModifiedBy);
                case RelationSortField.BasedOnText:
                    return x.BasedOnText.CompareTo(y.BasedOnText);
                case RelationSortField.BasedOnId:
                    return x.BasedOnID.CompareTo(y.BasedOnID);
                case RelationSortField.ReleaseStateName:
                    // An empty string stands for a relation whose StateID is
                    // Constants.NoReleaseStateId, so those relations sort before any relation with
                    // a non-empty state name.
                    string xState = string.Empty;
                    string yState = string.Empty;
                    if (y.StateID != Constants.NoReleaseStateId)
                        yState = y.Library.ReleaseStates[y.StateID].State;
                    if (x.StateID != Constants.NoReleaseStateId)
                        xState = x.Library.ReleaseStates[x.StateID].State;
                    return xState.CompareTo(yState);
                case RelationSortField.StructureIsValid:
                    return x.StructureIsValid.CompareTo(y.StructureIsValid);
                default:
                    throw new InvalidOperationException("Field must be assigned.");
            }
        }
    }
}
