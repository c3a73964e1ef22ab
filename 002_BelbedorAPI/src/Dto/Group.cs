using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// Group profile; the Active Directory name may link it to a directory group.
	/// </summary>
	[Serializable]
	[DataContract]
	public class Group : RoleProfile
	{
		/// <summary>
		/// Gets or sets unique identifier of the group.
		/// </summary>
		[DataMember]
		public int GroupId { get; set; }

		/// <summary>
		/// Gets or sets group name.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets name of the associated Active Directory group.
		/// </summary>
		[DataMember]
		public string ActiveDirectoryGroup { get; set; }
	}
}
