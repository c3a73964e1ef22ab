/*
 * Copies API data-transfer objects onto core library objects so that a service can commit them;
 * the Book service, for instance, calls SetBookProperties, then ApplyTemplate when the template
 * differs, then Commit. Each object setter first runs the private SetBaseObjectProperties, which
 * writes identity fields only when creating. It then copies the print, help and web settings,
 * turning bools into the core form with CoreDataConverter.GetCoreBool and enums into numbers with
 * casts. Lists on the core object are cleared and rebuilt from the DTO, so each call replaces them
 * rather than merging. The group and user setters fill accounts instead and skip the base object
 * step.
 */
using System;
using System.Collections.Generic;
using Belbedor.Framework.Caching;

namespace Belbedor.API
{
	internal class CoreObjectFactory
	{
		#region Public methods
		/// <summary>
		/// isCreate only reaches the base step; the topic's own fields are written the same way on
		/// create and on update.
		/// </summary>
		public static void SetTopicProperties(BelbeDor.Topic topicCore, Dto.Topic topicDto, bool isCreate)
		{
			SetBaseObjectProperties(topicCore, topicDto, isCreate);

			topicCore.IncludeInDocument = Business.CoreDataConverter.GetCoreBool(topicDto.IncludeInPrint);
			topicCore.IncludeInHelp = Business.CoreDataConverter.GetCoreBool(topicDto.IncludeInHelp);
			topicCore.IncludeInHTML = Business.CoreDataConverter.GetCoreBool(topicDto.IncludeInWeb);
			//print
			topicCore.Heading = topicDto.PrintHeading;
			topicCore.HeadingStyle = topicDto.PrintHeadingStyleId;
			topicCore.SuperHeading = topicDto.PrintSuperHeading;
			// Enum values are cast straight to the number the core stores, so the enum's
			// underlying values must match the core's codes; nothing here checks the range.
			topicCore.AutoNumber = (int) topicDto.PrintHeadingAutoNumberStyle;
			topicCore.BreakType = (int) topicDto.PrintBreak;
			topicCore.DocMedia = topicDto.PrintMediaId;
			//help
			topicCore.HelpHeading = topicDto.HelpHeading;
			topicCore.HelpHeadingStyle = topicDto.HelpHeadingStyleId;
			topicCore.NonScrolling = Business.CoreDataConverter.GetCoreBool(topicDto.HelpNonScrolling);
			topicCore.TopicMacroID = topicDto.HelpMacroId;
			topicCore.IncludeInSequence = Business.CoreDataConverter.GetCoreBool(topicDto.HelpIncludeInBrowseSequence);
			topicCore.NewSequence = Business.CoreDataConverter.GetCoreBool(topicDto.HelpStartNewBrowseSequence);
			topicCore.JumpWindow = topicDto.HelpWindowId;
			topicCore.JumpType = (short) topicDto.HelpTocDisplay;
			topicCore.JumpMacroID = topicDto.HelpTocMacroId;
			//html
			topicCore.HTMLHeading = topicDto.WebHeading;
			topicCore.HTMLFileName = topicDto.WebFilename;
			topicCore.HTMLMedia = topicDto.WebMediaId;
			topicCore.HTMLNewPage = Business.CoreDataConverter.GetCoreBool(topicDto.WebStartNewPage);
			topicCore.HTMLTitle = topicDto.WebTitle;

		}

