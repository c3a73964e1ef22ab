using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// Who holds the lock on an object, and whether it is the caller's own session.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ObjectLockInformation
	{
		[DataMember]
		public int ObjectId { get; set; }

		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public bool IsCurrentSession { get; set; }
	}
}
