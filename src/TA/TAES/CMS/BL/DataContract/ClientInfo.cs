/*
 * A client allowed to use the server, with the permissions granted to it.
 */
using TA.TAES.Common;

namespace TA.TAES.CMS.BL.DataContract
{
    public class ClientInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DomainPath { get; set; }
        public string Server { get; set; }
        public ClientAddType ClientAddType { get; set; }
        public bool IsActive { get; set; }
        public bool IsRegistered { get; set; }
        public Permissions PermissionsGranted { get; set; } = new Permissions();
    }
}
