/*
 * Turns objects from the BelbeDor core library into the API's data transfer types, one static
 * method per kind of object. Most methods copy fields one to one, passing GUIDs through
 * CoreDataConverter.ParseCoreGuid, core flags through ConvertCoreBool, and numeric codes through
 * plain casts to API enums. File, Topic, Hyperlink and Book first share SetBaseObjectProperties
 * and then add their own print, help and web settings. Book tables of contents and structure rules
 * are nested trees, so they are built recursively. Text-fragment matches go through
 * CreateXtendSuggestions, then CreateXtendSuggestion, then ProcessTextForDisplay and ReplaceFirst,
 * and the results are sorted by match percentage.
 */
using System;
using System.Collections.Generic;
using Belbedor.API.Business;
using Belbedor.API.Security;
using BelbeDor;
using BelbeDor.Localize;
using BelbeDor.Publish;
using BelbeDor.StructuredAuthoring;
using BelbeDor.TextFragmentation;

namespace Belbedor.API
{
    using Belbedor.API.Dto;
    using GlobalConstants=BelbeDor.GlobalConstants;

    /// <summary>
    /// The class has no fields, so no call depends on an earlier one and the methods can be used in
    /// any order. Each method builds and returns a new DTO from the core object passed in.
    /// </summary>
    class DtoFactory
    {
        /// <summary>
        /// Copies one folder level: ParentID and HasChildren are passed through as they are, so the
        /// DTO shows where the folder sits but not what it holds. The GUID is parsed by
        /// CoreDataConverter rather than copied.
        /// </summary>
        public static Folder CreateFolder(BelbeDor.Folder folder)
        {
            return new Folder
                       {
                           FolderId = folder.FolderID,
                           Name = folder.Name,
                           ParentFolderId = folder.ParentID,
                           Guid = CoreDataConverter.ParseCoreGuid(folder.GUID),
                           HasChildren = folder.HasChildren
                       };
        }

        /// <summary>
        /// Builds the short listing form of a content object. ObjectTypeIndexFromType turns the
        /// core type into an index, and that index is cast directly to ObjectType, so the enum
        /// value is the index number itself. IsTemplate goes through ConvertCoreBool here, while
        /// the Relation overload below assigns it directly.
        /// </summary>
        public static ObjectBrief CreateObjectBrief(BelbeDor.BaseObject baseObject)
        {
            return new ObjectBrief
                       {
                           ObjectType = (ObjectType) ObjectTypes.ObjectTypeIndexFromType(baseObject.ObjectType),
                           ObjectId = baseObject.ObjectID,
                           VariantParentId = baseObject.VariantParentID,
                           Description = baseObject.Description,
                           BasedOnId = baseObject.BasedOn,
                           BasedOnDescription = baseObject.BasedOnText,
                           IsTemplate = CoreDataConverter.ConvertCoreBool(baseObject.IsTemplate),
                           FolderId = baseObject.FolderID,
                           ReleaseStateId = baseObject.StateID,
                           Version = baseObject.Version,
                           ObjectCode = baseObject.ObjectKey,
                           Guid = CoreDataConverter.ParseCoreGuid(baseObject.ObjtGUID),
                           ModifiedBy = baseObject.ModifiedBy,
                           ModifiedDate = baseObject.Modified
                       };
        }

        /// <summary>
        /// Gives the same ObjectBrief shape from a Relation, reading the Relation's own field names
        /// such as BasedOnID and GUID. Both overloads set every property by hand, so a new
        /// ObjectBrief property has to be added to each of them.
        /// </summary>
        public static ObjectBrief CreateObjectBrief(Relation relation)
        {
            return new ObjectBrief
                       {
                           ObjectType =
                               (ObjectType) ObjectTypes.ObjectTypeIndexFromType(relation.ObjectType),
                           ObjectId = relation.ObjectID,
                           VariantParentId = relation.VariantParentID,
                           Description = relation.Description,
                           BasedOnId = relation.BasedOnID,
                           BasedOnDescription = relation.BasedOnText,
                           IsTemplate = relation.IsTemplate,
                           FolderId = relation.FolderID,
                           ReleaseStateId = relation.StateID,
                           Version = relation.Version,
                           ObjectCode = relation.ObjectKey,
                           Guid = CoreDataConverter.ParseCoreGuid(relation.GUID),
                           ModifiedBy = relation.ModifiedBy,
                           ModifiedDate = relation.Modified
                       };
        }

        /// <summary>
        /// ModifiedType and ObjectXMLStatus are cast to the API enums by number, so the API enums
        /// must use the same numbering as the core values. A C# enum cast does not check the value,
        /// so a number with no matching member is carried through unchanged.
        /// </summary>
        public static ObjectHistoryItem CreateObjectHistoryItem(HistoryItem historyItem)
        {
            return new ObjectHistoryItem
                       {
                           ModifiedId = historyItem.ModifiedID,
                           ObjectId = historyItem.ObjectID,
                           ModifiedDate = historyItem.Modified,
                           ModifiedBy = historyItem.ModifiedBy,
                           ModifiedType = (ObjectHistoryModifiedType) historyItem.ModifiedType,
                           XmlStatus = (ObjectHistoryXmlStatus) historyItem.ObjectXMLStatus,
                       };
        }

