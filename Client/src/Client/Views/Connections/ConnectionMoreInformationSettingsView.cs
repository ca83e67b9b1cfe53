/*
 * Edits a connection's extra information: the description (text, RTF or URL), tags, alternate
 * hosts, expiration, document export and password, the session-tool auto-open option and the
 * default status. The constructor fills the Builder-bound widgets from Connection in LoadSettings.
 * SetControlStates then hides groups that do not apply to the connection's type, and RefreshStatus
 * builds the status menu button. Event handlers keep the description stack, the host grid and the
 * calendar's sensitivity in step with their radio and check buttons. SaveInConnection later copies
 * the widget state into whichever connection the caller passes.
 */
using System;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;

namespace Client.Views.Connections
{
    public class ConnectionMoreInformationSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Notebook notebook;
        [Builder.Object] private readonly Stack stack;
        [Builder.Object] private readonly RadioButton radText;
        [Builder.Object] private readonly RadioButton radRtf;
        [Builder.Object] private readonly RadioButton radUrl;
        [Builder.Object] private readonly TextView txtText;
        [Builder.Object] private readonly TextView txtRtf;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly TextView txtTags;
        [Builder.Object] private readonly RadioButton radNone;
        [Builder.Object] private readonly RadioButton radPromptForSelection;
        [Builder.Object] private readonly RadioButton radAutoDetectPing;
        [Builder.Object] private readonly RadioButton radAutoDetectPortScan;
        [Builder.Object] private readonly RadioButton radManual;
        [Builder.Object] private readonly Grid gridHosts;
        [Builder.Object] private readonly CheckButton chkOpenVpnBefore;
        [Builder.Object] private readonly TextView txtHosts;
        [Builder.Object] private readonly Grid gridOther;
        [Builder.Object] private readonly Grid gridSessionTool;
        [Builder.Object] private readonly CheckButton chkExpire;
        [Builder.Object] private readonly Calendar calExpire;
        [Builder.Object] private readonly CheckButton chkAllowExport;
        [Builder.Object] private readonly SizeGroup sgDocument;
        [Builder.Object] private readonly CheckButton chkAutomaticallyOpenTargetConnection;
        /// <summary>
        /// Placeholder from the Builder file; CreateStatusButton swaps it for a StatusMenuButton
        /// held in mnuDefaultStatus.
        /// </summary>
        [Builder.Object] private readonly MenuButton _mnuDefaultStatus;
        /// <summary>
        /// Built by hand from the raw "txtPassword" and "butPasswordVisibility" objects rather than
        /// through a Builder.Object field.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly ConnectionEditMethod connectionEditMethod;
        /// <summary>
        /// Stays null until RefreshStatus creates the button, which makes that creation happen
        /// once.
        /// </summary>
        private StatusMenuButton mnuDefaultStatus;

        /// <summary>
        /// The base always receives ConnectionEditMode.Normal, whatever connectionEditMethod is.
        /// </summary>
        public ConnectionMoreInformationSettingsView(ConnectionEngine engine, Connection connection,
            ConnectionEditMethod connectionEditMethod)
            : base(engine, connection, ConnectionEditMode.Normal)
        {
            this.connectionEditMethod = connectionEditMethod;

            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility")))
            {
                TouchConnection = Connection
            };
            
            // Both handlers are hooked before LoadSettings writes calExpire.Date, so the date set
            // during loading can already reach OnDateChanged.
            calExpire.DaySelected += OnDateChanged;
            calExpire.MonthChanged += OnDateChanged;
            
            // LoadSettings must run before SetControlStates and RefreshStatus, since those only
            // adjust visibility and add the status button on top of the loaded values.
            LoadSettings();
            SetControlStates();
            RefreshStatus(firstLoad: true);
        }

        /// <summary>
        /// Only fields this view owns are written, and it always reports success. The type checks
        /// below read this view's Connection, not connectionToSave.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // If none of the three description radios is active, DescriptionMode keeps its
            // previous value.
            if (radText.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Text;
            }
            else if (radRtf.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Rtf;
            }
            else if (radUrl.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Url;
            }

            // All three description variants are saved whatever the mode, so switching modes does
            // not discard the other texts.
            connectionToSave.Description = txtText.Buffer.Text;
            connectionToSave.DescriptionRtf = txtRtf.Buffer.Text;
            connectionToSave.DescriptionUrl = txtUrl.Text;
            connectionToSave.MetaInformation.Keywords = txtTags.Buffer.Text;

            connectionToSave.AlternalteHostVPNBefore = chkOpenVpnBefore.Active;
            // The ping radio maps to AutoDetect and the port-scan radio to AutoDetectTcp. If no
            // radio is active, the mode is left unchanged.
            if (radManual.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.Manual;
            }
            else if (radNone.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.None;
            }
            else if (radAutoDetectPing.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetect;
            }
            else if (radPromptForSelection.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.PromptForSelection;
            }
            else if (radAutoDetectPortScan.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectTcp;
            }

