/*
 * A user found in the Active Directory.
 */
namespace TA.TAES.CMS.BL.DataContract
{
    public class ActiveDirectoryinfo
    {
        public string UserName { get; set; }
    }
}
