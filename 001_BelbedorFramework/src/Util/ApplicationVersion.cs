/*
 * One shared instance builds an ApplicationVersionInfo the first time an assembly is asked for and
 * returns the same object after that.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Belbedor.Framework.Util
{
    public class ApplicationVersion
    {
        private static ApplicationVersion _instance = new ApplicationVersion();

        private Dictionary<Assembly, ApplicationVersionInfo> _versionInfoCache = new Dictionary<Assembly, ApplicationVersionInfo>();

        public static ApplicationVersion Instance
        {
            get { return _instance; }
        }

        public static void ResetInstance()
        {
            // Replaces the shared instance, so later calls through Instance start from an empty
            // cache and rebuild version info.
            _instance = new ApplicationVersion();
        }

        public ApplicationVersionInfo GetVersionInfo(Assembly assembly)
        {
            if (!_versionInfoCache.ContainsKey(assembly))
            {
                var versionInfo = new ApplicationVersionInfo(assembly);
                _versionInfoCache[assembly] = versionInfo;
            }
            return _versionInfoCache[assembly];
        }
    }
}
