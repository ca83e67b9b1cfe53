using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// RTF text (a description, a secure note, an RTF document) read by AppKit into an attributed string.
	/// </summary>
	public static class RtfStringExtensions
	{
		public static NSAttributedString ToNSAttributedString(this string rtf)
		{
			if (string.IsNullOrEmpty(rtf))
			{
				return new NSAttributedString(string.Empty);
			}

			NSError error = null;
			return new NSAttributedString(NSData.FromString(rtf), new NSAttributedStringDocumentAttributes { DocumentType = NSDocumentType.RTF }, out _, ref error);
		}
	}
}
