namespace AppKit
{
	/// <summary>
	/// An AppKit image as the core passes images on: its encoded bytes when it has them, else its
	/// name and width. ToNSImage turns either back into an AppKit image.
	/// </summary>
	public static class NSImageDrawingExtensions
	{
		public static Daldevel.Drawing.Image ToDrawingImage(this NSImage image)
		{
			if (image == null)
			{
				return null;
			}

			var data = image.AsTiff()?.ToArray();
			return data != null && data.Length > 0 ? new Daldevel.Drawing.Image(data) : new Daldevel.Drawing.Image(image.Name, (int)image.Size.Width);
		}
	}
}
