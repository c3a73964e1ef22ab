using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;
using Belbedor.API.Exceptions;
using Belbedor.API.Factories;
using Belbedor.API.Server;
using Belbedor.Framework.Authentication;
using Belbedor.Framework.DataTypes;
using BelbeDor;
using BelbeDor.Reviewer;
using BelbeDor.Security;
using Belbedor.API.Dto;
using BelbeDor.Enums;
using Reviewer_Review = BelbeDor.Reviewer.Review;
using ReviewParticipantType = BelbeDor.Enums.ReviewParticipantType;
using ReviewTocItem = Belbedor.API.Dto.Reviewer.ReviewTocItem;
using BasicUser = Belbedor.API.Dto.BasicUser;
using ReviewStatus = BelbeDor.Enums.ReviewStatus;
using BaseObject = BelbeDor.BaseObject;

namespace Belbedor.API.Services.Reviewer
{
	using UserAccount = BelbeDor.UserAccount;

	/// <summary>
	/// Implements the <see cref="IReview" /> interface for processing Reviews and provides additional methods for interacting with the Service.
	/// </summary>
	[ServiceBehavior( InstanceContextMode = InstanceContextMode.Single )]
	[APIService( Address = "Review", Contract = typeof( IReview ) )]
    public class Review : ServiceBase, IReview
    {
		/// <summary>
		/// Returns the specified dto review from the data layer.
		/// </summary>
		/// <param name="reviewId">The review id.</param>
		/// <returns>The corresponding dto review</returns>
		public Dto.Reviewer.Review Get( int reviewId )
		{
			ValidateMethodCall();

			var review = new Reviewer_Review( Library, reviewId );
			var reviewAssignments = new ReviewAssignments( Library );
			reviewAssignments.LoadForReview( reviewId );

            var participants = new ReviewParticipants( Library );
            participants.LoadForReview( reviewId );

		    var mandatoryReviewers = new ReviewParticipants( Library );
            var optionalParticipants = new ReviewParticipants( Library );
            var editors = new ReviewParticipants( Library );

			// Participants are split by type. A participant of any other type is left out of the
			// result.
			foreach ( ReviewParticipant reviewParticipant in participants )
			{
				switch ( reviewParticipant.ParticipantType )
				{
					case ReviewParticipantType.mandatory:
						mandatoryReviewers.Add( reviewParticipant );
						break;
					case ReviewParticipantType.optional:
						optionalParticipants.Add( reviewParticipant );
						break;
					case ReviewParticipantType.editor:
						editors.Add( reviewParticipant );
						break;
				}
			}

			return ReviewerCore.GetReviewDto( review, reviewAssignments, mandatoryReviewers, optionalParticipants, editors );
		}

		/// <summary>
		/// Gets the active reviews (by user id)
		/// </summary>
		/// <param name="userID">User ID</param>
		/// <returns>List of review ids</returns>
		public List<int> ActiveReviewsByUserId(int userID)
		{
			ValidateMethodCall();

			List<int> returnList;

			var reviewParticipants = new ReviewParticipants(Library);
			// All participants are loaded, not just those for this user.
			reviewParticipants.Load();

			var dictionary = reviewParticipants.ActiveReviewsByUserId();
			dictionary.TryGetValue(userID, out returnList);
			
			// An unknown user gets an empty list, never null.
			return returnList ?? new List<int>();
		}

		/// <summary>
		/// Gets the review for cancel.
		/// </summary>
		/// <param name="reviewId">The review id.</param>
		/// <returns /> 
		public ReviewCancelItem GetReviewForCancel( int reviewId )
		{
			ValidateMethodCall();

			var coreReview = new Reviewer_Review( Library, reviewId );
			int noSuggestionsCount = 0;
			int suggestionsCount;
			var reviewTopics = new Dictionary<int, int>();
			var editorialTopics = new List<int>();

			var toc = GetServiceInstance<ReviewToc>();
			List<ReviewTocItem> items = toc.ResolveBookToc( reviewId, (int)ReleaseStateFilter.Released );

			GetReviewAndEditorialCount( ref reviewTopics, ref editorialTopics, items, coreReview );
			suggestionsCount = coreReview.GetReviewTopicsWithSuggestions().Count;
			noSuggestionsCount = reviewTopics.Count - suggestionsCount;

			// suggestionsCount comes from a separate query that is not limited to the topics
			// collected in reviewTopics, so it can be larger. For example, 3 review topics and 5
			// with suggestions give -2, which is clamped to 0.
			if ( noSuggestionsCount < 0 )
			{
				noSuggestionsCount = 0;
			}

			return ReviewerCore.GetReviewForCancelDto( coreReview, noSuggestionsCount, suggestionsCount, editorialTopics.Count );
		}

