/*
 * Message texts that the server manager shows.
 */
namespace TA.TAES.Common
{
    /// <summary>
    /// Texts ending in a question, such as ClientsVsLicencesMismatch, ExitApplication and
    /// RestartAfterChangeApplicationPath, read as yes/no prompts; the rest are statements.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// CMSBusiness.IsClientDetailsNLicenseMismatch tests a count of this kind: active clients
        /// above the licence's TotalClients.
        /// </summary>
        public const string ClientsVsLicencesMismatch = "More clients are registered than the licence allows. Do you want to continue?";
        public const string ReinstallApplication = "Files of the application are missing. Please reinstall the application.";
        public const string NoLicenseSelected = "No licence file was selected.";
        public const string LicenseNotExist = "The selected licence file does not exist.";
        public const string LicenseInstalled = "This licence is installed already.";
        public const string InvalidLicense = "The licence is not valid.";
        public const string LicenseInstall = "The licence was installed. The application closes now so that it starts with the new licence.";
        public const string LicenseInvalid = "The installed licence is not valid.";
        /// <summary>
        /// {0} is a composite-format slot, so this text goes through string.Format with one
        /// argument; shown as it is, the braces appear literally.
        /// </summary>
        public const string ClientNotAdded = "The client {0} could not be added.";
        public const string ClientPermissionFailed = "The client's permissions could not be saved.";
        public const string ExitApplication = "Do you want to exit?";
        public const string WindowOpenError = "The window could not be opened.";
        public const string RestartAfterChangeApplicationPath = "The application path was changed. Restart the application now?";
    }
}
