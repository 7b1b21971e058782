/*
 * The licence data that the check fills, its status and location, and the one monitor that holds the
 * current licence and the evaluation counters.
 */
using System;
using System.Collections;
using System.IO;

namespace IntelliLock.Licensing
{
    internal enum LicenseStatus { EvaluationMode, EvaluationExpired, Licensed, Invalid }

    internal enum LicenseLocation { None, HDD, ExternalAssembly }

    internal class License
    {
        internal LicenseStatus Status;
        internal LicenseLocation Location;
        internal bool[] Flags = new bool[16];
        internal int[] Counts = new int[9];
        internal DateTime Expiry;
        internal string Text;
        internal string Owner;
        internal SortedList Information = new SortedList();

        internal void eYJECk2vA(LicenseLocation location) { Location = location; }
        internal void eWHbP50nA(LicenseStatus status) { Status = status; }
        internal void ewYR9uwGa(LicenseStatus status) { Status = status; }
        internal void eK7lj5PNH(LicenseStatus status) { Status = status; }
        internal LicenseLocation epOLASb0p() { return Location; }
        internal LicenseStatus ejvv8KhyD() { return Status; }
        internal void eesvJM5SaI(bool value) { Flags[0] = value; }
        internal void erJCVIu0F(bool value) { Flags[1] = value; }
        internal void eSn13MQIs(bool value) { Flags[2] = value; }
        internal void eKXaMgMEw(bool value) { Flags[3] = value; }
        internal void eLCVQkjUn(bool value) { Flags[4] = value; }
        internal void eJLvuKRcvA(bool value) { Flags[5] = value; }
        internal void eqnKQuJJy(bool value) { Flags[6] = value; }
        internal void eVMB68cuT(bool value) { Flags[7] = value; }
        internal void ednvUmf31F(bool value) { Flags[8] = value; }
        internal void edlvmvymGP(bool value) { Flags[9] = value; }
        internal void eTPv7WFxC5(bool value) { Flags[10] = value; }
        internal void eN5vjeVn9V(bool value) { Flags[11] = value; }
        internal void eYwvYLuYgm(bool value) { Flags[12] = value; }
        internal void eeHvHYgPsB(bool value) { Flags[13] = value; }
        internal void eg7vQDe2BX(bool value) { Flags[14] = value; }
        internal void eP4vX5Y0lB(bool value) { Flags[15] = value; }
        internal void eaPShnMvY(int value) { Counts[0] = value; }
        internal void eVHPABybK(int value) { Counts[1] = value; }
        internal void eHlFNBoCr(int value) { Counts[2] = value; }
        internal void eoTg1fDxL(int value) { Counts[3] = value; }
        internal void eJJMTbxqS(int value) { Counts[4] = value; }
        internal void eKxivmBWf(int value) { Counts[5] = value; }
        internal void e6rNKm9ry(int value) { Counts[6] = value; }
        internal void eox92dWm5(int value) { Counts[7] = value; }
        internal void eQAvnyDbW8(int value) { Counts[8] = value; }
        internal void et9A6Kc8u(DateTime value) { Expiry = value; }
        internal void ePtcSu1qD(string value) { Text = value; }
        internal void ejkvkXbnWM(string value) { Owner = value; }
        internal SortedList eF1vBmeevM() { return Information; }
    }

    internal class EvaluationMonitor
    {
        private static readonly EvaluationMonitor instance = new EvaluationMonitor();
        private static byte[] evaluationData;
        private readonly License license = new License();
        internal int UsedDays;
        internal int RunCount;
        internal string LicensePath;

        internal static EvaluationMonitor Instance() { return instance; }
        internal static License eFCIyh3Yc() { return instance.license; }
        internal static void eWHbP50nA(byte[] data) { evaluationData = data; }
        internal void SetStatus(LicenseStatus status) { license.Status = status; }
        internal LicenseLocation GetLocation() { return license.Location; }
        internal License GetLicenseData() { return license; }
        internal void SetUsedDays(int days) { UsedDays = days; }
        internal void SetRunCount(int count) { RunCount = count; }

        // Writes the licence text back to the file it was read from.
        internal void SaveToDisk(License data)
        {
            if (LicensePath != null && data.Text != null) File.WriteAllText(LicensePath, data.Text);
        }

        // The licence came from an assembly that this runtime does not rewrite; the state objects keep the status.
        internal void SaveToAssembly(License data)
        {
        }
    }
}
