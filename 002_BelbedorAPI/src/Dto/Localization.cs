using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// A localization: the target library a library is translated into.
	/// </summary>
	[Serializable]
	[DataContract]
	public class Localization
	{
		[DataMember]
		public int LocalizationId { get; set; }

		[DataMember]
		public Guid Guid { get; set; }

		[DataMember]
		public string Abbreviation { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public int TargetLibraryId { get; set; }

		[DataMember]
		public string TargetLibraryName { get; set; }
	}
}
