using Belbedor.Framework.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Belbedor.API.Security
{
  /// <summary>
  /// This provider class is for testing the API from ASP.NET.
  /// It should always piggy back off the main API functionality, in the API Project its 
  /// purpose is to provide a way to test the API services.
  /// </summary>
  internal class AspNetUserCredentialsProvider : IUserCredentialsProvider
  {
    #region Private Variables

    /// <summary>
    /// Provides credentials from the ASP.NET session; the token is kept encrypted with the key
    /// given at construction.
    /// </summary>
    private static readonly Logger _logger = LoggerManager.GetLogger(typeof(AspNetUserCredentialsProvider));
    private const string SESSION_AUTH_TOKEN_KEY = "API_AUTH_KEY";


    private string _encryptKey = String.Empty;

    #endregion

    #region Contructor/Initialization
    public AspNetUserCredentialsProvider(string encryptKey)
    {
      _encryptKey = encryptKey;
    }
    #endregion

    #region IUserCredentialsProvider members

    public string ActiveDirectoryUsername
    {
      // Throws when there is no current HTTP context; unlike the token methods this is not
      // guarded.
      get { return HttpContext.Current.User.Identity.Name; }
    }

    public string GetAuthenticationToken()
    {
      HttpContext current = HttpContext.Current;
      // Without a context or session there is nowhere to keep a token, so callers get null and are
      // treated as not logged in.
      if (current == null || current.Session == null)
      {
        return null;
      }
      else
      {
        string token = current.Session[SESSION_AUTH_TOKEN_KEY] as string;
        return token;
      }
    }

    public UserCredentials GetCredentials()
    {
      string authToken = GetAuthenticationToken();
      if (authToken == null)
      {
        return null;
      }

      // Returns null, not an exception, when the session holds no token.
      return new UserCredentials(authToken, _encryptKey);
    }

    public UserCredentials GetCredentials(string authToken)
    {
      return new UserCredentials(authToken, _encryptKey);
    }

    public IEnumerable<UserCredentials> GetAllCredentials()
    {
      throw new NotSupportedException();
    }

    public void SetCredentials(UserCredentials userCredentials)
    {
      var current = HttpContext.Current;
      if (current != null && current.Session != null)
      {
        // Silently does nothing when no session exists, so a later GetAuthenticationToken returns
        // null.
        current.Session[SESSION_AUTH_TOKEN_KEY] = userCredentials.GetAuthToken(_encryptKey);
      }
    }

    public void RemoveCredentials(UserCredentials userCredentials)
    {
      var current = HttpContext.Current;
      if (current != null && current.Session != null)
      {
        // The passed credentials are ignored; the single session slot is cleared.
        current.Session[SESSION_AUTH_TOKEN_KEY] = null;
      }
    }


    /// <summary>
    /// Indicates that the User Credentials Provider supports Active Directory.
    /// </summary>
    public bool SupportsActiveDirectory
    {
      get { return true; }
    }


    /// <summary>
    /// Checks whether the current user is a member of the specified group.
    /// Returns true of the user is a memember; otherwise false.
    /// </summary>
    /// <param name="groups">Not used. Only used by Belbedor internal Active Directory logic.</param>
    /// <param name="groupName">Not used. Only used by Belbedor internal Active Directory logic.</param>
    /// <returns>True if the current user is a member of the group; otherwise false.</returns>
    public bool ActiveDirectoryCheckGroupMembership(StringCollection groups, string groupName)
    {
      // Only groupName is checked, against the ASP.NET role provider for the current user.
      return HttpContext.Current.User.IsInRole(groupName);
    }


    /// <summary>
    /// Gets a string collection of the groups that the currently authenticated user is a member of.
    /// </summary>
    public StringCollection ActiveDirectoryGetGroups()
    {
      return null;
    }


    /// <summary>
    /// Indicates whether the current user is directory authenticated.
    /// </summary>
    /// <returns>True if the user is authenticated; otherwise false.</returns>
    public bool ActiveDirectoryIsAuthenticated()
    {
      return HttpContext.Current.User.Identity.IsAuthenticated;
    }

    #endregion
  }
}
