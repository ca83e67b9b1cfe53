/*
 * Defines the Cocoa view and controller for a connection's gateway settings, with the controller
 * loading the "GatewayConnectionSettingsView" nib through its base settings controller. The
 * credentials button opens a sheet only after a gateway host name is set. SetToDefault resets the
 * gateway fields to a new connection's values.
 */
using System;
using Client;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using System.Windows.Forms;






namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Gateway connection settings view.
	/// </summary>
	[Register("GatewayConnectionSettingsView")]
	public class GatewayConnectionSettingsView : BaseView
	{
		#region Constructors
		public GatewayConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Used when the view is unarchived from the nib.
		/// </summary>
		[Export("initWithCoder:")]
		public GatewayConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("GatewayConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(GatewayConnectionTypeDescriptor))]
	/// <summary>
	/// Gateway connection settings view controller.
	/// </summary>
	public class GatewayConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Constructors
		public GatewayConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GatewayConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the named nib from the main bundle; the engine overload below also hands the base
		/// its connection engine.
		/// </summary>
		public GatewayConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "GatewayConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		public GatewayConnectionSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, "GatewayConnectionSettingsView", NSBundle.MainBundle)
		{
		}
		#endregion

		#region Properties
		public GatewayConnectionSettingsView View
		{
			get
			{
				// The cast only works if the nib's root view is a GatewayConnectionSettingsView;
				// any other view type throws InvalidCastException.
				return (GatewayConnectionSettingsView)base.View;
			}
		}

		#endregion
		#region Actions
		[Action("butGatewayCredentialsClick:")]
		void ButGatewayCredentialsClick(NSObject sender)
		{
			// A gateway host must be set before gateway credentials can be entered.
			if (string.IsNullOrEmpty(this.ConnectionModel.RDPConnection.GatewayHostname))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.GatewayServerRequired);
				// Returning here means no sheet is created while the host is empty.
				return;
			}

			// The credentials dialog edits the same ConnectionModel that this settings screen
			// uses.
			var result = DialogHelper.RunSheetForController(new RemoteDesktopConnectionGatewayCredentialsViewController(ConnectionModel));
		}
		#endregion
		#region Methods
		/// <summary>
		/// The gateway's host and credentials go back to a new entry's.
		/// </summary>
		public void SetToDefault()
		{
			// A freshly constructed Connection supplies the default values, so no defaults are
			// hard-coded here.
			var defaults = new Connection().RDP;
			var rdp = this.ConnectionModel.Connection.RDP;
			// Only the four gateway fields are copied; every other RDP setting on the edited
			// connection stays as it was.
			rdp.GatewayHostname = defaults.GatewayHostname;
			rdp.GatewayUserName = defaults.GatewayUserName;
			rdp.GatewayDomain = defaults.GatewayDomain;
			rdp.GatewayPassword = defaults.GatewayPassword;
		}

		void ReleaseDesignerOutlets()
		{
		}



		#endregion
	}
}
