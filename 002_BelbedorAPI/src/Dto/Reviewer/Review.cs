/*
 * Data contract for a review of a book, carrying its assignments, review, editorial and next
 * states, time window, reminder period and the lists of mandatory reviewers, optional reviewers
 * and authorized editors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
	[DataContract]
	public class Review
	{
		[DataMember]
		public int ReviewId { get; set; }
		[DataMember]
		public int BookId { get; set; }
		[DataMember]
		public string BookName { get; set; }
		/// <summary>
		/// No constructor initializes the list properties, so each stays null until a caller
		/// assigns it.
		/// </summary>
		[DataMember]
		public IList<BasicAssignment> Assignments { get; set; } 
		[DataMember]
		public int ReviewStateId { get; set; }
		[DataMember]
		public string ReviewStateText { get; set; }
		[DataMember]
		public int EditorialStateId { get; set; }
		[DataMember]
		public string EditorialStateText { get; set; }
		[DataMember]
		public int NextStateId { get; set; }
		[DataMember]
		public string NextStateText { get; set; }
		[DataMember]
		public DateTime StartDate { get; set; }
		[DataMember]
		public DateTime EndDate { get; set; }	
		/// <summary>
		/// A double, so fractional hours such as 1.5 can be sent.
		/// </summary>
		[DataMember]
		public double ReminderPeriodHours { get; set; }		
		[DataMember]
		public bool FinishOnMandatory { get; set; }
		[DataMember]
		public IList<BasicUser> MandatoryReviewers { get; set; }
		[DataMember]
		public int MinMandatoryUsers { get; set; }
		[DataMember]
		public IList<BasicUser> OptionalReviewers { get; set; }
		[DataMember]
		public IList<BasicUser> AuthorizedEditors { get; set; }
		[DataMember]
		public ReviewStatus Status { get; set; }
	}
}
