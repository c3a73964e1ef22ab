/*
 * Reads a named token for the current WCF call. Over http or https it comes from a request header
 * of that name, or else from the Cookie header. Otherwise it comes from a SOAP message header with
 * that name in a fixed namespace. Outside a WCF operation the result is null.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;

namespace Belbedor.Framework.Wcf.Cookies
{
    /// <summary>
    /// Utility for reading a cookie value from either an Http WCF service or
    /// an TCP WCF service.
    /// Usage:
    /// <code>var uac = new WcfCookieReader("UAC").GetValue();</code>
    /// </summary>
    public class WcfCookieReader
    {
        private readonly string _tokenName;

        public WcfCookieReader(string tokenName)
        {
            _tokenName = tokenName;
        }

        /// <summary>
        /// Builds a reader and reads once, the same as calling GetValue on a new instance.
        /// </summary>
        public static string GetTokenValue(string tokenName)
        {
            var cookieReader = new WcfCookieReader(tokenName);
            return cookieReader.GetValue();
        }

        public string GetValue()
        {
            var context = OperationContext.Current;
            if (context == null)
            {
                return null;
            }

            if (IsHttpRequest(context))
            {
                // If the message has no HTTP request property, an empty one is added, so both
                // header lookups below find nothing and null is returned.
                if (!context.IncomingMessageProperties.ContainsKey(HttpRequestMessageProperty.Name))
                {
                    var property = new HttpRequestMessageProperty();
                    context.IncomingMessageProperties.Add(HttpRequestMessageProperty.Name, property);
                }
                var httpRequestMessageProperty =
                    (HttpRequestMessageProperty)context.IncomingMessageProperties[HttpRequestMessageProperty.Name];
                // A header named after the token takes precedence over a cookie with the same
                // name.
                var cookieValue = httpRequestMessageProperty.Headers[_tokenName];
                if (cookieValue == null)
                {
                    var cookies = httpRequestMessageProperty.Headers[System.Net.HttpRequestHeader.Cookie];
                    cookieValue = GetCookieValue(cookies, _tokenName);
                }
                return cookieValue;
            }

            // FindHeader gives a negative index when the header is absent.
            var cookieHeaderIndex = context.IncomingMessageHeaders.FindHeader(_tokenName, "http://belbedor.api");
            if (cookieHeaderIndex >= 0)
            {
                return context.IncomingMessageHeaders.GetHeader<string>(cookieHeaderIndex);
            }

            return null;
        }

        /// <summary>
        /// Example: "a=1; UAC=xyz; b=2" with name "UAC" gives "xyz". The name must start the header
        /// or follow a ';' or a space, so "XUAC=abc" is not taken for "UAC".
        /// </summary>
        private string GetCookieValue(string cookiesValue, string cookieName)
        {
            if (string.IsNullOrEmpty(cookiesValue))
                return null;

            // A quick substring test before the regex; it can pass on a longer name such as
            // "XUAC=", which the regex then rejects.
            if (!cookiesValue.Contains(cookieName + "="))
                return null;

            var match = Regex.Match(cookiesValue, "(?<=^|[; ])" + Regex.Escape(cookieName) + "=");
            // A successful match always ends after the '=', so cookieStart is positive and 0 means
            // no match. Example: "a=1; UAC=xyz" gives index 5, length 4, start 9.
            var cookieStart = match.Success ? match.Index + match.Length : 0;
            if (cookieStart <= 0)
                return null;

            var cookieEnd = cookiesValue.IndexOf(';', cookieStart);
            // cookieEnd cannot be 0 because the search starts after cookieStart, so this branch
            // means the cookie is last and the value runs to the end. The value is not trimmed.
            if (cookieEnd <= 0)
                return cookiesValue.Substring(cookieStart);

            return cookiesValue.Substring(cookieStart, cookieEnd - cookieStart);
        }

        private bool IsHttpRequest(OperationContext operationContext)
        {
            if (operationContext == null) throw new System.ArgumentNullException("operationContext");
            var schemeName = operationContext.Channel.LocalAddress.Uri.Scheme.ToLower();
            return schemeName == "http" || schemeName == "https";
        }
    }
}
