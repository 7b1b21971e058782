using System;
using System.Reflection;
using System.Windows.Markup;
using TA.Server.Properties;

namespace TA.Server.Localization
{
    /// <summary>
    /// {LocRes Name=TALocResourceFile:TAResources.Key} gives the text of TAResources.Key (the key itself when
    /// there is no such text).
    /// </summary>
    public class LocRes : MarkupExtension
    {
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string key = Name.Substring(Name.LastIndexOf('.') + 1);
            FieldInfo text = typeof(TAResources).GetField(key);
            return text == null ? key : text.GetValue(null);
        }
    }
}
