/*
 * Wraps a connection type descriptor in an NSObject so Objective-C key-value coding can read its
 * large image under the key "largeImage".
 */
using System.Web;

using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
	public class TypeDescriptorView : NSObject
	{
		private IConnectionTypeDescriptor typeDescriptor;

		public TypeDescriptorView(IConnectionTypeDescriptor typeDescriptor)
		{
			TypeDescriptor = typeDescriptor;
		}

		public IConnectionTypeDescriptor TypeDescriptor
		{
			get { return typeDescriptor;  }
			set { typeDescriptor = value; }
		}

		[Export("largeImage")]
		public NSImage LargeImage
		{
			// Each read calls GetLargeImage and converts the result again, because no NSImage is
			// cached.
			get { return TypeDescriptor.GetLargeImage().ToNSImage(); }
		}
	}
}
