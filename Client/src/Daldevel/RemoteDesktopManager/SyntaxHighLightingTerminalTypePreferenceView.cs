/*
 * A native AppKit view type for the syntax highlighting terminal type preferences. It is
 * registered with the Objective-C runtime and adds nothing to BaseView beyond the two construction
 * paths that Xamarin.Mac needs.
 */
using System;
using System.Windows;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SyntaxHighLightingTerminalTypePreferenceView")]
	public class SyntaxHighLightingTerminalTypePreferenceView : BaseView
	{
		#region Constructors
		/// <summary>
		/// Used when the runtime wraps a native instance that already exists.
		/// </summary>
		public SyntaxHighLightingTerminalTypePreferenceView(IntPtr handle) : base(handle)
		{
			
		}
		
		/// <summary>
		/// Called when the view is loaded from a nib or archive.
		/// </summary>
		[Export("initWithCoder:")]
		public SyntaxHighLightingTerminalTypePreferenceView(NSCoder coder) : base(coder)
		{
			
		}
		#endregion
	}
}
