/*
 * Builds the Cocoa view for a connection's tool credentials and tool settings, with each control
 * bound to a key path under connectionModel. LoadView creates every row first, then calls
 * SetControlStates, which shows only the rows that match the selected credential mode and runs
 * again whenever that selection changes. The two buttons open the credential editors or a
 * credential browser, and the browser writes its pick back into ConnectionModel.Tools.
 * OnBeforeOKClick clears the typed credentials in mode 11 and then defers to the base class.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client.Observables;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Row references are kept in fields so that SetControlStates can toggle them after LoadView
    /// has built the grid.
    /// </summary>
    public class ConnectionToolsViewController : ConnectionModelViewController
    {
        #region Private Fields  
        /// <summary>
        /// The label column is 150 wide, and the UISpaceCell rows reuse this width so that their
        /// fields line up under the labelled ones.
        /// </summary>
        private const int LABEL_WIDTH = 150;
        /// <summary>
        /// Every input cell is 250 wide, and the prompt checkbox is 250 + 50 = 300 wide.
        /// </summary>
        private const int POPUP_WIDTH = 250;

        private UIButtonCell credentialModeButton;
        private UIRow domainRow;
        private UIRow passwordRow;
        private UIRow promptCredentialRow;
        private UIRow toolsLinkedVaultRow;
        private UIRow usernameRow;
        private UIRow userVaultFindNameRow;
        #endregion

        #region Constructors
        /// <summary>
        /// The engine goes to the base class, and the Engine property used by the password cell and
        /// the browse actions comes from it.
        /// </summary>
        public ConnectionToolsViewController(ConnectionEngine engine) : base(engine) 
        {        
        }
        #endregion

        #region Methods
        public override void LoadView()
        {
            // Runs first so that View exists before the grid is embedded in it near the end of
            // this method.
            base.LoadView();
            
            // Continuous updates push each keystroke to the model, so the values are current even
            // if OK is pressed while a field still has focus.
            var credentialPrivateVaultSearchStringBindOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            var toolsUserBindOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            var toolsPasswordBindOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            var toolsDomainBindOptions = new BindingOptions { ContinuouslyUpdatesValue = true };

            var grid = new UIGrid.UIGrid(Class.Name);

            var credentialBox = grid.CreateBox(UIResources.lblCredentials);
            var settingsBox = grid.CreateBox(UIResources.lblSettings);
            
            #region Credentials

            var credentialCell = new UIPopUpButtonCell(POPUP_WIDTH) { RightPadding = 1 };
            // The popup lists the items of availableToolCredentials and shows each one's text as
            // its title.
            credentialCell.NativeButton.Bind("content", this, "self.connectionModel.availableToolCredentials");
            credentialCell.NativeButton.Bind("contentValues", this, "self.connectionModel.availableToolCredentials.text");
            // Picking an item writes selectedToolCredentials, the key path that the observer below
            // watches to re-run SetControlStates.
            credentialCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.selectedToolCredentials");
            
            credentialModeButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.BookmarksTemplate), true);
            // The helper receives both the subscribe and the unsubscribe lambdas along with the
            // handler, so Activated is never wired directly.
            EventSubscriptionHandler.RegisterEventHandler(BrowseCredentialMode, f => credentialModeButton.NativeButton.Activated += f, f => credentialModeButton.NativeButton.Activated -= f);

            credentialBox.CreateStandardRow(new UILabelCell(UIResources.lblCredentials, LABEL_WIDTH), credentialCell, credentialModeButton);

            #region User Vault Find Name

            var userVaultFindNameCell = new UITextFieldCell(POPUP_WIDTH);
            userVaultFindNameCell.NativeTextField.Bind("value", this, "self.connectionModel.tools.credentialPrivateVaultSearchString", credentialPrivateVaultSearchStringBindOptions);

            // A blank cell stands in for the label, so the search field sits in the popup column
            // with no caption.
            userVaultFindNameRow = credentialBox.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), userVaultFindNameCell);

            #endregion
            
            #region Tools Linked Vault

            var toolsLinkedVaultCell = new UIPopUpButtonCell(POPUP_WIDTH);
            // The linked vault popup follows the same content, title and selection pattern, with
            // fullName as the displayed title.
            toolsLinkedVaultCell.NativeButton.Bind("content", this, "self.connectionModel.tools.availableCredentials");
            toolsLinkedVaultCell.NativeButton.Bind("contentValues", this, "self.connectionModel.tools.availableCredentials.fullName");
            // BrowseVaultCredential also sets toolCredentialConnection, and this binding carries
            // that choice into the popup.
            toolsLinkedVaultCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.tools.toolCredentialConnection");
            
            toolsLinkedVaultCell.RightPadding = 1;
            
            var browseVaultCredentialButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.BookmarksTemplate), false);
            EventSubscriptionHandler.RegisterEventHandler(BrowseVaultCredential, f => browseVaultCredentialButton.NativeButton.Activated += f, f => browseVaultCredentialButton.NativeButton.Activated -= f);

            toolsLinkedVaultRow = credentialBox.CreateStandardRow(new UILabelCell(UIResources.lblCredential, LABEL_WIDTH), toolsLinkedVaultCell, browseVaultCredentialButton);

            #endregion

            #region User Name

            var userNameCell = new UITextFieldCell(POPUP_WIDTH);
            userNameCell.NativeTextField.Bind("value", this, "self.connectionModel.tools.userName", toolsUserBindOptions);

            usernameRow = credentialBox.CreateStandardRow(new UILabelCell(UIResources.lblUserName, LABEL_WIDTH), userNameCell);

            #endregion

            #region Domain

            var domainCell = new UITextFieldCell(POPUP_WIDTH);
            domainCell.NativeTextField.Bind("value", this, "self.connectionModel.tools.domain", toolsDomainBindOptions);
            
            domainRow = credentialBox.CreateStandardRow(new UILabelCell(UIResources.lblDomain, LABEL_WIDTH), domainCell);

            #endregion
            
            #region Password

            // The password cell takes the Engine along with its width. Its visibility toggle is
            // shown and its option button is hidden.
            var passwordCell = new UIPasswordViewCell(Engine, POPUP_WIDTH);
            passwordCell.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.tools.password", toolsPasswordBindOptions);
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.ShowOptionButton = false;

            passwordRow = credentialBox.CreateStandardRow(new UILabelCell(UIResources.lblPassword, LABEL_WIDTH), passwordCell);
            
            #endregion
            
            #region Prompt For Identity

            var promptCell = new UICheckBoxCell(UIResources.lblAlwaysAskPassword, POPUP_WIDTH + 50);
            promptCell.NativeButton.Bind("value", this, "self.connectionModel.tools.promptForCredentials");

            // A checkbox row with a blank label column keeps the checkbox aligned with the fields
            // above it.
            promptCredentialRow = credentialBox.CreateCheckboxRow(new UISpaceCell(LABEL_WIDTH), promptCell);

            #endregion
            
            #endregion
            #region Settings

             // The settings checkbox takes no width and no label cell, so it is the only cell in
             // its row.
             var settingCell = new UICheckBoxCell(UIResources.lblOpenVPNBeforeExecutingTool);
             settingCell.NativeButton.Bind("value", this, "self.connectionModel.tools.openVPNBeforeExecutingTool");
  
             settingsBox.CreateCheckboxRow(settingCell);

            #endregion
            
            // Embedding comes after every row has been created, so all rows are part of the grid
            // when it is placed into View.
            grid.EmbedUnder(View, null, null);

            // The minimum size is read after all rows exist and before SetControlStates hides any
            // of them.
            var size = grid.GetMinimumSize();

            View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height);
            
            // The row visibility follows the credential mode. The observer re-applies it on each
            // change, and the direct call sets the initial state, since observing with only the
            // New option does not fire at registration.
            ObservingHandler.StartObserving(this, "self.connectionModel.selectedToolCredentials", NSKeyValueObservingOptions.New, SetControlStates);
            SetControlStates();
        }
        
        /// <summary>
        /// The fields are changed before the base call, so the base class sees the cleared values.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // In mode 11, the typed credentials are blanked before saving and the personal
            // connection ID is set to a fixed value. Only the search string carries over.
            if (ConnectionModel.SelectedToolCredentials != null && ConnectionModel.SelectedToolCredentials.Value == 11)
            {
                // For example, with mode 11, user name, domain and password all become empty
                // strings, even if they were typed while another mode was selected.
                ConnectionModel.Tools.UserName = string.Empty;
                ConnectionModel.Tools.Domain = string.Empty;
                ConnectionModel.Tools.Password = string.Empty;
                ConnectionModel.Tools.PersonalConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
            }
            
            return base.OnBeforeOKClick();
        }
        
        private void BrowseCredentialMode(object obj, System.EventArgs e)
        {
            // The button beside the mode popup is visible only in modes 12 and 4. Mode 12 opens
            // the privileged account, and any other value opens the personal credentials.
            if (ConnectionModel.SelectedToolCredentials.Value == 12)
            {
                ActionManager.EditMyPrivilegedAccount(Engine);
            }
            else
                ActionManager.EditMyPersonalCredentials(Engine);
        }

        private void BrowseVaultCredential(object sender, System.EventArgs e)
        {
            // All credential and credential data entries are offered, along with the data source's
            // support flag for sealed linked credentials.
            var allEntries = Engine.CredentialsAndCredentialDataEntries;
            var result = ActionManager.BrowseCredentials(Engine, allEntries, null, true, Engine.DataSource.IsSealedLinkedCredentialsSupported);

            // A null result means the browse was cancelled, and the current linked credential is
            // kept.
            if (result != null)
            {
                // The chosen entry is wrapped in a new ConnectionModel built with the current
                // Engine before it becomes the tool's linked credential.
                ConnectionModel.Tools.ToolCredentialConnection = new ConnectionModel(Engine, result);
            }
        }
        
        /// <summary>
        /// Each mode value shows its own rows. 2 shows the user name, domain, password and prompt
        /// rows. 3 shows the linked vault entry. 11 shows the search-string field. 12 and 4 show
        /// the button beside the mode popup. Any other value hides them all. While no mode is
        /// selected, the rows keep their current state.
        /// </summary>
        private void SetControlStates()
        {
            // For example, selecting 4 shows only the button beside the popup and hides every
            // credential row. Selecting 2 hides that button and the vault and search rows.
            if (ConnectionModel.SelectedToolCredentials != null)
            {
                usernameRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 2;
                domainRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 2;
                passwordRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 2;
                promptCredentialRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 2;
                toolsLinkedVaultRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 3;
                userVaultFindNameRow.Visible = ConnectionModel.SelectedToolCredentials.Value == 11;
                // Of all the rows toggled here, only this one is shown for more than one mode
                // value.
                credentialModeButton.Visible = ConnectionModel.SelectedToolCredentials.Value == 12 || ConnectionModel.SelectedToolCredentials.Value == 4;
            }
        }
        #endregion
    }
}
