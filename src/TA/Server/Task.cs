/*
 * A row of the Task Manager grid: one repository file.
 */
namespace TA.Server
{
    public class Task
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DirName { get; set; }
        public string FilePath { get; set; }
        public string Type { get; set; }
        public string CreatedDateTime { get; set; }
        public string ModifiedDateTime { get; set; }
        public bool IsSelected { get; set; }
    }
}
