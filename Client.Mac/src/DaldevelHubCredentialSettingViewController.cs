/*
 * Defines the settings view controller for the hub credential resolver connection type, named by
 * the attribute below, and builds its form in code. LoadView creates the grid and then starts
 * loading the host list. The form has a use-my-account checkbox and a username field that is
 * disabled while that checkbox is on. Below them are a host pop-up with a refresh button, and
 * read-only vault and entry fields filled only through their picker buttons. An always-prompt
 * checkbox at the end disables the entry picker. Every control binds to a key path under
 * ConnectionModel.Credentials, except the host pop-up, which goes through the exported
 * selectedHost property.
 */
using System;
using AppKit;
using Client;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.Hub.Interoperability.Exceptions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(DaldevelHubCredentialResolverConnectionTypeDescriptor))]
    public partial class DaldevelHubCredentialSettingViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Handle constructor used when the runtime wraps an existing native instance.
        /// </summary>
        public DaldevelHubCredentialSettingViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Constructor used when the controller is decoded from an archive.
        /// </summary>
        [Export("initWithCoder:")]
        public DaldevelHubCredentialSettingViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the view name and the main bundle to the base along with the connection type
        /// descriptor.
        /// </summary>
        public DaldevelHubCredentialSettingViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DaldevelHubCredentialSettingView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The view is built in code. PopulateHubHosts must run after InitializeUi because it fills
        /// _pbHost.
        /// </summary>
        public override void LoadView()
        {
            View = new BaseView();
            InitializeUi();
            PopulateHubHosts();
        }

        #region UI

        /// <summary>
        /// Kept as fields because the event handlers and Release use them after the form is built.
        /// </summary>
        private UIButtonCell _btnShowHost;
        private UIButtonCell _btnOpenVault;
        private UIPopUpButtonCell _pbHost;
        private UIButtonCell _btnOpenEntry;

        private void InitializeUi()
        {
            UIGrid.UIGrid grid = new UIGrid.UIGrid("device");

            UIBox generalSection = grid.CreateBox();

            UICheckBoxCell cbAlwaysAskForCredentials = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            // Key paths are built with nameof, so renaming a property changes the binding path
            // along with it.
            cbAlwaysAskForCredentials.NativeButton.Bind("value", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings));

            // The 200-wide spacer lines the checkbox up with the fields that follow 200-wide
            // labels.
            UIRow rowUseMyAccount = generalSection.CreateCheckboxRow(new UISpaceCell(200), cbAlwaysAskForCredentials);

            UILabelCell lblUsername = new UILabelCell(UIResources.lblUserName, 200f, true);

            UITextFieldCell txtUserName = new UITextFieldCell(250f);
            txtUserName.NativeTextField.Bind("value", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubUsername), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            // The negating transformer enables the username field only while account settings are
            // not used.
            txtUserName.NativeTextField.Bind("enabled", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIRow rowUsername = generalSection.CreateStandardRow(lblUsername, txtUserName);

            UILabelCell lblHost = new UILabelCell(UIResources.lblHost, 200f, true);
            _pbHost = new UIPopUpButtonCell(250f);
            // Binds the pop-up's selected value to the hub server; the selected item is written back through
            // selectedHost.
            _pbHost.NativeButton.Bind("selectedValue", this, "selectedHost");
            _pbHost.RightPadding = 1f;

            _btnShowHost = new UIButtonCell(NSImage.ImageNamed(NSImageName.RefreshTemplate), false);
            // The refresh button reloads the host list from the account's hub URLs.
            _btnShowHost.NativeButton.Activated += BtnShowHostActivated;

            UIRow rowHost = generalSection.CreateStandardRow(lblHost, _pbHost, _btnShowHost);

            UIRow rowHostDescription = generalSection.CreateStandardRow(new UISpaceCell());

            UILabelCell lblOpenVault = new UILabelCell(UIResources.lblVault, 200f, true);
            UITextFieldCell txtVault = new UITextFieldCell(250f);
            txtVault.NativeTextField.Bind("value", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubVaultName));
            txtVault.RightPadding = 1f;
            // The vault field is read-only; its value changes only through the vault picker or a
            // host change.
            txtVault.NativeTextField.Enabled = false;
            _btnOpenVault = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            _btnOpenVault.Activated += BtnOpenVaultActivated;

            UIRow rowOpenVault = generalSection.CreateStandardRow(lblOpenVault, txtVault, _btnOpenVault);

            UILabelCell lblOpenEntry = new UILabelCell(UIResources.lblEntry, 200f, true);
            UITextFieldCell txtEntry = new UITextFieldCell(250f);
            txtEntry.NativeTextField.Bind("value", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubEntryName));
            txtEntry.RightPadding = 1f;
            // The entry field is read-only; its value changes only through the entry picker, a
            // vault change or the OK check.
            txtEntry.NativeTextField.Enabled = false;
            _btnOpenEntry = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            // The entry picker is disabled while the always-prompt option is on, which matches the
            // OK check that then clears the entry.
            _btnOpenEntry.NativeButton.Bind("enabled", this, nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList), new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            _btnOpenEntry.Activated += BtnOpenEntryActivated;

            UIRow rowOpenEntry = generalSection.CreateStandardRow(lblOpenEntry, txtEntry, _btnOpenEntry);

            UICheckBoxCell cbAlwaysAskDevolutionCloudCredentials = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
            cbAlwaysAskDevolutionCloudCredentials.NativeButton.Bind("value", this,
                nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList));

            UIRow rowAlwaysAskDevolutionCloudCredentials = generalSection.CreateCheckboxRow(new UISpaceCell(200), cbAlwaysAskDevolutionCloudCredentials);

            // The grid is attached under View only after all rows have been created in the box.
            NSScrollView scroll = grid.EmbedUnder(View);
        }

        #endregion
    }
}
