/*
 * Runs a GTK settings page for a connection's extra information: a description in one of three
 * modes (plain text, rich text or URL), tags, alternate hosts, an expiration date, document export
 * and password options, and one flag for session script tools. The constructor builds the password
 * entry, hooks the calendar events, then fills the widgets from the connection in LoadSettings and
 * hides or shows parts of the page in SetControlStates. SaveInConnection later copies the widget
 * values back into a target connection. The event handlers keep the description stack, the hosts
 * grid and the calendar in step with their toggles, and report each expiration change through
 * OptionChangeManager.
 */
using System;
using System.Collections.Generic;
using Cairo;
using Cairo.Extensions;
using Client.Libs;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Source;
using Daldevel.Utils;
using Gdk;
using GLib.Extensions;
using Gtk;
using Color = Gdk.Color;
using InterfaceOrientation = Daldevel.RemoteDesktopManager.InterfaceOrientation;

namespace Client.Views.Connections
{
    /// <summary>
    /// The constructor uses the fields in the Glade region at once, so they must already be filled
    /// from the UI definition when its body runs.
    /// </summary>
    public class ConnectionMoreInformationSettingsView : BaseConnectionSettingsView
    {
        #region Fields Glade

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

        #endregion

        #region Fields

        /// <summary>
        /// Unlike the Glade fields, this wrapper is built in the constructor around the raw
        /// "txtPassword" entry and its visibility button.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        #endregion

        #region Constructor

        public ConnectionMoreInformationSettingsView(Connection connection)
            : base(connection)
        {
            // TouchConnection is given the edited connection, so the password wrapper works
            // against the same object this page loads from.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"))) {TouchConnection = this.Connection};
            
            // Both calendar signals go to OnDateChanged with its default null arguments, so
            // picking a day or moving to another month each reports the current expiration.
            this.calExpire.DaySelected += this.OnDateChanged;
            this.calExpire.MonthChanged += this.OnDateChanged;

            this.LoadSettings();
            this.SetControlStates();
        }

        #endregion

        #region Base class Overrides

        /// <summary>
        /// The widgets are written into connectionToSave, but the type checks use this.Connection,
        /// the one the page was loaded from. It always returns true. If no description radio is
        /// active, DescriptionMode keeps its previous value.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (this.radText.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Text;
            }
            else if (this.radRtf.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Rtf;
            }
            else if (this.radUrl.Active)
            {
                connectionToSave.DescriptionMode = DescriptionMode.Url;
            }

            // All three description fields are saved whatever mode is chosen, so switching the
            // mode keeps the text typed under the other modes.
            connectionToSave.Description = this.txtText.Buffer.Text;
            connectionToSave.DescriptionRtf = this.txtRtf.Buffer.Text;
            connectionToSave.DescriptionUrl = this.txtUrl.Text;
            connectionToSave.MetaInformation.Keywords = this.txtTags.Buffer.Text;
            connectionToSave.AlternalteHostVPNBefore = this.chkOpenVpnBefore.Active;

            // As with the description, if no radio in this group is active, AlternateHostMode is
            // left unchanged.
            if (this.radManual.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.Manual;
            }
            else if (this.radNone.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.None;
            }
            else if (this.radAutoDetectPing.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectionPing;
            }
            else if (this.radPromptForSelection.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectionPromptForSelection;
            }
            else if (this.radAutoDetectPortScan.Active)
            {
                connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectionPortScan;
            }

            // With mode None, the hosts text view itself is cleared before saving, so both the
            // page and the stored AlternateHosts end up empty.
            if (this.radNone.Active)
            {
                this.txtHosts.Buffer.Text = string.Empty;
            }

            connectionToSave.AlternateHosts = this.txtHosts.Buffer.Text;
            // When the box is unchecked, the expiration is stored as null and the calendar date is
            // ignored.
            connectionToSave.MetaInformation.Expiration = this.chkExpire.Active ? this.calExpire.Date : (DateTime?) null;
            // These document values are written for every connection type.
            connectionToSave.Document.AllowExport = this.chkAllowExport.Active;
            connectionToSave.Document.Password = this.txtPassword.Password;
            // Same test as in LoadSettings, so the tool flag is only read back for types whose
            // widget was filled.
            if (ConnectionDefinitionManager.IsSessionScriptToolType(this.Connection))
            {
                connectionToSave.Tools.AutomaticallyOpenTargetConnection = this.chkAutomaticallyOpenTargetConnection.Active;
            }
            
