/*
 * A folder (relative to the application path) and what a client may do in it.
 */
namespace TA.TAES.CMS.BL.DataContract
{
    public class FolderInfo
    {
        public string FolderPath { get; set; }
        public FolderPermissions FolderPermissions { get; set; } = new FolderPermissions();
    }
}
