/*
 * What a client may do in one folder.
 */
namespace TA.TAES.CMS.BL.DataContract
{
    public class FolderPermissions
    {
        public bool IsUploadPermitted { get; set; }
        public bool IsDownloadPermitted { get; set; }
        public bool IsDeletePermitted { get; set; }
    }
}
