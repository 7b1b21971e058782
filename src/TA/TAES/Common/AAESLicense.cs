/*
 * Each new AAESLicense initialises the licensing library and reads the current licence once. It
 * copies status, client counts and owner into read-only properties, so the values stay fixed after
 * construction and seeing a change needs a fresh instance.
 */
using IntelliLock.Licensing;

namespace TA.TAES.Common
{
    /// <summary>
    /// The licence state as the windows read it: runs the licence check once, then reads the current
    /// licence of EvaluationMonitor.
    /// </summary>
    public class AAESLicense
    {
        public bool IsTrialVersion { get; private set; }
        public int TotalClients { get; private set; }
        public int TotalDevClients { get; private set; }
        public string Owner { get; private set; }
        public bool IsEvaluationExpired { get; private set; }

        public AAESLicense()
        {
            Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17();
            License license = EvaluationMonitor.Instance().GetLicenseData();
            // Any status other than Licensed counts as trial, so an expired evaluation is both
            // trial and expired.
            IsTrialVersion = license.ejvv8KhyD() != LicenseStatus.Licensed;
            IsEvaluationExpired = license.ejvv8KhyD() == LicenseStatus.EvaluationExpired;
            TotalClients = Count(license, "TotalClients");
            TotalDevClients = Count(license, "TotalDevClients");
            Owner = license.Owner;
        }

        private static int Count(License license, string key)
        {
            int count;
            object value = license.Information[key];
            // A missing key or non-numeric text gives 0 rather than throwing.
            return value != null && int.TryParse(value.ToString(), out count) ? count : 0;
        }
    }
}
