/*
 * Declares two marker attributes and a fingerprint helper, each of which calls
 * Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17 as the first step whenever an instance is
 * created. Attribute instances come into being when code reads them through reflection, so the
 * initializer runs at that point.
 */
namespace AssemblyMarkers
{
    /// <summary>
    /// AllowMultiple lets several copies sit on one target, and Inherited = false hides them from
    /// derived types.
    /// </summary>
    [global::System.Runtime.InteropServices.
         ComVisible(true),
     global::System.AttributeUsage(global::System.AttributeTargets.Assembly
                            | global::System.AttributeTargets.Class
                            | global::System.AttributeTargets.Struct
                            | global::System.AttributeTargets.Enum
                            | global::System.AttributeTargets.Method
                            | global::System.AttributeTargets.Property
                            | global::System.AttributeTargets.Field
                            | global::System.AttributeTargets.Event
                            | global::System.AttributeTargets.Interface
                            | global::System.AttributeTargets.Parameter
                            | global::System.AttributeTargets.Delegate, AllowMultiple = true,
         Inherited = false)]
    internal sealed class FeatureFlagsAttribute : global::System.Attribute
    {
        private bool flagThree;
        private bool flagOne;
        private bool flagTwo;

        public FeatureFlagsAttribute()
        {
            // Called before the defaults are assigned, so every construction triggers it first.
            Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17();
            // All three flags start true and become false only through their setters.
            flagOne = true;
            flagTwo = true;
            flagThree = true;
        }

        /// <summary>
        /// Each get/set pair reads or writes only its own field, with no cross-checks between the
        /// flags.
        /// </summary>
        public bool GetFlagOne() { return flagOne; }

        public void SetFlagOne(bool value) { flagOne = value; }

        public bool GetFlagTwo() { return flagTwo; }

        public void SetFlagTwo(bool value) { flagTwo = value; }

        public bool GetFlagThree() { return flagThree; }

        public void SetFlagThree(bool value) { flagThree = value; }
    }
}

namespace IntelliLock
{
    /// <summary>
    /// Only one copy can sit on a class or struct, and derived types do not inherit it.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class
                        | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class DialogBoxAttribute : global::System.Attribute
    {
        public DialogBoxAttribute() => Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17();
    }
}

namespace IntelliLock.Licensing
{
    internal class HardwareID
    {
        public HardwareID() => Bootstrap.LicenseInitializer.SLV0fFIsptsZtjvFft17();

        public static string BuildFingerprint(bool first,
                                              bool second,
                                              bool third,
                                              bool fourth,
                                              bool fifth,
                                              bool sixth)
        {
            // The arguments are reordered: second goes to the fourth slot, and third and fourth
            // each move up one slot. For example, (false, true, false, false, false, false)
            // becomes ComputeHardwareKey(false, false, false, true, false, false).
            return global::Licensing.DecryptingLicenseProvider.ComputeHardwareKey(first, third, fourth, second, fifth, sixth);
        }
    }
}
