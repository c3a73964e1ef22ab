using Belbedor.API.Caching;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Security;
using Belbedor.API.Server;
using Belbedor.Framework.Logging;
using BelbeDor.TextFragmentation;
using BelbeDor.TopicTextConverter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Xml;

namespace Belbedor.API.Services
{
    /// <summary>
    /// One instance serves every call, so per-request data must not be kept in fields; only the
    /// constant and the static logger are held here.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Xtend", Contract = typeof(IXtend))]
    public class Xtend : ServiceBase, IXtend
    {

        public Xtend()
        {
        }

        /// <summary>
        /// Returns a list of suggestions for all topics that matches the supplied text.
        /// </summary>
        /// <param name="text">Text for which suggestions are required.</param>
        /// <returns>List of matched suggestions.</returns>
        public IList<XtendSuggestion> GetSuggestions(string text)
        {
            // Topic ID zero means no current topic, so the whole library is searched.
            return GetSuggestionsInTopic(text, 0);
        }

        /// <summary>
        /// Gets Xtend suggestions for passed in topic. If the topic has already been clean, all suggestions
        /// for this topic against all fragments will be returned, otherwise only best match for each fragment is returned.
        /// </summary>
        /// <param name="text">Text for which suggestions are required.</param>
        /// <param name="topicId">Unique object identifier of the topic. If zero (0), all topic is going to be searched for matches.</param>
        /// <returns>List of matched suggestions.</returns>
        public IList<XtendSuggestion> GetSuggestionsInTopic(string text, int topicId)
        {
            // Authorization runs before the try block, so its failure is not passed through
            // WrapException.
            ValidateMethodCall(ServiceBase.AccessType.Secure);

            try
            {
                // Check that the passed in topic ID actually exists (only if not search on entire library i.e. topicId = 0).
                if (topicId != 0)
                {
                    // The existence check is skipped for zero, which stands for the whole library
                    // rather than a real topic.
                    var objectService = GetServiceInstance<ObjectCommon>();
                    bool exists = objectService.CheckExistsWithObjectType(topicId, ObjectType.Topic);
                    if (!exists)
                    {
                        // An unknown topic is reported as an identifier error instead of silently
                        // searching with a bad context.
                        throw new IdentifierException(topicId);
                    }
                }

                var authoringMemorySettings = new BelbeDor.TextFragmentation.AuthoringMemorySettings(Library);

                var fragmentSearch = new TextFragmentSearch(Library);
                fragmentSearch.RemoveNoiseWords = true;
                fragmentSearch.SearchCriteria = TextFragmentSearch.SearchCriteriaType.SearchAllTopics;
                fragmentSearch.SearchText = text;
                fragmentSearch.SearchMatch = TextFragmentSearch.SearchMatchType.All;
                fragmentSearch.RelevanceFuzzyWeighting = authoringMemorySettings.RelevanceFuzzyWeighting;
                fragmentSearch.CurrentObjectID = topicId;
                fragmentSearch.ResultsLimit = authoringMemorySettings.MaximumSuggestions;
                // Fragments already in the current topic are skipped so an author is not offered
                // text the topic already holds.
                fragmentSearch.SkipAllInCurrentObject = true;

                TextFragmentMatchs fragmentMatches = fragmentSearch.Search();
                List<XtendSuggestion> suggestions = DtoFactory.CreateXtendSuggestions(fragmentMatches);

                // If suggestions count is higher than maximum suggestion limit, cull the unwanted ones.
                if (suggestions.Count > fragmentSearch.ResultsLimit)
                {
                    // Clamping to zero keeps RemoveRange from getting a negative index if the
                    // settings give a negative limit; with a limit of 5 and 8 results, indexes 5
                    // to 7 are removed.
                    int keepCount = Math.Max(fragmentSearch.ResultsLimit, 0);
                    suggestions.RemoveRange(keepCount, suggestions.Count - keepCount);
                }

                return suggestions;
            }
            catch (Exception ex)
            {
                // Every failure inside the try leaves through WrapException, so callers see one
                // fault shape.
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets highlight color for the paragraph i.e. matches for the paragraph text.
        /// </summary>
        /// <param name="paragraphText">Paragraph text against which fragments are to be searched.</param>
        /// <returns>Highlight colour for the paragraph in hexadecimal format.</returns>
        public string GetParagraphHighlightColor(string paragraphText)
        {
            // Zero as the topic ID gives the library-wide colour.
            return GetParagraphHighlightColorInTopic(paragraphText, 0);
        }

        /// <summary>
        /// Gets highlight color for the paragraph in the context of its parent topic i.e. matches for the paragraph text.
        /// </summary>
        /// <param name="paragraphText">Paragraph text against which fragments are to be searched.</param>
        /// <param name="topicId">Unique object identifier of a topic in which paragraph 
        /// is to be searched for matches.</param>
        /// <returns>Highlight colour for the paragraph in hexadecimal format.</returns>
        public string GetParagraphHighlightColorInTopic(string paragraphText, int topicId)
        {
            ValidateMethodCall(ServiceBase.AccessType.Secure);

            try
            {
                var authoringMemorySettings = new BelbeDor.TextFragmentation.AuthoringMemorySettings(Library);

                TextFragment paragraphFragment = TextLinkerFunctions.TextFragmentFromParagraphText(this.Library, paragraphText);
                // Color.Empty stays the result when the paragraph maps to no fragment, which
                // yields an empty string below.
                Color highlightColor = Color.Empty;
                if (topicId != 0)
                {
                    var objectService = GetServiceInstance<ObjectCommon>();
                    bool exists = objectService.CheckExistsWithObjectType(topicId, ObjectType.Topic);
                    if (!exists)
                    {
                        throw new IdentifierException(topicId);
                    }
                }

                if (paragraphFragment != null)
                {
                    // A reuse count above one means the fragment occurs elsewhere, so the reuse
                    // colour wins and no match search is run.
                    if (TextLinkerFunctions.TextFragmentReuseCount(this.Library, paragraphFragment.TextFragmentID, topicId) > 1)
                    {
                        highlightColor = authoringMemorySettings.ReusedFragmentsColor;
                    }
                    else
                    {
                        // Only fragments that are not reused are searched for near matches to pick
                        // a match colour.
                        TextFragmentMatchs fragmentMatches = GetTextFragmentMatchesForHighlighting(authoringMemorySettings, paragraphFragment, topicId);
                        highlightColor = TextFragmentMatchsFunctions.TextFragmentHighlightColor(fragmentMatches, topicId, authoringMemorySettings);
                    }
                }

                // Both Transparent and Empty mean no highlight and are returned as an empty string
                // rather than a hex code.
                if ((highlightColor != Color.Transparent) && (highlightColor != Color.Empty))
                {
                    // ColorTranslator.ToHtml gives a form such as "#FF0000", or a colour name for
                    // named colours.
                    return ColorTranslator.ToHtml(highlightColor);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets details for passed in topic including Html if requested.
        /// </summary>
        /// <param name="topicIds">Topic identifiers for which details are required.</param>
        /// <param name="previewFirst">A value indicating whether first topic in the list should be loaded with preview.</param>
        /// <returns>Details of the topic.</returns>
        public IList<XtendSuggestedTopic> GetTopicsDetails(int[] topicIds, bool previewFirst)
        {
            ValidateMethodCall(ServiceBase.AccessType.Secure);

            try
            {
                // All relations are fetched in one call rather than once per ID.
                BelbeDor.ListOfIDs relationIds = new BelbeDor.ListOfIDs();
                relationIds.AddRange(topicIds);
                BelbeDor.Relations relations = Library.GetRelationsForListOfObjects(relationIds, false, false);

                List<XtendSuggestedTopic> topics = new List<XtendSuggestedTopic>(relations.Count);
                // The loop follows the order of topicIds, not of relations, so results match the
                // caller's order.
                for (int x = 0; x < topicIds.Length; x++)
                {
                    BelbeDor.Relation relation = relations.get_ItemFromObjectID(topicIds[x]);
                    if (relation == null)
                    {
                        // One unknown ID fails the whole call; no partial list is returned.
                        throw new IdentifierException(topicIds[x]);
                    }
                    XtendSuggestedTopic suggestedTopic = new XtendSuggestedTopic
                    {
                        ID = relation.ObjectID,
                        Description = relation.Description
                    };

                    topics.Add(suggestedTopic);

                    // Only the first topic gets a preview, since HTML conversion is the costly
                    // step.
                    if ((previewFirst == true) && (x == 0))
                    {
                        var converter = new BelbeDor.TopicTextConverter.ConvertTopicXmlToHtml(Library, false, true);
                        suggestedTopic.Html = converter.Convert(Library.GetTopicTextAsXMLFromObjectID(relation.ObjectID), relation.ObjectID);
                        // The converter output must be well-formed XML, because ProcessTopicHtml
                        // loads it with XmlDocument.
                        suggestedTopic.Html = ProcessTopicHtml(suggestedTopic.Html);
                    }
                }

                return topics;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets details for passed in topic including Html if requested.
        /// </summary>
        /// <param name="topicId">Topic for which details are required.</param>
        /// <param name="preview">Indicates whether preview should also be returned or not.</param>
        /// <returns>Details of the topic.</returns>
        public XtendSuggestedTopic GetTopicDetails(int topicId, bool preview)
        {
            ValidateMethodCall(ServiceBase.AccessType.Secure);

            try
            {
                var objectService = GetServiceInstance<ObjectCommon>();
                bool exists = objectService.CheckExistsWithObjectType(topicId, ObjectType.Topic);
                if (!exists)
                {
                    throw new IdentifierException(topicId);

                }
                // The topic was checked above, so a relation is expected here.
                BelbeDor.Relation relation = Library.GetRelation(topicId, true);

                XtendSuggestedTopic suggestedTopic = new XtendSuggestedTopic
                {
                    ID = topicId,
                    Description = relation.Description
                };

                if (preview == true)
                {
                    var converter = new BelbeDor.TopicTextConverter.ConvertTopicXmlToHtml(Library, false, true);
                    suggestedTopic.Html = converter.Convert(Library.GetTopicTextAsXMLFromObjectID(relation.ObjectID), relation.ObjectID);
                    suggestedTopic.Html = ProcessTopicHtml(suggestedTopic.Html);
                }

                return suggestedTopic;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets sentence where suggestion fragment appears in a topic with highlighting.
        /// </summary>
        /// <param name="fragmentId">Identifier of a fragment to be used in highlighting.</param>
        /// <param name="topicId">Identifier of a topic where fragment occurs.</param>
        /// <param name="applyHighlighting">Specifies whether fragment highlighting should be applied</param>
        /// <returns>Html</returns>
        public string GetSuggestionHtml(int fragmentId, int topicId, bool applyHighlighting)
        {
            ValidateMethodCall(ServiceBase.AccessType.Secure);

            try
            {
                var objectService = GetServiceInstance<ObjectCommon>();
                bool exists = objectService.CheckExistsWithObjectType(topicId, ObjectType.Topic);
                if (!exists)
                {
                    throw new IdentifierException(topicId);
                }
                // The existence check covers only the topic; the fragment ID goes to the convertor
                // unchecked here.
                TopicHtmlConvertor convertor = new TopicHtmlConvertor(Library, string.Empty);
                return convertor.GetFragmentHtml(fragmentId, topicId, applyHighlighting);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        #region Private Methods

        /// <summary>
        /// Builds a percentage-match search around one paragraph fragment, leaving out matches
        /// already inside the current topic.
        /// </summary>
        private TextFragmentMatchs GetTextFragmentMatchesForHighlighting(BelbeDor.TextFragmentation.AuthoringMemorySettings xtendSettings, TextFragment textFragment, int topicId)
        {
            TextFragmentMatchs fragmentMatches;
            var fragmentSearch = new TextFragmentSearch(Library);
            fragmentSearch.RemoveNoiseWords = true;
            fragmentSearch.PercentageMatchingTextFragment = textFragment;
            fragmentSearch.SearchCriteria = TextFragmentSearch.SearchCriteriaType.SearchFragmentMatch;
            // The fuzzy weighting is reused as the variance and narrowed to short, so values
            // beyond the short range would wrap.
            fragmentSearch.PercentageMatchingVariance2 = (short)xtendSettings.RelevanceFuzzyWeighting;
            fragmentSearch.RelevanceFuzzyWeighting = xtendSettings.RelevanceFuzzyWeighting;
            fragmentSearch.CurrentObjectID = topicId;
            fragmentSearch.SkipAllInCurrentObject = true;
            fragmentSearch.SearchText = textFragment.FragmentText;
            fragmentMatches = fragmentSearch.Search();
            return fragmentMatches;
        }

        /// <summary>
        /// Rewrites each img element to load through the image handler by object ID instead of
        /// carrying a stored path.
        /// </summary>
        private string ProcessTopicHtml(string html)
        {
            XmlDocument htmlDoc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities named in
            // the markup.
            htmlDoc.XmlResolver = null;
            htmlDoc.LoadXml(html);

            //
            // Point every image in the topic at the image handler
            //
            XmlNodeList imgNodes = htmlDoc.SelectNodes(@"//img");
            XmlAttribute newAttribute;
            foreach (XmlNode imgNode in imgNodes)
            {
                newAttribute = htmlDoc.CreateAttribute("src");
                // Each img must have an objectid attribute, or reading it throws a
                // NullReferenceException.
                newAttribute.Value = IMAGE_HANDLER_BASE + @"?id=" + imgNode.Attributes["objectid"].Value;
                // Appending a second src replaces any existing src attribute of the same name.
                imgNode.Attributes.Append(newAttribute);
                imgNode.Attributes.RemoveNamedItem("objectid");
            }

            // Only the root element is returned, so any XML declaration is dropped.
            return htmlDoc.DocumentElement.OuterXml;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// The relative path resolves against the page that shows the preview.
        /// </summary>
        private const string IMAGE_HANDLER_BASE = "Handlers/GetPic.ashx";
        static readonly Logger _logger = LoggerManager.GetLogger(typeof(Xtend));

        #endregion

    }
}
