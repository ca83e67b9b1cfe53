using AppKit;
using Foundation;

namespace Client.Scaffolds
{
	public partial class ConnectionModel
	{
		/// <summary>
		/// The image stored in the entry (its encoded bytes); setting null removes it. The entry's
		/// cached image hash is dropped on each change, so it is worked out again from the new image.
		/// </summary>
		[Export("Image")]
		public NSImage Image
		{
			get
			{
				var data = _connection?.Image;
				return data == null || data.Length == 0 ? null : new NSImage(NSData.FromArray(data));
			}
			set
			{
				WillChangeValue("Image");
				_connection.Image = value?.AsTiff()?.ToArray();
				_connection.ImageMD5 = null;
				DidChangeValue("Image");
				OnPropertyChanged("Image");
			}
		}
	}
}
