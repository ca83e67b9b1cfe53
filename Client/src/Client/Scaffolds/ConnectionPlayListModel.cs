using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps a ConnectionPlayList for Cocoa bindings: each exported key reads and writes the wrapped
	/// playlist, so edits land on the instance passed in.
	/// </summary>
	public class ConnectionPlayListModel : NSObject
	{
		public ConnectionPlayListModel(ConnectionPlayList connectionPlayList)
		{
			ConnectionPlayList = connectionPlayList;
		}

		public ConnectionPlayList ConnectionPlayList { get; }

		[Export("name")]
		public string Name
		{
			get => ConnectionPlayList.Name;
			set
			{
				WillChangeValue("name");
				ConnectionPlayList.Name = value;
				DidChangeValue("name");
			}
		}

		[Export("waitTime")]
		public int WaitTime
		{
			get => ConnectionPlayList.WaitTime;
			set
			{
				WillChangeValue("waitTime");
				ConnectionPlayList.WaitTime = value;
				DidChangeValue("waitTime");
			}
		}

		/// <summary>
		/// The image stored in the playlist; setting null removes it.
		/// </summary>
		[Export("image")]
		public NSImage Image
		{
			get => ConnectionPlayList.HasImage ? new NSImage(NSData.FromArray(ConnectionPlayList.Image)) : null;
			set
			{
				WillChangeValue("image");
				if (value?.AsTiff() is NSData data)
				{
					ConnectionPlayList.Image = data.ToArray();
				}
				else
				{
					ConnectionPlayList.DeleteImage();
				}

				DidChangeValue("image");
			}
		}

		/// <summary>
		/// The name of a custom image the playlist refers to instead of storing one.
		/// </summary>
		[Export("imageUri")]
		public string ImageUri
		{
			get => ConnectionPlayList.ImageName;
			set
			{
				WillChangeValue("imageUri");
				ConnectionPlayList.ImageName = value;
				DidChangeValue("imageUri");
			}
		}
	}
}
