/*
 * Controller for the connection override tab view, built on BaseOverrideController. It adds only
 * construction paths and a View property that casts the base view to its concrete type.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionOverrideMoreTabViewController")]
	public class ConnectionOverrideMoreTabViewController : BaseOverrideController {

		public ConnectionOverrideMoreTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionOverrideMoreTabViewController(NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The nib name depends on the running application: an application model Name of X selects
		/// "ConnectionOverrideMoreTabView_X".
		/// </summary>
		public ConnectionOverrideMoreTabViewController() : base ("ConnectionOverrideMoreTabView_" + Client.ApplicationModel.Current.Name)
		{
		}

		public ConnectionOverrideMoreTabView View { get { return (ConnectionOverrideMoreTabView) base.View; } }

		#region Event Handlers

		#endregion
	}
}
