using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// User profile. A role flag marked Inherited comes from the user's groups.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UserAccount : RoleProfile
	{
		[DataMember]
		public int UserId { get; set; }

		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets name of the associated Active Directory account.
		/// </summary>
		[DataMember]
		public string ActiveDirectoryUser { get; set; }

		[DataMember]
		public string Email { get; set; }

		[DataMember]
		public bool IsSupervisorInherited { get; set; }

		[DataMember]
		public bool IsAuthorInherited { get; set; }

		[DataMember]
		public bool IsReviewerInherited { get; set; }

		[DataMember]
		public bool IsLocalizerInherited { get; set; }

		/// <summary>
		/// Gets or sets the culture identifier of the user's interface language.
		/// </summary>
		[DataMember]
		public int UiLcid { get; set; }
	}
}