		/// <summary>
		/// Walks the tree depth-first, children before their parent. Topics in the review state map
		/// to their ModifiedId, and the first occurrence wins. Topics in the editorial state are
		/// collected once each. Any other state is ignored.
		/// </summary>
		private void GetReviewAndEditorialCount( ref Dictionary<int, int> reviewTopics, 
			ref List<int> editorialTopics, List<ReviewTocItem> items, Reviewer_Review coreReview )
		{
			foreach ( ReviewTocItem item in items )
			{
				if ( item.Children != null )
				{
					GetReviewAndEditorialCount( ref reviewTopics, ref editorialTopics, item.Children, coreReview );
				}

				if ( item.ReleaseStateId == coreReview.ReviewStateId )
				{
					if ( !reviewTopics.ContainsKey( item.Id ) )
					{
						reviewTopics.Add( item.Id, item.ModifiedId );
					}
				}
				else if ( item.ReleaseStateId == coreReview.EditorialStateId && !editorialTopics.Contains( item.Id ) )
				{
					editorialTopics.Add( item.Id );
				}
			}
		}

		/// <summary>
		/// Creates a review using the specified dto review.
		/// </summary>
		/// <param name="review">The review.</param>
		/// <returns /> 
		public Dto.Reviewer.Review Create( Dto.Reviewer.Review review )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );
			ChechIfReviewerOnly("create");

			ReviewerLicensing reviewLicensing = null;
            
			// Impersonated licensing is used only in SaaS mode with impersonation configured.
			// Every other case uses the plain constructor.
			if ( Library.LibraryOptions.SaasEnabled )
			{
				IdentityConfiguration config = ServerApplicationContext.Instance.Configuration.Identity;
				if ( config != null && config.Impersonate )
				{
					var userCredentials = new ImpersonateUser( config.DomainName, config.UserName, config.Password );
					reviewLicensing = new ReviewerLicensing( Library, userCredentials );
				}
				else
				{
					reviewLicensing = new ReviewerLicensing( Library );
				}
			}
			else
			{
				reviewLicensing = new ReviewerLicensing( Library );
			}

			var mandatoryUserIds = new List<int>();

			if ( review.MandatoryReviewers != null )
			{
				mandatoryUserIds = review.MandatoryReviewers.Select( bu => bu.Id ).ToList();
			}

			var optionalUserIds = new List<int>();

			if ( review.OptionalReviewers != null )
			{
				optionalUserIds = review.OptionalReviewers.Select( bu => bu.Id ).ToList();
			}

			var editorIds = new List<int>();

			if ( review.AuthorizedEditors != null )
			{
				editorIds = review.AuthorizedEditors.Select( bu => bu.Id ).ToList();
			}

			// Roles are checked before licenses are taken, so a role mismatch throws without
			// consuming any licenses.
			CheckRoles( reviewLicensing, mandatoryUserIds, optionalUserIds, editorIds );


			if ( !reviewLicensing.IncrementLicenses( GetUserIdsRequiringLicenses( mandatoryUserIds, optionalUserIds, editorIds ) ) )
			{
				// Licensing fails before the review is built or committed.
				throw new LicensesExhaustedException();
			}

			var coreReview = new Reviewer_Review( Library );
			ReviewerCore.SetCoreReviewProperties( coreReview, review, true );

			var validation = new Dictionary<int, string>();

			if (review.Assignments != null)
			{
				foreach (var assignment in review.Assignments)
				{
					// Dictionary.Add throws if two assignments share a VariableId.
					validation.Add(assignment.VariableId, assignment.Value);
				}
			}

