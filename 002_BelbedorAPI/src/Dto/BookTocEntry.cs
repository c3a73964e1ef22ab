using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
	[System.Serializable]
	[DataContract]
	public class BookTocEntry
	{
		/// <summary>
		/// Children starts empty rather than null, so leaves can be walked without a null check.
		/// </summary>
		public BookTocEntry()
		{
			Children = new List<BookTocEntry>();
		}

		/// <summary>
		/// Gets or sets object ID of the entry.
		/// </summary>
		[DataMember]
		public int ObjectId { get; set; }

		/// <summary>
		/// Gets or sets list of TOC entries that are nested under this entry.
		/// </summary>
		[DataMember]
		public IList<BookTocEntry> Children { get; set; }
	}
}
