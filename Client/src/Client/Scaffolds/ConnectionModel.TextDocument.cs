using System.Text;
using Foundation;

namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		/// <summary>
		/// The text of an RTF document entry: its embedded data read as RTF (empty when it has none);
		/// setting it stores the text's RTF as the embedded data.
		/// </summary>
		[Export("textAttributedString")]
		public NSAttributedString TextAttributedString
		{
			get
			{
				var data = _connection?.Document?.EmbeddedData;
				return (data == null ? null : Encoding.UTF8.GetString(data)).ToNSAttributedString();
			}
			set
			{
				WillChangeValue("textAttributedString");
				_connection.Document.EmbeddedData = value?.GetRtf(new NSRange(0, value.Length), (NSDictionary)null)?.ToArray();
				DidChangeValue("textAttributedString");
			}
		}
	}
}
