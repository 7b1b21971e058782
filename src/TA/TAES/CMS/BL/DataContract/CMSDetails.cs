/*
 * The stored clients, as GetCMSDetails returns them.
 */
using System.Collections.Generic;

namespace TA.TAES.CMS.BL.DataContract
{
    public class CMSDetails
    {
        public List<ClientInfo> ClientInfoList { get; set; }
    }
}
