using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// One value of a list variable; ParentId is -1 for a value without a parent.
	/// </summary>
	[Serializable]
	[DataContract]
	public class VariableListValue
	{
		[DataMember]
		public int VariableListValueId { get; set; }

		[DataMember]
		public int ParentId { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
