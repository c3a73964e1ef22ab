namespace Belbedor.Framework.Authentication
{
    /// <summary>
    /// The method, user name and domain that a typed user name logs in with.
    /// </summary>
    public class Authentication
    {
        public AuthenticationMethod Method { get; private set; }

        public string Username { get; private set; }

        public string Domain { get; private set; }

        /// <summary>
        /// Reads the method from the form of the user name: "DOMAIN\user" is a directory user with
        /// a domain, "user@domain" a directory user by e-mail, a plain name a built-in user, or a
        /// directory user in the configured domain when built-in users are not allowed. Returns
        /// null when the configuration allows no methods (no mapping); Method is None when the
        /// form is not among the allowed methods.
        /// </summary>
        public static Authentication CheckAuthentication(AuthenticationConfiguration config, string username)
        {
            if (config == null || config.Methods.Count == 0 || username == null)
            {
                return null;
            }

            var authentication = new Authentication { Method = AuthenticationMethod.None, Username = username, Domain = string.Empty };
            int slash = username.IndexOf('\\');
            int at = username.IndexOf('@');
            if (slash >= 0)
            {
                if (config.Methods.Contains(AuthenticationMethod.ActiveDirectoryWithDomain))
                {
                    authentication.Method = AuthenticationMethod.ActiveDirectoryWithDomain;
                    authentication.Domain = username.Substring(0, slash);
                    authentication.Username = username.Substring(slash + 1);
                }
            }
            else if (at >= 0)
            {
                if (config.Methods.Contains(AuthenticationMethod.ActiveDirectoryByEmail))
                {
                    authentication.Method = AuthenticationMethod.ActiveDirectoryByEmail;
                    authentication.Domain = username.Substring(at + 1);
                }
            }
            else if (config.Methods.Contains(AuthenticationMethod.BelbeDorUser))
            {
                authentication.Method = AuthenticationMethod.BelbeDorUser;
            }
            else if (config.Methods.Contains(AuthenticationMethod.ActiveDirectoryWithoutDomain) && !string.IsNullOrEmpty(config.Domain))
            {
                authentication.Method = AuthenticationMethod.ActiveDirectoryWithoutDomain;
                authentication.Domain = config.Domain;
            }
            return authentication;
        }
    }
}
