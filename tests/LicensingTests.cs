using System;
using System.Security.Cryptography;
using Licensing;
using TA.TAES.Common;
using Xunit;

public class LicensingTests
{
    [Fact]
    public void FreshStartIsTrialWithNoClients()
    {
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
        for (int i = 0; i < 5; i++) Assert.Equal(first.NextUInt(), second.NextUInt());
        Assert.ThrowsAny<Exception>(() => first.NextScaledInt(-1));
    }

    [Fact]
    public void HardwareKeyRepeatsAndDisabledSectionsFollowEarlierOnes()
    {
        string off = DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, false, false);
        Assert.Equal(off, DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, false, false));
        string domain = DecryptingLicenseProvider.ComputeHardwareKey(false, false, false, false, true, false);
        string offFirst = ProcessMemory.ProcessMemoryAccess.LoadConfigString(26448);
        Assert.False(domain.EndsWith(off.Substring(offFirst.Length)));
    }
}