        /// <summary>
        /// Copies the state's id, name and colours as stored; the colour values are not converted
        /// or checked.
        /// </summary>
        public static ReleaseState CreateReleaseState(BelbeDor.ReleaseState releaseState)
        {
            return new ReleaseState
                       {
                           ReleaseStateId = releaseState.StateID,
                           Guid = CoreDataConverter.ParseCoreGuid(releaseState.GUID),
                           Name = releaseState.State,
                           BackgroundColor = releaseState.BackColor,
                           ForegroundColor = releaseState.ForeColor,
                       };
        }

        /// <summary>
        /// Copies the scalar settings first and then, only when the core variable has a list of
        /// values, fills the two list properties on the new DTO. The type code is cast to
        /// VariableType by number.
        /// </summary>
        public static Variable CreateVariable(BelbeDor.Variable variable)
        {
            var variableApi =
                new Variable
                    {
                        VariableId = variable.VariableID,
                        Name = variable.Name,
                        Description = variable.Description,
                        Value = variable.VariableValue,
                        ValueObjectId = variable.ValueObjectID,
                        StyleId = variable.Style,
                        VariableType = (VariableType) variable.VariableType,
                        IsVariantCriteria = variable.IsVariantCriteria,
                        IsPublishPrompt = variable.PublishPrompt,
                        Priority = variable.Priority,
                        IsHidden = variable.Hidden,
                        IsMultiSelect = variable.MultiSelect,
                        DisplayName = variable.DisplayName
                    };
            // With no VariableLOV, both ListOfValues and ListOfValuesRelationships stay as the
            // Variable constructor left them.
            if (variable.VariableLOV != null)
            {
                // The plain strings for UI controls are added in the order the core list returns
                // them.
                foreach (var s in variable.VariableLOV.ListOfValuesForUIControl)
                {
                    variableApi.ListOfValues.Add(s);
                }
                // Each core value also becomes a VariableListValue that keeps its own id and its
                // parent's id, so the hierarchy between values survives alongside the flat string
                // list.
                foreach (VariableValue variableValue in variable.VariableLOV.Values)
                {
                    // A value with no Parent gets ParentId -1. For example, value A with id 4 and
                    // no parent, and value B with id 9 whose parent is A, give {4, -1} and {9, 4}.
                    variableApi.ListOfValuesRelationships.Add
                        (new VariableListValue
                             {
                                 VariableListValueId = variableValue.VariableLovId,
                                 ParentId = variableValue.Parent != null ? variableValue.Parent.VariableLovId : -1,
                                 Value = variableValue.Value,
                             });
                }
            }
            return variableApi;
        }

        /// <summary>
        /// Each role is stored in the core as an InheritBoolean. A role counts as granted for any
        /// value other than No, and the matching Inherited flag is true only for Inherit. The UI
        /// LCID comes from a method call on the account rather than a stored field.
        /// </summary>
        public static UserAccount CreateUser(BelbeDor.UserAccount user)
        {
            // For example, Author == Inherit gives IsAuthor true and IsAuthorInherited true,
            // Author == No gives both false, and any other value gives IsAuthor true and
            // IsAuthorInherited false.
            var userApi = new UserAccount
                              {
                                  UserId = user.UserID,
                                  Name = user.Name,
                                  ActiveDirectoryUser = user.AdAccountName,
                                  Email = user.Email,
                                  IsSupervisor = user.Supervisor != GlobalConstants.InheritBoolean.No,
                                  IsAuthor = user.Author != GlobalConstants.InheritBoolean.No,
                                  IsReviewer = user.Reviewer != GlobalConstants.InheritBoolean.No,
                                  IsLocalizer = user.Localizer != GlobalConstants.InheritBoolean.No,
                                  IsSupervisorInherited = user.Supervisor == GlobalConstants.InheritBoolean.Inherit,
                                  IsAuthorInherited = user.Author == GlobalConstants.InheritBoolean.Inherit,
                                  IsReviewerInherited = user.Reviewer == GlobalConstants.InheritBoolean.Inherit,
                                  IsLocalizerInherited = user.Localizer == GlobalConstants.InheritBoolean.Inherit,
                                  UiLcid = user.GetCurrentUserUiLcid(),
                              };
            

            return userApi;
        }

        /// <summary>
        /// A group is read from the same core UserAccount type as a user: UserID fills GroupId and
        /// AdAccountName fills ActiveDirectoryGroup. The role flags use the same "not No" rule as
        /// CreateUser, but no Inherited flags are set, so an inherited right and a direct right
        /// both appear as true.
        /// </summary>
        public static Group CreateGroup(BelbeDor.UserAccount group)
        {
            var groupApi = new Group
            {
                GroupId = group.UserID,
                Name = group.Name,
                ActiveDirectoryGroup = group.AdAccountName,
                IsSupervisor = group.Supervisor != GlobalConstants.InheritBoolean.No,
                IsAuthor = group.Author != GlobalConstants.InheritBoolean.No,
                IsReviewer = group.Reviewer != GlobalConstants.InheritBoolean.No,
                IsLocalizer = group.Localizer != GlobalConstants.InheritBoolean.No,
            };


            return groupApi;
        }

