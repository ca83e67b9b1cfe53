/*
 * Edits the hub personal credential settings of a connection: which username to use, typed or
 * taken from the user's account settings, which entry to fetch, and a server field shown only on
 * development computers. The constructor copies the stored credentials into the controls and then
 * applies control states, which the toggle handler re-applies. The Browse handler resolves a
 * username, signs in to the hub and opens an entry picker. The chosen entry's name fills the entry
 * field and its ID goes into entryID, and SaveInConnection writes both back after validating the
 * controls.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Net.Http;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using UI = Gtk.Builder.ObjectAttribute;
using Gtk;
using Entry = Gtk.Entry;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
  [System.ComponentModel.EditorForTypeDescriptor(typeof(HubPersonalCredentialResolverConnectionTypeDescriptor))]
  public class DaldevelHubPersonalCredentialSettingsView : BaseConnectionSettingsView
  {
    [UI] private readonly Entry txtUsername;
    [UI] private readonly Entry txtEntry;
    [UI] private readonly Entry txtServer;
    [UI] private readonly CheckButton chkUseMyAccountSettings;
    [UI] private readonly CheckButton chkAlwaysPromptWithList;
    [UI] private readonly Button butBrowse;
    [UI] private readonly Label lblServer;
    /// <summary>
    /// Identifier of the chosen entry, set from the stored ID on load or from the picker, and saved
    /// as text unless the list prompt is on.
    /// </summary>
    private Guid entryID;

    public DaldevelHubPersonalCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
      : base(engine, connection, connectionEditMode)
    {
      // The controls must hold the loaded values before SetControlStates reads the check boxes.
      this.LoadDataInControls();
      this.SetControlStates();
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
      if (!this.CanSaveFromControls())
        return false;
      // The account-settings flag is stored only when its box is checked and the policy allows it.
      // When that box is checked the username is cleared, and when always-prompt is on the entry
      // name and ID are cleared.
      connectionToSave.Credentials.DaldevelHubPersonalUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
      connectionToSave.Credentials.DaldevelHubPersonalUsername = this.chkUseMyAccountSettings.Active ? string.Empty : this.txtUsername.Text.Trim();
      connectionToSave.Credentials.DaldevelHubPersonalEntryName = this.chkAlwaysPromptWithList.Active ? string.Empty : this.txtEntry.Text;
      connectionToSave.Credentials.DaldevelHubPersonalEntryID = this.chkAlwaysPromptWithList.Active ? string.Empty : this.entryID.ToString();
      connectionToSave.Credentials.DaldevelHubPersonalAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
      connectionToSave.Credentials.DaldevelHubPersonalServer = this.txtServer.Text;
      return true;
    }

    private bool CanSaveFromControls()
    {
      // Templates and default settings skip validation, so empty fields can be saved there.
      if (this.IsTemplateOrDefaultSettingsMode)
        return true;
      // A username is required only when account settings are not used, and an entry name only
      // when the list prompt is off.
      if (string.IsNullOrWhiteSpace(this.txtUsername.Text) && !this.chkUseMyAccountSettings.Active)
      {
        UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
        return false;
      }
      if (!this.chkAlwaysPromptWithList.Active && string.IsNullOrEmpty(this.txtEntry.Text))
      {
        UIManager.ShowValidationErrorMessage(MsgResources.EntryIsRequired, this.txtEntry);
        return false;
      }
      return true;
    }

    private void SetControlStates()
    {
      // When the policy disables account settings the option is hidden, and loading and saving
      // also treat its box as unchecked.
      this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
      this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
      this.butBrowse.Sensitive = this.txtEntry.Sensitive = !this.chkAlwaysPromptWithList.Active;
      // The server field and its label appear only on development computers; elsewhere the saved
      // server is whatever text was loaded.
      this.lblServer.Visible = this.txtServer.Visible = SystemService.IsDevelopmentComputer;
    }

    private void LoadDataInControls()
    {
      this.chkUseMyAccountSettings.Active = this.Connection.Credentials.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
      this.txtUsername.Text = this.Connection.Credentials.DaldevelHubPersonalUsername;
      this.txtEntry.Text = this.Connection.Credentials.DaldevelHubPersonalEntryName;
      // A missing or malformed ID leaves entryID at Guid.Empty instead of throwing.
      Guid.TryParse(this.Connection.Credentials.DaldevelHubPersonalEntryID, out this.entryID);
      this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.DaldevelHubPersonalAlwaysPromptWithList;
      this.txtServer.Text = this.Connection.Credentials.DaldevelHubPersonalServer;
    }

    private void ShowSelectEntryDialog(string server, string username, Vault userVault)
    {
      ISelectDaldevelHubEntry daldevelHubEntry = Kernel.UIService.ShowSelectDaldevelHubEntry(this.Engine, server, username, userVault, true, null != userVault, false);
      // A cancelled dialog or an empty selection leaves the current entry name and ID unchanged.
      if (daldevelHubEntry.Canceled || null == daldevelHubEntry.SelectedEntry)
        return;
      this.txtEntry.Text = daldevelHubEntry.SelectedEntry.Name;
      this.entryID = daldevelHubEntry.SelectedEntry.ID;
    }

    private void OnButBrowseClicked(object sender, EventArgs args)
    {
      string username;
      // With account settings in use, the username comes from the stored hub personal settings. If
      // it is empty, the account-settings dialog is offered and the settings are read again
      // afterwards; declining the dialog ends browsing.
      if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
      {
        DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.HubPersonalSaveLocation);
        if (string.IsNullOrEmpty(userSettings.HubPersonalUsername) && !Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.HubPersonal))
          return;
        userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.HubPersonalSaveLocation);
        username = userSettings.HubPersonalUsername;
      }
      else
        username = this.txtUsername.Text;
      if (string.IsNullOrEmpty(username))
      {
        UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
      }
      else
      {
        try
        {
          // An empty server field falls back to the default hub personal server.
          string server = string.IsNullOrEmpty(this.txtServer.Text) ? HubConnectionDataSource.HubPersonalServer : this.txtServer.Text;
          HubCredentialWebAuthentication clientAuthenticator = new HubCredentialWebAuthentication(this.Engine, server, username);
          using HttpClient httpClient = new HttpClient((HttpMessageHandler) new HubClientCredentialDelegate(clientAuthenticator));
          HubClient hubClient = new HubClient(clientAuthenticator.Host, httpClient);
          // flag stays true unless the server reports that user login is disabled; in that case
          // the vault lookup goes ahead without a completed login.
          bool flag = true;
          try
          {
            ServerConfiguration serverConfiguration = hubClient.GetServerConfiguration();
            clientAuthenticator.Login(serverConfiguration, true);
          }
          catch (ApiException ex)
          {
            LogManager.LogDebug((Exception) ex, false, true);
            ForbidResultReason result;
            // Example: a 403 whose response text parses, ignoring case, as UserLoginIsNotEnabled
            // sets flag to false. Any other API error is only logged, and the lookup then depends
            // on IsLogged.
            if (ex.StatusCode == 403 && Enum.TryParse<ForbidResultReason>(ex.Response, true, out result) && result == ForbidResultReason.UserLoginIsNotEnabled)
              flag = false;
          }
          if (!flag || clientAuthenticator.IsLogged)
          {
            // Item5 of the stored hub authentication information serves as the vault ID for this
            // server and username.
            Guid vaultId = DaldevelHubCredentialManager.GetHubAuthInformation(server, username).Item5;
            Vault vault = DaldevelHubCredentialManager.GetVault(server, username, vaultId);
            if (null == vault)
              UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings, (string) null, (Exception) null, false);
            else
              this.ShowSelectEntryDialog(server, username, vault);
          }
        }
        catch (Exception ex)
        {
          // Any other failure is logged and shown, except a user cancel.
          LogManager.LogDebug(ex, false, true);
          if (!(ex is UserCancelConnectionException))
            UIManager.ShowErrorMessage(ex.Message);
        }
      }
    }

    /// <summary>
    /// Re-applies the control states whenever a check box is toggled.
    /// </summary>
    private void OnCheckBoxToggled(object sender, EventArgs args) => this.SetControlStates();
  }
}
