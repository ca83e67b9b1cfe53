using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class PDFConfiguration
	{
		/// <summary>
		/// Defines pdf viewers
		/// </summary>
		public enum PDFViewerKind
		{
			/// <summary>
			/// Default
			/// </summary>
			Default,
			/// <summary>
			/// Adobe Acrobat Reader
			/// </summary>
			AcrobatReader,
			/// <summary>
			/// PDF X Viewer
			/// </summary>
			PDFXViewer,
			/// <summary>
			/// PDF X Viewer Pro
			/// </summary>
			PDFXViewerPro,
			/// <summary>
			/// Embedded Firefox
			/// </summary>
			EmbeddedFireFox,
			/// <summary>
			/// Backstage pdf viewer
			/// </summary>
			Native,
		}
		
		static XmlSerializer serializer;
		private static XmlSerializer Serializer
		{
			get
			{
				if (serializer == null)
				{
					serializer = new XmlSerializer(typeof(PDFConfiguration));
				}
				return serializer;
			}
		}

		public PDFConfiguration()
		{
		}

		public PDFViewerKind PDFViewer { get; set; }
		
		public string PdfFilename { get; set; }
		
		[DefaultValue(false)]
		public bool UseDefaultCredentials { get; set; }

		public static PDFConfiguration FromXml(string parameters)
		{
			if (string.IsNullOrEmpty(parameters))
			{
				return new PDFConfiguration();
			}

			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(parameters)))
			{
				return (PDFConfiguration)Serializer.Deserialize(ms);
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
