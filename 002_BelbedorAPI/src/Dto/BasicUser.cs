/*
 * Defines a serializable user record of id and name, plus an equality comparer that counts two
 * records as equal when both fields match, so duplicates can be removed with LINQ Distinct or the
 * records used as dictionary keys.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Belbedor.API.Dto
{
    [DataContract]
    public class BasicUser
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }


    class BasicUserComparer : IEqualityComparer<BasicUser>
    {
        #region IEqualityComparer Members

        public bool Equals(BasicUser x, BasicUser y)
        {
            // Two references to the same object, or two nulls, are equal.
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            return x.Id == y.Id && x.Name == y.Name;
        }

        public int GetHashCode(BasicUser basicUser)
        {
            if (Object.ReferenceEquals(basicUser, null))
            {
                return 0;
            }

            int idHash = basicUser.Id.GetHashCode();
            int nameHash = basicUser.Name == null ? 0 : basicUser.Name.GetHashCode();

            // Equal records always hash alike because Equals compares exactly these two fields; a
            // null Name hashes as 0, so only the id hash remains.
            return idHash ^ nameHash;
        }

        #endregion
    }
}
