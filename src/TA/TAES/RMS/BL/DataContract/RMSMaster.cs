/*
 * The files of one repository folder, as ListRMSFiles returns them.
 */
using System.Collections.Generic;

namespace TA.TAES.RMS.BL.DataContract
{
    public class RMSMaster
    {
        public List<RMSFile> RMSFiles { get; set; }
    }
}