        /// <summary>
        /// Builds one suggestion from a fragment match: the fragment id and text, the match score,
        /// the ids of localizations and of objects using the fragment, and the reuse count. The
        /// release-state ids and the display text are then adjusted before the suggestion is
        /// returned.
        /// </summary>
        public static XtendSuggestion CreateXtendSuggestion(TextFragmentMatch match)
        {

            var suggestion = new XtendSuggestion
            {
                FragmentId = match.TextFragment.TextFragmentID,
                Text = match.TextFragment.FragmentText,
                PercentageMatch = match.PercentageMatch,
                LocalizationIds = match.LocalizationsIds.ToArray(),
                ReuseCount = match.ReuseCount,
                UsedInTopicIds = match.ObjectsUsingThisTextFragment.ToArray(),
            };

            // A release-state id of 0 is removed from the match's list before the ids are copied,
            // so the 0 found here is left out of the suggestion.
            if (match.ReleaseStateIds.Contains(0))
                match.ReleaseStateIds.Remove(0);

            // The array is taken after the removal, so it reflects the list without that 0.
            suggestion.ReleaseStateIds = match.ReleaseStateIds.ToArray();
            // This runs last because it rewrites suggestion.Text, which was filled from the
            // fragment text above. Strings are immutable, so only the suggestion's copy changes
            // and match.TextFragment keeps its placeholders.
            ProcessTextForDisplay(suggestion, match);
            return suggestion;
        }

        /// <summary>
        /// Converts every match, then orders the result by PercentageMatch from highest to lowest.
        /// The list is created with matches.Count as its capacity, so adding every match never
        /// needs to grow it.
        /// </summary>
        public static List<XtendSuggestion> CreateXtendSuggestions(TextFragmentMatchs matches)
        {
            var suggestions = new List<XtendSuggestion>(matches.Count);
            
            foreach (TextFragmentMatch t in matches)
            {
                suggestions.Add(CreateXtendSuggestion(t));
            }

            // The comparison is reversed (b against a), which sorts in descending order. For
            // example, matches at 80, 95 and 60 come out as 95, 80, 60. List.Sort is not stable,
            // so suggestions with equal percentages may come out in any order.
            suggestions.Sort((XtendSuggestion a, XtendSuggestion b) => b.PercentageMatch.CompareTo(a.PercentageMatch));

            return suggestions;
        }

        /// <summary>
        /// Copies the assignment of a value to a variable on one object. Both the text Value and
        /// ValueObjectId are carried, so a client gets whichever one the core filled.
        /// </summary>
        public static VariableAssignment CreateVariableAssignment(BelbeDor.VariableAssignment variableAssignment)
        {
            var variableAssignmentApi =
                new VariableAssignment
                    {
                        VariableId = variableAssignment.VariableID,
                        ObjectId = variableAssignment.ObjectID,
                        Value = variableAssignment.Value,
                        ValueObjectId = variableAssignment.ValueObjectID
                    };
            return variableAssignmentApi;
        }

        /// <summary>
        /// Format is stored as a plain int, while Priority and Status are cast to API enums by
        /// number. The three times (submitted, start, end) are copied as the core gives them.
        /// </summary>
        public static PublishingJob CreatePublishingJob(PublishJob publishJob)
        {
            var publishingJobApi =
                new PublishingJob
                    {
                        JobId = publishJob.JobID,
                        BookId = publishJob.BookID,
                        Format = (int) publishJob.PublishFormat,
                        SubmittedTime = publishJob.SubmittedDate,
                        StartTime = publishJob.StartDate,
                        EndTime = publishJob.EndDate,
                        UserId = publishJob.UserID,
                        ComputerName = publishJob.ComputerName,
                        Path = publishJob.Path,
                        Priority = (PublishPriority) publishJob.Priority,
                        Status = (PublishStatus) publishJob.Status,
                        Message = publishJob.Message,
                        ProfileId = publishJob.ProfileID,
                        ProfileDescription = publishJob.ProfileDescription,
                        BookDescription = publishJob.BookDescription,
                        Url = publishJob.PublishingServerUrl
                    };

            return publishingJobApi;
        }

        /// <summary>
        /// Copies the localization's identity and its target library id and name; the GUID is
        /// parsed from LocGUID.
        /// </summary>
        public static Localization CreateLocalization(BelbeDor.Localize.Localization localization)
        {
            return
                new Localization
                    {
                        LocalizationId = localization.LocalizationID,
                        Guid = CoreDataConverter.ParseCoreGuid(localization.LocGUID),
                        Abbreviation = localization.Abbreviation,
                        Description = localization.Description,
                        TargetLibraryId = localization.TargetLibraryID,
                        TargetLibraryName = localization.TargetLibraryName,
                    };
        }

        /// <summary>
        /// Describes who holds a lock, built from the exception the core raised for a locked
        /// object. IsCurrentSession compares the session of library.CurrentUser with the session
        /// recorded on the lock, so a lock taken by the same user in another session gives false.
        /// </summary>
        public static ObjectLockInformation CreateObjectLockInformation
            (LockByUserException lockByUserException, Library library, UserCredentials currentUser)
        {
            return new ObjectLockInformation
                       {
                           ObjectId = lockByUserException.ObjectID,
                           UserName = lockByUserException.LockedBy,
                           IsCurrentSession = ((library.CurrentUser.SessionID == lockByUserException.SessionID)),
                       };
        }

