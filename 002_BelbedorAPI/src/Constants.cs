/*
 * Holds shared constants. Data and fault contracts use one data namespace under the WCF service
 * namespace, alongside fixed library folder and release-state ids.
 */
namespace Belbedor.API
{
    internal static class Constants
    {
        #region Constants

        //WCF constants
        public const string ServiceNamespace = "http://belbedor.api";
        public const string DataNamespace = ServiceNamespace + "/data";
        public const string FaultDataNamespace = DataNamespace;

        //Library constants
        public const int RootFolderId = 1;
        public const int NoParentFolderId = 0;
        public const int NoReleaseStateId = 0;

        #endregion
    }
}
