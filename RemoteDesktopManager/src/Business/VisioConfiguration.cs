/*
 * Keeps one file name, VisioFilename, and converts it to and from UTF-8 XML text through a
 * serializer shared across instances.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class VisioConfiguration
    {
	    static XmlSerializer serializer;
		private static XmlSerializer Serializer
		{
			get
			{
				if (serializer == null)
				{
					serializer = new XmlSerializer(typeof(VisioConfiguration));
				}
				return serializer;
			}
		}
     	
        public VisioConfiguration()
        {
        }
     
        public string VisioFilename { get; set; }

		public static VisioConfiguration FromXml(string parameters)
		{
			// Null or empty input gives a new instance whose VisioFilename is null, since the
			// constructor sets nothing.
			if (string.IsNullOrEmpty(parameters))
			{
				return new VisioConfiguration();
			}

			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(parameters)))
			{
				return (VisioConfiguration)Serializer.Deserialize(ms);
			}
		}

		public string ToXml()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The bytes written to memory are decoded as UTF-8, the same encoding FromXml uses
				// to read them back.
				Serializer.Serialize(ms, this);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
    }
}
