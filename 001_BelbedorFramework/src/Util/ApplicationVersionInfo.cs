/*
 * Collects one assembly's name and assembly version and, when the assembly comes from a file, the
 * file version read from that file's version resource.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Belbedor.Framework.Util
{
    /// <summary>
    /// The version data of one assembly.
    /// </summary>
    public class ApplicationVersionInfo
    {
        public ApplicationVersionInfo(Assembly assembly)
        {
            AssemblyName name = assembly.GetName();
            Name = name.Name;
            Version = name.Version;
            // Dynamic assemblies and assemblies loaded from bytes have no file path to read, so
            // FileVersion stays null for them.
            if (!assembly.IsDynamic && !String.IsNullOrEmpty(assembly.Location))
            {
                FileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            }
        }

        public string Name { get; private set; }

        public Version Version { get; private set; }

        public string FileVersion { get; private set; }
    }
}
