using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads a property list written as XML (plutil -convert xml1): a dict gives a Dictionary&lt;string, object&gt;,
    /// an array a List&lt;object&gt;, and string, integer (long), real (double), true/false, date and data their values.
    /// </summary>
    internal static class PlistManager
    {
        public static object ReadPlist(string path) => ReadValue(XDocument.Load(path).Root.Elements().First());

        private static object ReadValue(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "dict":
                    var dictionary = new Dictionary<string, object>();
                    foreach (var key in element.Elements("key"))
                    {
                        dictionary[key.Value] = ReadValue((XElement)key.NextNode);
                    }

                    return dictionary;
                case "array":
                    return element.Elements().Select(ReadValue).ToList();
                case "integer":
                    return long.Parse(element.Value, CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(element.Value, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    return DateTime.Parse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                case "data":
                    return Convert.FromBase64String(element.Value);
                default:
                    return element.Value;
            }
        }
    }
}
