/*
 * Declares the Cocoa-registered view and controller classes for the email data-entry settings
 * tabs, each controller loading its view by name from the main bundle through the descriptor
 * constructor. The handle and coder constructors let the runtime rebuild instances from native
 * objects and archives. The POP3 controller, after base loading, configures its password outlet
 * and binds it to the data entry's Password with continuous updates, its enabled state to the
 * controller, and its editing mode to the model. It also binds the port selector to
 * UseDefaultPort.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Client;
using Client.Controls;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
    #region General

    /// <summary>
    /// The registered name must match the class name referenced in the interface file for the
    /// runtime to instantiate this type.
    /// </summary>
    [Register("GeneralTabView")]
    public class GeneralTabView : BaseView
    {
        public GeneralTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GeneralTabView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("GeneralTabViewController")]
    public class GeneralTabViewController : BaseSettingsViewController
    {
        public GeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes "GeneralTabView" as the interface name to load from the main bundle.
        /// </summary>
        public GeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "GeneralTabView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a typed cast; a loaded view of any other type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public new GeneralTabView View => (GeneralTabView)base.View;
    }

    #endregion

    #region POP3

    [Register("POP3TabView")]
    public class POP3TabView : BaseView
    {
        public POP3TabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public POP3TabView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("POP3TabViewController")]
    public class POP3TabViewController : BaseSettingsViewController
    {
        public POP3TabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public POP3TabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "POP3TabView" interface, whose outlets psPort and pvPassword are connected
        /// during base loading.
        /// </summary>
        public POP3TabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "POP3TabView", NSBundle.MainBundle)
        {
        }

        public new POP3TabView View => (POP3TabView)base.View;

        public override void LoadView()
        {
            // Must run first so the outlets are connected before the bindings below use them.
            base.LoadView();

            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;
            // The number 1 under the continuous-update option makes each keystroke write to the
            // data entry's Password.
            this.pvPassword.TextField.Bind("CellValue".ToNSString(), this.ConnectionModel.DataEntry, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Enabled follows the controller's own Enabled key, and EditingMode follows the
            // connection model's key.
            this.pvPassword.TextField.Bind("Enabled", this, "Enabled", null);
            this.pvPassword.Bind("EditingMode", this.ConnectionModel, "EditingMode", null);

            // Binds the selector's Port binding to the model's UseDefaultPort key, again with
            // continuous updates.
            this.psPort.Bind(new NSString("Port"), this.ConnectionModel, "UseDefaultPort", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }

        [Outlet]
        private PortSelectionView psPort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears the reference, skipping any that is already
        /// null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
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
    }

    #endregion

    #region IMAP

    [Register("IMAPTabView")]
    public class IMAPTabView : BaseView
    {
        public IMAPTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IMAPTabView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
    #endregion
}
