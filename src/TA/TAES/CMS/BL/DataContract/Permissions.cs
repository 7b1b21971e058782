/*
 * The permissions of a client: create, and the folders with their own permissions.
 */
using System.Collections.Generic;

namespace TA.TAES.CMS.BL.DataContract
{
    public class Permissions
    {
        public List<FolderInfo> Directories { get; set; } = new List<FolderInfo>();
        public bool IsCreatePermitted { get; set; }
    }
}
