namespace Belbedor.Framework.Util
{
    /// <summary>
    /// Provides utility methods for working with URIs.
    /// </summary>
    public static class UriUtil
    {
        /// <summary>
        /// Combines a URI of the form "/path" with a relative URI "/path" to produce an absolute URI of the form "/path/path".
        /// </summary>
        public static string Combine(string uri1, string uri2)
        {
            // "/a/" and "/b" give "/a/b". Two empty inputs give "/".
            uri1 = uri1.TrimEnd('/').TrimEnd('\\');
            uri2 = uri2.TrimStart('/').TrimStart('\\');

            return string.Format("{0}/{1}", uri1, uri2);
        }
    }
}