		public static void SetFileProperties(BelbeDor.File fileCore, Dto.File fileDto, bool isCreate)
		{
			SetBaseObjectProperties(fileCore, fileDto, isCreate);

			fileCore.IncludeInDocument = Business.CoreDataConverter.GetCoreBool(fileDto.IncludeInPrint);
			fileCore.IncludeInHelp = Business.CoreDataConverter.GetCoreBool(fileDto.IncludeInHelp);
			fileCore.IncludeInHTML = Business.CoreDataConverter.GetCoreBool(fileDto.IncludeInWeb);

			fileCore.HLink = fileDto.HyperlinkId;

			fileCore.PrintFileType = (int) fileDto.PrintSourceType;
			fileCore.DocFolder = fileDto.PrintDirectory;
			fileCore.Filename = fileDto.PrintFileName;
			fileCore.DocOutputFormat = (int) fileDto.PrintOutputFormat;
			fileCore.Style = fileDto.PrintParagraphStyleId;
			// Sizing method and bitmap alignment are narrowed to Int16 to fit the core fields,
			// while most other enum settings in this method go to int.
			fileCore.SizingMethod = (Int16) fileDto.PrintSizingMethod;
			fileCore.ScaleWidth = fileDto.PrintScaleWidth;
			fileCore.ScaleHeight = fileDto.PrintScaleHeight;
			fileCore.SizeWidth = fileDto.PrintSizeWidth;
			fileCore.SizeHeight = fileDto.PrintSizeHeight;
			fileCore.Caption = fileDto.PrintCaption;
			fileCore.CaptionPosition = (int) fileDto.PrintCaptionPosition;
			fileCore.Label = (int) fileDto.PrintLabelType;
			fileCore.TopBorder = (int) fileDto.PrintBorderTop;
			fileCore.BottomBorder = (int) fileDto.PrintBorderBottom;
			fileCore.LeftBorder = (int) fileDto.PrintBorderLeft;
			fileCore.RightBorder = (int) fileDto.PrintBorderRight;

			fileCore.HelpFileType = (int) fileDto.HelpSourceType;
			fileCore.HelpFolder = fileDto.HelpDirectory;
			fileCore.HelpFileName = fileDto.HelpFileName;
			fileCore.HelpOutputFormat = (int) fileDto.HelpOutputFormat;
			fileCore.HelpStyle = fileDto.HelpParagraphStyleId;
			fileCore.HelpSizingMethod = (Int16) fileDto.HelpSizingMethod;
			fileCore.HelpScaleWidth = fileDto.HelpScaleWidth;
			fileCore.HelpScaleHeight = fileDto.HelpScaleHeight;
			fileCore.HelpSizeWidth = fileDto.HelpSizeWidth;
			fileCore.HelpSizeHeight = fileDto.HelpSizeHeight;
			fileCore.HelpBmpAlign = (Int16) fileDto.HelpBitmapAlignment;
			fileCore.HelpTransparent = Business.CoreDataConverter.GetCoreBool(fileDto.HelpBitmapTransparent);
			fileCore.HelpShowPlaybar = Business.CoreDataConverter.GetCoreBool(fileDto.HelpVideoShowPlayBar);
			fileCore.HelpShowMenuButton = Business.CoreDataConverter.GetCoreBool(fileDto.HelpVideoShowMenuButton);
			fileCore.HelpAutoRepeat = Business.CoreDataConverter.GetCoreBool(fileDto.HelpVideoAutoRepeat);
			fileCore.HelpAutoPlay = Business.CoreDataConverter.GetCoreBool(fileDto.HelpVideoAutoPlay);

			fileCore.HTMLFileType = (int) fileDto.WebSourceType;
			fileCore.HTMLFolder = fileDto.WebDirectory;
			fileCore.HTMLFileName = fileDto.WebFileName;
			fileCore.HTMLOutputFormat = (int) fileDto.WebOutputFormat;
			fileCore.HTMLAltText = fileDto.WebAlternateText;
			fileCore.HTMLSizeWidth = fileDto.WebSizeWidth;
			fileCore.HTMLSizeHeight = fileDto.WebSizeHeight;
			fileCore.HTMLHSpace = fileDto.WebSpacingHorizontal;
			fileCore.HTMLVSpace = fileDto.WebSpacingVertical;
			// Web alignment is the one setting here that goes through a converter method instead
			// of a cast, so its mapping lives in CoreDataConverter.
			fileCore.HTMLAlignment = Business.CoreDataConverter.GetCoreFileWebAlignment(fileDto.WebAlignment);
			fileCore.HTMLBorder = fileDto.WebBorder;
			fileCore.HTMLImageMap = fileDto.WebImageMap;
			fileCore.HTMLStart = (int) fileDto.WebStartVideo;
			fileCore.HTMLControls = Business.CoreDataConverter.GetCoreBool(fileDto.WebVideoControls);
			fileCore.HTMLLoop = (Int16) fileDto.WebVideoReplay;
			fileCore.HTMLNumLoop = fileDto.WebVideoReplayAmount;
			// Clearing first makes the DTO list the complete set: an empty DTO list removes all
			// additional files, and each name becomes a new AdditionalFile.
			fileCore.WebAdditionalFiles.Clear();
			foreach (String fileName in fileDto.WebAdditionalFiles)
			{
				fileCore.WebAdditionalFiles.Add(new BelbeDor.AdditionalFile(fileName));
			}
		}

