using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
	[Register ("GeneralTabView")]
	public class GeneralTabView : Client.BaseView
	{
		public GeneralTabView (IntPtr handle) : base (handle) {}
		
		[Export ("initWithCoder:")]
		public GeneralTabView (NSCoder coder) : base (coder) {}
	}
	
	[Register ("GeneralTabViewController")]
	public class GeneralTabViewController : BaseSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public GeneralTabViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GeneralTabViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public GeneralTabViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "GeneralTabViewController", NSBundle.MainBundle)
		{
		}
		
		#endregion

		//strongly typed view accessor
		public new GeneralTabView View {
			get {
				return (GeneralTabView)base.View;
			}
		}
	}
}
