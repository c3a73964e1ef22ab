/*
 * Describes a library as a WCF data contract of eight string members; Serializable also lets it
 * pass through field-based serializers such as BinaryFormatter. Unset members stay null.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	/// <summary>
	/// Descriptive properties of the library; Language is a culture name.
	/// </summary>
	[Serializable]
	[DataContract]
	public class LibraryInformation
	{
		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string Subject { get; set; }

		[DataMember]
		public string Owner { get; set; }

		[DataMember]
		public string Company { get; set; }

		[DataMember]
		public string Path { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Language { get; set; }

		[DataMember]
		public string Comments { get; set; }
	}
}
