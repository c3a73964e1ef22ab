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
        ActiveDirectoryByEmail
    }
}
