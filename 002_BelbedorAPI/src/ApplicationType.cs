namespace Belbedor.API
{
    /// <summary>
    /// Where API server will be hosted.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Single user.
        /// </summary>
        SingleUser,
        /// <summary>
        /// Server with one instance of the API service per user.
        /// </summary>
        UserPerThread,
        /// <summary>
        /// Service will be of ASP.NET type.
        /// </summary>
        AspNet,
        /// <summary>
        /// Service will be hosted as WCF.
        /// </summary>
        Wcf
    }
}
