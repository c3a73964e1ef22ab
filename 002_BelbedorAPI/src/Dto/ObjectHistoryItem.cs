/*
 * Serializable data contract for one history record of an object: who modified it, when, how, and
 * its XML status.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	[Serializable]
	[DataContract]
	public class ObjectHistoryItem
	{
		public ObjectHistoryItem()
		{
			// Converting the minimum value to UTC gives an unset date a UTC kind.
			ModifiedDate = DateTime.MinValue.ToUniversalTime();
		}

		[DataMember]
		public int ObjectId { get; set; }
		[DataMember]
		public int ModifiedId { get; set; }
		[DataMember]
		public DateTime ModifiedDate { get; set; }
		[DataMember]
		public string ModifiedBy { get; set; }
		[DataMember]
		public ObjectHistoryModifiedType ModifiedType { get; set; }
		[DataMember]
		public ObjectHistoryXmlStatus XmlStatus { get; set; }
	}
}
