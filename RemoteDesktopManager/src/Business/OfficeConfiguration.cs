/*
 * Holds a document entry's Filename and DocumentDataMode and converts them to and from UTF-8 XML
 * text through one serializer shared by all instances.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OfficeConfiguration
    {
	    static XmlSerializer serializer;
		private static XmlSerializer Serializer
		{
			get
			{
				// Built on first use and reused afterward, since constructing an XmlSerializer is
				// costly.
				if (serializer == null)
				{
					serializer = new XmlSerializer(typeof(OfficeConfiguration));
				}
				return serializer;
			}
		}
     	
        public OfficeConfiguration()
        {
            this.Filename = string.Empty;
        }

		[DefaultValue(DocumentDataMode.Link)]
        public DocumentDataMode DocumentDataMode { get; set; }
        
        [DefaultValue("")]
        public string Filename { get; set; }

		public static OfficeConfiguration FromXml(string parameters)
		{
			// Null or empty text yields a fresh default instance instead of a parse error.
			if (string.IsNullOrEmpty(parameters))
			{
				return new OfficeConfiguration();
			}

			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(parameters)))
			{
				return (OfficeConfiguration)Serializer.Deserialize(ms);
			}
		}

		public string ToXml()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.Serialize(ms, this);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
    }
}