		public static void SetHyperlinkProperties(BelbeDor.HyperLink hyperlinkCore, Dto.Hyperlink hyperlinkDto, bool isCreate)
		{
			SetBaseObjectProperties(hyperlinkCore, hyperlinkDto, isCreate);

			hyperlinkCore.IncludeInDocument = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.IncludeInPrint);
			hyperlinkCore.IncludeInHelp = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.IncludeInHelp);
			hyperlinkCore.IncludeInHTML = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.IncludeInWeb);

			// Link type and footnote settings are cast to short or int to fit the core fields. The
			// DTO and core names differ, so this block is where each pair is matched.
			hyperlinkCore.LinkType = (short) hyperlinkDto.PrintLinkType;
			hyperlinkCore.ReferenceText = hyperlinkDto.PrintCrossReferenceText;
			hyperlinkCore.IncludeHeading = (short) hyperlinkDto.PrintCrossReferenceIncludeHeading;
			hyperlinkCore.PageNumber = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.PrintCrossReferenceIncludePageNumber);
			hyperlinkCore.PageNumRefText = hyperlinkDto.PrintCrossReferenceIncludePageNumberText;
			hyperlinkCore.Enclose = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.PrintCrossReferenceBrackets);
			hyperlinkCore.NoteNumberType = (short) hyperlinkDto.PrintFootnoteNumberType;
			hyperlinkCore.NoteNumberFormat = (int) hyperlinkDto.PrintFootnoteNumberFormat;
			hyperlinkCore.NoteCustomRef = hyperlinkDto.PrintFootnoteCustom;

			hyperlinkCore.JumpType = (short) hyperlinkDto.HelpLinkType;
			hyperlinkCore.WindowID = hyperlinkDto.HelpLinkWindow;
			hyperlinkCore.IncludeButton = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.HelpLinkIncludeButton);
			hyperlinkCore.RemUnderline = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.HelpLinkRemoveUnderline);

			hyperlinkCore.HTMLJumpType = (short) hyperlinkDto.WebLinkType;
			hyperlinkCore.HTMLTarget = hyperlinkDto.WebWindowName;
			hyperlinkCore.HTMLUseJavaScript = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.WebWindowUseJavaScript);
			hyperlinkCore.HTMLToolbar = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.WebWindowShowToolbar);
			hyperlinkCore.HTMLResize = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.WebWindowResizable);
			hyperlinkCore.HTMLStatus = Business.CoreDataConverter.GetCoreBool(hyperlinkDto.WebWindowStatusVisible);
			hyperlinkCore.HHFontName = hyperlinkDto.WebHelpPopupFontName;
			hyperlinkCore.HHFontSize = hyperlinkDto.WebHelpPopupFontSize;
			hyperlinkCore.HHMarginsLR = hyperlinkDto.WebHelpPopupMarginsHorizontal;
			hyperlinkCore.HHMarginsTB = hyperlinkDto.WebHelpPopupMarginsVertical;
			hyperlinkCore.HTMLSizeHeight = hyperlinkDto.WebPopupHeight;
			hyperlinkCore.HTMLSizeWidth = hyperlinkDto.WebPopupWidth;
			hyperlinkCore.HTMLPositionTop = hyperlinkDto.WebPopupPositionTop;
			hyperlinkCore.HTMLPositionLeft = hyperlinkDto.WebPopupPositionLeft;
			hyperlinkCore.HTMLJumpStyle = hyperlinkDto.WebPopupDHTMLStyleId;

			// Topic targets are rebuilt by asking the hyperlink's own Library for a relation to
			// each id, so the core hyperlink must already belong to a library. Each id yields one
			// entry in order, duplicates included.
			hyperlinkCore.HyperLinksTargets.Clear();
			foreach (int topicId in hyperlinkDto.TopicTargets)
			{
				hyperlinkCore.HyperLinksTargets.Add(hyperlinkCore.Library.GetRelation(topicId, false));
			}
			// Web targets likewise replace the existing URL list, with each DTO entry becoming a
			// WebURL that carries its URL and description.
			hyperlinkCore.WebURLs.Clear();
			foreach (Dto.HyperlinkWebTarget webTabrget in hyperlinkDto.WebTargets)
			{
				hyperlinkCore.WebURLs.Add(new BelbeDor.WebURL {Target = webTabrget.Url, Description = webTabrget.Description});
			}
		}

		/// <summary>
		/// Copies the book's title, help and web fields, then replaces the additional files and the
		/// contents tree; isCreate again only reaches the base step.
		/// </summary>
		public static void SetBookProperties(BelbeDor.Book bookCore, Dto.Book bookDto, bool isCreate)
		{
			SetBaseObjectProperties(bookCore, bookDto, isCreate);

			bookCore.IncludeInDocument = Business.CoreDataConverter.GetCoreBool(bookDto.IncludeInPrint);
			bookCore.IncludeInHelp = Business.CoreDataConverter.GetCoreBool(bookDto.IncludeInHelp);
			bookCore.IncludeInHTML = Business.CoreDataConverter.GetCoreBool(bookDto.IncludeInWeb);
			bookCore.Title = bookDto.PrintTitle;
			bookCore.SuperTitle = bookDto.PrintSuperTitle;
			bookCore.SubTitle = bookDto.PrintSubTitle;
			bookCore.PrintVersion = bookDto.PrintVersion;
			bookCore.ByLine = bookDto.PrintByLine;
			bookCore.WordTemplate = bookDto.PrintWordTemplate;
			bookCore.HelpTitle = bookDto.HelpTitle;
			bookCore.HelpMacroID = bookDto.HelpMacro;
			bookCore.HelpCompression = (int)bookDto.HelpCompression;
			// HelpFileName is the only field here that is null-coalesced to an empty string; the
			// other strings are copied as they are, null included.
			bookCore.HelpFileName = bookDto.HelpFileName ?? String.Empty;
			bookCore.HelpCopyright = bookDto.HelpCopyright;
			bookCore.HelpCitation = bookDto.HelpCitation;
			bookCore.AltPrefix = bookDto.HelpLinkPrefix;
			bookCore.HelpTopicOffset = bookDto.HelpLinkTopicOffset;
			bookCore.IncludeFile = bookDto.HelpLinkIncludeFile;
			bookCore.HTMLTitle = bookDto.WebTitle;
			bookCore.HTMLSuperTitle = bookDto.WebSuperTitle;
			bookCore.HTMLVersion = bookDto.WebVersion;
			bookCore.HTMLByLine = bookDto.WebByLine;
			bookCore.HTMLBaseURL = bookDto.WebBaseUrl;
			bookCore.HTMLBaseFontSize = (short)bookDto.WebBaseFontSize;
			bookCore.HTMLFrameTemplate = bookDto.WebFramesetTemplate;
			
			bookCore.WebAdditionalFiles.Clear();
			foreach (String file in bookDto.WebAdditionalFiles)
			{
				bookCore.WebAdditionalFiles.Add(new BelbeDor.AdditionalFile(file));
			}
			// The table of contents is rebuilt as a whole, and bookCore.Library is passed down so
			// that every node at every level is built against it.
			FillBookContentsNodes(bookCore.ContentsNodes, bookDto.TableOfContents, bookCore.Library);
		}

		/// <summary>
		/// Groups always get a plain True or False for each role, never Inherit. NameType is marked
		/// Group only on create, so an update leaves it unchanged.
		/// </summary>
		public static void SetGroupProperties(BelbeDor.UserAccount userAccountCore, Dto.Group groupDto, bool isCreate)
		{
			if (isCreate)
			{
				userAccountCore.NameType = BelbeDor.UserAccount.AccountNameType.Group;
			}
			userAccountCore.Name = groupDto.Name;
			userAccountCore.AdAccountName = groupDto.ActiveDirectoryGroup;

			userAccountCore.Supervisor = groupDto.IsSupervisor
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
			userAccountCore.Author = groupDto.IsAuthor
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;

			userAccountCore.Reviewer = groupDto.IsReviewer
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;

			userAccountCore.Localizer = groupDto.IsLocalizer
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
		}

		/// <summary>
		/// A role is set to Inherit when its Is...Inherited flag is set, and the matching Is...
		/// value is then ignored; otherwise the role maps to True or False. Example:
		/// IsAuthorInherited false and IsAuthor true give Author = True.
		/// </summary>
		public static void SetUserAccountProperties(BelbeDor.UserAccount userAccountCore, Dto.UserAccount userAccountDto, bool isCreate)
		{
			if (isCreate)
			{
				userAccountCore.NameType = BelbeDor.UserAccount.AccountNameType.User;
			}
			userAccountCore.Name = userAccountDto.Name;
			userAccountCore.AdAccountName = userAccountDto.ActiveDirectoryUser;
			userAccountCore.Email = userAccountDto.Email;

			if (userAccountDto.IsSupervisorInherited)
			{
				userAccountCore.Supervisor = BelbeDor.GlobalConstants.InheritBoolean.Inherit;
			}
			else
			{
				userAccountCore.Supervisor = userAccountDto.IsSupervisor
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
			}


			if (userAccountDto.IsAuthorInherited)
			{
				userAccountCore.Author = BelbeDor.GlobalConstants.InheritBoolean.Inherit;
			}
			else
			{
				userAccountCore.Author = userAccountDto.IsAuthor
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
			}

			if (userAccountDto.IsReviewerInherited)
			{
				userAccountCore.Reviewer = BelbeDor.GlobalConstants.InheritBoolean.Inherit;
			}
			else
			{
				userAccountCore.Reviewer = userAccountDto.IsReviewer
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
			}

			if (userAccountDto.IsLocalizerInherited)
			{
				userAccountCore.Localizer = BelbeDor.GlobalConstants.InheritBoolean.Inherit;
			}
			else
			{
				userAccountCore.Localizer = userAccountDto.IsLocalizer
											 ? BelbeDor.GlobalConstants.InheritBoolean.True
											 : BelbeDor.GlobalConstants.InheritBoolean.False;
			}
		}

		/// <summary>
		/// Public overload for brief DTOs. It copies only folder, description and release state,
		/// and never touches identity or template fields, whether the caller is creating or
		/// updating.
		/// </summary>
		public static void SetBaseObjectProperties(BelbeDor.BaseObject baseObjectCore, Dto.ObjectBrief objectBriefDto)
		{
			baseObjectCore.FolderID = objectBriefDto.FolderId;
			baseObjectCore.Description = objectBriefDto.Description;
			baseObjectCore.StateID = objectBriefDto.ReleaseStateId;
		}

		#endregion

		#region Private methods
		private static void SetBaseObjectProperties(BelbeDor.BaseObject baseObjectCore, Dto.BaseObject baseObjectDto, bool isCreate)
		{
			if (isCreate)
			{
				// Only on create does an id above zero become both ObjectID and ObjectKey, so id
				// 42 sets both to 42, while zero or a negative id leaves the core object's own
				// values. On update the id, GUID and template flag are never written, so changes
				// to them in the DTO are dropped.
				if (baseObjectDto.ObjectId > 0)
				{
					//if provided set Id and Key
					baseObjectCore.ObjectID = baseObjectDto.ObjectId;
					baseObjectCore.ObjectKey = baseObjectDto.ObjectId;
				}
				// An empty GUID means none was supplied; any other value is converted to the core
				// format by GetCoreGuid.
				if (!baseObjectDto.Guid.Equals(Guid.Empty))
				{
					//if provided set Guid
					baseObjectCore.ObjtGUID = Business.CoreDataConverter.GetCoreGuid(baseObjectDto.Guid);
				}
				//set IsTemplate need to be done before calling ApplyTemplate
				baseObjectCore.IsTemplate = Business.CoreDataConverter.GetCoreBool(baseObjectDto.IsTemplate);
			}

			// Folder, description and release state are copied on both create and update.
			baseObjectCore.FolderID = baseObjectDto.FolderId;
			baseObjectCore.Description = baseObjectDto.Description;
			baseObjectCore.StateID = baseObjectDto.ReleaseStateId;
		}

		/// <summary>
		/// Rebuilds a node list recursively from TOC entries. The list is cleared, then each entry
		/// becomes a TreeNode that carries only its object id, and its children are filled in
		/// before it is added. An empty entry list leaves the list empty, and the recursion depth
		/// follows the TOC depth.
		/// </summary>
		private static void FillBookContentsNodes(BelbeDor.TreeNodes treeNodes, IList<Dto.BookTocEntry> bookTocEntries, BelbeDor.Library library)
		{
			treeNodes.Clear();
			int childIndex = 0;
            
			foreach (Dto.BookTocEntry tocEntry in bookTocEntries)
			{
				BelbeDor.TreeNode node = new BelbeDor.TreeNode(library) {ObjectID = tocEntry.ObjectId};
				if (tocEntry.Children.Count > 0)
				{
					FillBookContentsNodes(node.ChildNodes, tocEntry.Children, library);
				}
				// childIndex is passed by ref, so Add can change it, and the increment applies to
				// whatever value Add leaves; if Add leaves it alone, three entries are added at 0,
				// 1 and 2.
				treeNodes.Add(node, ref childIndex);
				childIndex++;
			}
		}
		#endregion
	}
}
