/*
 * Reads and writes keys of a .NET-style config file (<configuration><appSettings><add key value/>).
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TA.TAES.Common
{
    public class ConfigSection
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ConfigurationSettings
    {
        /// <summary>
        /// The value of key, or null when the file or key is missing.
        /// </summary>
        public string GetConfigSetting(string file, string key)
        {
            if (!File.Exists(file)) return null;
            XElement _add = XDocument.Load(file).Descendants("appSettings").Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
            return _add == null ? null : (string)_add.Attribute("value");
        }

        /// <summary>
        /// Adds or replaces the key, creating the file when needed.
        /// </summary>
        public void SetConfigSetting(string file, ConfigSection section)
        {
            XDocument _doc = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("configuration"));
            XElement _settings = _doc.Root.Element("appSettings");
            if (_settings == null) _doc.Root.Add(_settings = new XElement("appSettings"));
            XElement _add = _settings.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == section.Name);
            if (_add == null) _settings.Add(_add = new XElement("add", new XAttribute("key", section.Name)));
            _add.SetAttributeValue("value", section.Value);
            _doc.Save(file);
        }
    }
}
