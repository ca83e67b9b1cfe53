/*
 * Builds the settings tab for an RDMS connection data source entirely in code, binding each
 * control to a ConnectionDataSource property through key paths on this controller. LoadView fills
 * in a default server, then records the server, user, offline mode and caching mode as they were
 * when the tab opened, before laying out the grid. OnBeforeOKClick compares that record with the
 * edited values to decide whether the offline cache must be cleared, so LoadView has to run before
 * OK is handled. A test button tries a login on a clone of the data source, and Release detaches
 * the two button handlers that LoadView attached.
 */
#pragma warning disable 108

using System;
using System.Linq;

using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Credentials;
using Daldevel.RemoteDesktopManager.Utils.MacExtensions;
using Foundation;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class RDMSConnectionTabViewController : BgalvoTecSourceViewController
    {
        #region Fields

        /// <summary>
        /// Kept as a field so that Release can detach the handler that LoadView attaches.
        /// </summary>
        private UIGrid.UIButtonCell mButtonLink;
        private UIGrid.UIButtonCell mTestButtonCell;
        /// <summary>
        /// Values recorded once in LoadView and read only by IsOfflineDataSourceLocatorModified; if
        /// DataSource is not an RDMSConnectionDataSource they keep their default values.
        /// </summary>
        private string mOriginalServer;
        private string mOriginalUser;
        private OfflineMode mOriginalOfflineMode;
        private SessionCachingType mOriginalCachingMode;

        #endregion
        
        public RDMSConnectionTabViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMSConnectionTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RDMSConnectionTabViewController(RDMSConnectionDataSource dataSource)
            : base(string.Empty, NSBundle.MainBundle, dataSource)
        {

        }

        /// <summary>
        /// Exported so that the binding key paths of the form "ConnectionDataSource.X" used in
        /// LoadView resolve through this typed property; the as cast yields null if the base model
        /// is of another type.
        /// </summary>
        [Export("ConnectionDataSource")]
        public new Client.Scaffolds.RDMSConnectionDataSourceModel ConnectionDataSource
        {
            get => base.ConnectionDataSource as Client.Scaffolds.RDMSConnectionDataSourceModel;
            set => base.ConnectionDataSource = value;
        }

        #region View

        public override void LoadView()
        {
            // Runs before the values are recorded, so a blank or whitespace-only server counts as
            // DefaultServerName from the start and leaving it unchanged does not count as a server
            // change on OK.
            if (string.IsNullOrWhiteSpace(this.ConnectionDataSource.Server))
            {
                this.ConnectionDataSource.Server = RDMSConnectionDataSource.DefaultServerName;
            }

            if (this.DataSource is RDMSConnectionDataSource dataSource)
            {
                this.mOriginalServer = dataSource.Server;
                this.mOriginalUser = dataSource.UserName;
                this.mOriginalOfflineMode = dataSource.OfflineMode;
                this.mOriginalCachingMode = dataSource.SessionCachingType;
            }

            UIGrid.UIGrid grid = new UIGrid.UIGrid(Resources.UIHostInformationInformation);
            
            UIGrid.UIBox mainBox = grid.CreateBox(null);

            UIGrid.UITextFieldCell nameTextFieldCell = new UIGrid.UITextFieldCell(230F);
            // ContinuouslyUpdatesValue pushes every keystroke into the model instead of waiting
            // for editing to end, so OK and Test see the text exactly as typed.
            nameTextFieldCell.NativeTextField.Bind("value", this, "ConnectionDataSource.Name", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            // The negate transformer makes the field editable only while HasInterface is false;
            // most controls below repeat this pattern.
            nameTextFieldCell.NativeTextField.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIGrid.UIRow nameRow = mainBox.CreateStandardRow(
                                                            new UIGrid.UILabelCell(UIResources.lblName, 140F, true),
                                                            nameTextFieldCell);

            UIGrid.UIComboBoxCell remoteHostComboBoxCell = new UIGrid.UIComboBoxCell()
            {
                RightPadding = 1F
            };
            remoteHostComboBoxCell.NativeComboBox.Bind("value", this, "ConnectionDataSource.Server", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            remoteHostComboBoxCell.NativeComboBox.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            this.mButtonLink = new UIButtonCell(Resources.URLTemplate, false);
            this.mButtonLink.NativeButton.ToolTip = UIResources.butNavigateUrl;
            this.mButtonLink.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // Clicking opens the current Server string in a web browser as it is.
            this.mButtonLink.NativeButton.Activated += OnButtonLinkActivated;
            
            UIGrid.UIRow remoteHostRow = mainBox.CreateStandardRow(
                                                                  new UIGrid.UILabelCell(UIResources.lblHost, 140F, true),
                                                                  remoteHostComboBoxCell,
                                                                  this.mButtonLink);

            UIGrid.UICheckBoxCell checkboxAzureAAD = new UIGrid.UICheckBoxCell(UIResources.lblUseAzureADAuthentication);
            checkboxAzureAAD.NativeButton.Bind("value", this, "ConnectionDataSource.UseAzureADAuthentication", null);
            checkboxAzureAAD.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIGrid.UIRow rowAzureAAD = mainBox.CreateCheckboxRow(
                                                                new UIGrid.UISpaceCell(140),
                                                                checkboxAzureAAD);

            var checkboxPromptPassword = new UIGrid.UICheckBoxCell(UIResources.lblPromptForCredentials);
            checkboxPromptPassword.NativeButton.Bind("value", this, "ConnectionDataSource.PromptForPassword", null);
            checkboxPromptPassword.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // The prompt checkbox is disabled whenever Azure AD authentication is on.
            checkboxPromptPassword.NativeButton.Bind("enabled", this, "ConnectionDataSource.UseAzureADAuthentication", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });


            UIGrid.UIRow promptPasswordRow = mainBox.CreateCheckboxRow(
                                                                      new UIGrid.UISpaceCell(140),
                                                                      checkboxPromptPassword);

            UIGrid.UIComboBoxCell usernameComboBoxCell = new UIGrid.UIComboBoxCell(230F);
            usernameComboBoxCell.NativeComboBox.Bind("value", this, "ConnectionDataSource.UserName", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            usernameComboBoxCell.NativeComboBox.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // The user name is disabled while PromptForPassword is set.
            usernameComboBoxCell.NativeComboBox.Bind("enabled", this, "ConnectionDataSource.PromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // Adds the current-user entry as a suggestion in the combo box list; any other name
            // can still be typed.
            usernameComboBoxCell.NativeComboBox.Add(new NSString(Resources.UseCurrentUserName));

            UIGrid.UIRow usernameRow;
            // Only when IsDevelopmentComputer is true does the user row get a third cell, a pop-up
            // button bound to the credentials id and credentials, which is also disabled under
            // Azure AD.
            if (IsDevelopmentComputer)
            {
                UIGrid.UIPopUpButtonCell button = new UIGrid.UIPopUpButtonCell(200F);
                button.NativeButton.BindHasAccountCredentials(this, "ConnectionDataSource.DataSourceCredentialsId");
                button.NativeButton.BindGetCredential(this, "ConnectionDataSource.Credentials");
                button.NativeButton.BindSetCredential(this, "ConnectionDataSource.Credentials");
                button.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
                button.NativeButton.Bind("enabled", this, "ConnectionDataSource.UseAzureADAuthentication", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });


                usernameRow = mainBox.CreateStandardRow(
                                                       new UIGrid.UILabelCell(UIResources.lblUserName, 140F, true),
                                                       usernameComboBoxCell,
                                                       button);
            }
            else
            {
                usernameRow = mainBox.CreateStandardRow(
                                                       new UIGrid.UILabelCell(UIResources.lblUserName, 140F, true),
                                                       usernameComboBoxCell);
            }

            UIGrid.UIPasswordViewCell passwordViewCell = new UIGrid.UIPasswordViewCell(230F);
            passwordViewCell.NativePasswordView.ShowOptionButton = false;
            passwordViewCell.NativePasswordView.ShowToggleButton = false;


            // The value binding goes on the inner text field, while the editable and enabled
            // bindings go on the password view itself.
            passwordViewCell.NativePasswordView.TextField.Bind("value", this, "ConnectionDataSource.Password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            passwordViewCell.NativePasswordView.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // Three enabled bindings on one view: the password can be edited only while
            // HasSetLocalCredentialsToUse, UseAzureADAuthentication and PromptForPassword are all
            // false.
            passwordViewCell.NativePasswordView.Bind("enabled", this, "ConnectionDataSource.HasSetLocalCredentialsToUse", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            passwordViewCell.NativePasswordView.Bind("enabled2", this, "ConnectionDataSource.UseAzureADAuthentication", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            passwordViewCell.NativePasswordView.Bind("enabled3", this, "ConnectionDataSource.PromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIGrid.UIRow passwordRow = mainBox.CreateStandardRow(
                                                                new UIGrid.UILabelCell(UIResources.lblPassword, 140F, true),
                                                                passwordViewCell);

            UIGrid.UICheckBoxCell checkboxAlwaysAsk = new UIGrid.UICheckBoxCell(UIResources.lblAlwaysAskForPassword);
            // Bound to HasSetLocalCredentialsToUse, so ticking this box also disables the password
            // field above.
            checkboxAlwaysAsk.NativeButton.Bind("value", this, "ConnectionDataSource.HasSetLocalCredentialsToUse", null);
            checkboxAlwaysAsk.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            checkboxAlwaysAsk.NativeButton.Bind("enabled", this, "ConnectionDataSource.UseAzureADAuthentication", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // AppKit combines numbered enabled bindings with AND, so this checkbox is enabled only
            // while both Azure AD and PromptForPassword are off.
            checkboxAlwaysAsk.NativeButton.Bind("enabled2", this, "ConnectionDataSource.PromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIGrid.UIRow askPasswordRow = mainBox.CreateCheckboxRow(
                                                                   new UIGrid.UISpaceCell(140),
                                                                   checkboxAlwaysAsk);

            this.mTestButtonCell = new UIGrid.UIButtonCell(UIResources.butTestConnection, false);
            // Unlike the other controls, this editable binding uses no transformer and follows
            // HasInterface directly.
            this.mTestButtonCell.NativeButton.Bind("editable", this, "ConnectionDataSource.HasInterface", null);
            this.mTestButtonCell.NativeButton.Activated += OnTestButtonActivated;

            UIGrid.UIRow testRow = mainBox.CreateStandardRow(
                                                            new UIGrid.UISpaceCell(140),
                                                            this.mTestButtonCell);

            // The view is a fixed 680 by 280 frame, and the grid is embedded under it.
            this.View = new BaseView(new CGRect(0, 0, 680, 280));
            var nscv = grid.EmbedUnder(this.View, null, null);
        }

        /// <summary>
        /// The base class decides first; if it refuses, the handlers stay attached and false is
        /// passed on to the caller.
        /// </summary>
        public override bool Release()
        {
            if (base.Release() == false)
            {
                return false;
            }

            this.mButtonLink.Activated -= OnButtonLinkActivated;
            this.mTestButtonCell.NativeButton.Activated -= OnTestButtonActivated;
            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Base validation runs first; if it fails, neither the cache nor the password is touched.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
            {
                return false;
            }

            // Clear data source cache if the server or user was modified
            if (IsOfflineDataSourceLocatorModified())
            {
                // Clearing happens only after base validation has passed, so a cancelled OK leaves
                // the cached data in place.
                OfflineManager.ClearCache(this.DataSource);
            }

            // Clear password from memory if PromptForCredentials
            if (ConnectionDataSource.PromptForPassword)
            {
                ConnectionDataSource.Password = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when caching or offline mode was on when the tab opened and either the
        /// server or the user name has changed since. Example: original offline mode not None and
        /// server changed from "a" to "b" gives true; if both original modes are None, the result
        /// is false whatever was edited. The string comparison is case-sensitive, so "Srv" to "srv"
        /// counts as a change.
        /// </summary>
        private bool IsOfflineDataSourceLocatorModified()
        {
            if (this.mOriginalCachingMode == SessionCachingType.None && this.mOriginalOfflineMode == OfflineMode.None)
            {
                return false;
            }

            if (this.mOriginalServer != this.ConnectionDataSource.Server)
            {
                return true;
            }

            if (this.mOriginalUser != this.ConnectionDataSource.UserName)
            {
                return true;
            }

            return false;
        }

        private void OnButtonLinkActivated(object sender, EventArgs e)
        {
            Business.Connectors.Results.ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(ConnectionDataSource.Server);
        }

        private void OnTestButtonActivated(object sender, EventArgs e)
        {
            // When validation fails, no connection is attempted.
            if (RDMSDataSourceViewController.ValidateDataSource(ConnectionDataSource))
            {
                try
                {
                    // The login is tried on a clone with TestLoginMode set, so the flag is never
                    // set on the DataSource being edited.
                    RDMSConnectionDataSource tempDataSource = (RDMSConnectionDataSource)DataSource.Clone();
                    tempDataSource.TestLoginMode = true;

                    // Success is judged afterwards from LoggedOn, not from the value TouchProxy
                    // returns.
                    bool s = tempDataSource.Client.TouchProxy();

                    if (tempDataSource.LoggedOn)
                    {
                        Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
                    }
                    else
                    {
                        bool r = Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed);
                    }
                }
                catch (RDMSLoginException)
                {
                }
                catch (Exception ex)
                {
                    // An RDMSLoginException is caught above and shows nothing here; any other
                    // exception shows its message as an error.
                    bool r = Kernel.UIService.ShowErrorMessage(ex.Message);
                }
            }
        }

        #endregion
        
    }
}
