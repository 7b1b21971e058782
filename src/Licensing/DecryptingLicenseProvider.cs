/*
 * Supplies the licence check for a licensing provider and a set of helpers around it. GetLicense
 * and EnsureLicenseValidated both send their work to eZeeNoO4q, and each guards that call with its
 * own flag. The static helpers turn a file name into a path beside the assembly or in the temp
 * folder, and turn text into an MD5 hex string. The instance holds four 32-bit words of xorshift
 * state; every random method advances those same words, so all of them draw from one sequence, and
 * that sequence is fixed once SeedGenerator has been called. The remaining helpers read or match
 * assembly attributes, check the OS version, show a message, resolve the entry path and build a
 * hashed machine identifier under a lock.
 */
using Licensing;
using ProcessMemory;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        #region License provider
        /// <summary>
        /// The check runs under SyncLock, and en8Duks7Ai guards it against re-entry. A call made
        /// while that flag is set gets an EvaluationLicense with an empty string and never reaches
        /// eZeeNoO4q. The flag is set before the lock is taken, so a second thread arriving during
        /// a check gets that evaluation licence instead of waiting for the lock.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            bool flag = false;
            // This is the re-entry path. A licence lookup that starts again inside eZeeNoO4q ends
            // here instead of recursing.
            if (en8Duks7Ai)
            {
                return new DecryptingLicenseProvider.EvaluationLicense(this, "");
            }
            en8Duks7Ai = true;
            License license2;
            try
            {
                // The ref overload sets flag only once the lock is actually held, so the finally
                // block releases only a lock this call took.
                Monitor.Enter(SyncLock, ref flag);
                License license = this.eZeeNoO4q(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
                // The flag is cleared only when eZeeNoO4q returns normally. If it throws, the flag
                // stays set and every later call gets the evaluation licence.
                en8Duks7Ai = false;
                license2 = license;
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(SyncLock);
                }
            }
            return license2;
        }

        /// <summary>
        /// Runs the full check once per process with a null context. isInitialized is set before
        /// the call, so a second call is skipped even when the first one threw.
        /// </summary>
        internal static void EnsureLicenseValidated()
        {
            if (isInitialized == false)
            {
                isInitialized = true;
                // The type is resolved from a metadata token through ResourceLookup, and this call
                // has no instance to pass. The result is discarded, so any effect comes from
                // eZeeNoO4q itself.
                new DecryptingLicenseProvider().eZeeNoO4q(null, Type.GetTypeFromHandle(ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(33554515)), true, true, false, false, false, "", "", null, false, false, false);
            }
        }

        /// <summary>
        /// Joins the licence directory with the assembly's simple name, a loaded separator and
        /// fileName, using a format string loaded by ProcessMemoryAccess. The directory comes from
        /// the current LicenseManager context, so at design time it can differ from the one used at
        /// run time.
        /// </summary>
        internal static string BuildLicenseFileName(string fileName)
        {
            string text = DecryptingLicenseProvider.GetLicenseDirectory(LicenseManager.CurrentContext);
            return string.Format(ProcessMemoryAccess.LoadConfigString(24574), text, typeof(DecryptingLicenseProvider).Assembly.GetName().Name + ProcessMemoryAccess.LoadConfigString(24600) + fileName);
        }

        /// <summary>
        /// Same layout as BuildLicenseFileName, but rooted at Path.GetTempPath() and using its own
        /// loaded format and separator strings.
        /// </summary>
        internal static string BuildTempFileName(string fileName)
        {
            return string.Format(ProcessMemoryAccess.LoadConfigString(24606), Path.GetTempPath(), typeof(DecryptingLicenseProvider).Assembly.GetName().Name + ProcessMemoryAccess.LoadConfigString(24632) + fileName);
        }

        /// <summary>
        /// Returns the MD5 of input as hex text, and returns an empty string for null or empty
        /// input.
        /// </summary>
        internal static string ComputeMd5Hex(string input)
        {
            if (input == null || input == "")
            {
                return "";
            }
            MD5 md = new MD5CryptoServiceProvider();
            // Encoding.Default is the system ANSI code page, so a non-ASCII input can hash
            // differently on machines set to different code pages.
            byte[] bytes = Encoding.Default.GetBytes(input);
            byte[] array = md.ComputeHash(bytes);
            // BitConverter.ToString gives pairs such as "0A-1B-…". The loaded string is removed
            // from that text wherever it occurs.
            return BitConverter.ToString(array).Replace(ProcessMemoryAccess.LoadConfigString(24638), "");
        }

        /// <summary>
        /// Prefers the assembly path reported by the design-time type resolution service, if the
        /// context offers one. Otherwise it falls back to the assembly's CodeBase or its module
        /// file.
        /// </summary>
        internal static string GetLicenseDirectory(LicenseContext context)
        {
            string text = null;
            if (context != null)
            {
                // A context with no such service leaves text null, so control falls through to the
                // CodeBase path.
                ITypeResolutionService typeResolutionService = (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                if (typeResolutionService != null)
                {
                    text = Path.GetDirectoryName(typeResolutionService.GetPathOfAssembly(typeof(DecryptingLicenseProvider).Assembly.GetName()));
                }
            }
            if (text != null)
            {
                return text;
            }
            text = typeof(DecryptingLicenseProvider).Assembly.CodeBase;
            // Replace removes every occurrence of the loaded string, not only the leading one.
            if (text.StartsWith(ProcessMemoryAccess.LoadConfigString(24644)))
            {
                text = text.Replace(ProcessMemoryAccess.LoadConfigString(24664), "");
            }
            else
            {
                // A CodeBase without the expected prefix is dropped, and the module's fully
                // qualified file name is used in its place.
                text = typeof(DecryptingLicenseProvider).Module.FullyQualifiedName;
            }
            return Path.GetDirectoryName(text);
        }

        /// <summary>
        /// Only the first state word takes the seed. The other three always start from the same
        /// fixed DefaultSeed values, so equal seeds always give identical sequences.
        /// </summary>
        internal void SeedGenerator(int seed)
        {
            this.randomStateA = (uint)seed;
            // Together with DefaultSeedB and DefaultSeedC, this must not leave all four words at
            // zero, because a xorshift generator stuck at zero returns zero forever.
            this.randomStateB = DecryptingLicenseProvider.DefaultSeedA;
            this.randomStateC = DecryptingLicenseProvider.DefaultSeedB;
            this.randomStateD = DecryptingLicenseProvider.DefaultSeedC;
        }

        /// <summary>
        /// Advances the generator one step and returns its low 31 bits.
        /// </summary>
        internal int NextRawInt()
        {
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            // This is the xorshift step that every method below repeats inline. It mixes the
            // oldest word, shifted left 11 then right 8, into the newest word shifted right 19.
            // The words rotate A←B←C←D, so D always holds the latest output.
            this.randomStateD ^= (this.randomStateD >> 19) ^ (num ^ (num >> 8));
            uint num2 = this.randomStateD & 2147483647U;
            // When the masked value is exactly int.MaxValue, the method draws again, so the result
            // is never int.MaxValue. Each redraw advances the state one more step.
            if (num2 == 2147483647U)
            {
                return this.NextRawInt();
            }
            return (int)num2;
        }

        /// <summary>
        /// Scales a 31-bit draw by InverseInt32Range and by maxValue, then truncates toward zero. A
        /// maxValue of 0 always yields 0.
        /// </summary>
        internal int NextScaledInt(int maxValue)
        {
            // A negative maxValue throws a plain Exception before the generator is advanced, so
            // the state stays unchanged.
            if (maxValue < 0)
            {
                throw new Exception(ProcessMemoryAccess.LoadConfigString(24684) + maxValue.ToString() + ProcessMemoryAccess.LoadConfigString(24710));
            }
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            // The masked draw is converted to int before scaling, so the sign bit of D is dropped
            // from the sample.
            return (int)(InverseInt32Range * (int.MaxValue & (int)(this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8))))) * maxValue);
        }

        /// <summary>
        /// Draws through SampleIntRange and clamps any result outside [minValue, maxValue] to
        /// maxValue. This guards against rounding at the top edge of the scaled range.
        /// </summary>
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int num = this.SampleIntRange(minValue, maxValue);
            // A clamped result still consumed one generator step.
            if (num < minValue || num > maxValue)
            {
                return maxValue;
            }
            return num;
        }

        /// <summary>
        /// Throws when minValue &gt; maxValue, before the state is advanced. Equal bounds are
        /// allowed and give a span of 0, so minValue is returned.
        /// </summary>
        private int SampleIntRange(int minValue, int maxValue)
        {
            if (minValue > maxValue)
            {
                throw new Exception(ProcessMemoryAccess.LoadConfigString(24762));
            }
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            // In unchecked arithmetic, a span larger than int.MaxValue wraps to a negative value.
            // For example, min = int.MinValue and max = int.MaxValue give -1.
            int num2 = maxValue - minValue;
            if (num2 < 0)
            {
                // For such a wide span, all 32 bits of D are scaled by InverseUInt32Range, and the
                // span is recomputed in long so the full distance is used.
                return minValue + (int)(InverseUInt32Range * (this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8)))) * ((long)maxValue - (long)minValue));
            }
            return minValue + (int)(InverseInt32Range * (int.MaxValue & (int)(this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8))))) * num2);
        }

        /// <summary>
        /// Returns the low 31 bits of one step scaled by InverseInt32Range.
        /// </summary>
        internal double NextDouble()
        {
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            return InverseInt32Range * (int.MaxValue & (int)(this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8)))));
        }

        /// <summary>
        /// Fills buffer four bytes per step, lowest byte first. The state is copied into locals and
        /// written back only at the end. A null buffer throws at buffer.Length, before any state
        /// changes.
        /// </summary>
        internal void FillRandomBytes(byte[] buffer)
        {
            uint num = this.randomStateA;
            uint num2 = this.randomStateB;
            uint num3 = this.randomStateC;
            uint num4 = this.randomStateD;
            int num5 = 0;
            // Stopping at Length − 3 keeps every full four-byte write in range. For Length 10 the
            // loop fills bytes 0–7 in two steps, and the tail fills bytes 8 and 9.
            int num6 = buffer.Length - 3;
            while (num5 < num6)
            {
                uint num7 = num;
                num7 ^= num7 << 11;
                num = num2;
                num2 = num3;
                num3 = num4;
                num4 ^= (num4 >> 19) ^ (num7 ^ (num7 >> 8));
                buffer[num5++] = (byte)num4;
                buffer[num5++] = (byte)(num4 >> 8);
                buffer[num5++] = (byte)(num4 >> 16);
                buffer[num5++] = (byte)(num4 >> 24);
            }
            // A length that is not a multiple of four costs one more step, and its unused high
            // bytes are discarded. An empty buffer skips both parts and leaves the state
            // untouched.
            if (num5 < buffer.Length)
            {
                uint num8 = num;
                num8 ^= num8 << 11;
                num = num2;
                num2 = num3;
                num3 = num4;
                num4 ^= (num4 >> 19) ^ (num8 ^ (num8 >> 8));
                buffer[num5++] = (byte)num4;
                if (num5 < buffer.Length)
                {
                    buffer[num5++] = (byte)(num4 >> 8);
                    if (num5 < buffer.Length)
                    {
                        buffer[num5++] = (byte)(num4 >> 16);
                        if (num5 < buffer.Length)
                        {
                            buffer[num5] = (byte)(num4 >> 24);
                        }
                    }
                }
            }
            // Writing the locals back keeps later draws continuing from where this fill stopped.
            this.randomStateA = num;
            this.randomStateB = num2;
            this.randomStateC = num3;
            this.randomStateD = num4;
        }

        /// <summary>
        /// Returns all 32 bits of one step, so it is the only draw here that can set the top bit.
        /// </summary>
        internal uint NextUInt()
        {
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            return this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8)));
        }

        /// <summary>
        /// Same as NextUInt with the top bit masked off, so the result lies in 0…int.MaxValue.
        /// Unlike NextRawInt, int.MaxValue is not redrawn.
        /// </summary>
        internal int NextNonNegativeInt()
        {
            uint num = this.randomStateA;
            num ^= num << 11;
            this.randomStateA = this.randomStateB;
            this.randomStateB = this.randomStateC;
            this.randomStateC = this.randomStateD;
            return (int)(2147483647U & (this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8)))));
        }

        /// <summary>
        /// Hands out one bit per call from a cached 32-bit draw, walking boolMask from
        /// GenericReadAccess down toward 1. It returns true when the tested bit is clear.
        /// </summary>
        internal bool NextBool()
        {
            // A mask of 1 means the cached word is used up. A fresh step refills cachedBits, and
            // the mask restarts at GenericReadAccess.
            if (this.boolMask == 1U)
            {
                uint num = this.randomStateA;
                num ^= num << 11;
                this.randomStateA = this.randomStateB;
                this.randomStateB = this.randomStateC;
                this.randomStateC = this.randomStateD;
                this.cachedBits = (this.randomStateD ^= ((this.randomStateD >> 19) ^ (num ^ (num >> 8))));
                this.boolMask = DecryptingLicenseProvider.GenericReadAccess;
                return (this.cachedBits & this.boolMask) == 0U;
            }
            // The mask shifts before the test, so the bit tested on each call is one position
            // lower than the one tested before.
            return (this.cachedBits & (this.boolMask >>= 1)) == 0U;
        }
        #endregion

        #region License verification
        private void ReservedHook()
        {
        }

        /// <summary>
        /// Returns the value of the first attribute of attributeType on assembly. Every failure
        /// ends up in the catch, including an assembly that has no such attribute, where indexing
        /// [0] throws, so a missing value comes back as "". A type matching none of the branches
        /// also gives "".
        /// </summary>
        private string GetAssemblyAttributeValue(Assembly assembly, Type attributeType)
        {
            try
            {
                Type typeFromHandle = typeof(AssemblyCompanyAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyCompanyAttribute.Company.ToString();
                }
                typeFromHandle = typeof(AssemblyCopyrightAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyCopyrightAttribute assemblyCopyrightAttribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyCopyrightAttribute.Copyright.ToString();
                }
                typeFromHandle = typeof(AssemblyDescriptionAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyDescriptionAttribute assemblyDescriptionAttribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyDescriptionAttribute.Description.ToString();
                }
                typeFromHandle = typeof(AssemblyProductAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyProductAttribute.Product.ToString();
                }
                typeFromHandle = typeof(AssemblyTitleAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyTitleAttribute.Title.ToString();
                }
                typeFromHandle = typeof(AssemblyTrademarkAttribute);
                if (attributeType == typeFromHandle)
                {
                    AssemblyTrademarkAttribute assemblyTrademarkAttribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return assemblyTrademarkAttribute.Trademark.ToString();
                }
                // This type is resolved from a metadata token. Its branch does not read an
                // attribute; it formats the assembly's own Version.
                typeFromHandle = Type.GetTypeFromHandle(ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(16777600));
                if (attributeType == typeFromHandle)
                {
                    Version version = assembly.GetName().Version;
                    // Two loaded strings are stripped from the version text.
                    // MatchAssemblyAttribute strips the same kind of pieces from both sides before
                    // comparing.
                    return version.ToString().Replace(ProcessMemoryAccess.LoadConfigString(25980), "").Replace(ProcessMemoryAccess.LoadConfigString(25988), "");
                }
                // The branch for this token-resolved type returns the assembly's simple name.
                typeFromHandle = Type.GetTypeFromHandle(ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(16777571));
                if (attributeType == typeFromHandle)
                {
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// True as soon as any assembly loaded in the current AppDomain carries attributeType with
        /// a value equal to expectedValue, compared as ordinal, case-sensitive strings. Returns
        /// false when none does.
        /// </summary>
        private bool MatchAssemblyAttribute(Type attributeType, string expectedValue)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                Assembly assembly = assemblies[i];
                // Each assembly has its own try. One without the attribute throws on [0] and is
                // skipped instead of ending the scan.
                try
                {
                    Type typeFromHandle = typeof(AssemblyCompanyAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyCompanyAttribute.Company.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = typeof(AssemblyCopyrightAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyCopyrightAttribute assemblyCopyrightAttribute = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyCopyrightAttribute.Copyright.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = typeof(AssemblyDescriptionAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyDescriptionAttribute assemblyDescriptionAttribute = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyDescriptionAttribute.Description.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = typeof(AssemblyProductAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyProductAttribute.Product.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = typeof(AssemblyTitleAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyTitleAttribute.Title.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = typeof(AssemblyTrademarkAttribute);
                    if (attributeType == typeFromHandle)
                    {
                        AssemblyTrademarkAttribute assemblyTrademarkAttribute = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (assemblyTrademarkAttribute.Trademark.ToString() == expectedValue)
                        {
                            return true;
                        }
                    }
                    typeFromHandle = Type.GetTypeFromHandle(ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(16777600));
                    if (attributeType == typeFromHandle)
                    {
                        Version version = assembly.GetName().Version;
                        // The version branch strips loaded pieces from both the assembly's version
                        // text and expectedValue, so the two sides are compared after the same
                        // normalisation.
                        if (version.ToString().Replace(ProcessMemoryAccess.LoadConfigString(25994), "").Replace(ProcessMemoryAccess.LoadConfigString(26002), "") == expectedValue.Replace(ProcessMemoryAccess.LoadConfigString(26008), "").Replace(ProcessMemoryAccess.LoadConfigString(26016), ""))
                        {
                            return true;
                        }
                    }
                    typeFromHandle = Type.GetTypeFromHandle(ResourceLookup.FieldHandles.e53w34m968awCm9P85taUZe(16777571));
                    if (attributeType == typeFromHandle && assembly.GetName().Name.ToString() == expectedValue)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for the Win32Windows platform and for NT 5.1. Returns false for NT 4, NT
        /// 5.0 and 5.2, all later NT versions and every other platform.
        /// </summary>
        internal static bool IsLegacyWindows()
        {
            OperatingSystem oSVersion = Environment.OSVersion;
            if (oSVersion.Platform == PlatformID.Win32Windows)
            {
                return true;
            }
            if (oSVersion.Platform == PlatformID.Win32NT)
            {
                // NT 4 is handled separately and returns false, even though the Win32Windows
                // family above returns true.
                if (oSVersion.Version.Major == 4)
                {
                    return false;
                }
                if (oSVersion.Version.Major == 5)
                {
                    if (oSVersion.Version.Minor == 1)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries three ways to show message and never throws; the outer catch absorbs anything
        /// left.
        /// </summary>
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    // Looks for a type in this assembly carrying an attribute whose full type name
                    // equals a fixed string. The first such type found handles the message.
                    Type[] types = typeof(DecryptingLicenseProvider).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        Type type = types[i];
                        object[] customAttributes = type.GetCustomAttributes(false);
                        for (int j = 0; j < customAttributes.Length; j++)
                        {
                            object obj = customAttributes[j];
                            if (obj.GetType().FullName == "IntelliLock.DialogBoxAttribute")
                            {
                                BindingFlags invokeFlags = BindingFlags.InvokeMethod;
                                Binder binder = null;
                                object obj2 = null;
                                object[] message2 = new object[]
                                {
                                message
                                };
                                // Invokes a member, named by a loaded string, on that type with
                                // the message as its only argument. No target is passed, so the
                                // member must be static. The method returns right after, so
                                // MessageBox is not shown.
                                type.InvokeMember(ProcessMemoryAccess.LoadConfigString(26022), invokeFlags, binder, obj2, message2);
                                return;
                            }
                        }
                    }
                }
                catch
                {
                }
                // This fallback is reached when no marked type exists or when reflection failed.
                try
                {
                    MessageBox.Show(message);
                }
                catch
                {
                    // When MessageBox cannot be shown, LogFailure receives the message wrapped in
                    // loaded text.
                    DecryptingLicenseProvider.LogFailure(ProcessMemoryAccess.LoadConfigString(26048) + message + ProcessMemoryAccess.LoadConfigString(26128));
                }
            }
            catch
            {
            }
        }

        internal static void LogFailure(string message)
        {
        }

        /// <summary>
        /// Resolves the running executable's path and caches it in applicationPath, so later calls
        /// return the cached string. A failure returns "" and is not cached, so the next call tries
        /// again.
        /// </summary>
        private static string GetEntryPath()
        {
            try
            {
                if (DecryptingLicenseProvider.applicationPath == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    // Assembly.GetEntryAssembly returns null when managed code has no entry
                    // assembly, such as under an unmanaged host. The Win32 module-name path is
                    // used then.
                    if (entryAssembly == null)
                    {
                        try
                        {
                            StringBuilder stringBuilder = new StringBuilder(260);
                            // A zero module handle asks Win32 for the file of the process's own
                            // executable. The 260-character buffer matches the classic MAX_PATH
                            // limit.
                            DecryptingLicenseProvider.GetModuleFileName(IntPtr.Zero, stringBuilder, stringBuilder.Capacity);
                            DecryptingLicenseProvider.applicationPath = Path.GetFullPath(stringBuilder.ToString());
                            return DecryptingLicenseProvider.applicationPath;
                        }
                        catch
                        {
                            string escapedCodeBase = entryAssembly.EscapedCodeBase;
                            Uri uri = new Uri(escapedCodeBase);
                            if (uri.Scheme == ProcessMemoryAccess.LoadConfigString(26158))
                            {
                                DecryptingLicenseProvider.applicationPath = DecryptingLicenseProvider.UriToLocalPath(escapedCodeBase);
                                return DecryptingLicenseProvider.applicationPath;
                            }
                            DecryptingLicenseProvider.applicationPath = uri.ToString();
                            return DecryptingLicenseProvider.applicationPath;
                        }
                    }
                    string escapedCodeBase2 = entryAssembly.EscapedCodeBase;
                    Uri uri2 = new Uri(escapedCodeBase2);
                    // A code base whose scheme matches the loaded string is converted to a local
                    // file path. Any other scheme is kept as URI text.
                    if (uri2.Scheme == ProcessMemoryAccess.LoadConfigString(26170))
                    {
                        DecryptingLicenseProvider.applicationPath = DecryptingLicenseProvider.UriToLocalPath(escapedCodeBase2);
                        return DecryptingLicenseProvider.applicationPath;
                    }
                    DecryptingLicenseProvider.applicationPath = uri2.ToString();
                }
                return DecryptingLicenseProvider.applicationPath;
            }
            catch
            {
            }
            // Reached only when an exception escaped the blocks above.
            return "";
        }

        /// <summary>
        /// Uri moves anything after a '#' into Fragment, which LocalPath leaves out. Appending
        /// Fragment keeps such a path whole.
        /// </summary>
        internal static string UriToLocalPath(string uriString)
        {
            Uri uri = new Uri(uriString);
            return uri.LocalPath + uri.Fragment;
        }

        /// <summary>
        /// Builds six hashed segments in order 1 to 6 under ConfigLock(); note that includePart1 is
        /// the fifth parameter. Each segment is two bytes of an MD5 digest, formatted by loaded
        /// strings, with a loaded separator after segments 1 to 5. Changing any byte index, format
        /// string or the segment order changes every identifier this produces.
        /// </summary>
        internal static string BuildHardwareId(bool includePart2, bool includePart3, bool includePart4, bool includePart5, bool includePart1, bool includePart6)
        {
            string result;
            // The lock serialises builds that go through ConfigLock(). One MD5 instance is reused
            // for every hash inside it.
            lock (DecryptingLicenseProvider.ConfigLock)
            {
                string text = "";
                MD5 md = new MD5CryptoServiceProvider();
                // An included part hashes its source string as UTF-16 and always takes digest
                // bytes 3 and 11.
                if (includePart1)
                {
                    byte[] array = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.eQJwPSTvO()));
                    text = array[3].ToString(ProcessMemoryAccess.LoadConfigString(26182));
                    text = text + array[11].ToString(ProcessMemoryAccess.LoadConfigString(26190)) + ProcessMemoryAccess.LoadConfigString(26198);
                }
                else
                {
                    // With part 1 excluded, the identifier starts from a fixed loaded string
                    // instead of a hash.
                    text = ProcessMemoryAccess.LoadConfigString(26204);
                }
                if (includePart2)
                {
                    byte[] array2 = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.eNhW4GhWB()));
                    text += array2[3].ToString(ProcessMemoryAccess.LoadConfigString(26218));
                    text = text + array2[11].ToString(ProcessMemoryAccess.LoadConfigString(26226)) + ProcessMemoryAccess.LoadConfigString(26234);
                }
                else
                {
                    // An excluded part hashes the identifier built so far, so its segment still
                    // depends on every earlier segment. Each part reads its own byte pair: 6/7,
                    // 15/7, 2/14, 1/9 and 6/8 for parts 2 to 6.
                    byte[] array3 = md.ComputeHash(Encoding.Unicode.GetBytes(text));
                    text += array3[6].ToString(ProcessMemoryAccess.LoadConfigString(26240));
                    text = text + array3[7].ToString(ProcessMemoryAccess.LoadConfigString(26248)) + ProcessMemoryAccess.LoadConfigString(26256);
                }
                if (includePart3)
                {
                    byte[] array4 = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.e7aVOtnGg()));
                    text += array4[3].ToString(ProcessMemoryAccess.LoadConfigString(26262));
                    text = text + array4[11].ToString(ProcessMemoryAccess.LoadConfigString(26270)) + ProcessMemoryAccess.LoadConfigString(26278);
                }
                else
                {
                    byte[] array5 = md.ComputeHash(Encoding.Unicode.GetBytes(text));
                    text += array5[15].ToString(ProcessMemoryAccess.LoadConfigString(26284));
                    text = text + array5[7].ToString(ProcessMemoryAccess.LoadConfigString(26292)) + ProcessMemoryAccess.LoadConfigString(26300);
                }
                if (includePart4)
                {
                    byte[] array6 = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.e0rbWkpn2()));
                    text += array6[3].ToString(ProcessMemoryAccess.LoadConfigString(26306));
                    text = text + array6[11].ToString(ProcessMemoryAccess.LoadConfigString(26314)) + ProcessMemoryAccess.LoadConfigString(26322);
                }
                else
                {
                    byte[] array7 = md.ComputeHash(Encoding.Unicode.GetBytes(text));
                    text += array7[2].ToString(ProcessMemoryAccess.LoadConfigString(26328));
                    text = text + array7[14].ToString(ProcessMemoryAccess.LoadConfigString(26336)) + ProcessMemoryAccess.LoadConfigString(26344);
                }
                if (includePart5)
                {
                    byte[] array8 = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.elWRVBI5s()));
                    text += array8[3].ToString(ProcessMemoryAccess.LoadConfigString(26350));
                    text = text + array8[11].ToString(ProcessMemoryAccess.LoadConfigString(26358)) + ProcessMemoryAccess.LoadConfigString(26366);
                }
                else
                {
                    byte[] array9 = md.ComputeHash(Encoding.Unicode.GetBytes(text));
                    text += array9[1].ToString(ProcessMemoryAccess.LoadConfigString(26372));
                    text = text + array9[9].ToString(ProcessMemoryAccess.LoadConfigString(26380)) + ProcessMemoryAccess.LoadConfigString(26388);
                }
                // The last segment has no trailing separator, so the identifier ends with two
                // formatted bytes.
                if (includePart6)
                {
                    byte[] array10 = md.ComputeHash(Encoding.Unicode.GetBytes(DecryptingLicenseProvider.eBGJmXsLm()));
                    text += array10[3].ToString(ProcessMemoryAccess.LoadConfigString(26394));
                    text += array10[11].ToString(ProcessMemoryAccess.LoadConfigString(26402));
                }
                else
                {
                    byte[] array11 = md.ComputeHash(Encoding.Unicode.GetBytes(text));
                    text += array11[6].ToString(ProcessMemoryAccess.LoadConfigString(26410));
                    text += array11[8].ToString(ProcessMemoryAccess.LoadConfigString(26418));
                }
                result = text;
            }
            return result;
        }
        #endregion
    }
}
