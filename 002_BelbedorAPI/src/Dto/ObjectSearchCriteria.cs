using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// One search condition: the field and its value as text.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ObjectSearchCriteria
	{
		[DataMember]
		public ObjectSearchField Field { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
