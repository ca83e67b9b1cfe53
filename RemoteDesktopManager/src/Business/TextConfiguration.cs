using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class TextConfiguration
	{
		private static XmlSerializer serializer;

		public TextConfiguration()
		{
			this.EditOnOpen = true;
			this.PreviewText = true;
		}

		[DefaultValue(true)]
		public bool EditOnOpen { get; set; }
		[DefaultValue(true)]
		public bool PreviewText { get; set; }
		public string Rtf { get; set; }
		public string Title { get; set; }

		/// <summary>
		/// The first migration phase of a text entry: its settings stay in the add-on block; the entry is
		/// migrated when that block holds settings that read as a text configuration.
		/// </summary>
		public static bool ToAddConnection(AddOnConnection addOn)
		{
			try { return addOn != null && addOn.HasData() && FromXml(addOn.Properties) != null; }
			catch (System.InvalidOperationException) { return false; }
		}

    #region I/O
		private static XmlSerializer Serializer {
			get {
				if (serializer == null) { serializer = new XmlSerializer(typeof(TextConfiguration)); }
				return serializer;
			}
		}

		public static TextConfiguration FromXml(string parameters)
		{
			if (string.IsNullOrEmpty(parameters) == true) { return new TextConfiguration(); }
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(parameters))) {
				return (TextConfiguration)Serializer.Deserialize(stream);
			}
		}

		public string ToXml()
		{
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
				Serializer.Serialize(stream, this);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
    #endregion
	}
}