        /// <summary>
        /// The job's status code is cast to TranslationJobStatus by number and the GUID is parsed;
        /// the other fields are copied.
        /// </summary>
        public static TranslationJob CreateTranslationJob(BelbeDor.Localize.TranslationJob translationJob)
        {
            return new TranslationJob
                       {
                           TranslationJobId =translationJob.JobID,
                           Guid = CoreDataConverter.ParseCoreGuid(translationJob.GUID),
                           Description = translationJob.Description,
                           LocalizatonId = translationJob.LocalizationID,
                           Status = (TranslationJobStatus) translationJob.Status
                       };
        }

        /// <summary>
        /// Sets the shared base-object fields first and then the file's own settings, grouped as
        /// print (core Doc and unprefixed names), help (core Help names) and web (core HTML names).
        /// </summary>
        public static File CreateFile(BelbeDor.File file)
        {
            var fileApi = new File();

            SetBaseObjectProperties(file, fileApi);

            // The three include flags use ConvertCoreBool, as every other core flag in this method
            // does.
            fileApi.IncludeInPrint = CoreDataConverter.ConvertCoreBool(file.IncludeInDocument);
            fileApi.IncludeInHelp = CoreDataConverter.ConvertCoreBool(file.IncludeInHelp);
            fileApi.IncludeInWeb = CoreDataConverter.ConvertCoreBool(file.IncludeInHTML);
            fileApi.HyperlinkId = file.HLink;
            // The enum casts in this method do not check the value, so a core code with no
            // matching API member is kept as that number.
            fileApi.PrintSourceType = (FilePrintSourceType)file.PrintFileType;
            fileApi.PrintDirectory = file.DocFolder;
            fileApi.PrintFileName = file.Filename;
            fileApi.PrintOutputFormat = (FileOutputFormat)file.DocOutputFormat;
            fileApi.PrintParagraphStyleId = file.Style;
            fileApi.PrintSizingMethod = (FileSizingMethod)file.SizingMethod;
            fileApi.PrintScaleWidth = file.ScaleWidth;
            fileApi.PrintScaleHeight = file.ScaleHeight;
            fileApi.PrintSizeWidth = file.SizeWidth;
            fileApi.PrintSizeHeight = file.SizeHeight;
            fileApi.PrintCaption = file.Caption;
            fileApi.PrintCaptionPosition = (FileCaptionPosition)file.CaptionPosition;
            fileApi.PrintLabelType = (FileLabelType)file.Label;
            fileApi.PrintBorderTop = (FileBorderStyle)file.TopBorder;
            fileApi.PrintBorderBottom = (FileBorderStyle)file.BottomBorder;
            fileApi.PrintBorderLeft = (FileBorderStyle)file.LeftBorder;
            fileApi.PrintBorderRight = (FileBorderStyle)file.RightBorder;
            fileApi.HelpSourceType = (FileHelpSourceType)file.HelpFileType;
            fileApi.HelpDirectory = file.HelpFolder;
            fileApi.HelpFileName = file.HelpFileName;
            fileApi.HelpOutputFormat = (FileOutputFormat)file.HelpOutputFormat;
            fileApi.HelpParagraphStyleId = file.HelpStyle;
            fileApi.HelpSizingMethod = (FileSizingMethod)file.HelpSizingMethod;
            fileApi.HelpScaleWidth = file.HelpScaleWidth;
            fileApi.HelpScaleHeight = file.HelpScaleHeight;
            fileApi.HelpSizeWidth = file.HelpSizeWidth;
            fileApi.HelpSizeHeight = file.HelpSizeHeight;
            fileApi.HelpBitmapAlignment = (FileHelpBitmapAlignment)file.HelpBmpAlign;
            fileApi.HelpBitmapTransparent = CoreDataConverter.ConvertCoreBool(file.HelpTransparent);
            fileApi.HelpVideoShowPlayBar = CoreDataConverter.ConvertCoreBool(file.HelpShowPlaybar);
            fileApi.HelpVideoShowMenuButton = CoreDataConverter.ConvertCoreBool(file.HelpShowMenuButton);
            fileApi.HelpVideoAutoRepeat = CoreDataConverter.ConvertCoreBool(file.HelpAutoRepeat);
            fileApi.HelpVideoAutoPlay = CoreDataConverter.ConvertCoreBool(file.HelpAutoPlay);
            fileApi.WebSourceType = (FileWebSourceType)file.HTMLFileType;
            fileApi.WebDirectory = file.HTMLFolder;
            fileApi.WebFileName = file.HTMLFileName;
            fileApi.WebOutputFormat = (FileOutputFormat)file.HTMLOutputFormat;
            fileApi.WebAlternateText = file.HTMLAltText;
            fileApi.WebSizeWidth = file.HTMLSizeWidth;
            fileApi.WebSizeHeight = file.HTMLSizeHeight;
            fileApi.WebSpacingHorizontal = file.HTMLHSpace;
            fileApi.WebSpacingVertical = file.HTMLVSpace;
            // Web alignment goes through its own converter instead of a cast, unlike the other
            // enum-valued settings.
            fileApi.WebAlignment = CoreDataConverter.ConvertCoreFileWebAlignment(file.HTMLAlignment);
            fileApi.WebBorder = file.HTMLBorder;
            fileApi.WebImageMap = file.HTMLImageMap;
            fileApi.WebStartVideo = (FileWebStartVideo)file.HTMLStart;
            fileApi.WebVideoControls = CoreDataConverter.ConvertCoreBool(file.HTMLControls);
            fileApi.WebVideoReplay = (FileWebVideoReplay)file.HTMLLoop;
            fileApi.WebVideoReplayAmount = file.HTMLNumLoop;

            // The list is cleared before filling so it holds exactly the core file's additional
            // files. Each AdditionalFile is reduced to its FileName.
            fileApi.WebAdditionalFiles.Clear();
            foreach (AdditionalFile additionalFile in file.WebAdditionalFiles)
            {
                fileApi.WebAdditionalFiles.Add(additionalFile.FileName);
            }

            return fileApi;
        }

