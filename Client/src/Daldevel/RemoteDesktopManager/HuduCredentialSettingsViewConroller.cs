/*
 * Settings panel for a Hudu credential entry. The host and API key fields bind to
 * ConnectionModel.Credentials. Two folder buttons open SelectHuduEntryViewController as a sheet,
 * first to pick a company and then a password entry in that company; the name and ID of each pick
 * are stored in the model. CanSaveFromControls guards both browse actions and the OK path, and
 * Release detaches the button handlers attached in BuildUIGrid.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using System;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(HuduCredentialResolverConnectionTypeDescriptor))]
    public class HuduCredentialSettingsViewConroller : BaseSettingsViewController
    {
        public HuduCredentialSettingsViewConroller(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor) { }

        /// <summary>
        /// Kept as fields so Release can detach the handlers attached in BuildUIGrid.
        /// </summary>
        UIButtonCell browseCompaniesButton;
        UIButtonCell browseEntriesButton;

        public override void LoadView()
        {
            base.LoadView();
            // This fixed size is later replaced by the grid's minimum size at the end of
            // BuildUIGrid.
            View.PreferredSize = new CGSize(650, 125);
            this.BuildUIGrid();
        }

        /// <summary>
        /// Passes true, so the password entry name is required here unless Always prompt with list
        /// is on.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!this.CanSaveFromControls(true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The base release runs first; if it refuses, the handlers stay attached and false is
        /// returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            this.browseCompaniesButton.Activated -= this.BrowseCompanies;
            this.browseEntriesButton.Activated -= this.BrowseEntries;
            return true;
        }


        /// <summary>
        /// Validates with false, so only the API key is required. The picker is released in
        /// finally, whether the sheet returns OK or throws.
        /// </summary>
        void BrowseCompanies(object sender, EventArgs e)
        {
            if (!this.CanSaveFromControls(false))
                return;

            var huduLoginUI = new SelectHuduEntryViewController(this.Engine, this.ConnectionModel.Credentials.HuduServer, this.ConnectionModel.Credentials.HuduApiKey);
            try
            {
                if (DialogHelper.RunSheetForController(huduLoginUI, true) == DialogResult.OK)
                {
                    this.ConnectionModel.Credentials.HuduCompanyName = huduLoginUI.SelectedCompany.Name;
                    this.ConnectionModel.Credentials.HuduCompanyID = huduLoginUI.SelectedCompany.ID;
                }
            }
            finally
            {
                huduLoginUI.Release();
            }
        }

        /// <summary>
        /// Passes the stored company ID and name so the picker lists entries for that company. On
        /// OK it stores the selected credential's name and ID.
        /// </summary>
        void BrowseEntries(object sender, EventArgs e)
        {
            if (!this.CanSaveFromControls(false))
                return;

            var huduLoginUI = new SelectHuduEntryViewController(this.Engine, this.ConnectionModel.Credentials.HuduServer, this.ConnectionModel.Credentials.HuduApiKey, this.ConnectionModel.Credentials.HuduCompanyID, this.ConnectionModel.Credentials.HuduCompanyName);
            try
            {
                if (DialogHelper.RunSheetForController(huduLoginUI, true) == DialogResult.OK)
                {
                    this.ConnectionModel.Credentials.HuduPasswordName = huduLoginUI.SelectedCredential.Name;
                    this.ConnectionModel.Credentials.HuduPasswordID = huduLoginUI.SelectedCredential.ID;
                }
            }
            finally
            {
                huduLoginUI.Release();
            }
        }

        /// <summary>
        /// The company and password text fields are disabled, so they can only be filled through
        /// the pickers. The entries button is enabled only while Always prompt with list is off.
        /// </summary>
        void BuildUIGrid()
        {
            var bindingOptions = new AppKit.BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var negateBooleanBindingOptions = new AppKit.BindingOptions
            {
                ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName
            };

            var uiGrid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
            var box = uiGrid.CreateBox();


            var hostCell = new UITextFieldCell(250);
            hostCell.NativeTextField.Bind("value", this, "self.connectionModel.credentials.huduServer", bindingOptions);
            box.CreateStandardRow(new UILabelCell(UIResources.lblHost, 200, true), hostCell);

            var apiKeyCell = new UIPasswordViewCell(Engine, 250);
            apiKeyCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.credentials.huduApiKey", bindingOptions);
            apiKeyCell.NativePasswordView.ShowToggleButton = false;
            apiKeyCell.NativePasswordView.ShowOptionButton = false;
            var apiKeyLabel = new UILabelCell(UIResources.lblApiKey, 200, true);

            box.CreateStandardRow(apiKeyLabel, apiKeyCell);

            var hashiCorpVaultSecretCell = new UITextFieldCell(250)
            {
                RightPadding = 1,
            };

            hashiCorpVaultSecretCell.NativeTextField.Enabled = false;

            hashiCorpVaultSecretCell.NativeTextField.Bind("value", this, "self.connectionModel.credentials.huduCompanyName", bindingOptions);
            this.browseCompaniesButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.FolderSmart), rectangle: true);
            this.browseCompaniesButton.NativeButton.Activated += this.BrowseCompanies;

            box.CreateStandardRow(new UILabelCell(UIResources.lblCompany, 200, true), hashiCorpVaultSecretCell, this.browseCompaniesButton);

            //Entry selection

            var huduSecretCell = new UITextFieldCell(250)
            {
                RightPadding = 1,
            };
            huduSecretCell.NativeTextField.Enabled = false;

            huduSecretCell.NativeControl.Bind("value", this, "self.connectionModel.credentials.huduPasswordName", bindingOptions);

            this.browseEntriesButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.FolderSmart), rectangle: true);
            this.browseEntriesButton.NativeButton.Bind("enabled", this, "self.connectionModel.credentials.huduAlwaysPromptPasswordWithList", negateBooleanBindingOptions);
            this.browseEntriesButton.NativeButton.Activated += this.BrowseEntries;

            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 200, true), huduSecretCell, this.browseEntriesButton);

            //always prompt with list

            var huduSecretPromptWithCell = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
            huduSecretPromptWithCell.NativeButton.Bind("value", this, "self.connectionModel.credentials.huduAlwaysPromptPasswordWithList");

            box.CreateCheckboxRow(new UISpaceCell(200), huduSecretPromptWithCell);

            uiGrid.EmbedUnder(this.View);
            View.PreferredSize = uiGrid.GetMinimumSize();
        }



        /// <summary>
        /// The API key is always required; the host is not checked. With isSave true and
        /// prompt-with-list off, an empty password name fails: for example "" shows
        /// ThePasswordIsRequired. The non-short-circuit &amp; gives the same result as &amp;&amp;
        /// for these bools.
        /// </summary>
        bool CanSaveFromControls(bool isSave)
        {
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.HuduApiKey))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAPIKeyIsRequired);
                return false;
            }

            if (!this.ConnectionModel.Credentials.HuduAlwaysPromptPasswordWithList & isSave && string.IsNullOrEmpty(this.ConnectionModel.Credentials.HuduPasswordName))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            return true;
        }

    }
}
