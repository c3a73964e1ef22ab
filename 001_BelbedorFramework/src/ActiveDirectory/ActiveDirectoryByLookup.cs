/*
 * Looks up Active Directory users, checks their passwords and builds a GenericPrincipal whose
 * roles are the user's groups. A friendly domain name is first turned into an LDAP base such as
 * "DC=corp,DC=example", either from a fixed map or by resolving the domain. The user is then found
 * by userPrincipalName or sAMAccountName, and the password is tested with a separate bind. Groups
 * are gathered from the primary group and from memberOf, with nested groups followed. Each failure
 * is logged at debug level and thrown as one of the nested exception types. The class keeps no
 * instance state, and new instances come only from CreateInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

using Belbedor.Framework.Logging;

namespace Belbedor.Framework.ActiveDirectory
{
	public class ActiveDirectoryByLookup
	{
		/// <summary>
		/// Private, so callers must go through CreateInstance.
		/// </summary>
		private ActiveDirectoryByLookup()
		{
		}

		private static readonly Logger _logger = LoggerManager.GetLogger(typeof(ActiveDirectoryByLookup));

		/// <summary>
		/// These exceptions carry no message; the cause is written to the debug log just before
		/// each is thrown.
		/// </summary>
		public class AuthenticationFailedException: Exception
		{
			public AuthenticationFailedException()
			{
			}
		}

		public class DomainNotFoundException: Exception
		{
			public DomainNotFoundException()
			{
			}
		}

		public class UserNotFoundException: Exception
		{
			public UserNotFoundException()
			{
			}
		}

		public class GroupsNotFoundException: Exception
		{
			public GroupsNotFoundException()
			{
			}
		}

		public static ActiveDirectoryByLookup CreateInstance()
		{
			return new ActiveDirectoryByLookup();
		}

		/// <summary>
		///  Retreive Active Directory User Principal using domain/username without requiring ldap LUA principal
		/// </summary>
		/// <param name="domain">friendly domain name</param>
		/// <param name="userName">we only care about the username bit here e.g. testuser@domain.com or domain\\testuser</param>
		/// <returns>IPrinciple</returns>
		public IPrincipal LookupUser(string domain, string userName, string password)
		{
            // The roles list is discarded; only the principal is returned.
            IList<string> dummy;
            return LookupUser(domain, userName, password, out dummy);
		}

		public IPrincipal LookupUser(string domain, string userName, string password, out IList<string> roles)
		{
			_logger.Debug("Active Directory Lookup for " + userName);

			// A null or empty result means the domain could neither be mapped nor resolved.
			string ldapDomain = FriendlyDomainToLdapDomain(domain);

			if (string.IsNullOrEmpty(ldapDomain))
			{
				_logger.Debug("Active Directory Lookup: Unable to find domain called " + domain);
				throw new DomainNotFoundException();
			}
			
			//find the user in the domain
			DirectoryEntry foundUser = (userName.Contains("@")) ? FindByEmail(ldapDomain, userName) : FindBySamAccountName(ldapDomain, userName);
			
			if (foundUser == null)
			{
				_logger.Debug("Active Directory Lookup: Unable to find user " + userName);
				// A missing user throws the same exception as a wrong password, so callers cannot
				// tell the two apart.
				throw new AuthenticationFailedException();
			}

			string userIdentity = domain + "\\" + GetSingleStringProperty(foundUser, "sAMAccountName");

			bool authenticate = Authenticate(domain, userIdentity, password);

			if (!authenticate)
			{
				_logger.Debug("Active Directory Lookup: Authentication failed for " + userIdentity);
				foundUser.Close();
				throw new AuthenticationFailedException();
			}
			
			//get groups the user is a member of
			roles = GetUserGroups(ldapDomain, domain, foundUser);
			// The entry is closed only after GetUserGroups, because that method reads memberOf,
			// primaryGroupId and objectSid from it.
			foundUser.Close();
			
			if (roles == null || roles.Count == 0)
			{
				_logger.Debug("Active Directory Lookup: Unable to get Active Directory groups for " + userIdentity);
				throw new GroupsNotFoundException();
			}

			// Roles hold both the bare group names and the "domain\group" forms added by
			// GetUserGroups.
			GenericIdentity identity = new GenericIdentity(userIdentity);

			return new GenericPrincipal(identity, roles.ToArray());
		}

		public DirectoryEntry LookupUserByName(string domain, string userName)
		{
			_logger.Debug("Active Directory Lookup for " + userName);

			string ldapDomain = FriendlyDomainToLdapDomain(domain);

			if (string.IsNullOrEmpty(ldapDomain))
			{
				_logger.Debug("Active Directory Lookup: Unable to find domain called " + domain);
				throw new DomainNotFoundException();
			}
			
			//find the user in the domain
			DirectoryEntry foundUser = (userName.Contains("@")) ? FindByEmail(ldapDomain, userName) : FindBySamAccountName(ldapDomain, userName);
			
			if (foundUser == null)
			{
				_logger.Debug("Active Directory Lookup: Unable to find user " + userName);
				throw new AuthenticationFailedException();
			}

			// The returned entry is left open, and the caller owns it.
			return foundUser;
		}

		public string LookupUserName(string domain, string userName)
		{
			string userIdentity = domain + "\\" + GetSingleStringProperty(LookupUserByName(domain, userName), "sAMAccountName");

			return userIdentity;
		}

		public string GetProperty(string domain, string samAccountName, string propertyName)
		{
			string ldapDomain = FriendlyDomainToLdapDomain(domain);

			if (string.IsNullOrEmpty(ldapDomain))
			{
				_logger.Debug("Active Directory Lookup: Unable to find domain called " + domain);
				throw new DomainNotFoundException();
			}

			string ret = null;

			// If no account matches, FindBySamAccountName returns null and GetSingleStringProperty
			// catches the failure, so an unknown user yields null here rather than an exception.
			using (DirectoryEntry foundUser = FindBySamAccountName(ldapDomain, samAccountName))
			{
				ret = GetSingleStringProperty(foundUser, propertyName);
			}

			return ret;
		}

		private bool Authenticate(string domain, string userName, string password)
		{
			// Empty credentials are rejected before any bind is attempted.
			if (string.IsNullOrEmpty(userName))
				return false;

			if (string.IsNullOrEmpty(password))
				return false;

			DirectoryEntry rootForAuth = null;

			bool authenticated = false;
			
			try
			{
				rootForAuth = new DirectoryEntry("LDAP://" + domain, userName, password);
				//throws an exception for bad authentication
				object nativeObject = rootForAuth.NativeObject;
				authenticated = true;
			}
			catch (Exception e)
			{
				_logger.Error(e.Message, e);
			}
			finally
			{
				if (rootForAuth != null)
					rootForAuth.Close();
			}

			return authenticated;
		}
		
		public string FriendlyDomainToLdapDomain(string friendlyDomainName)
		{
			// Lowercasing first makes the fixed map below case-insensitive.
			friendlyDomainName = friendlyDomainName.ToLower();
			switch (friendlyDomainName) {
				case "cloud":
					return "DC=cloud,DC=hosted,DC=example";
				case "bigbang":
					return "DC=devlab,DC=example";
				case "belbedor":
					return "DC=corp,DC=example";
			}   
    
			string ldapDomain;
			
			try
			{
				// Any name outside the map is resolved as a domain; a DNS name such as
				// "corp.example.com" becomes "DC=corp,DC=example,DC=com". Only the two directory
				// exceptions caught below turn into null; any other exception propagates.
				DirectoryContext context = new DirectoryContext(DirectoryContextType.Domain, friendlyDomainName);
				Domain targetDomain = Domain.GetDomain(context);

				StringBuilder tmpldapDomain = new StringBuilder();
				
				string[] splits = targetDomain.Name.Split(new char[]{'.'});
				
				foreach (string str in splits)
				{
					if (tmpldapDomain.Length > 0)
						tmpldapDomain.Append(",");
					
					tmpldapDomain.Append("DC=" + str);
				}
				
				ldapDomain = tmpldapDomain.ToString();
			}
			catch (DirectoryServicesCOMException e)
			{
				_logger.Error(e.Message, e);
				return null;
			}
			catch (ActiveDirectoryObjectNotFoundException e)
			{
				_logger.Error(e.Message, e);
				return null;
			}
			
			return ldapDomain;
		}
		
		private DirectoryEntry FindBySamAccountName(string ldapDomain, string userName)
		{
			if (string.IsNullOrEmpty(userName))
				return null;

			DirectoryEntry foundUser = null;
			DirectoryEntry rootForSearch = null;
			try
			{
				rootForSearch = new DirectoryEntry(string.Format("LDAP://{0}", ldapDomain));
			
				// The name is escaped so that characters such as '*' or ')' in user input match
				// literally instead of changing the filter.
				DirectorySearcher searcher = new DirectorySearcher(rootForSearch, string.Format("(SAMAccountName={0})", EscapeLdapFilterValue(userName)));
				
				// FindOne returns only the first match, so a name shared by several accounts
				// resolves to one of them.
				SearchResult result = searcher.FindOne();
				if (result != null)
					foundUser = result.GetDirectoryEntry();				
			}
			catch
			{
				_logger.Debug(string.Format("Active Directory Lookup: Unable to find user called {0} in domain {1}", userName, ldapDomain));				
			}
			finally
			{
				if (rootForSearch != null)
					rootForSearch.Close();
			}
			
			return foundUser;
		}
		
		private DirectoryEntry FindByEmail(string ldapDomain, string mailAddress)
		{
			if (string.IsNullOrEmpty(mailAddress))
				return null;

			DirectoryEntry foundUser = null;
			DirectoryEntry rootForSearch = null;

			try
			{
				rootForSearch = new DirectoryEntry(string.Format("LDAP://{0}", ldapDomain));
				
				// Email lookups compare against userPrincipalName, so they succeed only when the
				// UPN equals the address given.
				DirectorySearcher searcher = new DirectorySearcher(rootForSearch, string.Format("(userPrincipalName={0})", EscapeLdapFilterValue(mailAddress)));
				
				SearchResult result = searcher.FindOne();
				
				if (result != null)
					foundUser = result.GetDirectoryEntry();		
			}
			catch
			{
				_logger.Debug(string.Format("Active Directory Lookup: Unable to find user with mail {0} in domain {1}", mailAddress, ldapDomain));				
			}
			finally
			{
				if (rootForSearch != null)
					rootForSearch.Close();
			}

			return foundUser;
		}

		private static string EscapeLdapFilterValue(string value)
		{
			// Each special character becomes a backslash plus two hex digits, so "a*b" becomes
			// "a\2ab". Every other character is copied unchanged.
			StringBuilder escaped = new StringBuilder();

			foreach (char c in value)
			{
				switch (c)
				{
					case '\\':
						escaped.Append("\\5c");
						break;
					case '*':
						escaped.Append("\\2a");
						break;
					case '(':
						escaped.Append("\\28");
						break;
					case ')':
						escaped.Append("\\29");
						break;
					case '\0':
						escaped.Append("\\00");
						break;
					default:
						escaped.Append(c);
						break;
				}
			}

			return escaped.ToString();
		}
		
		private List<string> GetUserGroups(string ldapDomain, string friendlyDomain, DirectoryEntry deUser) 
		{
			PropertyValueCollection groupsMemberOf = null;
			PropertyValueCollection primaryGroupIDValue = null;
			PropertyValueCollection objectSIDValue = null;
			
			groupsMemberOf = deUser.Properties["memberOf"];
			primaryGroupIDValue = deUser.Properties["primaryGroupId"];
			objectSIDValue = deUser.Properties["objectSid"];
			
			//get groups
			List<string> userGroups = new List<string>();
			
			//add primary group
			string primaryGroup = GetPrimaryGroupName(primaryGroupIDValue, objectSIDValue, ldapDomain);
			
			if (!string.IsNullOrEmpty(primaryGroup))
				userGroups.Add(primaryGroup);
			
			//add member of and check parents for more groups
			GetUserGroupsRecursive(groupsMemberOf, userGroups);
			
			// The limit l is captured before the loop, so only the original names get a qualified
			// copy; ["Sales"] with friendlyDomain "corp" becomes ["Sales", "corp\Sales"].
			for (int i = 0, l = userGroups.Count; i < l; i++)
			{
				userGroups.Add(string.Format("{0}\\{1}", friendlyDomain, userGroups[i]));
			}
			
			return userGroups;
		}
		
		private string GetSingleStringProperty(DirectoryEntry de, string propertyName)
		{
			string strValue = null;
			
			try
			{
				// A missing property has a null Value, and the resulting exception is caught below
				// and turned into null.
				strValue = de.Properties[propertyName].Value.ToString();
			}
			catch
			{
				_logger.Debug(string.Format("Active Directory Lookup: Unable to get property called {0}", propertyName));
				strValue = null;
			}
			
			return strValue;
		}
		
		private string GetPrimaryGroupName(PropertyValueCollection primaryGroupIDValue, PropertyValueCollection objectSIDValue, string ldapDomain)
		{
			if (primaryGroupIDValue == null || primaryGroupIDValue.Value == null)
				return null;
			
			if(objectSIDValue == null || objectSIDValue.Value == null)
				return null;
			
			string primaryGroupID = primaryGroupIDValue.Value.ToString();
			
			if (string.IsNullOrEmpty(primaryGroupID))
				return null;
			
			int id = 0;
			
			// A non-numeric value leaves id at 0, which is treated the same as having no primary
			// group.
			int.TryParse(primaryGroupID, out id);
			
			if (id == 0)
				return null;
			
			byte[] bytes = objectSIDValue.Value as byte[];
			
			// The group SID is the user's SID with its final four bytes replaced by the primary
			// group id.
			byte[] primaryGroupSID = CreatePrimaryGroupSID(bytes, id);
			
			return BindPrimaryGroup(primaryGroupSID, LdapDomainToUrl(ldapDomain));
		}
		
		private string LdapDomainToUrl(string ldapDomain)
		{
			StringBuilder url = new StringBuilder();
			
			// Only components that start exactly with "DC=" are used, so "OU=x,DC=corp,DC=example"
			// gives "corp.example".
			foreach (string str in ldapDomain.Split(','))
			{
				if (str.StartsWith("DC="))
				{
					string tmp = str.Substring("DC=".Length).Trim();
					
					if (url.Length > 0)
						url.Append(".");
					
					url.Append(tmp);
				}
			}
			
			return url.ToString();
		}

		private void GetUserGroupsRecursive(PropertyValueCollection propertyValues, List<string> groups)
		{
			if (propertyValues == null || propertyValues.Count == 0)
				return;
			
			foreach (object o in propertyValues)
			{
				string group = CommonNameFromDistinguishedName(o.ToString());
				
				if (string.IsNullOrEmpty(group))
					continue;
				
				// Names are compared trimmed and case-insensitively, and a name already in the
				// list is skipped before any recursion, which also stops cyclic group nesting from
				// looping forever.
				if (groups.Select(i => i.ToLower().Trim()).Contains(group.ToLower().Trim()))
					continue;
				
				groups.Add(group);
				
				// Each group's own memberOf is read and followed, so groups reached through
				// nesting are added too.
				DirectoryEntry parent = new DirectoryEntry("LDAP://" + o.ToString());
					        
				PropertyValueCollection parentProps = parent.Properties["memberOf"];
				parent.Close();
				
				GetUserGroupsRecursive(parentProps, groups);
			}
		}
		
		private string CommonNameFromDistinguishedName(string distinguishedName)
		{
			int commonNameStarts = distinguishedName.IndexOf("CN=");
			// Math.Max keeps the search start valid when no "CN=" exists. For
			// "CN=Sales,OU=Groups", the start is 0 and the comma is at 8, giving Substring(3, 5) =
			// "Sales". A DN with no comma yields null.
			int commonNameEnds = distinguishedName.IndexOf(",", Math.Max(commonNameStarts, 0));
			
			if (commonNameStarts < 0 || commonNameEnds < 0)
				return null;
			
			return distinguishedName.Substring(commonNameStarts + "CN=".Length, commonNameEnds - (commonNameStarts + "CN=".Length));
		}
		
		private string BindPrimaryGroup(byte[] sidBytes, string server)
		{
			DirectoryEntry group = null;

			string ldapPath;
			string groupName = "";
			
			if (server != null)
			{
				ldapPath = string.Format("LDAP://{0}/<SID={1}>", server, BuildOctetString(sidBytes));
			}
			else
			{
				ldapPath = string.Format("LDAP://<SID={0}>", BuildOctetString(sidBytes));
			}

			try
			{
				// With Secure authentication and null credentials, the bind uses the current
				// process's security context rather than the user's password.
				group = new DirectoryEntry(
					ldapPath, null, null, AuthenticationTypes.Secure);
				
				//throws an exception for bad authentication
				object nativeObject = group.NativeObject;
				
				string DN = group.Properties["distinguishedName"][0].ToString();
				groupName = group.Properties["cn"][0].ToString();
			}
			catch (Exception e)
			{
				_logger.Error(e.Message, e);
			}
			finally
			{
				if (group != null)
					group.Close();
			}

			// On any failure the result stays an empty string, which GetUserGroups skips.
			return groupName;
		}
		
		private string BuildOctetString(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < bytes.Length; i++)
			{
				// Each byte becomes two uppercase hex digits, so {0x01, 0x0A} gives "010A", the
				// form a <SID=...> binding path expects.
				sb.Append(bytes[i].ToString("X2"));
			}
			
			return sb.ToString();
		}
		
		private byte[] CreatePrimaryGroupSID(byte[] userSid, int primaryGroupID)
		{
			// BitConverter uses machine byte order; on a little-endian host an id of 1100 (0x44C)
			// gives 4C 04 00 00.
			byte[] rid = BitConverter.GetBytes(primaryGroupID);
			
			for (int i = 0; i < rid.Length; i++)
			{
				// This writes the four bytes in order over the last four positions of the array it
				// was given, changing that array in place.
				userSid.SetValue(rid[i], userSid.Length - (rid.Length - i));
			}
			
			return userSid;
		}
	}
}
