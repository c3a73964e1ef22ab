/*
 * Provides a topic's XML text, variable resolution for a book and topic, and a hyperlink's target
 * topic ids and URLs.
 */
namespace Belbedor.API.Business
{
    internal interface ITopicTextResolverContentProvider
    {
        string GetTopicTextXml(int topicId);
        string ResolveVariables(string text, int bookId, int topicId);
        void GetHyperlinkDetails(int hyperlinkId, out int[] topicIds, out string[] urls);
    }
}
