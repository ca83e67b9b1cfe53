/*
 * Provides the POP3 tab of the email entry settings, in the same form as the IMAP and SMTP tabs.
 * The view class only supplies the constructors the runtime and nib loader need. The controller
 * loads the POP3 nib, then in LoadView configures the password view and binds the password text
 * and the port selector to the POP3 fields of ConnectionModel.DataEntry. Because the bindings
 * update continuously, the entry always holds what is on screen; nothing here copies values back
 * on close.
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
    /// Registered under this name so the nib's custom class setting resolves to this type.
    /// </summary>
    [Register("POP3TabView")]
    public class POP3TabView : BaseView
    {
        #region Constructors

        /// <summary>
        /// Runtime constructor for wrapping an existing native POP3 view.
        /// </summary>
        public POP3TabView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when the view is unarchived from the nib.
        /// </summary>
        [Export("initWithCoder:")]
        public POP3TabView(NSCoder coder) : base(coder)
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

    /// <summary>
    /// Registered so the nib's File's Owner can be this controller.
    /// </summary>
    [Register("POP3TabViewController")]
	public class POP3TabViewController : BaseSettingsViewController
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

        public POP3TabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public POP3TabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The base receives the POP3 nib path and the main bundle, so this constructor sets which
		/// nib LoadView loads.
		/// </summary>
		public POP3TabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "/Controls/EmailDataEntrySettings/POP3SettingsTabView", NSBundle.MainBundle)
		{
		}

        #endregion

        #region Methods

        #region OnDispose

        private void OnDispose()
        {
            // The password view is released before the port selector. Nulling each outlet keeps a
            // repeat call from disposing it twice.
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }

        #endregion

        public new POP3TabView View
        {
            // Hides the base View with a typed version; the cast throws if the loaded root view is
            // another class.
            get { return (POP3TabView)base.View; }
        }
                         
		public override void LoadView()
		{
			// Must run before the outlet code below, because loading the nib is what connects
			// pvPassword and psPort.
			base.LoadView();

			// The button settings are applied before the bindings are made.
			pvPassword.ShowOptionButton = false;

			pvPassword.ShowToggleButton = true;


            // Keeps EmailPOP3Password in step with each edit in the password text field; the
            // option value 1 means true.
            pvPassword.TextField.Bind(nameof(Password).ToNSString(), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailPOP3Password), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Also binds the text field's value to this controller's ConnectionModel key path.
            pvPassword.TextField.Bind(NSObjectExtensions.NSValueBindingKey, this, nameof(ConnectionModel), null);
            // Points the password view's value binding at the ConnectionModel key path of the
            // ConnectionModel object.
            pvPassword.Bind(NSObjectExtensions.NSValueBindingKey, ConnectionModel, nameof(ConnectionModel), null);

            // Binds the port selector to the entry's POP3 port, updating the model's
            // Port continuously.
            psPort.Bind(new NSString("port"), ConnectionModel.DataEntry, nameof(DataEntryConnection.EmailPOP3Port), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
		}

		#endregion
	}

	#endregion

}
