/*
 * Data contract that links an object and a variable to an assigned value. The value is carried
 * both as a string and as a value object id, and the type has no logic.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [Serializable]
    [DataContract]
    public class VariableAssignment
    {
        #region Properties

        [DataMember]
        public int ObjectId { get; set; }

        [DataMember]
        public int VariableId { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public int ValueObjectId { get; set; }

        #endregion
    }
}
