using System;

namespace Belbedor.API.Business.SortRelations
{
    internal class RelationsFieldComparison
    {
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
            if (x == null) throw new ArgumentNullException("x");
            if (y == null) throw new ArgumentNullException("y");

            switch (_field)
            {
                case RelationSortField.Description:
                    return y.Description.CompareTo(x.Description);
                case RelationSortField.ObjectId:
                    return y.ObjectID.CompareTo(x.ObjectID);
                case RelationSortField.ObjectType:
                    return y.ObjectType.CompareTo(x.ObjectType);
                case RelationSortField.ObjectKey:
                    return y.ObjectKey.CompareTo(x.ObjectKey);
                case RelationSortField.Version:
                    return y.Version.CompareTo(x.Version);
                case RelationSortField.Modified:
                    return y.Modified.CompareTo(x.Modified);
                case RelationSortField.ModifiedBy:
                    return y.ModifiedBy.CompareTo(x.ModifiedBy);
                case RelationSortField.BasedOnText:
                    return y.BasedOnText.CompareTo(x.BasedOnText);
                case RelationSortField.BasedOnId:
                    return y.BasedOnID.CompareTo(x.BasedOnID);
                case RelationSortField.ReleaseStateName:
                    string xState = string.Empty;
                    string yState = string.Empty;
                    if(y.StateID != 0)
                        yState = y.Library.ReleaseStates[y.StateID].State;
                    if (x.StateID != 0)
                        xState = x.Library.ReleaseStates[x.StateID].State;
                    return yState.CompareTo(xState);
                case RelationSortField.StructureIsValid:
                    return y.StructureIsValid.CompareTo(x.StructureIsValid);
                default:
                    throw new InvalidOperationException("Field must be assigned.");
            }
        }
    }
}