            return true;
        }

        #endregion

        #region Utils

        private void LoadSettings()
        {
            // Pages are removed by index. For VoltaGrid, PlayList and Sync, page 3 goes first:
            // removing page 2 first would shift the old page 3 down to index 2, and the second
            // call would then remove the wrong page.
            switch (this.Connection.ConnectionType)
            {
                case ConnectionType.WebBrowser:
                case ConnectionType.Document:

                    this.notebook.RemovePage(2);

                    break;

                case ConnectionType.VoltaGrid:
                case ConnectionType.PlayList:
                case ConnectionType.Sync:

                    this.notebook.RemovePage(3);
                    this.notebook.RemovePage(2);

                    break;
            }

            // Any mode other than Rtf or Url, including unknown values, selects the plain text
            // radio.
            switch (this.Connection.DescriptionMode)
            {
                case DescriptionMode.Rtf:
                    this.radRtf.Active = true;
                    break;

                case DescriptionMode.Url:
                    this.radUrl.Active = true;
                    break;

                default:
                    this.radText.Active = true;
                    break;
            }

            this.txtText.Buffer.Text = this.Connection.Description;
            this.txtRtf.Buffer.Text = this.Connection.DescriptionRtf;
            this.txtUrl.Text = this.Connection.DescriptionUrl;
            this.txtTags.Buffer.Text = this.Connection.MetaInformation.Keywords;

            // There is no default case, so a value not listed here leaves the group as the UI
            // definition set it.
            switch (this.Connection.AlternateHostMode)
            {
                case AlternateHostMode.None:
                    this.radNone.Active = true;
                    break;

                case AlternateHostMode.AutoDetectionPing:
                    this.radAutoDetectPing.Active = true;
                    break;

                case AlternateHostMode.AutoDetectionPromptForSelection:
                    this.radPromptForSelection.Active = true;
                    break;

                case AlternateHostMode.Manual:
                    this.radManual.Active = true;
                    break;
                case AlternateHostMode.AutoDetectionPortScan:
                    this.radAutoDetectPortScan.Active = true;
                    break;
            }

            this.chkOpenVpnBefore.Active = this.Connection.AlternalteHostVPNBefore;
            // The stored hosts are shown after ReplaceXmlLine; SaveInConnection writes the buffer
            // text back as it stands.
            this.txtHosts.Buffer.Text = this.Connection.AlternateHosts.ReplaceXmlLine();
            
            // When a template adds a duration, the expiry is calculated from the current moment
            // for new, new-from-template and duplicate entries. Existing entries that are edited
            // use the stored value instead.
            if (this.Connection.Template.ExpirationMode == TemplateExpirationMode.AddDuration && this.ConnectionEditMode is ConnectionEditMode.New or ConnectionEditMode.NewFromTemplate or ConnectionEditMode.Duplicate)
            {
                this.chkExpire.Active = true;
                // Months are added before days. For example, from January 31 with 1 month and 5
                // days, AddMonths gives the last day of February and five days follow from there.
                this.calExpire.Date = DateTime.Now.AddMonths(this.Connection.Template.ExpirationMonths).AddDays(this.Connection.Template.ExpirationDays);
            }
            else
            {
                this.chkExpire.Active = this.Connection.MetaInformation.Expiration.HasValue;
                // With no stored expiration, the calendar is preset one year ahead but the box
                // stays unchecked, so that date is only saved if the user checks it.
                this.calExpire.Date = this.Connection.MetaInformation.Expiration ?? DateTime.Now.AddYears(1);
            }

            // The export and password widgets are filled only for Document entries.
            if (this.Connection.ConnectionType == ConnectionType.Document)
            {
                this.chkAllowExport.Active = this.Connection.Document.AllowExport;
                this.txtPassword.Password = this.Connection.Document.Password;
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(this.Connection))
            {
                this.chkAutomaticallyOpenTargetConnection.Active = this.Connection.Tools.AutomaticallyOpenTargetConnection;
            }
        }

        /// <summary>
        /// Works out the connection's category flags once, then sets the visibility of the
        /// alternate host, other, document and session tool controls from them.
        /// </summary>
        private void SetControlStates()
        {
            bool isSession = ConnectionDefinitionManager.IsSessionType(this.Connection);
            bool isDataEntry = ConnectionDefinitionManager.IsDataEntryType(this.Connection);
            bool isCredential = ConnectionDefinitionManager.IsCredentialType(this.Connection);
            bool isDocumentEntry = ConnectionDefinitionManager.IsDocumentType(this.Connection);
            bool isVPNType = ConnectionDefinitionManager.IsVPNType(this.Connection);
            bool isSessionScriptToolType = ConnectionDefinitionManager.IsSessionScriptToolType(this.Connection);
            bool isSyncType = ConnectionDefinitionManager.IsSyncType(this.Connection);
            bool isPlaylistType = ConnectionDefinitionManager.IsPlaylistType(this.Connection);

            // Sync and playlist exclude alternate hosts even when the session or VPN test also
            // passes; for example, a type that counts as both session and sync shows no host
            // controls.
            bool showAlternateHosts = ((isSession || isVPNType) && !(isSyncType || isPlaylistType));

            // The radios, the hosts grid and the VPN check are hidden or shown together as one
            // block.
            foreach (Widget widget in new Widget[] {this.radNone, this.radPromptForSelection, this.radAutoDetectPing, this.radAutoDetectPortScan, this.radManual, this.gridHosts, this.chkOpenVpnBefore})
            {
                widget.Visible = showAlternateHosts;
            }

            bool showOtherTab = (isSession || isDataEntry || isCredential || isDocumentEntry || isVPNType || isSessionScriptToolType) && !(isSyncType || isPlaylistType);

            this.gridOther.Visible = showOtherTab;

            // Every widget in the document size group follows the document test, so the export and
            // password rows appear only for Document entries.
            this.sgDocument.Widgets.ForEach(widget => widget.Visible = isDocumentEntry);
            this.gridSessionTool.Visible = isSessionScriptToolType;
        }

        #endregion

        #region Events

        /// <summary>
        /// The dialog gets the keywords parsed from the current tag text and the engine's
        /// connections including sub-connections. Cancelling leaves the tags untouched. On OK the
        /// text is replaced by the selected keywords joined with single spaces, so "a" and "b"
        /// become "a b", and an empty selection clears it.
        /// </summary>
        private void OnAddTags(object sender, EventArgs args)
        {
            using (var frmKeywords = new AddKeywordWindow(KeywordsManager.GetKeywords(this.txtTags.Buffer.Text, EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections)))
            {
                if (frmKeywords.Run() != (int) ResponseType.Ok)
                {
                    return;
                }

                string keywords = string.Empty;
                foreach (string keyword in frmKeywords.SelectedKeywords)
                {
                    keywords += keyword + " ";
                }

                this.txtTags.Buffer.Text = keywords.TrimEnd();
            }
        }

        private void OnSelectHosts(object sender, EventArgs args)
        {
            // A null or empty path means nothing was picked; otherwise the host is appended on its
            // own line after any hosts already there.
            string strPath = UIManager.SelectHost();

            if (string.IsNullOrEmpty(strPath))
            {
                return;
            }

            this.txtHosts.Buffer.Text += strPath + Environment.NewLine;
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            // An empty result is treated as cancel, and the current password is kept.
            var newPassword = UIManager.ShowPasswordGenerator(true);

            if (string.IsNullOrEmpty(newPassword))
            {
                return;
            }

            this.txtPassword.Password = newPassword;
        }

        /// <summary>
        /// Maps each description radio to the stack child named "text", "rtf" or "url" and switches
        /// to it with no transition.
        /// </summary>
        private void OnDescriptionToggle(object sender, EventArgs args)
        {
            if (this.radText.Active)
            {
                this.stack.SetVisibleChildFull("text", StackTransitionType.None);
            }
            else if (this.radRtf.Active)
            {
                this.stack.SetVisibleChildFull("rtf", StackTransitionType.None);
            }
            else if (this.radUrl.Active)
            {
                this.stack.SetVisibleChildFull("url", StackTransitionType.None);
            }
        }

        private void OnAlternateHostsModeToggle(object sender, EventArgs args)
        {
            // The hosts grid is disabled, not hidden, for None, so its text stays visible until
            // SaveInConnection clears it.
            this.gridHosts.Sensitive = !this.radNone.Active;
        }

        /// <summary>
        /// Toggling the box switches the effective expiration between a date and null, so the
        /// change is reported here as well as on calendar moves.
        /// </summary>
        private void OnExpireToggle(object sender, EventArgs args)
        {
            this.calExpire.Sensitive = this.chkExpire.Active;
            this.OnDateChanged();
        }

        /// <summary>
        /// The null defaults let it be called directly as well as from signals. It reports
        /// "ExpirationDate" as the calendar date when the box is checked and null when it isn't.
        /// </summary>
        private void OnDateChanged(object? sender = null, EventArgs? args = null)
        {
            OptionChangeManager.SignalChanges(this, "ExpirationDate", this.chkExpire.Active ? calExpire.Date : (DateTime?) null); 
        }

        #endregion
    }
}
