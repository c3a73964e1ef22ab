/*
 * Tracks the caller's token for one WCF request at a time. SetCredentials and RemoveCredentials
 * store the new token in the operation's outgoing message properties and send it in a Set-Cookie
 * reply header. GetAuthenticationToken checks that property before the incoming request, so later
 * calls in the same request see the login or logout. Tokens become UserCredentials with the
 * encryption key and turn back into text through GetAuthToken. With no current OperationContext,
 * token reads give null and writes do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using Belbedor.Framework.Wcf.Cookies;

namespace Belbedor.API.Security
{
    /// <summary>
    /// Reads the caller's token from the belbedorapiauth header, cookie or SOAP header of the
    /// current WCF request. A login in this request sets the cookie on the reply and answers with
    /// the new token for the rest of the request.
    /// </summary>
    internal class WcfUserCredentialsProvider : IUserCredentialsProvider
    {
        /// <summary>
        /// Name of the header, the cookie and the outgoing message property alike.
        /// </summary>
        public const string TokenName = "belbedorapiauth";

        private readonly string _encryptKey;
        /// <summary>
        /// Null or empty leaves the domain attribute off the cookie, so browsers scope it to the
        /// responding host.
        /// </summary>
        private readonly string _cookieDomain;

        public WcfUserCredentialsProvider(string encryptKey, string cookieDomain)
        {
            _encryptKey = encryptKey;
            _cookieDomain = cookieDomain;
        }

        public string GetAuthenticationToken()
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return null;
            }
            object token;
            // After a logout the property holds null, so this returns null rather than falling
            // back to the incoming cookie.
            if (context.OutgoingMessageProperties.TryGetValue(TokenName, out token))
            {
                return token as string;
            }
            return WcfCookieReader.GetTokenValue(TokenName);
        }

        public UserCredentials GetCredentials()
        {
            string token = GetAuthenticationToken();
            // An empty token counts as not logged in, so no UserCredentials is built from it.
            return string.IsNullOrEmpty(token) ? null : GetCredentials(token);
        }

        public UserCredentials GetCredentials(string authenticationToken)
        {
            return new UserCredentials(authenticationToken, _encryptKey);
        }

        /// <summary>
        /// Only the current request's credentials are known here.
        /// </summary>
        public IEnumerable<UserCredentials> GetAllCredentials()
        {
            UserCredentials credentials = GetCredentials();
            return credentials == null ? new UserCredentials[0] : new[] { credentials };
        }

        public void SetCredentials(UserCredentials userCredentials)
        {
            SetToken(userCredentials.GetAuthToken(_encryptKey), null);
        }

        public void RemoveCredentials(UserCredentials userCredentials)
        {
            // Expires the cookie with an RFC 1123 date one day in the past, which makes browsers
            // delete it.
            SetToken(null, DateTime.UtcNow.AddDays(-1));
        }

        private void SetToken(string token, DateTime? expires)
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return;
            }
            context.OutgoingMessageProperties[TokenName] = token;
            // Example: token abc with no cookie domain and no expiry gives belbedorapiauth=abc;
            // path=/.
            string cookie = TokenName + "=" + token + "; path=/";
            if (!string.IsNullOrEmpty(_cookieDomain))
            {
                cookie += "; domain=" + _cookieDomain;
            }
            if (expires.HasValue)
            {
                cookie += "; expires=" + expires.Value.ToString("R");
            }
            // Setting through the indexer replaces any Set-Cookie value already on this reply.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.SetCookie] = cookie;
        }

        /// <summary>
        /// Windows identities of WCF callers are not used: directory users log in with a name
        /// and password (remote Active Directory).
        /// </summary>
        public bool SupportsActiveDirectory
        {
            get { return false; }
        }

        /// <summary>
        /// These group calls have no use here because SupportsActiveDirectory is false.
        /// </summary>
        public bool ActiveDirectoryCheckGroupMembership(StringCollection groups, string groupName)
        {
            throw new NotSupportedException();
        }

        public StringCollection ActiveDirectoryGetGroups()
        {
            throw new NotSupportedException();
        }

        public bool ActiveDirectoryIsAuthenticated()
        {
            return false;
        }

        public string ActiveDirectoryUsername
        {
            get
            {
                ServiceSecurityContext security = ServiceSecurityContext.Current;
                // Null when the call carries no security context.
                return security == null ? null : security.PrimaryIdentity.Name;
            }
        }
    }
}
