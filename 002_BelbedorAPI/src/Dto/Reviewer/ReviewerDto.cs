/*
 * Data contracts for review data carried by the DataContract serializer. ReviewTocItem is a tree
 * node whose Children hold nested items; it carries review state and status, reviewer and editor
 * lists, and start and end dates. ReviewItemDetails is a flat record of one reviewed object's ids,
 * title and review state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
	[DataContract]
	public class ReviewTocItem
	{
		/// <summary>
		/// Uniquely identifies the ReviewTocItem in the ReviewItemTableOfContents table
		/// </summary>
		[DataMember]
		public int Id { get; set; }
		/// <summary>
		/// If this is a TOC Entry then this is the parent object ID
		/// </summary>
		[DataMember]
		public int ReviewId { get; set; }
		[DataMember]
		public string Title { get; set; }
		[DataMember]
		public int EntryType { get; set; }
		[DataMember]
		public bool IsLeaf { get; set; }

		[DataMember]
		public int ReleaseStateId { get; set; }

		[DataMember]
		public string ReviewStateName { get; set; }

		[DataMember]
		public ReviewState ObjectReviewState { get; set; }

		[DataMember]
		public ReviewStatus ReviewStatus { get; set; }

		/// <summary>
		/// Children has no initializer, so it stays null until assigned. IsLeaf is set separately,
		/// and nothing keeps the two in step.
		/// </summary>
		[DataMember]
		public List<ReviewTocItem> Children { get; set; }
		
		/// <summary>
		/// Css Class to match icon to item 
		/// </summary>
		[DataMember]
		public string IconCls { get; set; }

		[DataMember]
		public int ModifiedId { get; set; }

		[DataMember]
		public IList<BasicUser> MandatoryReviewers { get; set; }
		[DataMember]
		public IList<BasicUser> OptionalReviewers { get; set; }
		[DataMember]
		public IList<BasicUser> AuthorizedEditors { get; set; }
		[DataMember]
		public int CreatedBy { get; set; }

		/// <summary>
		/// When not assigned, StartDate and EndDate stay at DateTime's default value.
		/// </summary>
		[DataMember]
		public DateTime StartDate { get; set; }

		[DataMember]
		public DateTime EndDate { get; set; }

		[DataMember]
		public bool IsTopicInProgress { get; set; }
	}

	[DataContract]
	public class ReviewItemDetails
	{
		[DataMember]
		public int ReviewId { get; set; }

		[DataMember]
		public int ObjectId { get; set; }

		[DataMember]
		public int ModifiedId { get; set; }

		[DataMember]
		public int ReleaseStateId { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public ReviewState ObjectReviewState { get; set; }
	}
}
