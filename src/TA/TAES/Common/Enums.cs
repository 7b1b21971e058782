/*
 * Small shared constants and enumerations.
 */
namespace TA.TAES.Common
{
    public static class Constants
    {
        /// <summary>
        /// Same text as the @"\" separator that ucntManageFolders passes to
        /// ReplaceDeleteFolderPermissions.
        /// </summary>
        public const string BACKWARD_SLASH = "\\";
    }

    public static class AAES_Constant_Strings
    {
        public const string TRANS_RESULT_TAG = "TransResult";
        public const string SUCCESS = "Success";
        public const string GEO_STATUS_TAG = "GeoStatus";
        public const string PENDING = "Pending";
    }

    public enum OperationStatus { Successed, SuccessedWithWarning }

    /// <summary>
    /// None is 0, so a new ClientInfo has ClientAddType None until it is set.
    /// </summary>
    public enum ClientAddType { None, manual, activedirectory }

    public enum AdType { UserDetails }
}
