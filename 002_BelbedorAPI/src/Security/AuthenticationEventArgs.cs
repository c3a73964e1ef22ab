using System;

namespace Belbedor.API.Security
{
    /// <summary>
    /// The credentials a login or logout is for and, after a login, its result.
    /// </summary>
    internal class AuthenticationEventArgs : EventArgs
    {
        public AuthenticationEventArgs(UserCredentials userCredentials)
            : this(userCredentials, Dto.LoginResult.Success)
        {
        }

        public AuthenticationEventArgs(UserCredentials userCredentials, Dto.LoginResult result)
        {
            UserCredentials = userCredentials;
            Result = result;
        }

        public UserCredentials UserCredentials { get; private set; }

        public Dto.LoginResult Result { get; private set; }
    }
}