        /// <summary>
        /// Maps a topic in the same way as CreateFile: base fields first, then the print, help and
        /// web settings taken from the core's unprefixed, Help and HTML fields.
        /// </summary>
        public static Topic CreateTopic(BelbeDor.Topic topic)
        {
            var topicApi = new Topic();

            SetBaseObjectProperties(topic, topicApi);

            topicApi.IncludeInPrint = CoreDataConverter.ConvertCoreBool(topic.IncludeInDocument);
            topicApi.IncludeInHelp = CoreDataConverter.ConvertCoreBool(topic.IncludeInHelp);
            topicApi.IncludeInWeb = CoreDataConverter.ConvertCoreBool(topic.IncludeInHTML);
            // Style, media, macro and window settings are copied as ids and are not looked up. The
            // auto-number and break codes are cast to API enums by number.
            topicApi.PrintHeading = topic.Heading;
            topicApi.PrintHeadingStyleId = topic.HeadingStyle;
            topicApi.PrintSuperHeading = topic.SuperHeading;
            topicApi.PrintHeadingAutoNumberStyle = (HeadingAutoNumberStyle)topic.AutoNumber;
            topicApi.PrintBreak = (PrintBreakType)topic.BreakType;
            topicApi.PrintMediaId = topic.DocMedia;
            topicApi.HelpHeading = topic.HelpHeading;
            topicApi.HelpHeadingStyleId = topic.HelpHeadingStyle;
            topicApi.HelpNonScrolling = CoreDataConverter.ConvertCoreBool(topic.NonScrolling);
            topicApi.HelpMacroId = topic.TopicMacroID;
            topicApi.HelpIncludeInBrowseSequence = CoreDataConverter.ConvertCoreBool(topic.IncludeInSequence);
            topicApi.HelpStartNewBrowseSequence = CoreDataConverter.ConvertCoreBool(topic.NewSequence);
            topicApi.HelpWindowId = topic.JumpWindow;
            // Here the core topic's JumpType becomes the TOC display setting, while in
            // CreateHyperlink the hyperlink's JumpType becomes HelpLinkType; each comes from its
            // own core class.
            topicApi.HelpTocDisplay = (HelpTocDisplayType)topic.JumpType;
            topicApi.HelpTocMacroId = topic.JumpMacroID;
            topicApi.WebHeading = topic.HTMLHeading;
            topicApi.WebFilename = topic.HTMLFileName;
            topicApi.WebMediaId = topic.HTMLMedia;
            topicApi.WebStartNewPage = CoreDataConverter.ConvertCoreBool(topic.HTMLNewPage);
            topicApi.WebTitle = topic.HTMLTitle;

            return topicApi;
        }

