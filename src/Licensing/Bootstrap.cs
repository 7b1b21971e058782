/*
 * The runtime's entry and the lookups that the provider names under several names.
 */
using System;
using System.Reflection;

namespace Bootstrap
{
    internal static class LicenseInitializer
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
            Licensing.DecryptingLicenseProvider.EnsureLicenseValidated();
        }
    }
}

namespace RuntimeInit
{
    internal static class Bootstrap
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
            global::Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17();
        }
    }
}

namespace ResourceStrings
{
    internal static class Messages
    {
        internal static string LoadConfigString(int id)
        {
            return ProcessMemory.ProcessMemoryAccess.LoadConfigString(id);
        }
    }
}

namespace ResourceLookup
{
    internal static class FieldHandles
    {
        // Resolves a metadata token of this module; a token that names no type here gives an empty handle (a null type).
        internal static RuntimeTypeHandle e53w34m968awCm9P85taUZe(int token)
        {
            try
            {
                return typeof(FieldHandles).Module.ResolveType(token).TypeHandle;
            }
            catch (ArgumentException)
            {
                return default(RuntimeTypeHandle);
            }
        }
    }
}

namespace TypeHandles
{
    internal static class TypeHandles
    {
        internal static RuntimeTypeHandle e53w34m968awCm9P85taUZe(int token)
        {
            return ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(token);
        }
    }
}

namespace ProcessMemory
{
    internal static partial class ProcessMemoryAccess
    {
        internal static string ResolveAssemblyLocation(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
