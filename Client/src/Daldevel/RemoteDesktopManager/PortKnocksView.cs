/*
 * A view with no members of its own besides constructors, registered with the Objective-C runtime
 * as PortKnocksView so interface files can create it by that name.
 */
using System;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.BusinessObjects;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Tasks;
using Client.ViewControllers.VaultPassword;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.BusinessObjects.DataSources;
using Daldevel.RemoteDesktopManager.Data.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Data.Models.RDMHubModels;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PortKnocksView")]
	public class PortKnocksView : BaseView
	{
		#region Constructors

		/// <summary>
		/// Used when the runtime wraps a native view object that already exists.
		/// </summary>
		public PortKnocksView (IntPtr handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Exported as initWithCoder: so the view can be built when it is unarchived from a nib or
		/// storyboard.
		/// </summary>
		[Export ("initWithCoder:")]
		public PortKnocksView (NSCoder coder)
			: base(coder)
		{
		}

		#endregion
	}
}
