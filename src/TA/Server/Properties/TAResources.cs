namespace TA.Server.Properties
{
    /// <summary>
    /// Texts that the XAML names through LocRes.
    /// </summary>
    public static class TAResources
    {
        public const string ActivitiesNoRecord = "No recent activities.";
        public const string SlNo_Text = "No.";
        public const string UserName_Text = "User name";
        public const string IntegrationPoint_Text = "Integration point";
        public const string ReceiptID_Text = "Receipt ID";
        public const string StorageBlob_Text = "Storage";
        public const string FileName_Text = "File name";
        public const string Status_Text = "Status";
        public const string Date_Text = "Date";
        public const string btplatformRefresh_ToolTip = "Refresh";
        public const string SharedRecentActivitiesViewAllLink = "View all";
        public const string PopupPleaseWait = "Please wait...";
    }
}
