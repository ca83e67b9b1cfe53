using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of the old serial-number add-on entry (an RTF data entry), read once to move them
    /// into a serial key entry.
    /// </summary>
    public class SerialDataEntryConfiguration
    {
        private static XmlSerializer serializer;

        public string RegistrationName { get; set; }

        public string Serial { get; set; }

        public string Software { get; set; }

        public string Version { get; set; }

        private static XmlSerializer Serializer => serializer ??= new XmlSerializer(typeof(SerialDataEntryConfiguration));

        /// <summary>
        /// Empty data gives an empty configuration.
        /// </summary>
        public static SerialDataEntryConfiguration FromXml(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                return new SerialDataEntryConfiguration();
            }

            using var stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(parameters));
            return (SerialDataEntryConfiguration)Serializer.Deserialize(stream);
        }
    }
}
