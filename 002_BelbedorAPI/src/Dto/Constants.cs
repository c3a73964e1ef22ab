namespace Belbedor.API.Dto
{
    /// <summary>
    /// The API's constants that contract users need.
    /// </summary>
    public static class Constants
    {
        public const string FaultDataNamespace = Belbedor.API.Constants.FaultDataNamespace;
        public const int NoReleaseStateId = Belbedor.API.Constants.NoReleaseStateId;
    }
}
