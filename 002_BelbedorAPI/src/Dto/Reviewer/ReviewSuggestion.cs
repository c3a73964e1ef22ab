/*
 * Data contract for one user's suggestion on a review item, holding its text, comment, date,
 * offsets and dependencies, editorial status, and agree and disagree counts.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
	[DataContract]
	public class ReviewSuggestion
	{
		[DataMember]
		public int ReviewSuggestionId { get; set; }
		[DataMember]
		public int ReviewItemId { get; set; }
		[DataMember]
		public int UserId { get; set; }
		[DataMember]
		public string Username { get; set; }
		[DataMember]
		public ReviewSuggestionType SuggestionType { get; set; }
		[DataMember]
		public string SuggestionText { get; set; }
		/// <summary>
		/// Without a default, an unset date serializes as DateTime's default value.
		/// </summary>
		[DataMember]
		public DateTime SuggestionDate { get; set; }
		[DataMember]
		public string Comment { get; set; }
		/// <summary>
		/// Start and end offsets are plain integers, and no code here checks that the start comes
		/// before the end.
		/// </summary>
		[DataMember]
		public int StartOffset { get; set; }
		[DataMember]
		public int EndOffset { get; set; }
		[DataMember]
		public int StartDependency { get; set; }
		[DataMember]
		public int EndDependency { get; set; }
		[DataMember]
		public ReviewEditorialStatus EditorialStatus { get; set; }
		[DataMember]
		public int SyncroClock { get; set; }
		[DataMember]
		public int AgreeCount { get; set; }
		[DataMember]
		public int DisagreeCount { get; set; }
		[DataMember]
		public bool UserHasRated { get; set; }	
		[DataMember]
		public string SelectedText { get; set; }
	}
}