        /// <summary>
        /// Maps a hyperlink: base fields, then print cross-reference and footnote settings, help
        /// jump settings and web popup settings. The target lists are rebuilt at the end.
        /// </summary>
        public static Hyperlink CreateHyperlink(BelbeDor.HyperLink hyperlink)
        {
            var hyperlinkApi = new Hyperlink();

            SetBaseObjectProperties(hyperlink, hyperlinkApi);

            hyperlinkApi.IncludeInPrint = CoreDataConverter.ConvertCoreBool(hyperlink.IncludeInDocument);
            hyperlinkApi.IncludeInHelp = CoreDataConverter.ConvertCoreBool(hyperlink.IncludeInHelp);
            hyperlinkApi.IncludeInWeb = CoreDataConverter.ConvertCoreBool(hyperlink.IncludeInHTML);
            hyperlinkApi.PrintLinkType = (PrintLinkType)hyperlink.LinkType;
            hyperlinkApi.PrintCrossReferenceText = hyperlink.ReferenceText;
            hyperlinkApi.PrintCrossReferenceIncludeHeading = (PrintCrossReferenceIncludeHeading)hyperlink.IncludeHeading;
            hyperlinkApi.PrintCrossReferenceIncludePageNumber = CoreDataConverter.ConvertCoreBool(hyperlink.PageNumber);
            hyperlinkApi.PrintCrossReferenceIncludePageNumberText = hyperlink.PageNumRefText;
            hyperlinkApi.PrintCrossReferenceBrackets = CoreDataConverter.ConvertCoreBool(hyperlink.Enclose);
            hyperlinkApi.PrintFootnoteNumberType = (PrintFootnoteNumberType)hyperlink.NoteNumberType;
            hyperlinkApi.PrintFootnoteNumberFormat = (PrintFootnoteNumberFormat)hyperlink.NoteNumberFormat;
            hyperlinkApi.PrintFootnoteCustom = hyperlink.NoteCustomRef;
            hyperlinkApi.HelpLinkType = (HelpLinkType)hyperlink.JumpType;
            hyperlinkApi.HelpLinkWindow = hyperlink.WindowID;
            hyperlinkApi.HelpLinkIncludeButton = CoreDataConverter.ConvertCoreBool(hyperlink.IncludeButton);
            hyperlinkApi.HelpLinkRemoveUnderline = CoreDataConverter.ConvertCoreBool(hyperlink.RemUnderline);
            hyperlinkApi.WebLinkType = (WebLinkType)hyperlink.HTMLJumpType;
            hyperlinkApi.WebWindowName = hyperlink.HTMLTarget;
            hyperlinkApi.WebWindowUseJavaScript = CoreDataConverter.ConvertCoreBool(hyperlink.HTMLUseJavaScript);
            hyperlinkApi.WebWindowShowToolbar = CoreDataConverter.ConvertCoreBool(hyperlink.HTMLToolbar);
            hyperlinkApi.WebWindowResizable = CoreDataConverter.ConvertCoreBool(hyperlink.HTMLResize);
            hyperlinkApi.WebWindowStatusVisible = CoreDataConverter.ConvertCoreBool(hyperlink.HTMLStatus);
            // The popup font and margins are copied from the HH fields, while the size, position
            // and style come from the HTML fields.
            hyperlinkApi.WebHelpPopupFontName = hyperlink.HHFontName;
            hyperlinkApi.WebHelpPopupFontSize = hyperlink.HHFontSize;
            hyperlinkApi.WebHelpPopupMarginsHorizontal = hyperlink.HHMarginsLR;
            hyperlinkApi.WebHelpPopupMarginsVertical = hyperlink.HHMarginsTB;
            hyperlinkApi.WebPopupHeight = hyperlink.HTMLSizeHeight;
            hyperlinkApi.WebPopupWidth = hyperlink.HTMLSizeWidth;
            hyperlinkApi.WebPopupPositionTop = hyperlink.HTMLPositionTop;
            hyperlinkApi.WebPopupPositionLeft = hyperlink.HTMLPositionLeft;
            hyperlinkApi.WebPopupDHTMLStyleId = hyperlink.HTMLJumpStyle;

            // Topic targets keep only each related object's ObjectID; the other Relation fields
            // are not carried.
            hyperlinkApi.TopicTargets.Clear();
            foreach (Relation relation in hyperlink.HyperLinksTargets)
            {
                hyperlinkApi.TopicTargets.Add(relation.ObjectID);
            }

            hyperlinkApi.WebTargets.Clear();
            // Each web URL becomes an Url/Description pair, in the order the core list returns
            // them.
            foreach (WebURL webURL in hyperlink.WebURLs)
            {
                hyperlinkApi.WebTargets.Add(
                    new HyperlinkWebTarget {Url = webURL.Target, Description = webURL.Description});
            }

            return hyperlinkApi;
        }

        /// <summary>
        /// Maps a book: base fields, its print, help and web settings, its additional web files,
        /// and then its table of contents as a tree.
        /// </summary>
        public static Book CreateBook(BelbeDor.Book book)
        {
            var bookApi = new Book();

            SetBaseObjectProperties(book, bookApi);

            bookApi.IncludeInPrint = CoreDataConverter.ConvertCoreBool(book.IncludeInDocument);
            bookApi.IncludeInHelp = CoreDataConverter.ConvertCoreBool(book.IncludeInHelp);
            bookApi.IncludeInWeb = CoreDataConverter.ConvertCoreBool(book.IncludeInHTML);
            bookApi.PrintTitle = book.Title;
            bookApi.PrintSuperTitle = book.SuperTitle;
            bookApi.PrintSubTitle = book.SubTitle;
            bookApi.PrintVersion = book.PrintVersion;
            bookApi.PrintByLine = book.ByLine;
            bookApi.PrintWordTemplate = book.WordTemplate;
            bookApi.HelpTitle = book.HelpTitle;
            bookApi.HelpMacro = book.HelpMacroID;
            bookApi.HelpCompression = (HelpCompression)book.HelpCompression;
            bookApi.HelpFileName = book.HelpFileName;
            bookApi.HelpCopyright = book.HelpCopyright;
            bookApi.HelpCitation = book.HelpCitation;
            bookApi.HelpLinkPrefix = book.AltPrefix;
            bookApi.HelpLinkTopicOffset = book.HelpTopicOffset;
            bookApi.HelpLinkIncludeFile = book.IncludeFile;
            bookApi.WebTitle = book.HTMLTitle;
            bookApi.WebSuperTitle = book.HTMLSuperTitle;
            bookApi.WebVersion = book.HTMLVersion;
            bookApi.WebByLine = book.HTMLByLine;
            bookApi.WebBaseUrl = book.HTMLBaseURL;
            bookApi.WebBaseFontSize = book.HTMLBaseFontSize;
            bookApi.WebFramesetTemplate = book.HTMLFrameTemplate;

            // The list is cleared and then refilled with file names only, as in CreateFile.
            bookApi.WebAdditionalFiles.Clear();
            foreach (AdditionalFile additionalFile in book.WebAdditionalFiles)
            {
                bookApi.WebAdditionalFiles.Add(additionalFile.FileName);
            }

            // The contents tree is converted last. FillBookTableOfContents clears TableOfContents
            // itself before adding entries.
            FillBookTableOfContents(book.ContentsNodes, bookApi.TableOfContents);

            return bookApi;
        }

