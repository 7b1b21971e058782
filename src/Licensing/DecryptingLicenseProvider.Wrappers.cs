/*
 * Thin static wrappers that take and return object, cast each argument to its real type, and make
 * exactly one call into the base class library or into IntelliLock's License, EvaluationMonitor
 * and nested provider types. The rest of DecryptingLicenseProvider can then reach Base64,
 * symmetric ciphers, streams, reflection, AppDomain paths, processes and collections through
 * methods of one shape. Every wrapper that carries MethodImplOptions.NoInlining stays a real call
 * frame, which matters for stack-sensitive calls such as Assembly.GetCallingAssembly. A cast to
 * the wrong type throws InvalidCastException, while a null argument passes the cast and fails, if
 * at all, inside the wrapped call.
 */
using IntelliLock.Licensing;
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Licensing
{
    partial class DecryptingLicenseProvider : LicenseProvider
    {
        #region Base64Serializer (Helper Class)
        /// <summary>
        /// Output length is 4 * ceil(n / 3) characters with '=' padding; the three bytes 1, 2, 3
        /// encode to "AQID".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64(object data)
        {
            return Convert.ToBase64String((byte[])data);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBase64(object text)
        {
            // Throws FormatException when the length or characters are not valid Base64, and skips
            // whitespace; "AQID" decodes to the three bytes 1, 2, 3.
            return Convert.FromBase64String((string)text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDecryptor2(object algorithm, object key, object iv)
        {
            // Key and IV must have sizes the algorithm accepts, or CreateDecryptor throws
            // CryptographicException. The transform takes the algorithm's Mode and Padding as they
            // are at this call, so SetCipherMode must run first. The algorithm's own Key and IV
            // properties are left unchanged.
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).CreateDecryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeText(object encoding, object bytes, int index, int count)
        {
            // Decodes count bytes starting at index, and index + count must not pass the array
            // end. With the encoding from GetUnicodeEncoding, the bytes 41 00 42 00 with index 0
            // and count 4 give "AB".
            return ((Encoding)encoding).GetString((byte[])bytes, index, count);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object text, object value)
        {
            // Returns the zero-based position of the first match, or -1 if there is none. On .NET
            // Framework this overload compares with the current culture, not ordinally, and a null
            // value throws ArgumentNullException.
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// Closing the BinaryReader also closes the stream it wraps, so that stream cannot be read
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseReader(object reader)
        {
            ((System.IO.BinaryReader)reader).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckPrimaryToken(object verifier, object token)
        {
            // Returns whatever KeyVerifier.TryValidate reports for the bytes. A verifier of any
            // other type fails the cast before the call.
            return ((DecryptingLicenseProvider.KeyVerifier)verifier).TryValidate((byte[])token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckSecondaryToken(object verifier, object token)
        {
            // Same shape as CheckPrimaryToken, but forwards the bytes to eaKnSGx5E on the same
            // verifier.
            return ((DecryptingLicenseProvider.KeyVerifier)verifier).eaKnSGx5E((byte[])token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadInt(object reader)
        {
            // Reads four bytes as a little-endian Int32 and advances the reader by four, so the
            // bytes 01 00 00 00 give 1. Fewer than four remaining bytes raise
            // EndOfStreamException.
            return ((System.IO.BinaryReader)reader).ReadInt32();
        }

        /// <summary>
        /// The indexer adds the key, or overwrites its value if the key is present. AddSortedEntry
        /// instead throws ArgumentException on a duplicate key. A null key throws, and keys must be
        /// mutually comparable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSortedEntry(object list, object key, object value)
        {
            ((System.Collections.SortedList)list)[key] = value;
        }
        #endregion
        #region LicenseContext Helper

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEvaluationState()
        {
            // Returns the result of EvaluationMonitor.eFCIyh3Yc(), typed as object.
            return EvaluationMonitor.eFCIyh3Yc();
        }

        /// <summary>
        /// Casts to IntelliLock's License and passes the location to eYJECk2vA. The three status
        /// wrappers below follow the same pattern, each forwarding to a different member, so the
        /// wrapper a caller picks decides which member receives the status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseLocation(object license, LicenseLocation location)
        {
            ((IntelliLock.Licensing.License)license).eYJECk2vA(location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseStatus(object license, LicenseStatus status)
        {
            ((IntelliLock.Licensing.License)license).eWHbP50nA(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyLicenseStatus(object license, LicenseStatus status)
        {
            ((IntelliLock.Licensing.License)license).ewYR9uwGa(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateLicenseStatus(object license, LicenseStatus status)
        {
            ((IntelliLock.Licensing.License)license).eK7lj5PNH(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetContextUsageMode(object context)
        {
            // Reads the mode of the context passed in, whereas GetLicenseUsageMode reads the
            // static LicenseManager value.
            return ((LicenseContext)context).UsageMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSavedKey(object context, Type type, object assembly)
        {
            // On the base LicenseContext, GetSavedLicenseKey returns null and SetSavedLicenseKey
            // does nothing. Only derived contexts such as the design-time one store keys, so
            // callers must handle a null result.
            return ((LicenseContext)context).GetSavedLicenseKey(type, (Assembly)assembly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentDomain()
        {
            return AppDomain.CurrentDomain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainAssemblies(object domain)
        {
            // GetAssemblies returns a snapshot of the assemblies loaded into the domain at this
            // moment, so assemblies loaded later are not in the array.
            return ((AppDomain)domain).GetAssemblies();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveTypeName(object text)
        {
            // Forwards to ComputeMd5Hex and returns what that method computes for the string, not
            // a resolved type.
            return ComputeMd5Hex((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveAssemblyName(object text)
        {
            // Forwards to BuildLicenseFileName and returns its result unchanged.
            return BuildLicenseFileName((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveResourceName(object text)
        {
            // Forwards to BuildTempFileName and returns its result unchanged.
            return BuildTempFileName((string)text);
        }

        /// <summary>
        /// A null key passes the cast as null and is handed to the context as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSavedKey(object context, Type type, object key)
        {
            ((LicenseContext)context).SetSavedLicenseKey(type, (string)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringAt(object text, int start, int length)
        {
            // Throws ArgumentOutOfRangeException unless 0 <= start and start + length <= the text
            // length. For example, "ABCDEF" with start 2 and length 3 yields "CDE".
            return ((string)text).Substring(start, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqualText(object first, object second)
        {
            // string != compares contents ordinally, not references. Two nulls count as equal, and
            // null differs from any non-null string.
            return (string)first != (string)second;
        }

        internal partial class LicenseKeys
        {
            /// <summary>
            /// These static fields are shared by all LicenseKeys instances and read as null until
            /// something assigns them.
            /// </summary>
            static internal string LookupKey01;
            static internal string LookupKey02;
            static internal string LookupKey03;
            static internal string LookupKey04;
            static internal string LookupKey05;
            static internal string LookupKey06;
            static internal string LookupKey07;
            static internal string LookupKey08;
            static internal string LookupKey09;
            static internal string LookupKey10;
            static internal string LookupKey11;
            static internal string DefaultLicenseType;
            static internal string LookupKey13;
            static internal string LookupKey14;
            static internal string LookupKey15;
            static internal string LookupKey16;
            static internal string LookupKey17;
            static internal string LookupKey18;
            static internal string LookupKey19;
            static internal string LookupKey20;
            static internal string LookupKey21;
            static internal string LookupKey22;
            static internal string LookupKey23;
            static internal string StringSlot24;
            static internal string StringSlot25;
            static internal string ProductVersionKey;
            static internal string LicenseTypeKey;
            static internal string FlagsKey;
            static internal string SerialNumberKey;
            static internal string IssueDateKey;
            static internal string ExpiryDateKey;
            static internal string CustomerNameKey;
            static internal string LookupKey33;
            static internal string LookupKey34;

            /// <summary>
            /// Runs on every construction but assigns none of the static fields; it only calls
            /// RuntimeInit.Bootstrap.SLV0fFIsptsZtjvFft17.
            /// </summary>
            public LicenseKeys()
            {
                RuntimeInit.Bootstrap.SLV0fFIsptsZtjvFft17();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineFlags(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            // Passes the six booleans to eGGQUDDUD in the same order and returns its result, so
            // reordering the arguments changes what that method receives.
            return eGGQUDDUD(first, second, third, fourth, fifth, sixth);
        }

        #endregion

        #region Crypto Helper

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTableEnumerator(object table)
        {
            // Hashtable enumeration order is unspecified and can change as entries are added.
            // Changing the table while enumerating makes the next MoveNextEntry throw
            // InvalidOperationException.
            return ((Hashtable)table).GetEnumerator();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryKey(object enumerator)
        {
            // Valid only after MoveNextEntry has returned true, because before the first move or
            // past the end Key throws InvalidOperationException. The required order is
            // GetTableEnumerator, then MoveNextEntry, then GetEntryKey and GetEntryValue for that
            // entry.
            return ((System.Collections.IDictionaryEnumerator)enumerator).Key;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEntryValue(object enumerator)
        {
            return ((System.Collections.IDictionaryEnumerator)enumerator).Value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextEntry(object enumerator)
        {
            // Returns false once past the last entry, and the enumerator then stays at the end.
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FillRandomBytes(object random, object buffer)
        {
            ((System.Random)random).NextBytes((byte[])buffer);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyArray(object source, int sourceIndex, object destination, int destinationIndex, int length)
        {
            // Copies length elements, and source and destination may be the same array with
            // overlapping ranges, with the result as if the source range were copied first.
            // Negative or out-of-range indices or length throw instead of copying part of the
            // data.
            System.Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBlock(object decoder, object block)
        {
            // Casts to BlockDecoder and returns what its ehPmvMpnM returns for the block.
            return ((DecryptingLicenseProvider.BlockDecoder)decoder).ehPmvMpnM((byte[])block);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeBase64Segment(object data, int offset, int length)
        {
            // Encodes only the bytes from offset to offset + length - 1. Five bytes give 4 *
            // ceil(5 / 3) = 8 characters, ending in one '=' because the last group holds two
            // bytes.
            return Convert.ToBase64String((byte[])data, offset, length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCallerAssembly()
        {
            // GetCallingAssembly reports the assembly of the method that called this wrapper.
            // NoInlining keeps this frame, so inlining cannot shift the answer one caller further
            // up.
            return Assembly.GetCallingAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferentAssembly(object first, object second)
        {
            // Uses Assembly's inequality operator, so two references to the same loaded assembly
            // compare equal, as do two nulls.
            return (Assembly)first != (Assembly)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToList(object list, object item)
        {
            // Returns the index the item was stored at, which is the count before the call, so the
            // third item added to an empty list returns 2. Null items and duplicates are accepted.
            return ((ArrayList)list).Add(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProgramAssembly()
        {
            // GetEntryAssembly returns the process's starting managed assembly, or null when the
            // domain was started from unmanaged code, so callers must allow null.
            return Assembly.GetEntryAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssemblyInfo()
        {
            // Returns the assembly that contains this code, whichever assembly called it.
            return Assembly.GetExecutingAssembly();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            // Replaces every occurrence using an ordinal match, and a null newValue removes the
            // matches.
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItem(object list, int index)
        {
            // The index must be between 0 and GetListCount - 1, otherwise
            // ArgumentOutOfRangeException is thrown.
            return ((ArrayList)list)[index];
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceNames(object assembly)
        {
            // Returns a string array, which is empty when the assembly embeds no resources.
            return ((Assembly)assembly).GetManifestResourceNames();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text)
        {
            // Upper-cases with the current culture, so results can differ between machines, for
            // example for the letter i under Turkish rules.
            return ((string)text).ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStream(object stream, object buffer, int offset, int count)
        {
            // Returns how many bytes were placed at buffer[offset], which may be fewer than count
            // even before the end. A return of 0 means end of stream, so callers that need exactly
            // count bytes must loop.
            return ((System.IO.Stream)stream).Read((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list)
        {
            return ((ArrayList)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetApplicationRoot()
        {
            // Forwards to GetEntryPath and returns its result as object.
            return GetEntryPath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseDirectory(object domain)
        {
            // BaseDirectory is the directory the domain probes first when loading assemblies.
            return ((AppDomain)domain).BaseDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            // Returns false rather than throwing for null, malformed or inaccessible paths, so
            // false does not prove the directory is absent.
            return System.IO.Directory.Exists((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfItem(object list, object item)
        {
            // Calls Equals on each element and returns the position of the first match, or -1.
            return ((ArrayList)list).IndexOf(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSetupInformation(object domain)
        {
            return ((AppDomain)domain).SetupInformation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrivateBinPath(object setup)
        {
            // PrivateBinPath is null when not set; otherwise it holds directories separated by
            // semicolons.
            return ((AppDomainSetup)setup).PrivateBinPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDomainData(object domain, object name)
        {
            // Returns null when nothing is stored under the name.
            return ((AppDomain)domain).GetData((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindFiles(object path, object pattern)
        {
            // Throws DirectoryNotFoundException for a missing directory, so DirectoryExists is the
            // check to run first. A pattern with a three-letter extension such as *.abc also
            // matches longer extensions such as a.abcd.
            return System.IO.Directory.GetFiles((string)path, (string)pattern);
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentLicenseContext()
        {
            // Returns the LicenseContext that LicenseManager currently uses, which is the object
            // GetContextUsageMode and GetSavedKey expect.
            return LicenseManager.CurrentContext;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseUsageMode GetLicenseUsageMode()
        {
            // Reads the usage mode of LicenseManager.CurrentContext, or returns Runtime when no
            // context is set.
            return LicenseManager.UsageMode;
        }
        #endregion

        #region Evaluation
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RecordEvaluation(object data)
        {
            // Casts to byte[] and passes the array to EvaluationMonitor.eWHbP50nA.
            IntelliLock.Licensing.EvaluationMonitor.eWHbP50nA((byte[])data);
        }


        #endregion

        #region System

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcessInfo()
        {
            // Returns a new Process object for this process, which holds a handle that Dispose
            // releases.
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object process)
        {
            // Returns IntPtr.Zero when the process has no visible main window, as with a service
            // or a console host.
            return ((System.Diagnostics.Process)process).MainWindowHandle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisplayMessage(object message)
        {
            // Forwards the message to ShowMessage.
            ShowMessage((string)message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            // Returns local time, which can jump back or forward with clock or daylight-saving
            // changes. Compare values with CompareTimes or IsOnOrAfter.
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseLocation GetLicenseLocation(object license)
        {
            // Reads a value from the license through epOLASb0p; GetLicenseStatus below reads
            // through ejvv8KhyD.
            return ((IntelliLock.Licensing.License)license).epOLASb0p();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseStatus GetLicenseStatus(object license)
        {
            return ((IntelliLock.Licensing.License)license).ejvv8KhyD();
        }

        /// <summary>
        /// Each setter from here on casts the license and forwards one value to a single member.
        /// The letter in the wrapper name only tells wrappers apart, and the member written is the
        /// one named in the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagA(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eesvJM5SaI(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagB(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).erJCVIu0F(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountA(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eaPShnMvY(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountB(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eVHPABybK(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagC(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eSn13MQIs(value);
        }

        /// <summary>
        /// The DateTime is passed through as is, including its Kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseExpiry(object license, DateTime value)
        {
            ((IntelliLock.Licensing.License)license).et9A6Kc8u(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagD(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eKXaMgMEw(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountC(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eHlFNBoCr(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountD(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eoTg1fDxL(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagE(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eLCVQkjUn(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountE(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eJJMTbxqS(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountF(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eKxivmBWf(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagF(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eJLvuKRcvA(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountG(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).e6rNKm9ry(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagG(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eqnKQuJJy(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountH(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eox92dWm5(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLicenseData(object license)
        {
            // Returns the result of eF1vBmeevM typed as object.
            return ((IntelliLock.Licensing.License)license).eF1vBmeevM();
        }

        /// <summary>
        /// Removes all entries but keeps the list's capacity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearSortedList(object list)
        {
            ((System.Collections.SortedList)list).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSortedEntry(object list, object key, object value)
        {
            ((System.Collections.SortedList)list).Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagH(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eVMB68cuT(value);
        }

        /// <summary>
        /// A null text passes the cast as null and is handed on unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseText(object license, object text)
        {
            ((IntelliLock.Licensing.License)license).ePtcSu1qD((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseOwner(object license, object owner)
        {
            ((IntelliLock.Licensing.License)license).ejkvkXbnWM((string)owner);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagI(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).ednvUmf31F(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagJ(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).edlvmvymGP(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagK(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eTPv7WFxC5(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagL(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eN5vjeVn9V(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagM(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eYwvYLuYgm(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagN(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eeHvHYgPsB(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagO(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eg7vQDe2BX(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseCountI(object license, int value)
        {
            ((IntelliLock.Licensing.License)license).eQAvnyDbW8(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLicenseFlagP(object license, bool value)
        {
            ((IntelliLock.Licensing.License)license).eP4vX5Y0lB(value);
        }

        /// <summary>
        /// Each release wrapper casts to its own state type first, so passing the wrong state
        /// object throws InvalidCastException instead of calling a member.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleaseStepState(object state)
        {
            ((DecryptingLicenseProvider.StepState)state).ReleaseTimer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleaseKeyState(object state)
        {
            ((DecryptingLicenseProvider.KeyState)state).ehPmvMpnM();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleaseDataState(object state)
        {
            ((DecryptingLicenseProvider.DataState)state).ehPmvMpnM();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleaseCacheState(object state)
        {
            ((DecryptingLicenseProvider.CacheState)state).ReleaseTimer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process)
        {
            // Returns the name without the .exe extension, which is the form FindProcessesByName
            // expects.
            return ((System.Diagnostics.Process)process).ProcessName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindProcessesByName(object name)
        {
            // Returns an empty array when nothing matches. The current process is included when
            // its name matches, so the count includes this process.
            return System.Diagnostics.Process.GetProcessesByName((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetAbsoluteValue(int value)
        {
            // Math.Abs(-7) is 7, but Math.Abs(int.MinValue) throws OverflowException because
            // 2147483648 does not fit in an int.
            return Math.Abs(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareTimes(DateTime first, DateTime second)
        {
            // The result is negative if first is earlier, zero if the two are equal, and positive
            // if first is later. Only Ticks are compared and Kind is ignored, so a UTC value and a
            // local value with the same ticks count as equal.
            return DateTime.Compare(first, second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOnOrAfter(DateTime first, DateTime second)
        {
            // True when first is the same instant or later by Ticks, with the same Kind rule as
            // CompareTimes.
            return first >= second;
        }

        /// <summary>
        /// Carries no NoInlining attribute, so the JIT may inline it; it returns true whatever the
        /// state.
        /// </summary>
        internal static bool ConstantTrue()
        {
            return true;
        }

        internal static bool ConstantFalse()
        {
            return false;
        }

        #endregion

        #region Symmetric Crypto
        /// <summary>
        /// Returns the same constant as ConstantTrue, and ConstantFalseAlt below matches
        /// ConstantFalse.
        /// </summary>
        internal static bool ConstantTrueAlt()
        {
            return true;
        }

        internal static bool ConstantFalseAlt()
        {
            return false;
        }

        /// <summary>
        /// Set the mode before CreateEncryptor2 or CreateDecryptor2, because a transform keeps the
        /// mode it was created with. A mode the algorithm does not support throws
        /// CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode(object algorithm, System.Security.Cryptography.CipherMode mode)
        {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Mode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateEncryptor2(object algorithm, object key, object iv)
        {
            // The same key and IV size rules apply as for CreateDecryptor2.
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding()
        {
            // Encoding.Unicode is UTF-16 little-endian, so each basic-plane character takes two
            // bytes.
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTextBytes(object encoding, object text)
        {
            // "AB" gives the four bytes 41 00 42 00 with no byte order mark, and a null text
            // throws ArgumentNullException.
            return ((Encoding)encoding).GetBytes((string)text);
        }

        /// <summary>
        /// The required order is WriteStream for all the data, then FlushCryptoStream once, then
        /// ToByteArray on the memory stream underneath, then CloseStream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStream(object stream, object buffer, int offset, int count)
        {
            ((System.IO.Stream)stream).Write((byte[])buffer, offset, count);
        }

        /// <summary>
        /// Writes the final padded block, without which the trailing partial block never reaches
        /// the output. A second call on the same stream throws NotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream(object stream)
        {
            ((System.Security.Cryptography.CryptoStream)stream).FlushFinalBlock();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToByteArray(object stream)
        {
            // ToArray copies the whole buffer from position zero, whatever the current position,
            // and still works after the stream is closed.
            return ((System.IO.MemoryStream)stream).ToArray();
        }

        /// <summary>
        /// On .NET Framework 4.0, closing a CryptoStream also closes the stream it wraps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((System.IO.Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64Text(object data)
        {
            // Produces the same output as EncodeBase64.
            return Convert.ToBase64String((byte[])data);
        }
        #endregion
    }
}