            // With mode None the host list is cleared in the widget itself, so an empty list is
            // stored and also shown.
            if (radNone.Active)
            {
                txtHosts.Buffer.Text = string.Empty;
            }

            connectionToSave.AlternateHosts = txtHosts.Buffer.Text;

            // Unchecking the expiry box stores null, whatever date the calendar shows.
            connectionToSave.MetaInformation.Expiration = chkExpire.Active ? calExpire.Date : (DateTime?)null;

            if (Connection.ConnectionType == ConnectionType.Document)
            {
                connectionToSave.Document.AllowExport = chkAllowExport.Active;

                connectionToSave.Document.Password = txtPassword.Password;
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(Connection))
            {
                connectionToSave.Tools.AutomaticallyOpenTargetConnection = chkAutomaticallyOpenTargetConnection.Active;
            }
            
            return true;
        }

        /// <summary>
        /// isNew is passed through to StatusMenuButton, which decides how a new entry is presented.
        /// </summary>
        private void CreateStatusButton(bool isNew)
        {
            mnuDefaultStatus = new StatusMenuButton(Engine, Connection, isNew);
            _mnuDefaultStatus.ReplaceBy(mnuDefaultStatus);
        }

        private void LoadSettings()
        {
            // For these types the notebook's third page (index 2) is removed. The index is
            // positional, so reordering pages in the layout changes which tab disappears.
            switch (Connection.ConnectionType)
            {
                case ConnectionType.RemoteDesktopManagerDataSource:
                case ConnectionType.SessionTool:
                case ConnectionType.TerminalTool:
                    notebook.RemovePage(2);
                    break;
            }

            // Text and any unlisted mode both select the plain-text radio.
            switch (Connection.DescriptionMode)
            {
                case DescriptionMode.Rtf:
                    radRtf.Active = true;
                    break;
                case DescriptionMode.Url:
                    radUrl.Active = true;
                    break;
                default:
                    radText.Active = true;
                    break;
            }

            txtText.Buffer.Text = Connection.Description;

            txtRtf.Buffer.Text = Connection.DescriptionRtf;

            txtUrl.Text = Connection.DescriptionUrl;

            txtTags.Buffer.Text = Connection.MetaInformation.Keywords;

            // There is no default case: for an unlisted mode, no radio is set here and the group's
            // initial choice remains.
            switch (Connection.AlternateHostMode)
            {
                case AlternateHostMode.None:
                    radNone.Active = true;
                    break;
                case AlternateHostMode.AutoDetect:
                    radAutoDetectPing.Active = true;
                    break;
                case AlternateHostMode.PromptForSelection:
                    radPromptForSelection.Active = true;
                    break;
                case AlternateHostMode.Manual:
                    radManual.Active = true;
                    break;
                case AlternateHostMode.AutoDetectTcp:
                    radAutoDetectPortScan.Active = true;
                    break;
            }

            chkOpenVpnBefore.Active = Connection.AlternalteHostVPNBefore;
            txtHosts.Buffer.Text = StringUtils.ReplaceXmlLine(Connection.AlternateHosts);

            // An AlwaysRenew template forces a fresh expiry unless the edit is temporary or
            // updates the template. For example, 3 months and 10 days in the template gives today
            // plus 3 months, then plus 10 days.
            if (Connection.Template.ExpirationMode == TemplateExpirationMode.AlwaysRenew
                && ConnectionEditMode != ConnectionEditMode.TemporaryEdit
                && ConnectionEditMode != ConnectionEditMode.QuickTemporaryEdit
                && ConnectionEditMode != ConnectionEditMode.UpdateTemplate)
            {
                chkExpire.Active = true;

                calExpire.Date = DateTime.Now.AddMonths(Connection.Template.ExpirationMonths)
                    .AddDays(Connection.Template.ExpirationDays);
            }
            else
            {
                chkExpire.Active = Connection.MetaInformation.Expiration.HasValue;
                // With no stored expiration, the calendar shows one year from now while the box
                // stays unchecked, so nothing is saved unless the user ticks it.
                calExpire.Date = Connection.MetaInformation.Expiration ?? DateTime.Now.AddYears(1);
            }

            // Document fields are only loaded for document entries; for other types they keep
            // their Builder defaults and are not saved.
            if (Connection.ConnectionType == ConnectionType.Document)
            {
                this.chkAllowExport.Active = Connection.Document.AllowExport;
                txtPassword.Password = Connection.Document.Password;
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(Connection))
            {
                chkAutomaticallyOpenTargetConnection.Active =
                    Connection.Tools.AutomaticallyOpenTargetConnection;
            }
        }

        /// <summary>
        /// A new or duplicated entry gets HandleNewEntryOverride only on the first call. The status
        /// button is created once, flagged as new for the same two edit methods.
        /// </summary>
        private void RefreshStatus(bool firstLoad = false)
        {
            if (connectionEditMethod is ConnectionEditMethod.New or ConnectionEditMethod.Duplicate 
                && firstLoad)
            {
                ConnectionStatusUIManager.HandleNewEntryOverride(Engine, Connection);
            }

            if (mnuDefaultStatus == null)
            {
                CreateStatusButton(connectionEditMethod is ConnectionEditMethod.New or ConnectionEditMethod.Duplicate);
            }
        }

        private void SetControlStates()
        {
            // Each flag comes from the connection's type. Together they decide which optional
            // groups stay visible.
            var isSession = ConnectionDefinitionManager.IsSessionType(Connection);
            var isDataEntry = ConnectionDefinitionManager.IsDataEntryType(Connection);
            var isCredential = ConnectionDefinitionManager.IsCredentialType(Connection);
            var isDocumentEntry = ConnectionDefinitionManager.IsDocumentType(Connection);
            var isVPN = ConnectionDefinitionManager.IsVPNType(Connection);
            var isSessionScriptTool = ConnectionDefinitionManager.IsSessionScriptToolType(Connection);
            var isSynchronization = ConnectionDefinitionManager.IsSyncType(Connection);
            var isPlaylistEntry = ConnectionDefinitionManager.IsPlaylistType(Connection);
            var isContact = ConnectionDefinitionManager.IsContactType(Connection);

            // ReSharper disable once SuggestVarOrType_BuiltInTypes
            bool isOtherInformation = (isSession || isDataEntry || isCredential || isDocumentEntry || isVPN || isSessionScriptTool ||
                isContact) && !isSynchronization && !isPlaylistEntry;
            this.gridOther.Visible = isOtherInformation;
            // The size group doubles as the set of document-only widgets, shown or hidden
            // together.
            sgDocument.Widgets.ForEach(widget => widget.Visible = isDocumentEntry);
            gridSessionTool.Visible = isSessionScriptTool;
        }

        /// <summary>
        /// Offers keywords built from the current tag text and the current UI engine's connections.
        /// On OK, the selected keywords replace the tags, joined by single spaces.
        /// </summary>
        private void OnAddTags(object sender, EventArgs args)
        {
            // ReSharper disable once JoinDeclarationAndInitializer
            string text;

           var keywords = KeywordsManager.GetKeywords(txtTags.Buffer.Text, EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections);

            // The using declaration disposes the dialog when the method returns, including on
            // cancel.
            using var window = new AddKeywordWindow(keywords);
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // Selecting "a" and "b" builds "a b ", and TrimEnd stores "a b". An empty selection
            // clears the tags.
            text = string.Empty;
            foreach (string stringValue in window.SelectedKeywords)
            {
                text += stringValue + " ";
            }

            txtTags.Buffer.Text = text.TrimEnd();
        }

        /// <summary>
        /// Appends the chosen host as a new line. A null or empty result leaves the list unchanged.
        /// </summary>
        private void OnSelectHosts(object sender, EventArgs args)
        {
            string result = UIManager.SelectHost();
            if (String.IsNullOrEmpty(result))
            {
                return;
            }

            txtHosts.Buffer.Text = txtHosts.Buffer.Text + result + Environment.NewLine;
        }

        /// <summary>
        /// An empty or null generator result keeps the current password.
        /// </summary>
        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(Engine, true);
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            
            txtPassword.Password = password;
        }

        /// <summary>
        /// The stack children are addressed by the names "text", "rtf" and "url", switched without
        /// animation.
        /// </summary>
        private void OnDescriptionToggle(object sender, EventArgs args)
        {
            if (radText.Active)
            {
                stack.SetVisibleChildFull("text", StackTransitionType.None);
            }
            else if (radRtf.Active)
            {
                stack.SetVisibleChildFull("rtf", StackTransitionType.None);
            }
            else if (radUrl.Active)
            {
                stack.SetVisibleChildFull("url", StackTransitionType.None);
            }
        }

        /// <summary>
        /// The host grid is editable for every mode except None.
        /// </summary>
        private void OnAlternateHostsModeToggle(object sender, EventArgs args)
        {
            gridHosts.Sensitive = !radNone.Active;
        }

        /// <summary>
        /// Besides enabling the calendar, this sends the new expiry value, which is null when the
        /// box is unchecked.
        /// </summary>
        private void OnExpireToggle(object sender, EventArgs args)
        {
            calExpire.Sensitive = chkExpire.Active;
            OnDateChanged();
        }

        /// <summary>
        /// The optional parameters let this be called directly as well as by calendar signals. It
        /// signals "ExpirationDate" with the same value that SaveInConnection would store.
        /// </summary>
        private void OnDateChanged(object sender = default, EventArgs args = default)
        {
            OptionChangeManager.SignalChanges(this, "ExpirationDate", chkExpire.Active ? calExpire.Date : (DateTime?)null);
        }
    }
}
