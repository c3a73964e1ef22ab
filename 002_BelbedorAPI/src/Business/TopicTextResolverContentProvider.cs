/*
 * Supplies a topic text resolver with a library's topic XML, variable-substituted text and
 * hyperlink targets. ResolveVariables reuses one VariableResolve for consecutive calls with the
 * same topic and book, and rebuilds and reloads it when either id changes, so the two cached ids
 * and the resolver always describe the same pair.
 */
using BelbeDor;
using System;

namespace Belbedor.API.Business
{
    internal class TopicTextResolverContentProvider : ITopicTextResolverContentProvider
    {
        private readonly Library _library;

        /// <summary>
        /// Both ids start at zero, so the first ResolveVariables call always loads a resolver.
        /// </summary>
        private int _lastTopicId;
        private int _lastBookId;
        private VariableResolve _variableResolver;

        public TopicTextResolverContentProvider(Library library)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            _library = library;
        }

        public string GetTopicTextXml(int topicId)
        {
            return _library.GetTopicTextAsXMLFromObjectID(topicId);
        }

        public string ResolveVariables(String text, Int32 bookId, Int32 topicId)
        {
            UpdateVariableResolve(topicId, bookId);
            // Only the returned text is used here; the values these ref arguments end with are not
            // read.
            string placeholder = string.Empty;
            bool isConditioned = false;
            return _variableResolver.VariablesReplaceInText(text, bookId, topicId, "<", false, false, ref placeholder, ref isConditioned);
        }

        public void GetHyperlinkDetails(Int32 hyperlinkId, out Int32[] topicIds, out string[] urls)
        {
            // No authorisation needed here because the call to RenderTopicContent
            // is authorised and is the only call that can call this method.
            var hyperlink = new HyperLink(_library, hyperlinkId);
            // Target topic ids and web URLs go into separate arrays in list order, so their
            // lengths can differ, and either can be empty.
            topicIds = new int[hyperlink.HyperLinksTargets.Count];
            for (int i = 0; i < hyperlink.HyperLinksTargets.Count; i++)
            {
                topicIds[i] = hyperlink.HyperLinksTargets[i].ObjectID;
            }

            urls = new string[hyperlink.WebURLs.Count];
            for (int i = 0; i < hyperlink.WebURLs.Count; i++)
            {
                urls[i] = hyperlink.WebURLs[i].Target;
            }
        }

        private void UpdateVariableResolve(int topicId, int bookId)
        {
            // A non-positive cached id forces a reload, for example (topic 5, book 2) then (5, 2)
            // reuses the resolver, (6, 2) reloads, and a book id of 0 reloads on every call.
            bool doUpdate = (_lastTopicId <= 0 || _lastTopicId != topicId) ||
                            (_lastBookId <= 0 || _lastBookId != bookId);

            if (!doUpdate)
            {
                return;
            }

            _variableResolver = new VariableResolve(_library);
            // The resolver loads variables for the topic and the book together.
            _variableResolver.RelationIds = new ListOfIDs { topicId, bookId };
            _variableResolver.VariablesLoad();

            _lastTopicId = topicId;
            _lastBookId = bookId;
        }
    }
}
