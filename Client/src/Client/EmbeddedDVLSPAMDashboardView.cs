/*
 * Declares a view type that the Objective-C runtime can find by its registered name, with nothing
 * added beyond BaseView.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreAnimation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;

namespace Client
{
	[Register("EmbeddedDVLSPAMDashboardView")]
	public class EmbeddedDVLSPAMDashboardView : BaseView
	{

		public EmbeddedDVLSPAMDashboardView(NativeHandle handle) : base(handle)
		{
		}
		
		/// <summary>
		/// The runtime calls this when it loads the view from an archived interface file.
		/// </summary>
		[Export("initWithCoder:")]
		public EmbeddedDVLSPAMDashboardView(NSCoder coder) : base(coder)
		{
		}
	}
}
