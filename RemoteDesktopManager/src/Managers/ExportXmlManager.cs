using System;
using System.Security;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Writes the elements of an entry's XML export: one element a value, the text escaped.
    /// </summary>
    public static class ExportXmlManager
    {
        /// <summary>
        /// Appends the element, on a line of its own when newLine is set.
        /// </summary>
        public static void AddXmlNode(StringBuilder builder, string name, object value, bool newLine)
        {
            builder.Append(GetXmlNode(name, value));
            if (newLine)
            {
                builder.AppendLine();
            }
        }

        /// <summary>
        /// The element for a value: &lt;name&gt;value&lt;/name&gt;, empty for a null value.
        /// </summary>
        public static string GetXmlNode(string name, object value)
        {
            return $"<{name}>{SecurityElement.Escape(Convert.ToString(value) ?? string.Empty)}</{name}>";
        }
    }
}
