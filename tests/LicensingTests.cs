/*
 * Tests of the licensing layer: the licence state at first start, the RSA check against the
 * framework's own signer, the repeatable number generator, the hardware key, refusal of a licence
 * signed with another key, and the evaluation tick that moves the status to expired. Some private
 * members are reached by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using IntelliLock.Licensing;
using Licensing;
using TA.TAES.Common;
using Xunit;

public class LicensingTests
{
    [Fact]
    public void FreshStartIsTrialWithNoClients()
    {
        // With no licence applied, the licence is a trial with zero clients and zero development
        // clients.
        AAESLicense license = new AAESLicense();
        Assert.True(license.IsTrialVersion);
        Assert.Equal(0, license.TotalClients);
        Assert.Equal(0, license.TotalDevClients);
    }

    [Fact]
    public void PkcsRsaVerifiesFrameworkSignatureAndRejectsChangedByte()
    {
        RSACryptoServiceProvider framework = new RSACryptoServiceProvider(1024);
        byte[] data = { 1, 2, 3, 4 };
        byte[] signature = framework.SignData(data, new SHA1CryptoServiceProvider());
        DecryptingLicenseProvider.PkcsRsaAlgorithm rsa = new DecryptingLicenseProvider.PkcsRsaAlgorithm(1024);
        rsa.ImportParameters(framework.ExportParameters(false));
        byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(data);
        // VerifyPadded takes the SHA-1 hash, not the data itself. Flipping one bit of signature
        // byte 10 must make the check fail.
        Assert.True(rsa.VerifyPadded(hash, signature, DecryptingLicenseProvider.DigestKind.Sha1));
        signature[10] ^= 1;
        Assert.False(rsa.VerifyPadded(hash, signature, DecryptingLicenseProvider.DigestKind.Sha1));
    }

    [Fact]
    public void SeedGeneratorRepeatsAndNegativeMaxThrows()
    {
        DecryptingLicenseProvider first = new DecryptingLicenseProvider(), second = new DecryptingLicenseProvider();
        first.SeedGenerator(42);
        second.SeedGenerator(42);
        // The same seed gives the same first five values, and a negative maximum must throw.
        for (int i = 0; i < 5; i++) Assert.Equal(first.NextUInt(), second.NextUInt());
        Assert.ThrowsAny<Exception>(() => first.NextScaledInt(-1));
    }

    [Fact]
    public void HardwareKeyRepeatsAndDisabledSectionsFollowEarlierOnes()
    {
        string off = DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, false, false);
        Assert.Equal(off, DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, false, false));
        // Turning on the fifth flag must change the key. The comparison skips as many leading
        // characters of the all-off key as the string loaded for id 26448 has, and asserts that
        // the rest is not the tail of the new key.
        string domain = DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, true, false);
        string offFirst = ProcessMemory.ProcessMemoryAccess.LoadConfigString(26448);
        Assert.False(domain.EndsWith(off.Substring(offFirst.Length)));
    }

    [Fact]
    public void LicenceSignedWithForeignKeyIsRefused()
    {
        RSACryptoServiceProvider foreign = new RSACryptoServiceProvider(1024);
        byte[] data = Encoding.Unicode.GetBytes("TotalClients=5\nTotalDevClients=2");
        byte[] signature = foreign.SignData(data, new SHA1CryptoServiceProvider());
        MemoryStream file = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(file);
        // File layout: the data length as an Int32, the UTF-16 data, then the signature. The whole
        // is stored as Base64 text.
        writer.Write(data.Length);
        writer.Write(data);
        writer.Write(signature);
        string path = Path.Combine(Path.GetTempPath(), AAESConstants.LicenseFileName);
        File.WriteAllText(path, Convert.ToBase64String(file.ToArray()));
        new DecryptingLicenseProvider().eZeeNoO4q(null, null, null, false, false, false, false, path, "", null, false, false, false);
        // The file is deleted before AAESLicense is built, so the asserted trial state is the
        // state the call left behind.
        File.Delete(path);
        AAESLicense license = new AAESLicense();
        Assert.True(license.IsTrialVersion);
        Assert.Equal(0, license.TotalClients);
    }

    [Fact]
    public void RunCountExpiresEvaluationOnceLimitIsReached()
    {
        DecryptingLicenseProvider.KeyVerifier policy = new DecryptingLicenseProvider.KeyVerifier();
        // With a limit of 2, the first tick keeps evaluation mode and the second expires it.
        policy.TimeoutSeconds = 2;
        object step = Activator.CreateInstance(typeof(DecryptingLicenseProvider).GetNestedType("StepState", BindingFlags.NonPublic), policy, new DecryptingLicenseProvider.LicenseData2(), null, new byte[0], new byte[0]);
        // A Timer made with only a callback never fires by itself, so only the two explicit ticks
        // run.
        step.GetType().GetField("checkTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(step, new Timer(state => { }));
        MethodInfo tick = step.GetType().GetMethod("OnTimerTick", BindingFlags.NonPublic | BindingFlags.Instance);
        // SyncLock is held so that no other code taking it can change the status between the ticks
        // and the checks.
        lock (DecryptingLicenseProvider.SyncLock)
        {
            EvaluationMonitor.Instance().SetStatus(LicenseStatus.EvaluationMode);
            tick.Invoke(step, new object[] { null });
            Assert.Equal(LicenseStatus.EvaluationMode, EvaluationMonitor.eFCIyh3Yc().Status);
            tick.Invoke(step, new object[] { null });
            Assert.Equal(LicenseStatus.EvaluationExpired, EvaluationMonitor.eFCIyh3Yc().Status);
        }
    }
}
