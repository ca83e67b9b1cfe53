using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	public static class ObjectHelper
	{
		/// <summary>
		/// These fields are not readonly, so any assignment replaces the shared value for every
		/// user.
		/// </summary>
		public static CGRect NSZeroRect = new CGRect(0, 0, 0, 0);

		public static CGSize NSZeroSize = new CGSize(0, 0);

		/// <summary>
		/// Both sizes and all four margins are flexible, letting the view resize with its
		/// superview.
		/// </summary>
		public static NSViewResizingMask NSViewResizingMaskFill = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.HeightSizable;

		public static NSDictionary NSDictionaryEmpty = new NSDictionary();

		/// <summary>
		/// The blank page's address, which a web view shows when it has nothing to show.
		/// </summary>
		public const string AboutBlank = "about:blank";

		/// <summary>
		/// Objective-C's nil: clears a controller's content.
		/// </summary>
		public static readonly NSObject NSNil = null;

		/// <summary>
		/// Key names the views observe and bind: the dashboard's and its header's and details views' connection
		/// model, and the connection source's current one.
		/// </summary>
		public const string Frame = "connectionModel";

		public const string IsConnected = "currentConnectionModel";
	}
}
