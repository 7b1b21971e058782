/*
 * Client management: the clients are kept in an XML file in the application path. Every call reads the file, so a new
 * CMSBusiness sees what an earlier one saved, and AAESConstants.TotalLicenseUsed follows the stored client count.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Xml.Serialization;
using TA.TAES.Common;
using TA.TAES.CMS.BL.DataContract;

namespace TA.TAES.CMS.BL
{
    public class CMSBusiness
    {
        private const string ClientsFileName = "Clients.xml";
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<ClientInfo>));

        public Result<CMSDetails> GetCMSDetails()
        {
            return new Result<CMSDetails> { IsSuccess = true, Value = new CMSDetails { ClientInfoList = Load() } };
        }

        /// <summary>
        /// True when more active clients are stored than the licence allows.
        /// </summary>
        public bool IsClientDetailsNLicenseMismatch(CMSDetails details)
        {
            return details.ClientInfoList.FindAll(c => c.IsActive).Count > new AAESLicense().TotalClients;
        }

        /// <summary>
        /// Keeps the first active clients of the stored list active up to the licence count, deactivates the rest and saves the list.
        /// </summary>
        public void FetchClientOnLicenseMismatch(List<ClientInfo> clients)
        {
            int _allowed = new AAESLicense().TotalClients;
            foreach (ClientInfo _client in clients)
            {
                if (!_client.IsActive)
                    continue;
                if (_allowed > 0)
                    _allowed--;
                else
                    _client.IsActive = false;
            }
            Save(clients);
        }

        public Result<ClientInfo> AddClient(ClientInfo client)
        {
            List<ClientInfo> _clients = Load();
            if (_clients.Exists(c => SameName(c.UserName, client.UserName)))
                return new Result<ClientInfo> { ResultMessage = "The client " + client.UserName + " exists already." };
            _clients.Add(client);
            Save(_clients);
            return new Result<ClientInfo> { IsSuccess = true, Value = client };
        }

        /// <summary>
        /// Replaces the stored client of the same user name.
        /// </summary>
        public Result<ClientInfo> UpdateClient(ClientInfo client)
        {
            List<ClientInfo> _clients = Load();
            int _index = _clients.FindIndex(c => SameName(c.UserName, client.UserName));
            if (_index < 0)
                return new Result<ClientInfo> { ResultMessage = "The client " + client.UserName + " does not exist." };
            _clients[_index] = client;
            Save(_clients);
            return new Result<ClientInfo> { IsSuccess = true, Value = client };
        }

        public Result DeleteClient(ClientInfo client)
        {
            List<ClientInfo> _clients = Load();
            if (_clients.RemoveAll(c => SameName(c.UserName, client.UserName)) == 0)
                return new Result { ResultMessage = "The client " + client.UserName + " does not exist." };
            Save(_clients);
            return new Result { IsSuccess = true };
        }

        /// <summary>
        /// A successful result whose Value is the client, or null when there is none of that name.
        /// </summary>
        public Result<ClientInfo> GetSpecificClient(string userName)
        {
            return new Result<ClientInfo> { IsSuccess = true, Value = Load().Find(c => SameName(c.UserName, userName)) };
        }

        public Result<List<ClientInfo>> GetAllClients()
        {
            return new Result<List<ClientInfo>> { IsSuccess = true, Value = Load() };
        }

        public string GetConfigSetting(string file, string key)
        {
            return new ConfigurationSettings().GetConfigSetting(file, key);
        }

        public void SetConfigSetting(string file, ConfigSection section)
        {
            new ConfigurationSettings().SetConfigSetting(file, section);
        }

        /// <summary>
        /// The users of the directory on the server, read over LDAP with the given login; errors go to the caller.
        /// </summary>
        public List<ActiveDirectoryinfo> GetActiveDirectoryinformation(string server, string domain, string userName, string password, AdType type)
        {
            List<ActiveDirectoryinfo> _users = new List<ActiveDirectoryinfo>();
            using (DirectoryEntry _entry = new DirectoryEntry("LDAP://" + server, userName + "@" + domain, password))
            using (DirectorySearcher _searcher = new DirectorySearcher(_entry, "(&(objectCategory=person)(objectClass=user))", new[] { "sAMAccountName" }) { PageSize = 1000 })
            using (SearchResultCollection _results = _searcher.FindAll())
            {
                foreach (SearchResult _result in _results)
                    _users.Add(new ActiveDirectoryinfo { UserName = (string)_result.Properties["sAMAccountName"][0] });
            }
            return _users;
        }

        /// <summary>
        /// Every client's folder entry at oldPath or below it gets newPath in place of oldPath; an empty newPath removes the entry.
        /// </summary>
        public void ReplaceDeleteFolderPermissions(string oldPath, string newPath, string separator)
        {
            List<ClientInfo> _clients = Load();
            foreach (ClientInfo _client in _clients)
            {
                List<FolderInfo> _folders = _client.PermissionsGranted.Directories;
                List<FolderInfo> _below = _folders.FindAll(f => SameName(f.FolderPath, oldPath) || f.FolderPath.StartsWith(oldPath + separator, StringComparison.OrdinalIgnoreCase));
                foreach (FolderInfo _folder in _below)
                {
                    if (string.IsNullOrEmpty(newPath))
                        _folders.Remove(_folder);
                    else
                        _folder.FolderPath = newPath + _folder.FolderPath.Substring(oldPath.Length);
                }
            }
            Save(_clients);
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string ClientsFile
        {
            get { return Path.Combine(Routines.GetApplicationPath(), ClientsFileName); }
        }

        private static List<ClientInfo> Load()
        {
            List<ClientInfo> _clients = new List<ClientInfo>();
            if (File.Exists(ClientsFile))
                using (FileStream _stream = File.OpenRead(ClientsFile))
                    _clients = (List<ClientInfo>)_serializer.Deserialize(_stream);
            AAESConstants.TotalLicenseUsed = _clients.Count;
            return _clients;
        }

        private static void Save(List<ClientInfo> clients)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ClientsFile));
            using (FileStream _stream = File.Create(ClientsFile))
                _serializer.Serialize(_stream, clients);
            AAESConstants.TotalLicenseUsed = clients.Count;
        }
    }
}
