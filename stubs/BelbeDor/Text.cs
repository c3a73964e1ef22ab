// Stand-in for the closed core library (BelbeDor): topic text (its XML, HTML conversion and the
// reuse of paragraphs as text fragments) and image previews.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace BelbeDor
{
    public static class LeadToolFunctions
    {
        private static string _binPath;

        public static void SetBinPath(string path)
        {
            _binPath = path;
        }

        /// <summary>
        /// The image as PNG, shrunk to fit the size ("120px" each) when one is given.
        /// </summary>
        public static MemoryStream CreatePreviewImage(MemoryStream source, string extension, string width, string height)
        {
            using (Image image = Image.FromStream(source))
            {
                int maxWidth = Pixels(width, image.Width);
                int maxHeight = Pixels(height, image.Height);
                double scale = Math.Min(1.0, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
                var size = new Size(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                using (var preview = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(preview))
                    {
                        graphics.DrawImage(image, 0, 0, size.Width, size.Height);
                    }
                    var result = new MemoryStream();
                    preview.Save(result, ImageFormat.Png);
                    return result;
                }
            }
        }

        private static int Pixels(string size, int otherwise)
        {
            int pixels;
            return !string.IsNullOrEmpty(size) && int.TryParse(size.Replace("px", string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out pixels) && pixels > 0 ? pixels : otherwise;
        }
    }
}

namespace BelbeDor.TopicTextConverter
{
    /// <summary>
    /// Turns topic XML into XHTML: the topic becomes a div, paragraphs p, hyperlinks a, embedded
    /// topics a div holding that topic's text, anything else a span.
    /// </summary>
    public class ConvertTopicXmlToHtml
    {
        private readonly Library _library;

        public ConvertTopicXmlToHtml(Library library, bool forPublishing, bool embedTopics)
        {
            _library = library;
            EmbedTopics = embedTopics;
        }

        private bool EmbedTopics { get; set; }

        public string Convert(string topicXml, int objectId)
        {
            var source = new XmlDocument();
            source.XmlResolver = null;
            source.LoadXml(topicXml);
            var html = new XmlDocument();
            XmlElement root = html.CreateElement("div");
            root.SetAttribute("class", "topic");
            root.SetAttribute("id", "topic" + objectId.ToString(CultureInfo.InvariantCulture));
            html.AppendChild(root);
            AppendChildren(root, source.DocumentElement, new HashSet<int> { objectId });
            return html.OuterXml;
        }

        private void AppendChildren(XmlElement target, XmlNode source, HashSet<int> embedding)
        {
            foreach (XmlNode node in source.ChildNodes)
            {
                if (node is XmlText || node is XmlWhitespace || node is XmlSignificantWhitespace)
                {
                    target.AppendChild(target.OwnerDocument.CreateTextNode(node.Value));
                    continue;
                }
                var element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }
                XmlElement converted;
                int id;
                int.TryParse(element.GetAttribute("id"), out id);
                switch (element.Name)
                {
                    case "p":
                        converted = target.OwnerDocument.CreateElement("p");
                        if (element.HasAttribute("id"))
                        {
                            converted.SetAttribute("id", "p" + element.GetAttribute("id"));
                        }
                        AppendChildren(converted, element, embedding);
                        break;
                    case "href":
                        converted = target.OwnerDocument.CreateElement("a");
                        converted.SetAttribute("href", "#" + id.ToString(CultureInfo.InvariantCulture));
                        AppendChildren(converted, element, embedding);
                        break;
                    case "tref":
                        converted = target.OwnerDocument.CreateElement("div");
                        converted.SetAttribute("class", "tref");
                        converted.SetAttribute("id", "topic" + id.ToString(CultureInfo.InvariantCulture));
                        if (EmbedTopics && _library.ObjectTypeFromID(id) == "TOPIC" && embedding.Add(id))
                        {
                            var embedded = new XmlDocument();
                            embedded.LoadXml(_library.GetTopicTextAsXMLFromObjectID(id));
                            AppendChildren(converted, embedded.DocumentElement, embedding);
                            embedding.Remove(id);
                        }
                        break;
                    default:
                        converted = target.OwnerDocument.CreateElement("span");
                        converted.SetAttribute("class", element.Name);
                        AppendChildren(converted, element, embedding);
                        break;
                }
                target.AppendChild(converted);
            }
        }
    }

    /// <summary>
    /// The HTML of one text fragment as it stands in a topic.
    /// </summary>
    public class TopicHtmlConvertor
    {
        private readonly Library _library;

        public TopicHtmlConvertor(Library library, string styleSheet)
        {
            _library = library;
        }

        public string GetFragmentHtml(int fragmentId, int topicId, bool applyHighlighting)
        {
            TextFragmentation.TextFragmentUse use = TextFragmentation.TextFragmentIndex.Build(_library).Uses
                .FirstOrDefault(u => u.FragmentId == fragmentId && (topicId == 0 || u.TopicId == topicId));
            if (use == null)
            {
                throw new ArgumentException(string.Format("Fragment {0} is not in topic {1}.", fragmentId, topicId));
            }
            var html = new XmlDocument();
            XmlElement paragraph = html.CreateElement("p");
            paragraph.InnerText = use.Text;
            if (applyHighlighting)
            {
                Color color = new TextFragmentation.AuthoringMemorySettings(_library).ReusedFragmentsColor;
                paragraph.SetAttribute("style", "background-color: " + ColorTranslator.ToHtml(color));
            }
            html.AppendChild(paragraph);
            return html.OuterXml;
        }
    }
}

namespace BelbeDor.TextFragmentation
{
    /// <summary>
    /// The authoring memory settings of the library (Library row fields, with defaults).
    /// </summary>
    public class AuthoringMemorySettings
    {
        public AuthoringMemorySettings(Library library)
        {
            Row information = library.Information;
            RelevanceFuzzyWeighting = information["RelevanceFuzzyWeighting"] == null ? 50 : information.Get<int>("RelevanceFuzzyWeighting");
            MaximumSuggestions = information["MaximumSuggestions"] == null ? 10 : information.Get<int>("MaximumSuggestions");
            ReusedFragmentsColor = information["ReusedFragmentsColor"] == null ? Color.Yellow : information.Get<Color>("ReusedFragmentsColor");
            SimilarFragmentsColor = information["SimilarFragmentsColor"] == null ? Color.LightBlue : information.Get<Color>("SimilarFragmentsColor");
        }

        /// <summary>
        /// The least percentage of words in common for a match.
        /// </summary>
        public int RelevanceFuzzyWeighting { get; private set; }
        public int MaximumSuggestions { get; private set; }
        public Color ReusedFragmentsColor { get; private set; }
        public Color SimilarFragmentsColor { get; private set; }
    }

    /// <summary>
    /// A paragraph text found in the library's topics. Its text holds \x10 for a file and \x11
    /// for an embedded topic.
    /// </summary>
    public class TextFragment
    {
        public int TextFragmentID { get; internal set; }

        public string FragmentText { get; internal set; }
    }

    public enum TextTagType
    {
        File,
        Topic
    }

    public class TextTag
    {
        public TextTagType Type { get; internal set; }
        public int ObjectID { get; internal set; }
    }

    public class TextLinker
    {
        public List<TextTag> TextTags { get; internal set; }
    }

    public class TextFragmentMatch
    {
        public TextFragment TextFragment { get; internal set; }
        public int PercentageMatch { get; internal set; }
        public int ReuseCount { get; internal set; }
        public List<int> LocalizationsIds { get; internal set; }
        public List<int> ObjectsUsingThisTextFragment { get; internal set; }
        public List<int> ReleaseStateIds { get; internal set; }
        public List<TextLinker> TextLinkersUsingThisTextFragment { get; internal set; }
    }

    public class TextFragmentMatchs : List<TextFragmentMatch>
    {
    }

    internal class TextFragmentUse
    {
        public int FragmentId;
        public int TopicId;
        public int StateId;
        public string Text;
        public List<TextTag> Tags;
    }

    /// <summary>
    /// The fragments of the library: each distinct paragraph text of its topics, with a lasting id
    /// (rows of the TextFragment table), and where each is used.
    /// </summary>
    internal class TextFragmentIndex
    {
        private const string FragmentTable = "TextFragment";

        private Library _library;

        public List<TextFragment> Fragments { get; private set; }
        public List<TextFragmentUse> Uses { get; private set; }

        public static TextFragmentIndex Build(Library library)
        {
            var index = new TextFragmentIndex { _library = library, Fragments = new List<TextFragment>(), Uses = new List<TextFragmentUse>() };
            var known = library.Store.Rows(FragmentTable).ToDictionary(r => r["Text"], r => r.Id);
            foreach (Row topic in library.Store.Rows(BaseObject.ObjectTable).Where(r => r["ObjectType"] == "TOPIC" && r["Text"] != null))
            {
                var doc = new XmlDocument();
                doc.LoadXml(topic["Text"]);
                foreach (XmlElement paragraph in doc.DocumentElement.SelectNodes("//p"))
                {
                    var tags = new List<TextTag>();
                    string text = ParagraphText(paragraph, tags).Trim();
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    int id;
                    if (!known.TryGetValue(text, out id))
                    {
                        var row = new Row(FragmentTable, 0);
                        row["Text"] = text;
                        id = library.Store.Put(row).Id;
                        known[text] = id;
                    }
                    if (index.Fragments.All(f => f.TextFragmentID != id))
                    {
                        index.Fragments.Add(new TextFragment { TextFragmentID = id, FragmentText = text });
                    }
                    index.Uses.Add(new TextFragmentUse { FragmentId = id, TopicId = topic.Id, StateId = topic.Get<int>("StateID"), Text = text, Tags = tags });
                }
            }
            return index;
        }

        private static string ParagraphText(XmlNode node, List<TextTag> tags)
        {
            var text = new StringBuilder();
            foreach (XmlNode child in node.ChildNodes)
            {
                var element = child as XmlElement;
                if (element == null)
                {
                    text.Append(child.Value);
                }
                else if (element.Name == "tref" || element.Name == "file")
                {
                    bool isTopic = element.Name == "tref";
                    text.Append(isTopic ? '\x11' : '\x10');
                    tags.Add(new TextTag { Type = isTopic ? TextTagType.Topic : TextTagType.File, ObjectID = int.Parse(element.GetAttribute("id"), CultureInfo.InvariantCulture) });
                }
                else
                {
                    text.Append(ParagraphText(element, tags));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The fragment's uses; its localizations are those whose translation jobs hold a topic
        /// that uses it.
        /// </summary>
        public TextFragmentMatch Match(TextFragment fragment, int percentage)
        {
            var uses = Uses.Where(u => u.FragmentId == fragment.TextFragmentID).ToList();
            var topicIds = uses.Select(u => u.TopicId).Distinct().ToList();
            return new TextFragmentMatch
            {
                TextFragment = fragment,
                PercentageMatch = percentage,
                ReuseCount = uses.Select(u => u.TopicId).Distinct().Count(),
                LocalizationsIds = _library.Store.Rows(Localize.TranslationJob.JobTable).Where(r => (r.Get<List<int>>("ObjectIds") ?? new List<int>()).Intersect(topicIds).Any())
                    .Select(r => r.Get<int>("LocalizationID")).Distinct().ToList(),
                ObjectsUsingThisTextFragment = uses.Select(u => u.TopicId).Distinct().ToList(),
                ReleaseStateIds = uses.Select(u => u.StateId).Distinct().ToList(),
                TextLinkersUsingThisTextFragment = uses.Select(u => new TextLinker { TextTags = u.Tags }).ToList()
            };
        }
    }

    /// <summary>
    /// Finds fragments like a text: the percentage of words they share (of the longer word list).
    /// </summary>
    public class TextFragmentSearch
    {
        private static readonly string[] NoiseWords = { "a", "an", "and", "are", "as", "at", "be", "by", "for", "in", "is", "it", "of", "on", "or", "the", "to", "with" };

        private readonly Library _library;

        public enum SearchCriteriaType
        {
            SearchAllTopics,
            SearchFragmentMatch
        }

        public enum SearchMatchType
        {
            All
        }

        public TextFragmentSearch(Library library)
        {
            _library = library;
        }

        public bool RemoveNoiseWords { get; set; }
        public SearchCriteriaType SearchCriteria { get; set; }
        public string SearchText { get; set; }
        public SearchMatchType SearchMatch { get; set; }
        public int RelevanceFuzzyWeighting { get; set; }
        public int CurrentObjectID { get; set; }
        public int ResultsLimit { get; set; }
        public bool SkipAllInCurrentObject { get; set; }
        public TextFragment PercentageMatchingTextFragment { get; set; }
        public short PercentageMatchingVariance2 { get; set; }

        /// <summary>
        /// All topics: fragments sharing at least RelevanceFuzzyWeighting percent of their words
        /// with the text. Fragment match: fragments other than the given one within
        /// PercentageMatchingVariance2 percent of it. Best first; fragments of the current object
        /// left out when asked.
        /// </summary>
        public TextFragmentMatchs Search()
        {
            TextFragmentIndex index = TextFragmentIndex.Build(_library);
            var matches = new TextFragmentMatchs();
            int least = SearchCriteria == SearchCriteriaType.SearchFragmentMatch ? 100 - PercentageMatchingVariance2 : Math.Max(1, RelevanceFuzzyWeighting);
            var words = Words(SearchText);
            foreach (TextFragment fragment in index.Fragments)
            {
                if (SearchCriteria == SearchCriteriaType.SearchFragmentMatch && PercentageMatchingTextFragment != null && fragment.TextFragmentID == PercentageMatchingTextFragment.TextFragmentID)
                {
                    continue;
                }
                if (SkipAllInCurrentObject && index.Uses.Any(u => u.FragmentId == fragment.TextFragmentID && u.TopicId == CurrentObjectID))
                {
                    continue;
                }
                var fragmentWords = Words(fragment.FragmentText);
                int longest = Math.Max(words.Count, fragmentWords.Count);
                int percentage = longest == 0 ? 0 : 100 * words.Intersect(fragmentWords).Count() / longest;
                if (percentage >= least)
                {
                    matches.Add(index.Match(fragment, percentage));
                }
            }
            matches.Sort((a, b) => b.PercentageMatch.CompareTo(a.PercentageMatch));
            if (ResultsLimit > 0 && matches.Count > ResultsLimit)
            {
                matches.RemoveRange(ResultsLimit, matches.Count - ResultsLimit);
            }
            return matches;
        }

        private List<string> Words(string text)
        {
            var words = (text ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', '\t', '\r', '\n', '.', ',', ';', ':', '!', '?', '\x10', '\x11' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
            return (RemoveNoiseWords ? words.Where(w => !NoiseWords.Contains(w)) : words).ToList();
        }
    }

    public static class TextLinkerFunctions
    {
        /// <summary>
        /// The fragment whose text is the paragraph's; null when no topic has that paragraph.
        /// </summary>
        public static TextFragment TextFragmentFromParagraphText(Library library, string paragraphText)
        {
            string text = (paragraphText ?? string.Empty).Trim();
            return TextFragmentIndex.Build(library).Fragments.FirstOrDefault(f => f.FragmentText == text);
        }

        /// <summary>
        /// The number of topics that use the fragment.
        /// </summary>
        public static int TextFragmentReuseCount(Library library, int fragmentId, int topicId)
        {
            return TextFragmentIndex.Build(library).Uses.Where(u => u.FragmentId == fragmentId).Select(u => u.TopicId).Distinct().Count();
        }
    }

    public static class TextFragmentMatchsFunctions
    {
        /// <summary>
        /// The similar-fragments colour when there is a match, else Color.Empty.
        /// </summary>
        public static Color TextFragmentHighlightColor(TextFragmentMatchs matches, int topicId, AuthoringMemorySettings settings)
        {
            return matches.Count > 0 ? settings.SimilarFragmentsColor : Color.Empty;
        }
    }

    /// <summary>
    /// Reads topic text XML into text blocks; throws XmlException for text that is not XML.
    /// </summary>
    public class XMLToTextBlocks
    {
        public XMLToTextBlocks(Library library)
        {
        }

        public TextBlocks ConvertToTextBlocks(string xml)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return new TextBlocks(doc.OuterXml);
        }
    }
}
