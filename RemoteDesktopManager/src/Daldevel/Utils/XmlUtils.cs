using System.Linq;
using System.Xml.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.Utils
{
    /// <summary>
    /// XML helpers over SerializationManager's serializers.
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// The object the XML holds; null or unreadable XML gives a new instance when createAnInstanceIfNotExists is set,
        /// else the default.
        /// </summary>
        public static T FromXml<T>(this string xml, bool createAnInstanceIfNotExists) where T : new() =>
            SerializationManager.LoadObjectFromString<T>(xml, createAnInstanceIfNotExists);

        /// <summary>
        /// The same for a type known at run time, in the given XML namespace (null for none).
        /// </summary>
        public static object FromXml(this string xml, System.Type type, bool createAnInstanceIfNotExists, string nameSpace) =>
            SerializationManager.LoadObjectFromString(xml, type, createAnInstanceIfNotExists, nameSpace);

        /// <summary>
        /// The object as XML, without namespaces; null gives null.
        /// </summary>
        public static string ToXml(this object value) => SerializationManager.SaveObjectToString(value);

        /// <summary>
        /// The XML without the elements of those names (and what they hold); XML that can't be parsed gives null.
        /// </summary>
        public static string RemoveNodes(string xml, params string[] nodeNames)
        {
            try
            {
                var document = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
                document.Descendants().Where(e => nodeNames.Contains(e.Name.LocalName)).ToList().ForEach(e => e.Remove());
                return document.Declaration == null ? document.ToString(SaveOptions.DisableFormatting) : document.Declaration + document.ToString(SaveOptions.DisableFormatting);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
