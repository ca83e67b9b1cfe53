/*
 * Provides the settings editor for a BRAROVAN PAM credential entry. BuildUIGrid, called from
 * LoadView, binds the server, username, option flags and chosen credential name to the connection
 * model's credentials through key paths on this controller. The browse handler picks a data
 * source, either the active one or a temporary one built from the entry's server and login
 * settings. It then loads that source's settings, prompts for a PAM credential and saves the
 * credential's ID and name. OnBeforeOKClick and the browse handler apply the same rule for when a
 * blank server URL is allowed.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client
{
    /// <summary>
    /// Editor for the BRAROVAN PAM credential type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(BRAROVANPamCredentialResolverConnectionTypeDescriptor))]
    public class CredentialResolverBRAROVANPamSettingsViewController : Daldevel.RemoteDesktopManager.BaseSettingsViewController
    {

        /// <summary>
        /// Takes its engine from the current UI engine rather than from a parameter.
        /// </summary>
        public CredentialResolverBRAROVANPamSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
		{

		}

        public override void LoadView()
        {
            // The fixed 600 by 600 frame only creates the view; the final preferred size comes
            // from the grid in BuildUIGRid.
            base.LoadView(new CoreGraphics.CGRect(0, 0, 600, 600));
            this.BuildUIGRid();  
        }

        /// <summary>
        /// Example: with the server blank, the active data source option on and an engine source
        /// that is not BRAROVAN, the URL error is shown and false is returned.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // A server URL may be blank only when the active data source is to be used and it
            // really is a BRAROVAN source.
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.DPSServer) && (!this.ConnectionModel.Credentials.DPSUseActiveDatasource || !this.Engine.DataSource.IsBrarovan))
            {
                UIService.ShowErrorMessage(MsgResources.TheUrlIsRequired, false);
                return false;
            }

            return true;
        }

		void BuildUIGRid()
		{
            var opt = new BindingOptions { ContinuouslyUpdatesValue = true };
            // Disables a bound control while its flag is true.
            var negateBoolOption = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

			var uiGrid = new UIGrid(this.Class.Name);
			var box = uiGrid.CreateBox(false);

			// The active data source option is offered only for BRAROVAN sources or personal and
			// privileged credentials.
			if (this.Engine.DataSource.IsBrarovan || this.ConnectionModel.Credentials.IsMyPersonalCredential || this.ConnectionModel.Credentials.IsMyPrivilegedCredential)
			{
                var activeDataSource = new UICheckBoxCell(UIResources.lblUseActiveBRAROVANDataSourceWhenAvailable, 200);
                activeDataSource.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSUseActiveDatasource", null);
                box.CreateCheckboxRow(new UISpaceCell(200), activeDataSource);
			}


            var txtServer = new UITextFieldCell(300);
            // Continuous updates write each keystroke of the server URL to the model.
            txtServer.NativeTextField.Bind("value", this, "self.connectionModel.credentials.dPSServer", opt);
			box.CreateStandardRow(new UILabelCell(UIResources.lblServer, 200, true), txtServer);

            var chkmyAcountsettings = new UICheckBoxCell(UIResources.lblUseMyAccountSettings, 200);
            chkmyAcountsettings.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSPamUseMyAccountSettings", null);
            box.CreateCheckboxRow(new UISpaceCell(200), chkmyAcountsettings);

			var chkWinAuth = new UICheckBoxCell(UIResources.gbWindowsAuthentication, 200);
            chkWinAuth.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSUseWindowsAuthentication", null);
			box.CreateCheckboxRow(new UISpaceCell(200), chkWinAuth);

            var txtUsername = new UITextFieldCell(300);
            txtUsername.NativeTextField.Bind("value", this, "self.connectionModel.credentials.dPSUsername", opt);
            // Only the account settings flag disables the username. The Windows authentication
            // checkbox has no effect on it.
            txtUsername.NativeTextField.Bind("enabled", this, "self.connectionModel.credentials.dPSPamUseMyAccountSettings", negateBoolOption);
			box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 200, true), txtUsername);	

			var chkPreAuthProxy = new UICheckBoxCell(UIResources.lblUsePreAuthenticationProxy);
            chkPreAuthProxy.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSUsePreAuthenticationProxy", null);
			box.CreateCheckboxRow(new UISpaceCell(200), chkPreAuthProxy);

			var chkPreAuthUserForConnection = new UICheckBoxCell(UIResources.lblUsePreAuthUserForBRAROVANConnection);
            chkPreAuthUserForConnection.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSUsePreAuthenticatedUserForBRAROVANConnection", null);
            box.CreateCheckboxRow(new UISpaceCell(200), chkPreAuthUserForConnection);

            UILabelCell lblCredentialPassword = new UILabelCell(UIResources.lblAccount, 200, true);
            UITextFieldCell txtCredentialPassword = new UITextFieldCell(300);
            txtCredentialPassword.RightPadding = 1;
            txtCredentialPassword.NativeTextField.Bind("value", this, "self.connectionModel.credentials.dpsPamCredentialName", opt);
            // The name is read-only; butBrowseAccount_Click sets it together with the matching
            // credential ID.
            txtCredentialPassword.NativeTextField.Enabled = false;
            UIButtonCell but = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            // Browsing is disabled while always-prompt-with-list is on.
            but.NativeButton.Bind("enabled", this, "self.connectionModel.credentials.dPSPamAlwaysPromptWithList", negateBoolOption);
            but.NativeButton.Activated += this.butBrowseAccount_Click;
            box.CreateStandardRow(lblCredentialPassword, txtCredentialPassword, but);


            UICheckBoxCell chkPromptAccount = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
            chkPromptAccount.NativeButton.Bind("value", this, "self.connectionModel.credentials.dPSPamAlwaysPromptWithList", null);
			box.CreateCheckboxRow(new UISpaceCell(200), chkPromptAccount);

            UICheckBoxCell chkAllowOTPRetrieval = new UICheckBoxCell(UIResources.lblAllowOTPRetrieval);
            chkAllowOTPRetrieval.NativeButton.Bind("value", this, "self.connectionModel.credentials.allowOTPRetrieval", null);
            box.CreateCheckboxRow(new UISpaceCell(200), chkAllowOTPRetrieval);

			uiGrid.EmbedUnder(View, null, null);
			View.PreferredSize = uiGrid.GetMinimumSize(false, false);

		}

		/// <summary>
		/// Checks the server rule, picks a data source, loads its settings, then prompts for a
		/// credential. Each early return leaves the stored credential unchanged.
		/// </summary>
		void butBrowseAccount_Click(object sender, EventArgs e)
		{
            var engine = this.Engine;

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.DPSServer) && (!this.ConnectionModel.Credentials.DPSUseActiveDatasource || !engine.DataSource.IsBrarovan))
			{
                UIService.ShowErrorMessage(MsgResources.TheUrlIsRequired, false);
                return;
			}

            // On a non-shared engine in vault mode the parent data source is preferred, since it
            // holds the BRAROVAN connection.
            var parentDataSource = !engine.IsCurrentSharedVault() && engine.DataSource.VaultModeParentDataSource != null ? engine.DataSource.VaultModeParentDataSource : engine.DataSource;

			RDMSConnectionDataSource dataSource;
            
            // The active source is reused only when the option is on and the chosen source is an
            // RDMSConnectionDataSource. Otherwise a temporary source is built, even with the
            // option on.
            if (this.ConnectionModel.Credentials.DPSUseActiveDatasource && parentDataSource is RDMSConnectionDataSource)
			{
				dataSource = parentDataSource as RDMSConnectionDataSource;
			}
			else // Start / generate new backup datasource with login info
			{
				string user = this.ConnectionModel.Credentials.DPSUsername;

				if (this.ConnectionModel.Credentials.DPSPamUseMyAccountSettings)
				{
                    DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.DPSPamSaveLocation);
					// The check and the username below both read the userSettings loaded above,
					// which are loaded again after the dialog.
					if (string.IsNullOrEmpty(userSettings.DPSPamUsername))
					{
						if (!UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.BRAROVANPamCredentialProvider))
							return;
						userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.DPSPamSaveLocation);
					}
                    user = userSettings.DPSPamUsername;
				}
				// AlwaysAskUsername is true exactly when user is empty. Example: account settings
				// are on and the stored username is still empty after the dialog, so user is empty
				// and the flag is set.
				dataSource = new RDMSConnectionDataSource
				{
					Name = UIResources.lblPAMVault,
					Server = ConnectionModel.Credentials.DPSServer,
                    UsePreAuthenticationProxy = ConnectionModel.Credentials.DPSUsePreAuthenticationProxy,
                    UsePreAuthenticatedUserForBRAROVANConnection = ConnectionModel.Credentials.DPSUsePreAuthenticatedUserForBRAROVANConnection,
					UserName = user,
					IsDynamicInstance = true,
					AlwaysAskUsername = string.IsNullOrEmpty(user)
				};
			}

			DaldevelServerManager.CheckForCachedAuthentication(dataSource);

			// The using block disposes the disabler when loading ends, even if loading throws.
			using (new RepositoryChangeDisabler())
			{
				dataSource.LoadDataSourceSettings();
			}

			// Only the prompt and the assignments are inside the try. An exception from the
			// cached-authentication check or from settings loading reaches the caller.
			try
			{
				// The prompt runs against the data source's engine, not this controller's engine.
				var result = PAMManager.SelectPAMCredentialFromPrompt(dataSource.Engine);

				// An empty entryID ends browsing with no changes and no message.
				if (string.IsNullOrEmpty(result.entryID))
				{
                    return;
				}

                this.ConnectionModel.Credentials.DpsPamCredentialID = result.entryID;
                this.ConnectionModel.Credentials.DpsPamCredentialName = result.entryName;
			}
			catch (Exception ex)
			{
                // A user cancellation returns quietly. Other failures are logged at debug level
                // and shown with the exception message after two line breaks.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    return;

                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);
            }
		}


        
    }
}
