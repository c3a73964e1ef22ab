namespace Belbedor.Framework.Authentication
{
    /// <summary>
    /// How a user is authenticated; None means no method is set.
    /// </summary>
    public enum AuthenticationMethod
    {
        None,
        BelbeDorUser,
        ActiveDirectoryWithDomain,
        ActiveDirectoryWithoutDomain,
        ActiveDirectoryByEmail,

        // The names the API's login code uses for the same methods.
        Built_In = BelbeDorUser,
        Windows = ActiveDirectoryWithDomain,
        Ldap = ActiveDirectoryWithoutDomain,
        Generic = ActiveDirectoryByEmail
    }
}
