/*
 * The provider's state, the hardware sources, the externs, the policy and
 * evaluation state types, and the core check eZeeNoO4q.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using IntelliLock.Licensing;
using TA.TAES.Common;

namespace Licensing
{
    internal partial class DecryptingLicenseProvider : LicenseProvider
    {
        private static bool en8Duks7Ai;
        private static bool isInitialized;
        /// <summary>
        /// Held by each evaluation timer callback for its whole tick, so their counter updates and
        /// stores never overlap.
        /// </summary>
        internal static readonly object SyncLock = new object();
        internal static readonly object ConfigLock = new object();
        private uint randomStateA, randomStateB, randomStateC, randomStateD, cachedBits;
        private uint boolMask = 1U;
        private const uint DefaultSeedA = 842502087U, DefaultSeedB = 3579807591U, DefaultSeedC = 273326509U;
        /// <summary>
        /// These are 1/2^31 and 1/2^32; a non-negative int or a uint multiplied by them lands in
        /// [0, 1) and never reaches 1.
        /// </summary>
        private const double InverseInt32Range = 1.0 / (int.MaxValue + 1.0);
        private const double InverseUInt32Range = 1.0 / (uint.MaxValue + 1.0);
        internal const uint GenericReadAccess = 0x80000000;
        private static string applicationPath;
        /// <summary>
        /// Joined after LookupKey01 and before a configured suffix to form each evaluation timer's
        /// registry key path.
        /// </summary>
        internal static string LicenseKey2;
        /// <summary>
        /// Used as the file name of the copy beside the assembly and as the tail of the common
        /// application data path.
        /// </summary>
        internal static string ProductVersion;

        public DecryptingLicenseProvider()
        {
            SeedGenerator(Environment.TickCount);
        }

        [DllImport("kernel32")] private static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);
        [DllImport("user32")] private static extern bool EnableWindow(IntPtr window, bool enable);
        /// <summary>
        /// Ends this process at once with the given code, without running pending finally blocks.
        /// </summary>
        [DllImport("kernel32")] private static extern bool TerminateProcess(IntPtr process, int exitCode);
        [DllImport("kernel32")] private static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// Overwrites any existing file and writes UTF-16 with a byte order mark.
        /// </summary>
        internal static void WriteLicenseFile(string directory, string fileName, string content)
        {
            File.WriteAllText(Path.Combine(directory, fileName), content, Encoding.Unicode);
        }

        /// <summary>
        /// Returns the trimmed first non-null property. No rows, only null values, or any failure
        /// (bad query, unavailable WMI) all give "".
        /// </summary>
        private static string Wmi(string query, string property)
        {
            try
            {
                foreach (ManagementObject item in new ManagementObjectSearcher(query).Get())
                {
                    object value = item[property];
                    if (value != null) return value.ToString().Trim();
                }
            }
            catch
            {
            }
            return "";
        }

        internal static string GetDomainName() { try { return IPGlobalProperties.GetIPGlobalProperties().DomainName; } catch { return ""; } }
        internal static string GetCpuId() { return Wmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId"); }
        internal static string GetDiskSerial() { return Wmi("SELECT SerialNumber FROM Win32_PhysicalMedia", "SerialNumber"); }
        internal static string GetBiosSerial() { return Wmi("SELECT SerialNumber FROM Win32_BIOS", "SerialNumber"); }
        /// <summary>
        /// Only the volume mounted as C: is read.
        /// </summary>
        internal static string GetDriveSerial() { return Wmi("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID = 'C:'", "VolumeSerialNumber"); }
        internal static string GetHostName() { try { return Dns.GetHostName(); } catch { return ""; } }
        internal static string eQJwPSTvO() { return GetDomainName(); }
        internal static string eNhW4GhWB() { return GetCpuId(); }
        internal static string e7aVOtnGg() { return GetDiskSerial(); }
        internal static string e0rbWkpn2() { return GetBiosSerial(); }
        internal static string elWRVBI5s() { return GetDriveSerial(); }
        internal static string eBGJmXsLm() { return GetHostName(); }
        /// <summary>
        /// A pure forwarder, so both names give the same key for the same six flags.
        /// </summary>
        internal static string eGGQUDDUD(bool a, bool b, bool c, bool d, bool e, bool f) { return ComputeHardwareKey(a, b, c, d, e, f); }

        /// <summary>
        /// Looks for the licence (licensePath, else the file Install License puts beside the
        /// executable), verifies it with the public key of the embedded licence settings and the
        /// hardware key, and fills the current licence. When none verifies, the state is evaluation
        /// and the three evaluation state objects start their timers.
        /// </summary>
        internal System.ComponentModel.License eZeeNoO4q(LicenseContext context, Type type, object instance, bool allowExceptions, bool p5, bool p6, bool p7, string licensePath, string p9, object p10, bool p11, bool p12, bool p13)
        {
            IntelliLock.Licensing.License license = (IntelliLock.Licensing.License)GetEvaluationState();
            // Only an exactly empty path selects the default beside the base directory; a null
            // path fails the File.Exists test and leads to evaluation.
            if (licensePath == "")
            {
                licensePath = Path.Combine((string)GetBaseDirectory(GetCurrentDomain()), AAESConstants.LicenseFileName);
            }
            // Returning here means a verified licence never creates the evaluation timers.
            if (VerifyLicenseFile(license, licensePath))
            {
                EvaluationMonitor.Instance().LicensePath = licensePath;
                SetLicenseLocation(license, LicenseLocation.HDD);
                SetLicenseStatus(license, LicenseStatus.Licensed);
                // The returned licence carries the whole Base64 file text as its key; the
                // evaluation path returns an empty key.
                return new EvaluationLicense(this, license.Text);
            }
            // An expired status is kept, so a later call cannot reset it to evaluation mode.
            if (GetLicenseStatus(license) != LicenseStatus.EvaluationExpired)
            {
                SetLicenseStatus(license, LicenseStatus.EvaluationMode);
            }
            // StepState.instance alone guards creation, and all three states are replaced
            // together; after StepState.ReleaseTimer clears it, the next call builds all three
            // again.
            if (StepState.instance == null)
            {
                // A fresh policy keeps its field defaults, so NextCheckDate is DateTime.MinValue
                // and TrialLength and TimeoutSeconds are 0.
                KeyVerifier policy = new KeyVerifier();
                LicenseData2 data = new LicenseData2();
                // ExpiryDate is the day anchor for the used-day count and IssueDate the start of
                // the moving timestamp; the three states share this one object.
                data.ExpiryDate = DateTime.Today;
                data.IssueDate = DateTime.Now;
                byte[] keyBytes = new byte[0], dataBytes = new byte[0];
                DataState.instance = new DataState(policy, data, type, keyBytes, dataBytes);
                // A due time of 0 runs the first tick at once on a pool thread, then every 60000
                // ms, once a minute.
                DataState.instance.checkTimer = new Timer(DataState.instance.OnTimerTick, null, 0, 60000);
                CacheState.instance = new CacheState(policy, data, type, keyBytes, dataBytes);
                CacheState.instance.checkTimer = new Timer(CacheState.instance.OnTimerTick, null, 0, 60000);
                StepState.instance = new StepState(policy, data, type, keyBytes, dataBytes);
                // An infinite period makes this callback run once, so each created state adds one
                // run.
                StepState.instance.checkTimer = new Timer(StepState.instance.OnTimerTick, null, 0, Timeout.Infinite);
            }
            return new EvaluationLicense(this, "");
        }

        // The licence file is Base64 of: data length (Int32), data (UTF-16 "key=value" lines), signature.
        private static bool VerifyLicenseFile(IntelliLock.Licensing.License license, string path)
        {
            try
            {
                string publicKey = null;
                // The public key XML is a manifest resource named by LookupKey02; with no name or
                // no resource the file is never trusted.
                if (LicenseKeys.LookupKey02 != null)
                {
                    Stream settings = typeof(DecryptingLicenseProvider).Assembly.GetManifestResourceStream(LicenseKeys.LookupKey02);
                    if (settings != null) publicKey = new StreamReader(settings).ReadToEnd();
                }
                if (publicKey == null || !File.Exists(path)) return false;
                string text = File.ReadAllText(path);
                byte[] raw = (byte[])DecodeBase64(text);
                BinaryReader reader = new BinaryReader(new MemoryStream(raw));
                int length = ReadInt(reader);
                byte[] data = reader.ReadBytes(length);
                // The signature is everything after the 4-byte length and the data. Example: 432
                // raw bytes with length 172 leave 256 signature bytes, so a 2048-bit key is built
                // below.
                byte[] signature = reader.ReadBytes(raw.Length - 4 - length);
                CloseReader(reader);
                PkcsRsaAlgorithm rsa = new PkcsRsaAlgorithm(signature.Length * 8);
                rsa.FromXmlString(publicKey);
                // Only the data bytes are hashed, not the length prefix.
                if (!rsa.VerifyPadded(new SHA1CryptoServiceProvider().ComputeHash(data), signature, DigestKind.Sha1)) return false;
                System.Collections.SortedList table = license.eF1vBmeevM();
                // Lines split at '\n' only and at the first '=': "a=b=c" stores key a with value
                // "b=c". Lines without '=' or starting with it are skipped, and a later duplicate
                // key overwrites.
                foreach (string line in Encoding.Unicode.GetString(data).Split('\n'))
                {
                    int split = line.IndexOf('=');
                    if (split > 0) table[line.Substring(0, split)] = line.Substring(split + 1);
                }
                // The stored key must equal one built from all six hardware sources, so the same
                // file fails on a machine that differs in any of them.
                if ((string)table[LicenseKeys.LookupKey33] != ComputeHardwareKey(true, true, true, true, true, true)) return false;
                SetLicenseOwner(license, table[LicenseKeys.CustomerNameKey]);
                SetLicenseText(license, text);
                return true;
            }
            catch
            {
                // Bad Base64, truncated data or an unreadable key all end here as unverified.
                return false;
            }
        }

        internal partial class LicenseKeys
        {
            /// <summary>
            /// Placeholder in StepState's message template that receives the run limit.
            /// </summary>
            static internal string StepLimitKey;
        }

        internal enum DigestKind { None = 0, Sha1 = 1, Md2 = 2, Md4 = 4, Md5 = 5 }

        private enum Ordering { Less, Equal, Greater }

        /// <summary>The evaluation policy of the embedded settings.</summary>
        internal class KeyVerifier
        {
            internal byte[] PrimaryToken, SecondaryToken;
            internal DateTime NextCheckDate;
            internal bool AllowExtensions, AllowSnapshots, AllowUpdates, AllowHistory, AllowNotifications;
            internal string ProductCode, ContactEmail, Language;
            internal int TrialLength, TimeoutSeconds;

            internal bool TryValidate(byte[] token) { return Matches(PrimaryToken, token); }
            internal bool eaKnSGx5E(byte[] token) { return Matches(SecondaryToken, token); }

            private static bool Matches(byte[] expected, byte[] token)
            {
                // Contents are compared through their Base64 text, so arrays with equal bytes
                // match; a null on either side never matches.
                return expected != null && token != null && Convert.ToBase64String(expected) == Convert.ToBase64String(token);
            }
        }

        /// <summary>The persisted evaluation state: used days, day anchor, run count, last check.</summary>
        internal class LicenseData2
        {
            internal int LicenseType;
            internal DateTime ExpiryDate;
            internal int ProductVersion;
            internal DateTime IssueDate;

            internal string Encrypt(byte[] keyBytes, byte[] dataBytes)
            {
                // Joins the four fields with '|' and writes dates as ticks, e.g. LicenseType 7 and
                // ProductVersion 3 give "7|<ticks>|3|<ticks>". This is encrypted with a Rijndael
                // transform built from keyBytes and dataBytes and returned as Base64 text.
                byte[] plain = (byte[])GetTextBytes(GetUnicodeEncoding(), LicenseType + "|" + ExpiryDate.Ticks + "|" + ProductVersion + "|" + IssueDate.Ticks);
                ICryptoTransform transform = (ICryptoTransform)CreateEncryptor2(new RijndaelManaged(), keyBytes, dataBytes);
                return (string)ToBase64Text(transform.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private partial class DataState
        {
            internal Timer checkTimer;
            internal static DataState instance;
            internal int hitCount;
            internal int threshold;
            private KeyVerifier policy;
            private LicenseData2 state;
            private Type assemblyType;
            private byte[] keyBytes;
            private byte[] dataBytes;

            public DataState(KeyVerifier policy, LicenseData2 state, Type assemblyType, byte[] keyBytes, byte[] dataBytes)
            {
                this.policy = policy;
                this.state = state;
                this.assemblyType = assemblyType;
                this.keyBytes = keyBytes;
                this.dataBytes = dataBytes;
            }

            /// <summary>
            /// Disposing the timer stops further ticks. Clearing instance also stops CacheState
            /// from adding its hits here.
            /// </summary>
            internal void ehPmvMpnM()
            {
                if (checkTimer != null) checkTimer.Dispose();
                instance = null;
            }
        }

        private class KeyState
        {
            internal Timer checkTimer;

            /// <summary>
            /// Only the timer is released; this class keeps no static instance.
            /// </summary>
            internal void ehPmvMpnM()
            {
                if (checkTimer != null) checkTimer.Dispose();
            }
        }

        private class BlockDecoder
        {
            private readonly ICryptoTransform transform;

            internal BlockDecoder(ICryptoTransform transform)
            {
                this.transform = transform;
            }

            /// <summary>
            /// The whole block goes through one final call, so any padding is handled by the
            /// transform.
            /// </summary>
            internal byte[] ehPmvMpnM(byte[] block)
            {
                return transform.TransformFinalBlock(block, 0, block.Length);
            }
        }

        /// <summary>Ends the process when the expiry message has not ended it.</summary>
        private class ExitTimer
        {
            /// <summary>
            /// Kept in a static field so the pending timer stays referenced and cannot be collected
            /// before it fires.
            /// </summary>
            internal static Timer timer;

            /// <summary>
            /// The state argument is ignored; exit code 1 matches the direct termination in the
            /// evaluation callbacks.
            /// </summary>
            internal void Terminate(object state)
            {
                TerminateProcess(DecryptingLicenseProvider.GetCurrentProcess(), 1);
            }
        }
    }
}
