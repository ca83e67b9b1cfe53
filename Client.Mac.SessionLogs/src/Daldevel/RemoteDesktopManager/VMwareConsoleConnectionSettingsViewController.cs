/*
 * Provides the macOS settings editor for VMware console connections. Four properties are exported
 * for key-value coding and read and write the connection's VMware server, user name, password and
 * always-prompt flag. Each write is wrapped in will/did-change notifications, so bound controls
 * refresh. On nib load, the password field is bound to the password property, and the password
 * view is enabled only while always-prompt is off. The browse and checkbox actions change the
 * model through these properties, so bindings see each change.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VMwareConsoleConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(VMwareConsoleConnectionTypeDescriptor))]
    public class VMwareConsoleConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// The key passed to WillChangeValue and DidChangeValue matches the export name. If it did
        /// not, observers bound to "vmWareAlwaysPrompt", such as the password view's enabled
        /// binding, would not be notified.
        /// </summary>
        [Export("vmWareAlwaysPrompt")]
        public bool VMwareAlwaysPrompt
        {
            get { return ConnectionModel.Connection.VMWare.AlwaysAskForPassword; }
            set
            {
                WillChangeValue("vmWareAlwaysPrompt");
                ConnectionModel.Connection.VMWare.AlwaysAskForPassword = value;
                DidChangeValue("vmWareAlwaysPrompt");
            }
        }




        /// <summary>
        /// Set by bindings and also by the browse action. Writing through this setter makes the
        /// bound host field refresh.
        /// </summary>
        [Export("vmWareHost")]
        public string VMwareHost
        {
            get { return ConnectionModel.Connection.VMWare.Server; }
            set
            {
                WillChangeValue("vmWareHost");
                ConnectionModel.Connection.VMWare.Server = value;
                DidChangeValue("vmWareHost");
            }
        }


        /// <summary>
        /// Backs the password text field's binding, and is emptied by the always-prompt action.
        /// </summary>
        [Export("vmWarePassword")]
        public string VMwarePassword
        {
            get { return ConnectionModel.Connection.VMWare.Password; }
            set
            {
                WillChangeValue("vmWarePassword");
                ConnectionModel.Connection.VMWare.Password = value;
                DidChangeValue("vmWarePassword");
            }
        }


        /// <summary>
        /// The user name is read and written directly on the connection's VMware settings, with the
        /// same change notifications as the other properties.
        /// </summary>
        [Export("vmWareUsername")]
        public string VMwareUsername
        {
            get
            {
                return ConnectionModel.Connection.VMWare.UserName;
            }
            set
            {
                WillChangeValue("vmWareUsername");
                ConnectionModel.Connection.VMWare.UserName = value;
                DidChangeValue("vmWareUsername");
            }
        }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        public VMwareConsoleConnectionSettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VMwareConsoleConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the controller from the nib of this name in the main bundle.
        /// </summary>
        public VMwareConsoleConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "VMwareConsoleConnectionSettingsViewController", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Typed access to the root view by cast. The cast throws if the nib's view is of another
        /// class.
        /// </summary>
        public VMwareConsoleConnectionSettingsView View => (VMwareConsoleConnectionSettingsView)base.View;

        #region NSViewController Overrides
        public override void AwakeFromNib()
        {
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // Bound with an empty options dictionary, so there is no continuous-update option
            // here, unlike a binding that commits every keystroke.
            pvPassword.TextField.Bind(new NSString("value"), this, "vmWarePassword", ObjectHelper.NSDictionaryEmpty);
            // The negate-boolean transformer inverts the flag. Always-prompt on disables the
            // password view, and always-prompt off enables it.
            pvPassword.Bind(new NSString("enabled"), this, "vmWareAlwaysPrompt", NSDictionary.FromObjectAndKey((NSObject)AppkitConstants.NSNegateBooleanTransformerName, (NSObject)AppkitConstants.NSValueTransformerNameBindingOption));
        }
        #endregion

        #region Actions
        [Action("butBrowse_Click:")]
        void OnBrowseServer(NSObject sender)
        {
            // Null is passed as the host picker's argument. A null or empty result leaves the host
            // unchanged.
            var server = Kernel.UIService.SelectHost(null);

            if (!string.IsNullOrEmpty(server))
                VMwareHost = server;
        }
        #endregion

        /// <summary>
        /// When always-prompt is on after the click, the stored password is emptied. The assignment
        /// goes through the property, so the bound field clears as well.
        /// </summary>
        [Action("chkAlwaysPrompt_Click:")]
        void OnAlwaysPromptClick(NSObject sender)
        {
            if (VMwareAlwaysPrompt)
                VMwarePassword = string.Empty;
        }

        /// <summary>
        /// Disposes the password outlet and clears it, so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

    }
}
