/*
 * Provides the IMAP tab of the email entry settings. It pairs a view class, registered with the
 * Objective-C runtime, with a controller that loads the tab from a nib and connects its port and
 * password controls to the entry's IMAP fields through Cocoa bindings. LoadView runs the base
 * loader first so the nib outlets exist, then sets up the password view. After that, edits reach
 * ConnectionModel.DataEntry through the bindings, with no save code in this class.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Entities;

using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.AddOn.PasswordManagement;

namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
	#region TabView

	/// <summary>
	/// The registered name is how nib files and Objective-C code find this managed class.
	/// </summary>
	[Register("IMAPTabView")]
	public class IMAPTabView : BaseView
	{
		#region Constructors

		/// <summary>
		/// Used by the runtime when it wraps a native view that already exists.
		/// </summary>
		public IMAPTabView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Used when the view is created from an archived nib.
		/// </summary>
		[Export("initWithCoder:")]
		public IMAPTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		#region OnDispose

		private void OnDispose()
		{

		}

		#endregion

	}

	#endregion

	#region TabViewController

	[Register("IMAPTabViewController")]
	public class IMAPTabViewController : BaseSettingsViewController
	{
		#region Properties

		#region Outlets

		[Outlet]
		private PortSelectorView psPort { get; set; } = null;

		[Outlet]
		private RDMPasswordView pvPassword { get; set; } = null;

		#endregion

		#endregion

		#region Constructors

		public IMAPTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public IMAPTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Gives the base class this tab's nib path and the main bundle to load it from.
		/// </summary>
		public IMAPTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "/Controls/EmailDataEntrySettings/IMAPSettingsTabView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Methods

        #region OnDispose

        private void OnDispose()
        {
            // Each outlet is disposed and then set to null, so a second call finds null and skips
            // it.
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        #endregion

        public new IMAPTabView View
		{
			// Casts the base view; if the nib's root view is not an IMAPTabView, this throws
			// InvalidCastException.
			get { return (IMAPTabView)base.View; }
		}
                         
		public override void LoadView()
		{
			// The outlets are connected while the base loads the nib, so psPort and pvPassword are
			// still null before this call.
			base.LoadView();

			pvPassword.ShowOptionButton = false;

			pvPassword.ShowToggleButton = true;


            // Writes the password text to EmailIMAPPassword as the user types; Cocoa reads the
            // option value 1 as true.
            pvPassword.TextField.Bind(nameof(Password).ToNSString(), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailIMAPPassword), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption)); 
            // The text field's value binding observes this controller's ConnectionModel key path.
            pvPassword.TextField.Bind(NSObjectExtensions.NSValueBindingKey, this, nameof(ConnectionModel), null);
            // The password view's own value binding observes the ConnectionModel key path of the
            // ConnectionModel object.
            pvPassword.Bind(NSObjectExtensions.NSValueBindingKey, ConnectionModel, nameof(ConnectionModel), null);

            // The port selector binds its port to the entry's IMAP port, updating it on each
            // keystroke.
            psPort.Bind(new NSString("port"), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailIMAPPort), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
		}
		#endregion
	}

	#endregion

}
