/*
 * The repository catalog: an XML file in the application path listing the files of the repository tree
 * (AAESConstants.AppPath\Schemes\PRODUCT_SUBDIR). Files found on disk are added to it before it is read,
 * and entries whose file is gone are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TA.TAES.Common;
using TA.TAES.RMS.BL.DataContract;

namespace TA.TAES.RMS.BL
{
    public class RMSBusiness
    {
        private const string CatalogFileName = "RMSCatalog.xml";

        /// <summary>
        /// The catalog entries of the folder, after the folder's files on disk were added to the catalog.
        /// </summary>
        public Result<RMSMaster> ListRMSFiles(string folderPath)
        {
            try
            {
                List<RMSFile> _files = Refresh(folderPath, SearchOption.TopDirectoryOnly);
                return new Result<RMSMaster> { IsSuccess = true, Value = new RMSMaster { RMSFiles = _files.Where(f => SamePath(f.TaskFilePath, folderPath)).ToList() } };
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, "ListRMSFiles", folderPath, ex);
                return new Result<RMSMaster> { ResultMessage = ex.Message };
            }
        }

        /// <summary>
        /// The number of catalog entries after the whole repository tree was refreshed; 0 when AppPath or the catalog cannot be read.
        /// </summary>
        public int GetTotalFilesInRms()
        {
            try
            {
                string _root = Path.Combine(Path.Combine(AAESConstants.AppPath, "Schemes"), AAESConstants.PRODUCT_SUBDIR);
                return (Directory.Exists(_root) ? Refresh(_root, SearchOption.AllDirectories) : Load()).Count;
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, "GetTotalFilesInRms", String.Empty, ex);
                return 0;
            }
        }

        /// <summary>
        /// Deletes AppPath\rmsRelDir\fileName and its catalog entry: the entry with the id, or when id is 0 the entry of that name and folder.
        /// </summary>
        public Result DeleteFile(string fileName, string rmsRelDir, int id, string machineName, string userName, bool flag)
        {
            try
            {
                string _folder = Path.Combine(AAESConstants.AppPath, rmsRelDir);
                string _file = Path.Combine(_folder, fileName);
                if (!File.Exists(_file))
                    return new Result { ResultMessage = "The file " + _file + " does not exist." };
                File.Delete(_file);
                List<RMSFile> _files = Load();
                _files.RemoveAll(f => id != 0 ? f.Id == id : f.TaskFileName.Equals(fileName, StringComparison.OrdinalIgnoreCase) && SamePath(f.TaskFilePath, _folder));
                Save(_files);
                return new Result { IsSuccess = true };
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, "DeleteFile", fileName, ex);
                return new Result { ResultMessage = ex.Message };
            }
        }

        /// <summary>
        /// Makes every catalog path that starts with oldPath start with newPath instead.
        /// </summary>
        public Result RenameApplicationPathinRepository(string oldPath, string newPath)
        {
            try
            {
                List<RMSFile> _files = Load();
                foreach (RMSFile _entry in _files.Where(f => f.TaskFilePath.StartsWith(oldPath, StringComparison.OrdinalIgnoreCase)))
                    _entry.TaskFilePath = newPath + _entry.TaskFilePath.Substring(oldPath.Length);
                Save(_files);
                return new Result { IsSuccess = true };
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, "RenameApplicationPathinRepository", oldPath, ex);
                return new Result { ResultMessage = ex.Message };
            }
        }

        /// <summary>
        /// Drops entries whose file is gone, adds the files under folder that the catalog lacks, saves and returns the catalog.
        /// </summary>
        private List<RMSFile> Refresh(string folder, SearchOption option)
        {
            List<RMSFile> _files = Load();
            int _dropped = _files.RemoveAll(f => !File.Exists(Path.Combine(f.TaskFilePath, f.TaskFileName)));
            int _count = _files.Count;
            foreach (string _file in Directory.GetFiles(folder, "*", option))
            {
                string _name = Path.GetFileName(_file);
                string _dir = Path.GetDirectoryName(_file);
                if (_files.Any(f => f.TaskFileName.Equals(_name, StringComparison.OrdinalIgnoreCase) && SamePath(f.TaskFilePath, _dir)))
                    continue;
                _files.Add(new RMSFile { Id = _files.Count == 0 ? 1 : _files.Max(f => f.Id) + 1, TaskFileName = _name, TaskFilePath = _dir, Type = GetFileType(_name),
                    DateCreated = File.GetCreationTime(_file), DateModified = File.GetLastWriteTime(_file) });
            }
            if (_dropped > 0 || _files.Count != _count)
                Save(_files);
            return _files;
        }

        private static string GetFileType(string fileName)
        {
            string _extension = Path.GetExtension(fileName).ToLowerInvariant();
            switch (_extension)
            {
                case ".aatrep": return "Report";
                case ".aatstructrep": return "TestReport";
                case ".acfgdef": return "Configuration";
                case ".acfgdoc": return "Document";
                default: return _extension.TrimStart('.');
            }
        }

        private static bool SamePath(string first, string second)
        {
            return string.Equals(first.TrimEnd('\\', '/'), second.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        private static string CatalogPath()
        {
            return Path.Combine(Routines.GetApplicationPath(), CatalogFileName);
        }

        private static List<RMSFile> Load()
        {
            if (!File.Exists(CatalogPath()))
                return new List<RMSFile>();
            return XDocument.Load(CatalogPath()).Root.Elements("RMSFile").Select(e => new RMSFile
            {
                Id = (int)e.Attribute("Id"), TaskFileName = (string)e.Attribute("TaskFileName"), TaskFilePath = (string)e.Attribute("TaskFilePath"),
                Type = (string)e.Attribute("Type"), DateCreated = (DateTime)e.Attribute("DateCreated"), DateModified = (DateTime)e.Attribute("DateModified")
            }).ToList();
        }

        private static void Save(List<RMSFile> files)
        {
            new XDocument(new XElement("RMSFiles", files.Select(f => new XElement("RMSFile", new XAttribute("Id", f.Id), new XAttribute("TaskFileName", f.TaskFileName),
                new XAttribute("TaskFilePath", f.TaskFilePath), new XAttribute("Type", f.Type), new XAttribute("DateCreated", f.DateCreated),
                new XAttribute("DateModified", f.DateModified))))).Save(CatalogPath());
        }
    }
}
