/*
 * Edits the settings of an Active Directory synchronization connection, showing and hiding rows as
 * the domain controller mode and mismatch action change. The page also lets the user preview what
 * a sync would do and test the LDAP connection. Browse handlers write the chosen folders, hosts
 * and template IDs into ConnectionModel.Sync. Four key-value-observed flags choose which session
 * fields a sync updates, and OnBeforeOKClick turns them into the connection's ADFields array.
 * Preview and TestConnection both wrap their work between ShowWaitProgress and HideWaitProgress,
 * so the wait indicator is removed on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using AppKit;
using Client;
using Client.Common;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.CynoNor.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Mac.ViewControllers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using Core.Objects;
using Daldevel.RemoteDesktopManager.Business.Synchronizers;

namespace Daldevel.RemoteDesktopManager {
    [EditorForTypeDescriptor(typeof(ActiveDirectorySyncDescriptor))]
    public class SyncActiveDirectoryConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Fields
        /// <summary>
        /// Read-only text view that SetFilterPreview fills with the LDAP computer filter built from
        /// the current settings.
        /// </summary>
        private UITextViewCell preview;
        private UIRow organisationalUnitRow;
        private UITextFieldCell templateField;
        private UITextFieldCell folderTemplate;
        private UITextFieldCell otherFilter;
        private bool syncSessionName;
        private bool syncDescription;
        private bool syncHostName;
        private bool syncContainers;
        /// <summary>
        /// Rows for host, unsupported mode, domain and path are shown or hidden as a set by
        /// SetControlStates, according to the domain controller selection.
        /// </summary>
        private UIRow hostRow;
        private UIRow notSupportedRow;
        private UIRow domainRow;
        private UIRow pathRow;
        /// <summary>
        /// Only one of these two rows is visible at a time, depending on the mismatch action;
        /// SetAdvancedTabControlStates keeps them in step.
        /// </summary>
        private UIRow mismatchDestinationFolderRow;
        private UIRow expirationMessageRow;
        /// <summary>
        /// Backing field for LoginEnabled; change it through the property so that bound controls
        /// are notified.
        /// </summary>
        private bool loginEnabled;
        private UICheckBoxCell pingBeforeCheckbox;
        /// <summary>
        /// The selected row index of this list picks the tab of the same index in fieldInfoTabView
        /// (see SelectionIndexesChanged).
        /// </summary>
        private UIMultiColumnListCell fieldsListCell;
        private UITabView fieldInfoTabView;

        #endregion

        #region Constructors
        #region CTORS with parameters
        /// <summary>
        /// Used by the runtime when it wraps an existing native instance of this controller.
        /// </summary>
        public SyncActiveDirectoryConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }

        /// <summary>
        /// Used when the controller is instantiated from an archive such as a nib.
        /// </summary>
        public SyncActiveDirectoryConnectionSettingsViewController(NSCoder coder) : base (coder)
        {
        }
        public SyncActiveDirectoryConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        public SyncActiveDirectoryConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, descriptor, nibName, bundle)
        {
        }
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Bindings observe this under the key "loginEnabled"; the setter sends the will/did change
        /// notifications around the assignment so bound controls refresh.
        /// </summary>
        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get { return this.loginEnabled; }
            set
            {
                this.WillChangeValue("loginEnabled");
                this.loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }
        
        /// <summary>
        /// The sync flags are private but exported, so bindings can reach them by key even though
        /// C# code outside this class cannot; each setter raises KVO notifications with its
        /// exported key.
        /// </summary>
        [Export("syncContainers")]
        private bool SyncContainers
        {
            get { return this.syncContainers; }
            set
            {
                this.WillChangeValue("syncContainers");
                this.syncContainers = value;
                this.DidChangeValue("syncContainers");
            }
        }

        [Export("syncDescription")]
        private bool SyncDescription
        {
            get { return this.syncDescription; }
            set
            {
                this.WillChangeValue("syncDescription");
                this.syncDescription = value;
                this.DidChangeValue("syncDescription");
            }
        }

        [Export("syncHostName")]
        private bool SyncHostName
        {
            get { return this.syncHostName; }
            set
            {
                this.WillChangeValue("syncHostName");
                this.syncHostName = value;
                this.DidChangeValue("syncHostName");
            }
        }

        [Export("syncSessionName")]
        private bool SyncSessionName
        {
            get { return this.syncSessionName; }
            set
            {
                this.WillChangeValue("syncSessionName");
                this.syncSessionName = value;
                this.DidChangeValue("syncSessionName");
            }
        }
        #endregion

        #region Methods

        #region Public Methods
        /// <summary>
        /// A false result from the base validation vetoes the OK click before anything is written.
        /// On success, the connection's ADFields array is replaced as a whole, not merged.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            List<ADSyncField> fields = new List<ADSyncField>();
            // Session name and host entries are added only when their flag is false, so a checked
            // flag leaves that field out of the array entirely. Group and description entries are
            // always present and carry their flag value.
            if (!this.SyncSessionName)
            {
                fields.Add(new ADSyncField(ADSyncFieldName.SessionName, SyncMatchingField.Name, this.SyncSessionName, false, false));
            }

            if (!this.SyncHostName)
            {
                fields.Add(new ADSyncField(ADSyncFieldName.SessionHost, SyncMatchingField.Name, this.SyncHostName, false, false));
            }

            fields.Add(new ADSyncField(ADSyncFieldName.SessionGroup, SyncMatchingField.Name, this.SyncContainers, false, false));
            fields.Add(new ADSyncField(ADSyncFieldName.SessionDescription, SyncMatchingField.Name, this.SyncDescription, false, false));//Always session name matching

            ConnectionModel.Connection.Sync.ADFields = fields.ToArray();

            return true;            
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Decides whether a fetched computer name already exists as a session, so the preview can
        /// leave it out of the "new" list. A name counts as imported when an existing connection
        /// has the same type and subtype as the template and the same name, ignoring case. For
        /// example, "pc01" matches an existing "PC01" of the template's type.
        /// </summary>
        private static bool IsImported(Connection syncConnection, ConnectionEngine engine, string connectionName, Connection template)
        {
            Connection[] connections;
            
            // Global duplicate checking searches every connection in the engine; any other mode
            // searches only the sync's destination group.
            if (syncConnection.Sync.DuplicateCheck == ActiveDirectoryDuplicateCheck.Global)
            {
                connections = engine.Connections;
            }
            else
            {
                connections = engine.FindConnectionsInGroup(syncConnection.Sync.DestinationGroup);
            }

            // Names containing "cnf:" (case-insensitive) are reported as imported, which drops
            // them from the preview, and a debug line is logged for them.
            if (connectionName.Contains("cnf:", StringComparison.OrdinalIgnoreCase))
            {
                LogManager.LogDebug($"ActiveDirectorySyncDescriptor.Sync::ignored CNF object {connectionName}", DebugLevel.Error);
                return true;
            }

            foreach (Connection con in connections)
            {
                if (con.ConnectionType == template.ConnectionType && con.ConnectionSubType == template.ConnectionSubType)
                {
                    if (string.Compare(con.Name, connectionName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// A null or empty path from the dialog, which includes a cancelled selection, leaves the
        /// destination group unchanged.
        /// </summary>
        private void BrowseFolder(object sender, EventArgs e)
        {
            string path = Kernel.UIService.SelectGroup(this.Engine, UIResources.lblFolder, string.Empty,  Managers.EngineCurrencyManager.CurrentUIEngine.Connections, true, false, true);

            if (!string.IsNullOrEmpty(path))
            {
                this.ConnectionModel.Sync.DestinationGroup = path;
            }
        }
        
        /// <summary>
        /// Same selection flow as BrowseFolder, but the result goes to the group that receives
        /// entries handled by the mismatch action.
        /// </summary>
        private void BrowseFolderMismatchDestination(object sender, EventArgs e)
        {
            string path = Kernel.UIService.SelectGroup(this.Engine, UIResources.lblFolder, string.Empty,  Managers.EngineCurrencyManager.CurrentUIEngine.Connections, true, false, true);

            if (!string.IsNullOrEmpty(path))
            {
                this.ConnectionModel.Sync.EntryMismatchDestinationGroup = path;
            }
        }
        
        /// <summary>
        /// The selected host string replaces Sync.Host as a whole; null or empty leaves it
        /// unchanged.
        /// </summary>
        private void BrowseHosts(object sender, EventArgs e)
        {
            string hosts = Kernel.UIService.SelectHost(this.Engine);

            if (!string.IsNullOrEmpty(hosts))
            {
                this.ConnectionModel.Sync.Host = hosts;
            }
        }
        
        /// <summary>
        /// Stores the selected template ID and then refreshes the text field, so that the field
        /// always shows the name of the stored ID.
        /// </summary>
        private void BrowseTemplate(object sender, EventArgs e)
        {
            string templateId = Kernel.UIService.ShowSelectTemplate(this.Engine.Templates,false,false,false).TemplateId;

            if (!string.IsNullOrEmpty(templateId))
            {
                this.ConnectionModel.Sync.TemplateID = templateId;
                this.SetTemplateText();
            }
        }
                
        /// <summary>
        /// Same flow as BrowseTemplate, but for the template used when folders are created.
        /// </summary>
        private void BrowseTemplateGroup(object sender, EventArgs e)
        {
            string templateId = Kernel.UIService.ShowSelectTemplate(this.Engine.Templates,false,false,false).TemplateId;

            if (!string.IsNullOrEmpty(templateId))
            {
                this.ConnectionModel.Sync.GroupTemplateID = templateId;
                this.SetGroupTemplateText();
            }
        }
        
        private void CredentialSourceModeChanged()
        {
            // Login entry is enabled only when a credential source mode is set, equals Override,
            // and the page is not in batch edit. A null mode value disables it.
            this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Override && !this.BatchEdit;
        }
        
        /// <summary>
        /// Works on a clone of the edited connection, so the preview runs against unsaved settings
        /// without changing the model. When no mismatch action is set, answer stays 1 and only the
        /// names not yet imported are listed.
        /// </summary>
        private void Preview(object sender, EventArgs e)
        {
            try
            {
                int answer = 1;
                
                Connection syncCon = this.ConnectionModel.Connection.Clone(true, false);

                // With a mismatch action configured, the user is asked whether to take it into
                // account. Closing the prompt without OK returns at once, and the finally block
                // still runs HideWaitProgress.
                if (syncCon.Sync.EntryMismatchAction != SyncActionEntryMismatch.None)
                {

                    GenericCommandLinkPromptViewController vc = new GenericCommandLinkPromptViewController(
                        ImageResources.GetSvgLargeImage("Synchronize", ImagePaletteType.SystemIcon),
                        MsgResources.DoYouWantToTakeIntoAccountTheConfiguredMismatchActionSetting,
                        new[]
                        {
                            UIResources.lblYes, UIResources.lblNo
                        });

                    if (vc.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    answer = vc.Result;
                }

                var engine = this.Engine;
                
                var sync = new ActiveDirectorySyncDescriptor();
                UIManager.ShowWaitProgress(MsgResources.FindingComputers);
                // Case 0 lists the full sync outcome (deleted, moved, expired, updated, added-ID
                // and new connections). Case 1 lists only the fetched names that IsImported does
                // not find.
                switch (answer)
                {
                    case 0:
                        // The second tuple value signals a failed fetch from Active Directory. In
                        // that case an error is shown and nothing is listed.
                        var (result, showMessageBox) = sync.CreateConnections(engine, syncCon);
                        if (showMessageBox)
                        {
                            UIManager.ShowErrorMessage(MsgResources.FailedToFetchComputersFromYourActiveDirectory);
                            return;
                        }
                        
                        // The sorted preview lists are turned into log lines in a fixed order:
                        // deleted, moved, expired, updated, added item ID, then new.
                        var preview = sync.GetSyncResults(engine, syncCon, result);
                        var log = new SyncConnectionLog();

                        foreach (Connection sessionsForDelete in preview.DeletedConnections)
                        {
                            string message = String.Format(BusinessResources.LogMessage_SyncDeletedConnectionX,sessionsForDelete.GetNameExpanded(engine));
                            
                            log.AddMessage(message);
                        }
                        
                        foreach (Connection sessionsMoved in preview.MovedConnections)
                        {
                            // Moved entries also name the mismatch destination group they would be
                            // moved to.
                            string message = String.Format(String.Format(BusinessResources.LogMessage_SyncMovedConnectionXToY,sessionsMoved.GetNameExpanded(engine),syncCon.Sync.EntryMismatchDestinationGroup),sessionsMoved.GetNameExpanded(engine));
                            
                            log.AddMessage(message);
                        }
                        
                        foreach (Connection sessionsExpired in preview.ExpiredConnections)
                        {
                            string message = String.Format(BusinessResources.LogMessage_SyncExpiredConnectionX, sessionsExpired.GetNameExpanded(engine));

                            log.AddMessage(message);
                        }

                        foreach (Connection sessionsModified in preview.UpdatedConnections)
                        {
                            string message = String.Format(BusinessResources.LogMessage_SyncUpdatedConnectionX, sessionsModified.GetNameExpanded(engine));

                            log.AddMessage(message);
                        }

                        foreach (Connection addedItemID in preview.AddedItemIDConnections)
                        {
                            string message = String.Format(BusinessResources.LogMessage_SyncAddedItemIDConnectionX, addedItemID.GetNameExpanded(engine));

                            log.AddMessage(message);;
                        }

                        // Sorting descending on "is group" places folders ahead of other entries,
                        // then by connection type. Group entries that GroupConnectionTypeManager
                        // reports as duplicates are not listed.
                        foreach (Connection sessionsNew in preview.NewConnections.OrderByDescending(c => c.ConnectionType == ConnectionType.Group).ThenBy(c => c.ConnectionType))
                        {
                            if (sessionsNew.ConnectionType == ConnectionType.Group && GroupConnectionTypeManager.IsDuplicate(engine, sessionsNew, false, true))
                                continue;

                            string message = String.Format(BusinessResources.LogMessage_SyncAddedConnectionX, sessionsNew.GetNameExpanded(engine));
                        
                            log.AddMessage(message);
                        }
                        
                        Kernel.UIService.ShowSyncResult(log.Message);
                        break;
                    case 1:
                        var (sessions, showMsgBox) = sync.CreateConnections(engine, syncCon);
                        if (showMsgBox)
                        {
                            UIManager.ShowErrorMessage(MsgResources.FailedToFetchComputersFromYourActiveDirectory);
                            return;
                        }
                        StringBuilder builder = new StringBuilder();
                        
                        // The template gives the connection type and subtype that IsImported
                        // compares against existing sessions.
                        Connection template = TemplateManager.CreateFromTemplate(engine, syncCon.Sync.TemplateID, false);

                        foreach (Connection con in sessions)
                        {
                            if (IsImported(syncCon, engine, con.Name, template))
                            {
                                continue;
                            } 
                            
                            builder.AppendLine(con.Name);
                        }

                        // An empty builder means every fetched name was already imported or
                        // skipped, so a "no new computer" message replaces the result window.
                        if (!string.IsNullOrEmpty(builder.ToString()))
                        {
                            Kernel.UIService.ShowSyncResult(builder.ToString());
                        }
                        else
                        {
                            UIManager.ShowMessage(MsgResources.NoNewComputerFound);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here; unlike TestConnection, no message is shown to the
                // user.
                LogManager.LogSilentError(ex);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// A selected row of -1 (no selection) or a row past the last tab is ignored, so the tab
        /// index is never out of range.
        /// </summary>
        private void SelectionIndexesChanged()
        {
            if (fieldInfoTabView != null && fieldsListCell.NativeTable.SelectedRow >= 0 && fieldsListCell.NativeTable.SelectedRow < fieldInfoTabView.Tabs.Length)
            {
                fieldInfoTabView.SelectTab(fieldInfoTabView.Tabs[fieldsListCell.NativeTable.SelectedRow]);
            }
        }
        
        /// <summary>
        /// ExpireConnection shows the expiration message row, MoveToSubfolder shows the destination
        /// folder row, and any other action hides both.
        /// </summary>
        private void SetAdvancedTabControlStates()
        {
            switch (ConnectionModel.Connection.Sync.EntryMismatchAction)
            {
                case SyncActionEntryMismatch.ExpireConnection:
                    {
                        this.expirationMessageRow.Visible = true;
                        this.mismatchDestinationFolderRow.Visible = false;
                        break;
                    }

                case SyncActionEntryMismatch.MoveToSubfolder:
                    {
                        this.expirationMessageRow.Visible = false;
                        this.mismatchDestinationFolderRow.Visible = true;
                        break;
                    }

                default:
                    {
                        this.expirationMessageRow.Visible = false;
                        this.mismatchDestinationFolderRow.Visible = false;
                        break;
                    }
            }
            
        }
        
        /// <summary>
        /// The console's domain controller selection is first copied into the sync settings, so the
        /// saved sync uses the mode the rows are laid out for. A selection value not handled below
        /// leaves row visibility as it was.
        /// </summary>
        private void SetControlStates()
        {
            ConnectionModel.Connection.Sync.DomainControllerSelection = ConnectionModel.Connection.ActiveDirectoryConsole.DomainControllerSelection;
            switch (ConnectionModel.Connection.ActiveDirectoryConsole.DomainControllerSelection)
            {
                case ActiveDirectoryDomainType.SelectDomain:
                {
                    this.notSupportedRow.Visible = false;
                    this.hostRow.Visible = true;
                    this.pathRow.Visible = false;
                    this.domainRow.Visible = true;
                    this.organisationalUnitRow.Visible = true;
                    this.pingBeforeCheckbox.Enabled = true;
                    break;
                }

                // In local domain mode the LDAP path row replaces the host, domain and OU rows,
                // and ping-before is disabled.
                case ActiveDirectoryDomainType.LocalDomain:
                {
                    this.notSupportedRow.Visible = false;
                    this.hostRow.Visible = false;
                    this.pathRow.Visible = true;
                    this.domainRow.Visible = false;
                    this.organisationalUnitRow.Visible = false;
                    this.pingBeforeCheckbox.Enabled = false;
                    break;
                }

                case ActiveDirectoryDomainType.NotSupportedByLinux:
                {
                    this.notSupportedRow.Visible = true;
                    this.hostRow.Visible = false;
                    this.pathRow.Visible = false;
                    this.domainRow.Visible = false;
                    this.organisationalUnitRow.Visible = true;
                    this.pingBeforeCheckbox.Enabled = true;
                    break;
                }
            }
        }
        
        /// <summary>
        /// The optional parameters let this run both as a text-change handler and as a direct call.
        /// The filter is built from the computer type, OU and the free-text extra filter, and its
        /// generated LDAP string is shown in the preview view.
        /// </summary>
        private void SetFilterPreview(object sender = null, EventArgs e = null)
        {
            ActiveDirectoryFilter activeDirectoryFilter = new ActiveDirectoryFilter(this.ConnectionModel.Connection.Sync.ActiveDirectoryComputerType, this.ConnectionModel.Sync.OrganizationalUnit, this.otherFilter.NativeTextField.StringValue, ActiveDirectoryFilterMode.Back);

            this.preview.NativeTextView.Value = Managers.ActiveDirectoryManager.CreateComputersFilter(activeDirectoryFilter);
        }
        
        /// <summary>
        /// The shown name is resolved from the stored GroupTemplateID each time, so it follows the
        /// model rather than any earlier text.
        /// </summary>
        private void SetGroupTemplateText()
        {
            Connection con = TemplateManager.FindTemplate(this.ConnectionModel.Sync.GroupTemplateID);
            this.folderTemplate.NativeTextField.StringValue = TemplateManager.GetTemplateName(con);
        }
        
        private void SetTemplateText()
        {
            Connection con = TemplateManager.FindTemplate(this.ConnectionModel.Sync.TemplateID);
            this.templateField.NativeTextField.StringValue = TemplateManager.GetTemplateName(con);
        }
        
        /// <summary>
        /// Opens an external reference page on LDAP filter syntax.
        /// </summary>
        private void ShowFilterInfo(object sender, EventArgs e)
        {
            ProcessManager.Start("https://social.technet.microsoft.com/wiki/contents/articles/5392.active-directory-ldap-syntax-filters.aspx", "", true);
        }
        
        /// <summary>
        /// Opens an external reference page on LDAP path format.
        /// </summary>
        private void ShowLDAPPathInfo(object sender, EventArgs e)
        {
            ProcessManager.Start("open", "https://msdn.microsoft.com/en-us/library/aa746384(v=vs.85).aspx", true);
        }
        
        /// <summary>
        /// Whether the server certificate is accepted is left to the user's answer to the prompt;
        /// the policy errors are not looked at here.
        /// </summary>
        private bool SslCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            return Kernel.UIService.PromptForCertificate(certificate, this.ConnectionModel.Sync.Host);
        }
        
        /// <summary>
        /// Checks the settings in stages (connect, load RootDSE, bind, then look up the base DN).
        /// It stops at the first stage that fails and shows that stage's LDAP error. Credentials
        /// are resolved on a clone, so the edited connection is not changed.
        /// </summary>
        private void TestConnection(object sender, EventArgs e)
        {
            try
            {
                UIManager.ShowWaitProgress(MsgResources.TestingConnection);
                string host = this.ConnectionModel.Sync.Host;
                int port = this.ConnectionModel.Sync.ActiveDirectoryLDAPSCustomPort;
                string baseDistinguisedName = this.ConnectionModel.Sync.OrganizationalUnit;
                bool isSecureSocketLayer = this.ConnectionModel.Sync.ActiveDirectoryIsLDAPS;
                
                Connection con = this.ConnectionModel.Connection.Clone(false, false);
                CredentialTypeManager.PrepareCredentials(this.Engine, con, new CredentialResolveParameters(this.ConnectionModel.Connection) {CredentialConnectionID = this.ConnectionModel.Connection.ID.ToString()});
                string login = con.Sync.UserName;
                string password = con.Sync.Password;
                string domain = con.Sync.Domain;
                
                // Check for domain in the login and change the login to remove the domain
                if (login.Contains(@"\", StringComparison.Ordinal))
                {
                    string[] splitLogin = login.Split(@"\");
                    domain = splitLogin[0];
                    login = splitLogin[1];
                }

                switch (ConnectionModel.Connection.ActiveDirectoryConsole.DomainControllerSelection)
                {
                    case ActiveDirectoryDomainType.LocalDomain:

                        // In local domain mode the host field holds LDAP URLs, one per line. Only
                        // the first line is parsed, and it supplies the host, port and base DN in
                        // place of the separate settings.
                        var url = new LDAPUrl(host.Split("\n").First());
                        host = url.Host;
                        port = url.Port;
                        baseDistinguisedName = url.BaseDistinguisedName;
                        if (isSecureSocketLayer && port == 389)
                            port = 636; //use default LDAPS port
                        isSecureSocketLayer |= url.IsSecure;
                        break;
                    default:
                        break;
                }

                LDAPConnection connection = new LDAPConnection
                {
                    Host = host,
                    Login = login,
                    Password = password,
                    Domain = domain
                };

                // Certificate validation during the SSL handshake goes to SslCertificateCallback,
                // which asks the user.
                connection.SSLCertificateCallback += this.SslCertificateCallback;

                if (isSecureSocketLayer)
                {
                    connection.UseSSL = true;
                }

                // A port of 0 leaves the connection's own default port in place.
                if (port != 0)
                {
                    connection.Port = port;
                }

                LDAPResult result = connection.Connect();

                
                if (result.ResultCode != (uint)LDAPStatusCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }

                // The RootDSE is loaded before Bind; a failure at this step ends the test the same
                // way a connect failure does.
                result = connection.LoadRootDSE();
 
                
                if (result.ResultCode != (uint)LDAPStatusCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }

                result = connection.Bind();

                if (result.ResultCode != (uint)LDAPStatusCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }

                // The OU is checked only when set. An empty base DN skips the lookup, and the test
                // reports success after a bind alone.
                if (!string.IsNullOrEmpty(baseDistinguisedName))
                {
                    LDAPEntry entry = connection.GetEntry(baseDistinguisedName);

                    if (entry == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.InvalidOrganizationalUnit);
                        return;
                    }
                }

                UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message is shown to the user. The
                // finally block always hides the wait indicator, including on the early returns.
                LogManager.LogSilentError(ex);
                // Unlike Preview, the exception message is also shown to the user.
                UIManager.ShowErrorMessage(ex.Message);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }
        #endregion

        #endregion
    }
}