        /// <summary>
        /// Copies a structure's identity, its release-state ids and its top-level rules. Each rule
        /// brings its own child rules through CreateStructureRule.
        /// </summary>
        public static Structure CreateStructure(ObjectStructure structure)
        {
            var structureApi = new Structure();

            structureApi.StructureId = structure.StructureId;
            structureApi.ObjectId = structure.ObjectId;
            structureApi.Name = structure.Name;
            structureApi.Description = structure.Description;
            structureApi.ExampleObjectId = structure.ExampleObjectId;

            // Cleared before filling so the DTO lists exactly the core structure's release states,
            // in the same order.
            structureApi.EnforcedReleaseStates.Clear();
            foreach (int id in structure.ReleaseStates)
            {
                structureApi.EnforcedReleaseStates.Add(id);
            }

            structureApi.Rules.Clear();
            // Only the top-level rules are walked here; nested rules are added by the recursion
            // inside CreateStructureRule.
            for (int i = 0; i < structure.Rules.Count; i++)
            {
                structureApi.Rules.Add(CreateStructureRule(structure.Rules[i]));
            }

            return structureApi;
        }

        /// <summary>
        /// Converts one rule and, by calling itself, its whole subtree. A table-cell rule becomes a
        /// StructureTableCellRule that carries the table fields as well. The recursion depth equals
        /// the depth of the rule tree.
        /// </summary>
        public static StructureRule CreateStructureRule(BelbeDor.StructuredAuthoring.StructureRule structureRule)
        {
            StructureRule structureRuleApi;

            // The DTO subclass is chosen from the core type first, because the table-cell block
            // below tests the DTO's type.
            if (structureRule is TableCellRule)
            {
                structureRuleApi = new StructureTableCellRule();
            }
            else
            {
                structureRuleApi = new StructureRule();
            }

            structureRuleApi.StructureId = structureRule.StructureId;
            structureRuleApi.StructureRuleId = structureRule.StructureRuleId;
            structureRuleApi.RuleType = (StructureRuleType) structureRule.RuleType;
            structureRuleApi.ParentRuleId = structureRule.ParentRuleId;
            // ValidateSequence and RuleType are cast to the API enums by number; ValidateMin and
            // ValidateMax are copied as the occurrence limits.
            structureRuleApi.Sequence = (StructureRuleSequence) structureRule.ValidateSequence;
            structureRuleApi.Name = structureRule.Name;
            structureRuleApi.Description = structureRule.Description;
            structureRuleApi.MinimumOccurrence = structureRule.ValidateMin;
            structureRuleApi.MaximumOccurrence = structureRule.ValidateMax;

            // Allowed objects and allowed variables are merged into one AllowedIds list, objects
            // first. For example, objects {5, 7} and variables {3} give [5, 7, 3], and the list
            // itself does not show which id came from which source. Either source may be null and
            // is then skipped.
            structureRuleApi.AllowedIds.Clear();
            if (structureRule.AllowedObjects != null)
            {
                foreach (int id in structureRule.AllowedObjects)
                {
                    structureRuleApi.AllowedIds.Add(id);
                }
            }

            if (structureRule.AllowedVariables != null)
            {
                foreach (int id in structureRule.AllowedVariables)
                {
                    structureRuleApi.AllowedIds.Add(id);
                }
            }

            // The DTO and the core rule were chosen as a pair at the top of the method, so when
            // this test passes both as-casts below succeed.
            if (structureRuleApi is StructureTableCellRule)
            {
                var structureCellRuleApi = structureRuleApi as StructureTableCellRule;
                var structureCellRule = structureRule as TableCellRule;
                structureCellRuleApi.TableRuleType = (StructureTableCellRuleType) structureCellRule.TableRuleType;
                structureCellRuleApi.MinimumRange = structureCellRule.RangeMin;
                structureCellRuleApi.MaximumRange = structureCellRule.RangeMax;
            }

            // Children are cleared and rebuilt from ChildRules in order. A null ChildRules leaves
            // the rule with no children.
            structureRuleApi.Children.Clear();
            if (structureRule.ChildRules != null)
            {
                for (int i = 0; i < structureRule.ChildRules.Count; i++)
                {
                    var childStructureRuleApi = CreateStructureRule(structureRule.ChildRules[i]);
                    structureRuleApi.Children.Add(childStructureRuleApi);
                }
            }

            return structureRuleApi;
        }

