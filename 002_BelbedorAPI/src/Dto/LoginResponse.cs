/*
 * Data contract carrying a login attempt's result and the token issued with it.
 */
namespace Belbedor.API.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class LoginResponse
    {
        [DataMember]
        public LoginResult Result { get; set; }

        [DataMember]
        public string Token { get; set; }
    }
}
