using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
	/// <summary>
	/// What cancelling a review would move: its topics with and without suggestions, and those in
	/// the editorial state.
	/// </summary>
	[DataContract]
	public class ReviewCancelItem
	{
		[DataMember]
		public int ReviewId { get; set; }

		[DataMember]
		public int ReviewStateId { get; set; }

		[DataMember]
		public string ReviewStateText { get; set; }

		[DataMember]
		public int EditorialStateId { get; set; }

		[DataMember]
		public string EditorialStateText { get; set; }

		[DataMember]
		public int ReviewTopicsWithNoSuggestions { get; set; }

		[DataMember]
		public int ReviewTopicsWithSuggestions { get; set; }

		[DataMember]
		public int EditorialTopics { get; set; }
	}
}