        /// <summary>
        /// Copies one access-log entry. The result code and the module code are cast to API enums
        /// by number, and the IP address is copied as stored.
        /// </summary>
        public static UserAccess CreateUserAccess(UserAccessEntry userAccessEntry)
        {
            return new UserAccess
                       {
                           UserId = userAccessEntry.UserId,
                           AccessTime = userAccessEntry.AccessTime,
                           Result = (UserAccessResult) userAccessEntry.Result,
                           Application = (BelbeDorModule) userAccessEntry.Application,
                           IpAddress = userAccessEntry.IpAddress
                       };
        }

        /// <summary>
        /// Clears the target list and then adds one entry per node, keeping each node's ObjectID
        /// and, recursively, its children. Only object ids are kept, so the result is the shape of
        /// the tree and nothing else.
        /// </summary>
        private static void FillBookTableOfContents(TreeNodes treeNodes, IList<BookTocEntry> tocEntries)
        {
            tocEntries.Clear();

            foreach (TreeNode treeNode in treeNodes)
            {
                var tocEntry = new BookTocEntry { ObjectId = treeNode.ObjectID };

                // A node with no children does not recurse, and its entry keeps the Children list
                // it was created with.
                if (treeNode.ChildNodes.Count > 0)
                {
                    FillBookTableOfContents(treeNode.ChildNodes, tocEntry.Children);
                }

                // An entry is added only after its subtree is filled, and nodes are added in the
                // order of the core tree.
                tocEntries.Add(tocEntry);
            }
        }

        /// <summary>
        /// Fills the fields common to File, Topic, Hyperlink and Book. IsStructureTemplate comes
        /// from HasStructureMyself; ObjectBrief has no such field.
        /// </summary>
        private static void SetBaseObjectProperties(BelbeDor.BaseObject baseObjectCore, BaseObject baseObjectDto)
        {
            baseObjectDto.ObjectCode = baseObjectCore.ObjectKey;
            baseObjectDto.ObjectId = baseObjectCore.ObjectID;
            baseObjectDto.VariantParentId = baseObjectCore.VariantParentID;
            baseObjectDto.Guid = CoreDataConverter.ParseCoreGuid(baseObjectCore.ObjtGUID);
            baseObjectDto.FolderId = baseObjectCore.FolderID;
            baseObjectDto.Description = baseObjectCore.Description;
            baseObjectDto.IsTemplate = CoreDataConverter.ConvertCoreBool(baseObjectCore.IsTemplate);
            baseObjectDto.IsStructureTemplate = baseObjectCore.HasStructureMyself;
            baseObjectDto.BasedOnId = baseObjectCore.BasedOn;
            baseObjectDto.BasedOnDescription = baseObjectCore.BasedOnText;
            baseObjectDto.ModifiedBy = baseObjectCore.ModifiedBy;
            baseObjectDto.ModifiedDate = baseObjectCore.Modified;
            baseObjectDto.ReleaseStateId = baseObjectCore.StateID;
            baseObjectDto.Version = baseObjectCore.Version;
        }

        /// <summary>
        /// Replaces the placeholder characters in the suggestion text with readable markers for
        /// embedded files and topics, using the tags of a text linker that uses the fragment.
        /// </summary>
        private static void ProcessTextForDisplay(XtendSuggestion suggestion, TextFragmentMatch match)
        {
            // Only the first linker is read, because of the break at the end of this loop. With no
            // linkers, the text is left unchanged.
            foreach (TextLinker usingThisText in match.TextLinkersUsingThisTextFragment)
            {
                foreach (TextTag tag in usingThisText.TextTags)
                {
                    // Tag types other than File and Topic match no case and leave the text
                    // unchanged.
                    switch (tag.Type)
                    {
                        // Replace placeholders with friendly text.
                        // This is only done when displaying to the user!
                        case TextTagType.File:

                            // Each tag replaces the first placeholder character left, so several
                            // File tags each show their own object.
                            suggestion.Text = ReplaceFirst(suggestion.Text, "\x10", string.Format("<File Object Code {0} >", tag.ObjectID));
                            break;

                        // Topic tags work the same way as File tags but look for their own
                        // placeholder character, so the two kinds are matched separately.
                        case TextTagType.Topic:

                            suggestion.Text = ReplaceFirst(suggestion.Text, "\x11", string.Format("<Embedded Topic Code {0} >", tag.ObjectID));
                            break;
                    }
                }

                // This stops the outer loop after the first linker, so the tags of later linkers
                // are never applied.
                break;
            }
        }

        /// <summary>
        /// Replaces only the first occurrence of placeholder in text. For example, with the
        /// placeholder at index 2 of a five-character text, the result is characters 0 to 1, then
        /// the replacement, then characters 3 to 4.
        /// </summary>
        private static string ReplaceFirst(string text, string placeholder, string replacement)
        {
            // The ordinal search compares exact character codes, so culture settings cannot change
            // which control character matches.
            int index = text.IndexOf(placeholder, StringComparison.Ordinal);
            // When the placeholder is not found, text is returned unchanged, so a tag with no
            // placeholder left does nothing.
            return index < 0 ? text : text.Remove(index, placeholder.Length).Insert(index, replacement);
        }
    }
}
