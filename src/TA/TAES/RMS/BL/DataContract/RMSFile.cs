/*
 * One entry of the repository catalog: a file, the folder it lies in, its type and dates.
 */
using System;

namespace TA.TAES.RMS.BL.DataContract
{
    public class RMSFile
    {
        public int Id { get; set; }
        public string TaskFileName { get; set; }
        public string TaskFilePath { get; set; }
        public string Type { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
    }
}