			// A review with the same book, review state and variable assignments blocks creation.
			if (coreReview.ReviewExists(review.BookId, review.ReviewStateId, validation))
			{
				throw new ValidationException("Review Not Saved. An active review for this Book, Review State and Variable Assignments already exists.");
			}

			// The review is committed first because its ReviewId is needed for the assignments and
			// participants created next.
			coreReview.Commit();

			Dto.Reviewer.Review updatedReview = CompleteDtoReviewDetails( review, coreReview );

			// The review is marked in progress only after its participants and assignments exist.
			coreReview.CheckInProgress();

			return updatedReview;
		}

		/// <summary>
		/// Updates the specified dto review.
		/// </summary>
		/// <param name="reviewDto">The review dto.</param>
		/// <returns />
		public Dto.Reviewer.Review Update( Dto.Reviewer.Review reviewDto )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );
			ChechIfReviewerOnly("update");

			Dto.Reviewer.Review currentReview = Get( reviewDto.ReviewId );

			bool isCoreReviewDifferent = currentReview.ReviewId != reviewDto.ReviewId ||
				currentReview.BookId != reviewDto.BookId ||
				currentReview.ReviewStateId != reviewDto.ReviewStateId ||
				currentReview.EditorialStateId != reviewDto.EditorialStateId ||
				currentReview.NextStateId != reviewDto.NextStateId ||
				currentReview.StartDate != reviewDto.StartDate ||
				currentReview.EndDate != reviewDto.EndDate ||
				currentReview.ReminderPeriodHours != reviewDto.ReminderPeriodHours ||
				currentReview.MinMandatoryUsers != reviewDto.MinMandatoryUsers ||
				currentReview.FinishOnMandatory != reviewDto.FinishOnMandatory;

			// Null assignments on the incoming dto count as unchanged, which matches
			// CreateReviewAssignments leaving stored assignments alone when they are null.
			bool areAssignmentsDifferent = reviewDto.Assignments != null && !reviewDto.Assignments.SequenceEqual( currentReview.Assignments,
				new BasicAssignmentComparer() );

			// SequenceEqual throws on a null list, so AuthorizedEditors, MandatoryReviewers and
			// OptionalReviewers must be set on both dtos. It compares in order, so the same users
			// in a different order count as a change.
			bool areEditorsDifferent = !reviewDto.AuthorizedEditors.SequenceEqual( currentReview.AuthorizedEditors,
				new BasicUserComparer() );

			bool areMandatoryReviewersDifferent = !reviewDto.MandatoryReviewers.SequenceEqual( currentReview.MandatoryReviewers,
				new BasicUserComparer() );

			bool areOptionalReviewersDifferent = !reviewDto.OptionalReviewers.SequenceEqual( currentReview.OptionalReviewers,
				new BasicUserComparer() );


			var newMandatoryUserIds = new List<int>();

			if ( reviewDto.MandatoryReviewers != null )
			{
				newMandatoryUserIds = reviewDto.MandatoryReviewers.Select( bu => bu.Id ).ToList();
			}

			var newOptionalUserIds = new List<int>();

			if ( reviewDto.OptionalReviewers != null )
			{
				newOptionalUserIds = reviewDto.OptionalReviewers.Select( bu => bu.Id ).ToList();
			}

			var newEditorIds = new List<int>();

			if ( reviewDto.AuthorizedEditors != null )
			{
				newEditorIds = reviewDto.AuthorizedEditors.Select( bu => bu.Id ).ToList();
			}


			ReviewerLicensing reviewLicensing = null;
			// The identity configuration is read only in SaaS mode. Otherwise config stays null
			// and plain licensing is used.
			IdentityConfiguration config = Library.LibraryOptions.SaasEnabled ? ServerApplicationContext.Instance.Configuration.Identity : null;
			if ( config != null && config.Impersonate )
			{
				var userCredentials = new ImpersonateUser( config.DomainName, config.UserName, config.Password );
				reviewLicensing = new ReviewerLicensing( Library, userCredentials );
			}
			else
			{
				reviewLicensing = new ReviewerLicensing( Library );
			}

			// check roles
			CheckRoles( reviewLicensing, newMandatoryUserIds, newOptionalUserIds, newEditorIds );

			// Licenses are recalculated only when mandatory or optional reviewers change. An
			// editor-only change skips this block but still reaches DoUpdate.
			if ( areMandatoryReviewersDifferent || areOptionalReviewersDifferent )
			{
				// list built off all participants to start off with
				List<int> currentUserIds = GetUserIdsRequiringLicenses( currentReview.MandatoryReviewers.Select( u => u.Id ),
					currentReview.OptionalReviewers.Select( u => u.Id ), currentReview.AuthorizedEditors.Select( u => u.Id ) );

				// list built off the participants selected
				List<int> newUserIds = GetUserIdsRequiringLicenses( newMandatoryUserIds, newOptionalUserIds, newEditorIds );

				// build up a list of the items to go in and come out
				List<int> intersect = currentUserIds.Except( newUserIds ).ToList();
				// Users leaving the review land in intersect and users joining land in except,
				// despite the names. For example, current [1,2,3] and new [2,3,4] give intersect
				// [1] and except [4]. Except also drops duplicates, so a user listed twice still
				// moves one license.
				List<int> except = newUserIds.Except( currentUserIds ).ToList();

				// remove the ones we need to
				reviewLicensing.DecrementLicenses( intersect, currentReview.ReviewId );

				// add in the new ones
				if ( !reviewLicensing.IncrementLicenses( except ) )
				{
					// failed
					reviewLicensing.IncrementLicenses( intersect );
					// If the new users cannot all be licensed, the leaving users get their
					// licenses back before throwing, and the review is not written.
					throw new LicensesExhaustedException();
				}
			}

			if ( isCoreReviewDifferent || areAssignmentsDifferent || areEditorsDifferent || areMandatoryReviewersDifferent || areOptionalReviewersDifferent )
			{
				return DoUpdate( reviewDto );
			}

			// When nothing differs, no write happens and the stored review is returned.
			return currentReview;
		}

		private Dto.Reviewer.Review DoUpdate( Dto.Reviewer.Review reviewDto )
		{
			var coreReview = new Reviewer_Review( Library, reviewDto.ReviewId );
			ReviewerCore.SetCoreReviewProperties( coreReview, reviewDto, true );
			coreReview.Commit();

			return CompleteDtoReviewDetailsForUpdate( reviewDto, coreReview );
		}

		/// <summary>
		/// Deletes the review using the specified review id.
		/// </summary>
		/// <param name="reviewId">The review id.</param>
		/// <returns /> 
		public bool Delete( int reviewId )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );
			ChechIfReviewerOnly("delete");

			Reviewer_Review coreReview = new Reviewer_Review( Library, reviewId );

			bool isReviewDeleted = false;

			// if the review is not active, check we can delete it and delete it
			if ( coreReview.Status == ReviewStatus.NotStarted )
			{
				isReviewDeleted = DeleteReview( coreReview );
			}
			// if the review is active we need to check everything is OK to delete it
			else if ( coreReview.Status == ReviewStatus.InProgress )
			{
				if ( CanBeDeleted( coreReview ) )
				{
					isReviewDeleted = DeleteReview( coreReview );
				}
			}

			return isReviewDeleted;
		}

		/// <summary>
		/// Cancels the specified review id.
		/// </summary>
		/// <param name="reviewId">The review id.</param>
		/// <param name="noSuggestionsReleaseStateId">The no suggestions release state id.</param>
		/// <param name="suggestionsReleaseStateId">The suggestions release state id.</param>
		/// <param name="editorialReleaseStateId">The editorial release state id.</param>
		public void Cancel( int reviewId, int noSuggestionsReleaseStateId, int suggestionsReleaseStateId, int editorialReleaseStateId )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );
			ChechIfReviewerOnly("cancel");	

			Reviewer_Review coreReview = new Reviewer_Review( Library, reviewId );

			// A second cancel returns without touching topics or licenses.
			if ( coreReview.Status == ReviewStatus.Cancelled )
			{
				return;	// already cancelled, nothing to do
			}

			var reviewTopics = new Dictionary<int, int>();
			var editorialTopics = new List<int>();
			var topicsWithSuggestions = new List<int>();
			var releaseStatesAndObjects = new MultiDictionary<int, int>();

			var toc = GetServiceInstance<ReviewToc>();

			List<ReviewTocItem> items = toc.ResolveBookToc( reviewId, (int)ReleaseStateFilter.Released );

			GetReviewAndEditorialCount( ref reviewTopics, ref editorialTopics, items, coreReview );

			topicsWithSuggestions = coreReview.GetReviewTopicsWithSuggestions();

			// move topics with suggestions or without suggestions back to their release states respectively
			foreach ( KeyValuePair<int, int> info in reviewTopics )
			{
				int objectId = info.Key;
				// Topics with suggestions go to suggestionsReleaseStateId and the rest go to
				// noSuggestionsReleaseStateId.
				if ( topicsWithSuggestions.Contains( objectId ) )
				{
					releaseStatesAndObjects.Add( suggestionsReleaseStateId, objectId );
				}
				else
				{
					releaseStatesAndObjects.Add( noSuggestionsReleaseStateId, objectId );
				}
			}

			// move all editorial topics back to the editorial release state
			foreach ( int objectId in editorialTopics )
			{
				releaseStatesAndObjects.Add( editorialReleaseStateId, objectId );
			}

			// assert that all states exist in the database
			foreach ( var state in releaseStatesAndObjects.Keys )
			{
				if ( !Library.ReleaseStates.ContainsKey( state ) )
				{
					if (releaseStatesAndObjects[state].Count > 0)
					{
						throw new ValidationException( "", "" );
					}
				}
			}

			// release all topics to their release states
			foreach ( int state in releaseStatesAndObjects.Keys )
			{
				foreach ( int objectId in releaseStatesAndObjects[state] )
				{
					var topic = new BaseObject( Library, objectId ) { StateID = state };
					topic.Commit();
				}
			}

			// now we cancel the review
			coreReview.CancelReview();

			// finally remove the licenses for this review
			coreReview.RemoveLicenses();
		}

		/// <summary>
		/// Completes the specified review id.
		/// </summary>
		/// <param name="reviewId">The review id.</param>
		public void Complete( int reviewId )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );

			Reviewer_Review coreReview = new Reviewer_Review( Library, reviewId );

			// Only an in-progress review is completed. For any other status this returns without
			// changes.
			if ( coreReview.Status != ReviewStatus.InProgress )
			{
				// return if the review is not in progress since we will not be able to move any topics to editorial if its completed already (everything is already in editorial)
				return;
			}

			var toc = GetServiceInstance<ReviewToc>();

			List<ReviewTocItem> items = toc.ResolveBookToc( reviewId, (int)ReleaseStateFilter.Released );

			var reviewTopics = new Dictionary<int, int>();
			var editorialTopics = new List<int>();

			GetReviewAndEditorialCount( ref reviewTopics, ref editorialTopics, items, coreReview );

			// move all review topics to editorial
			foreach ( KeyValuePair<int, int> topic in reviewTopics )
			{
				// ModifiedId is passed so the review item fetched is the one recorded in the table
				// of contents.
				MoveTopicToEditorial( reviewId, topic.Key, topic.Value );
			}

			// now we complete the review
			coreReview.ManuallyCompleteReview();

			// finally remove those licenses locked by this review
			coreReview.RemoveLicenses();
		}

		private void MoveTopicToEditorial( int reviewId, int objectId, int modifiedId )
		{
			var reviewItemService = GetServiceInstance<ReviewItem>();
			Dto.Reviewer.ReviewItem item = reviewItemService.Get( reviewId, objectId, modifiedId );
			reviewItemService.MoveToEditorial( item );
		}

		private Dto.Reviewer.Review CompleteDtoReviewDetails( Dto.Reviewer.Review review, Reviewer_Review coreReview )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );

			// Assignments
			var reviewAssignments = new ReviewAssignments( Library );
			CreateReviewAssignments(reviewAssignments, review, coreReview.ReviewId );

			// delete any current participants for this review based on it's id
			var reviewParticipant = new ReviewParticipant( Library );
			// All stored participants are deleted before the lists are recreated, so repeated
			// calls do not duplicate them.
			reviewParticipant.DeleteParticipantsFromReview( coreReview.ReviewId );

			// create the participant lists and polulate them
			var mandatoryReviewers = new ReviewParticipants( Library );
			CreateParticipants( mandatoryReviewers, review.MandatoryReviewers, coreReview.ReviewId, ReviewParticipantType.mandatory );

			var optionalParticipants = new ReviewParticipants( Library );
			CreateParticipants( optionalParticipants, review.OptionalReviewers, coreReview.ReviewId, ReviewParticipantType.optional );

			var authorizedEditors = new ReviewParticipants( Library );
			CreateParticipants( authorizedEditors, review.AuthorizedEditors, coreReview.ReviewId, ReviewParticipantType.editor );

			// create the review dto and return it
			return ReviewerCore.GetReviewDto( coreReview, reviewAssignments, mandatoryReviewers, optionalParticipants, authorizedEditors );
		}

		private Dto.Reviewer.Review CompleteDtoReviewDetailsForUpdate( Dto.Reviewer.Review review, Reviewer_Review coreReview )
		{
			ValidateMethodCall( VALIDATE_SAASMODE_ONLY );

			// Assignments
			var reviewAssignments = new ReviewAssignments( Library );
			CreateReviewAssignments( reviewAssignments, review, coreReview.ReviewId );

			// All three participant lists on the dto must be non-null here, because ToList throws
			// on null.
			List<BasicUser> mandatoryReviewers = review.MandatoryReviewers.ToList();
			List<BasicUser> optionalParticipants = review.OptionalReviewers.ToList();
			List<BasicUser> authorizedEditors = review.AuthorizedEditors.ToList();

			// current participatns
			var currentParticipants = new ReviewParticipants( Library );
			currentParticipants.LoadForReview( review.ReviewId );

			var participantsToRemove = new List<ReviewParticipant>();

			foreach ( ReviewParticipant reviewParticipant in currentParticipants )
			{
				switch ( reviewParticipant.ParticipantType )
				{
					case ReviewParticipantType.mandatory:

						// An empty incoming list means every current participant of this type is
						// removed.
						if ( mandatoryReviewers.Count < 1 )
						{
							// need to remove it
							participantsToRemove.Add( reviewParticipant );
						}
						else
						{
							var tempUser = new BasicUser();

							// loop through all mandatory reviewers on the collection being passed in
							for ( int i = 0; i < mandatoryReviewers.Count; i++ )
							{
								// active participant on review matches a mandatory reviewer on the review dto
								if ( reviewParticipant.UserId == mandatoryReviewers[i].Id )
								{
									// store the match
									tempUser = mandatoryReviewers[i];
									break;
								}
								// need to remove it
								if ( i == mandatoryReviewers.Count - 1 )
								{
									participantsToRemove.Add( reviewParticipant );
								}
							}

							// did we find a match?
							if ( tempUser.Id > 0 && !String.IsNullOrEmpty( tempUser.Name ) )
							{
								// remove from dto list as already in core layer
								mandatoryReviewers.Remove( tempUser );
							}
						}
						break;

					case ReviewParticipantType.optional:

						if ( optionalParticipants.Count < 1 )
						{
							// need to remove it
							participantsToRemove.Add( reviewParticipant );
						}
						else
						{
							var tempUser = new BasicUser();

							// loop through all optional participants on the collection being passed in
							for ( int i = 0; i < optionalParticipants.Count; i++ )
							{
								// active participant on review matches an optional participant on the review dto
								if ( reviewParticipant.UserId == optionalParticipants[i].Id )
								{
									// store the match
									tempUser = optionalParticipants[i];
									break;
								}
								// need to remove it
								if ( i == optionalParticipants.Count - 1 )
								{
									participantsToRemove.Add( reviewParticipant );
								}
							}

							// did we find a match?
							if ( tempUser.Id > 0 && !String.IsNullOrEmpty( tempUser.Name ) )
							{
								// remove from dto list as already in core layer
								optionalParticipants.Remove( tempUser );
							}
						}
						break;

					case ReviewParticipantType.editor:
						if ( authorizedEditors.Count < 1 )
						{
							// need to remove it
							participantsToRemove.Add( reviewParticipant );
						}
						else
						{
							var tempUser = new BasicUser();

							// loop through all editors on the collection being passed in
							for ( int i = 0; i < authorizedEditors.Count; i++ )
							{
								// active participant on review matches an authorized editor on the review dto
								if ( reviewParticipant.UserId == authorizedEditors[i].Id )
								{
									// store the match
									tempUser = authorizedEditors[i];
									break;
								}
								// need to remove it
								if ( i == authorizedEditors.Count - 1 )
								{
									participantsToRemove.Add( reviewParticipant );
								}
							}

							if ( tempUser.Id > 0 && !String.IsNullOrEmpty( tempUser.Name ) )
							{
								// remove from dto list as already in core layer
								authorizedEditors.Remove( tempUser );
							}
						}
						break;
				}
			}

			// remove unwanted partcipants
			foreach ( var participant in participantsToRemove )
			{
				participant.Remove();
			}

			// create the participant lists for adding
			var mandatoryReviewersToAdd = new ReviewParticipants( Library );
			CreateParticipants( mandatoryReviewersToAdd, mandatoryReviewers, coreReview.ReviewId, ReviewParticipantType.mandatory );

			var optionalParticipantsToAdd = new ReviewParticipants( Library );
			CreateParticipants( optionalParticipantsToAdd, optionalParticipants, coreReview.ReviewId, ReviewParticipantType.optional );

			var authorizedEditorsToAdd = new ReviewParticipants( Library );
			CreateParticipants( authorizedEditorsToAdd, authorizedEditors, coreReview.ReviewId, ReviewParticipantType.editor );

			// return the review with the participants it kept and the ones just added
			return Get( coreReview.ReviewId );
		}

		private void CreateReviewAssignments( ReviewAssignments reviewAssignments, Dto.Reviewer.Review review,
			int reviewId )
		{
			// Null assignments leave stored assignments untouched. An empty list deletes them all
			// and adds none.
			if ( review.Assignments == null )
				return;

			var tempAssignments = new ReviewAssignment(Library);
			tempAssignments.DeleteAssignmentsFromReview(reviewId);
			foreach ( BasicAssignment assignment in review.Assignments )
			{
				var reviewAssignment = new ReviewAssignment( Library );
				ReviewerCore.SetCoreReviewAssignment( Library, reviewAssignment, reviewId, assignment );
				reviewAssignment.Commit();
				reviewAssignments.Add( reviewAssignment );
			}
		}

		private void CreateParticipants( ReviewParticipants reviewParticipants, IList<BasicUser> participants,
			int reviewId, ReviewParticipantType participantType )
		{
			// A null or empty list adds nothing and removes nothing.
			if ( participants == null || participants.Count == 0 )
				return;

			foreach ( BasicUser participant in participants )
			{
				var reviewParticipant = new ReviewParticipant( Library );

				ReviewerCore.SetCoreReviewParticipant( reviewParticipant, reviewId, participant.Id, participant.Name,
					participantType );

				reviewParticipant.Commit();
				reviewParticipants.Add( reviewParticipant );
			}
		}

		private bool CanBeDeleted( Reviewer_Review review )
		{
			var reviewSuggestions = new BelbeDor.Reviewer.ReviewSuggestion( Library );
			int suggestions = reviewSuggestions.GetSuggestionCountForReview( review.ReviewId );

			// CanBeDeleted either throws or returns true, so the caller never sees false.
			if ( suggestions > 0 )
				throw new ValidationException( "Review cannot be deleted as it contains suggestions." );


			var toc = GetServiceInstance<ReviewToc>();
			List<ReviewTocItem> items = toc.ResolveBookToc( review.ReviewId, (int)ReleaseStateFilter.Released );


			CheckForTopicsInReview( items, review );

			return true;
		}

		private void CheckForTopicsInReview( List<ReviewTocItem> items, Reviewer_Review review )
		{
			foreach ( ReviewTocItem item in items )
			{
				if ( item.Children != null )
				{
					CheckForTopicsInReview( item.Children, review );
				}

				// Any topic already in the review or editorial state blocks deletion, at any depth
				// of the tree.
				if ( item.ReleaseStateId == review.EditorialStateId || item.ReleaseStateId == review.ReviewStateId )
				{
					throw new ValidationException( "Review cannot be deleted as it contains objects already in review." );
				}
			}
		}

		private bool DeleteReview( Reviewer_Review coreReview )
		{
			try
			{
				// Licenses are released first, then participants and assignments, and the review
				// record last.
				coreReview.RemoveLicenses();

				var reviewParticipant = new ReviewParticipant( Library );
				reviewParticipant.DeleteParticipantsFromReview( coreReview.ReviewId );

				var reviewAssignment = new ReviewAssignment( Library );
				reviewAssignment.DeleteAssignmentsFromReview( coreReview.ReviewId );
				coreReview.Delete();
			}
			catch ( Exception e )
			{
				// Any failure during deletion is rethrown as a ValidationException carrying the
				// review id and the original message.
				throw new ValidationException( "Failed to delete review: " + coreReview.ReviewId + ", " + e.Message );
			}

			return true;
		}

		private void CheckRoles( ReviewerLicensing licensing, List<int> mandatoryUserIds, List<int> optionalUserIds, List<int> editorIds )
		{
			// Mismatches are gathered for all three lists so that a single exception reports every
			// user lacking a role.
			var usersDoNotHaveCorrectRole = new Dictionary<Dto.Reviewer.ReviewParticipantType, List<int>>();

			List<UserAccount> mandatoryusers = licensing.CheckRoles( mandatoryUserIds, SecurityRoleFlag.Reviewer );
			if ( mandatoryusers.Count > 0 )
			{
				usersDoNotHaveCorrectRole[Dto.Reviewer.ReviewParticipantType.mandatory] = mandatoryusers.Select( u => u.UserID ).ToList();
			}

			List<UserAccount> optionalusers = licensing.CheckRoles( optionalUserIds, SecurityRoleFlag.Reviewer );
			if ( optionalusers.Count > 0 )
			{
				usersDoNotHaveCorrectRole[Dto.Reviewer.ReviewParticipantType.optionalParticipant] =
					optionalusers.Select( u => u.UserID ).ToList();
			}

			// Editors need the Author role, while mandatory and optional reviewers need the
			// Reviewer role.
			List<UserAccount> editors = licensing.CheckRoles( editorIds, SecurityRoleFlag.Author );
			if ( editors.Count > 0 )
			{
				usersDoNotHaveCorrectRole[Dto.Reviewer.ReviewParticipantType.editor] = editors.Select( u => u.UserID ).ToList();
			}

			if ( usersDoNotHaveCorrectRole.Keys.Count > 0 )
			{
				throw new LicenseRoleMismatchException( usersDoNotHaveCorrectRole );
			}
		}

		/// <summary>
		/// The result holds the mandatory ids followed by the optional ids. Duplicates are kept, so
		/// a user in both lists is counted twice.
		/// </summary>
		private List<int> GetUserIdsRequiringLicenses( IEnumerable<int> mandatoryUserIds, IEnumerable<int> optionalUserIds, IEnumerable<int> editorIds )
		{
			// build up a list of all the participants involved
			var currentUserIds = new List<int>();
			currentUserIds.AddRange( mandatoryUserIds );
			currentUserIds.AddRange( optionalUserIds );

			return currentUserIds;
		}

		private void ChechIfReviewerOnly(string action)
		{
			UserAccount user = Library.CurrentUser;
			
			// A user whose reviewer flag is anything but No, and who has no author, localizer or
			// supervisor flag, may not create, update, delete or cancel reviews.
			if (user.Reviewer != GlobalConstants.InheritBoolean.No &&
					user.Author == GlobalConstants.InheritBoolean.No &&
					user.Localizer == GlobalConstants.InheritBoolean.No &&
					user.Supervisor == GlobalConstants.InheritBoolean.No) {
						throw new ValidationException("Reviewer only user cannot " + action + " reviewe");
			}
		}
	}
}
