/*
 * A batch-edit page for the "more information" settings of connections: description, tags,
 * alternate hosts and expiration. The constructors label two override checkboxes and call
 * LoadSettings. LoadSettings drops notebook pages that don't apply to the connection type and
 * fills the widgets from Connection. Each page has its own override checkbox, and SaveInConnection
 * writes a page's values into the target connection only when that checkbox is checked. The toggle
 * and page-switch handlers all call SetControlStates, which shows only the current page's override
 * checkbox and enables each page's content according to its override.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Views.Connections;
using Client.Windows;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.BatchEditViews
{

    /// <summary>
    /// The Connection MoreInformation settings view.
    /// </summary>
    public class BatchEditConnectionMoreInformationSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        /// <summary>
        /// Widgets from the Glade layout named by GetGladePath. The four override checkboxes decide
        /// which pages SaveInConnection copies into the target connection.
        /// </summary>
        [Builder.Object]
        private readonly CheckButton chkOverrideDescription;
        [Builder.Object]
        private readonly CheckButton chkOverrideTags;
        [Builder.Object]
        private readonly CheckButton chkOverrideAlternateHosts;
        [Builder.Object]
        private readonly CheckButton chkOverrideOther;

        // Main
        [Builder.Object]
        private readonly Notebook notebook;

        // Description
        [Builder.Object]
        private readonly Stack stack;
        [Builder.Object]
        private readonly RadioButton radText;
        [Builder.Object]
        private readonly RadioButton radRtf;
        [Builder.Object]
        private readonly RadioButton radUrl;
        [Builder.Object]
        private readonly TextView txtText;
        [Builder.Object]
        private readonly TextView txtRtf;
        [Builder.Object]
        private readonly Entry txtUrl;
        [Builder.Object]
        private readonly Box boxDescription;

        // Tags
        [Builder.Object]
        private readonly TextView txtTags;
        [Builder.Object]
        private readonly Box boxTags;

        // Alternate hosts
        [Builder.Object]
        private readonly RadioButton radNone;
        [Builder.Object]
        private readonly RadioButton radPromptForSelection;
        [Builder.Object]
        private readonly RadioButton radAutoDetectPing;
        [Builder.Object]
        private readonly RadioButton radAutoDetectPortScan;
        [Builder.Object]
        private readonly RadioButton radManual;
        [Builder.Object]
        private readonly Grid gridHosts;
        [Builder.Object]
        private readonly CheckButton chkOpenVpnBefore;
        [Builder.Object]
        private readonly TextView txtHosts;
        [Builder.Object]
        private readonly Box boxAlternateHosts;

        // Other
        [Builder.Object]
        private readonly CheckButton chkExpire;
        [Builder.Object]
        private readonly Calendar calExpire;
        [Builder.Object]
        private readonly Grid gridOther;


        #endregion

        #region Constructors

        public BatchEditConnectionMoreInformationSettingsView(Connection connection)
            : base(connection, ConnectionEditMode.Batch, GetGladePath())
        {
            // Both labels are built from the shared "override X" format string. The description
            // and tags checkboxes keep the labels from the layout.
            chkOverrideAlternateHosts.Label = string.Format(UIResources.lblOverrideX, UIResources.gbAlternateHost);
            chkOverrideOther.Label = string.Format(UIResources.lblOverrideX, UIResources.lblOther);

            // This runs after the base constructor, so Connection and the bound widgets are
            // available.
            LoadSettings();
        }

        /// <summary>
        /// The page on the given engine, with the same setup as the connection form.
        /// </summary>
        public BatchEditConnectionMoreInformationSettingsView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.Batch, GetGladePath())
        {
            chkOverrideAlternateHosts.Label = string.Format(UIResources.lblOverrideX, UIResources.gbAlternateHost);
            chkOverrideOther.Label = string.Format(UIResources.lblOverrideX, UIResources.lblOther);

            LoadSettings();
        }

        #endregion

        #region Base Class Overriden Methods

        /// <summary>
        /// Returns false, writing nothing, when a mandatory description check fails. Otherwise it
        /// writes each section whose override is checked and returns true. Sections left unchecked
        /// keep the target connection's own values, which is what lets one batch edit change only
        /// chosen fields across many connections.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            #region Description Page

            // The mandatory check is skipped only in New, Clone and Duplicate modes. This view is
            // always constructed with Batch, so the check runs, and it reads the text buffer even
            // when the description override is unchecked.
            if (ConnectionEditMode != ConnectionEditMode.New &&
                ConnectionEditMode != ConnectionEditMode.Clone &&
                ConnectionEditMode != ConnectionEditMode.Duplicate &&
                !VerifyMandatoryProperties(connectionToSave.Template.MandatoryProperties))
            {
                return false;
            }

            if (chkOverrideDescription.Active)
            {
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

                // All three description variants are copied whatever mode is selected, so
                // switching the mode does not lose the text of the others.
                connectionToSave.Description = txtText.Buffer.Text;
                connectionToSave.DescriptionRtf = txtRtf.Buffer.Text;
                connectionToSave.DescriptionUrl = txtUrl.Text;
            }

            #endregion

            #region Tags Page

            if (chkOverrideTags.Active)
            {
                connectionToSave.MetaInformation.Keywords = txtTags.Buffer.Text;
            }

            #endregion

            #region AlternateHosts Page

            if (chkOverrideAlternateHosts.Active)
            {
                // The VPN flag belongs to the alternate hosts override and is written whenever
                // that section is overridden.
                connectionToSave.AlternalteHostVPNBefore = chkOpenVpnBefore.Active;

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
                    connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectPing;
                }
                else if (radPromptForSelection.Active)
                {
                    connectionToSave.AlternateHostMode = AlternateHostMode.PromptForSelection;
                }
                else if (radAutoDetectPortScan.Active)
                {
                    connectionToSave.AlternateHostMode = AlternateHostMode.AutoDetectPortScan;
                }

                // With None selected, the widget is cleared first, so the target's host list
                // becomes an empty string rather than the hidden leftover text.
                if (radNone.Active)
                {
                    txtHosts.Buffer.Text = string.Empty; // Force the value to nothing
                }
                connectionToSave.AlternateHosts = txtHosts.Buffer.Text;
            }

            #endregion

            #region Other Page

            if (chkOverrideOther.Active)
            {
                // Unchecking the expire box clears any existing expiration (null) on every target
                // connection.
                connectionToSave.MetaInformation.Expiration = chkExpire.Active ? calExpire.Date : (DateTime?)null;
            }

            #endregion

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes inapplicable pages, then loads the description, tags, alternate hosts and
        /// expiration widgets from Connection in that order.
        /// </summary>
        private void LoadSettings()
        {
            switch (Connection.ConnectionType)
            {
                case ConnectionType.Group:
                case ConnectionType.ManagedCredentials:
                    // p1 : Remove Alternate Host
                    notebook.RemovePage(2);
                    break;

                case ConnectionType.Document:
                case ConnectionType.Tunnel:
                case ConnectionType.Browser:
                    // p2 : Remove Alternate Host
                    // p3 : Remove Other
                    notebook.RemovePage(3);
                    // Index 3 is removed before index 2 because removing 2 first would shift the
                    // Other page down to index 2. Index 3 would then name a different page or
                    // none.
                    notebook.RemovePage(2);
                    break;
            }

            // Load Description
            switch (Connection.DescriptionMode)
            {
                case DescriptionMode.Text:
                    radText.Active = true;
                    break;

                case DescriptionMode.Rtf:
                    radRtf.Active = true;
                    break;

                case DescriptionMode.Url:
                    radUrl.Active = true;
                    break;

                // Any unrecognised description mode is shown as plain text.
                default:
                    radText.Active = true;
                    break;
            }

            txtText.Buffer.Text = Connection.Description;
            txtRtf.Buffer.Text = Connection.DescriptionRtf;
            txtUrl.Text = Connection.DescriptionUrl;

            // Load Tags
            txtTags.Buffer.Text = Connection.MetaInformation.Keywords;

            // Load Alternate Hosts
            switch (Connection.AlternateHostMode)
            {
                // There is no default branch, so an unmatched mode leaves the radio group as the
                // layout set it.
                case AlternateHostMode.None:
                    radNone.Active = true;
                    break;

                case AlternateHostMode.AutoDetectPing:
                    radAutoDetectPing.Active = true;
                    break;

                case AlternateHostMode.PromptForSelection:
                    radPromptForSelection.Active = true;
                    break;

                case AlternateHostMode.Manual:
                    radManual.Active = true;
                    break;

                case AlternateHostMode.AutoDetectPortScan:
                    radAutoDetectPortScan.Active = true;
                    break;
            }

            chkOpenVpnBefore.Active = Connection.AlternalteHostVPNBefore;

            // The stored host list passes through StringUtils.ReplaceXmlLine before display.
            // SaveInConnection writes the buffer back without reversing this.
            txtHosts.Buffer.Text = StringUtils.ReplaceXmlLine(Connection.AlternateHosts);

            // Load Other
            switch (Connection.Template.ExpirationMode)
            {
                case TemplateExpirationMode.Never:
                    break;

                // For automatic expiration outside New, Clone and Duplicate (so always here, in
                // Batch), the box is checked and the date is set from today. For example, 6 months
                // and 15 days from Jan 10 gives Jul 25. The early return skips the stored
                // expiration below.
                case TemplateExpirationMode.Automatic:
                    if (ConnectionEditMode != ConnectionEditMode.New &&
                        ConnectionEditMode != ConnectionEditMode.Clone &&
                        ConnectionEditMode != ConnectionEditMode.Duplicate)
                    {
                        chkExpire.Active = true;
                        calExpire.Date = DateTime.Now.AddMonths(Connection.Template.ExpirationMonths).AddDays(Connection.Template.ExpirationDays);
                        return;
                    }
                    break;
            }

            // Never, and Automatic in New, Clone or Duplicate mode, fall through to here. With no
            // stored date, the calendar still shows one year ahead but the box stays unchecked.
            chkExpire.Active = Connection.MetaInformation.Expiration.HasValue;
            calExpire.Date = Connection.MetaInformation.Expiration ?? DateTime.Now.AddYears(1);
        }

        /// <summary>
        /// Only Description entries are checked, and only against the plain-text buffer, even when
        /// RTF or URL mode is selected. The first failure returns false, and an empty array returns
        /// true.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach (var mandatory in properties)
            {
                if (mandatory.Property == MandatoryProperty.Description)
                {
                    string text = txtText.Buffer.Text;
                    if (!TemplateManager.VerifyMandatoryProperty(mandatory, text))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Recomputes sensitivity and visibility from the current radio, checkbox and page state.
        /// Every handler except the add/select and description ones calls it, so it must stay free
        /// of side effects on the connection.
        /// </summary>
        private void SetControlStates()
        {
            gridHosts.Sensitive = !radNone.Active;
            calExpire.Sensitive = chkExpire.Active;

            // Only one checkbox at a time can be visible
            chkOverrideDescription.Visible = notebook.CurrentPageWidget == boxDescription;
            // The comparisons use page widgets rather than indexes, so they still hold after
            // LoadSettings removes pages.
            chkOverrideTags.Visible = notebook.CurrentPageWidget == boxTags;
            chkOverrideAlternateHosts.Visible = notebook.CurrentPageWidget == boxAlternateHosts;
            chkOverrideOther.Visible = notebook.CurrentPageWidget == gridOther;

            // A page's content stays disabled until its override is checked, matching what
            // SaveInConnection will write.
            boxDescription.Sensitive = chkOverrideDescription.Active;
            boxTags.Sensitive = chkOverrideTags.Active;
            boxAlternateHosts.Sensitive = chkOverrideAlternateHosts.Active;
            gridOther.Sensitive = chkOverrideOther.Active;
        }

        #endregion

        #region Events Handlers

        private void OnAddTags(object sender, EventArgs args)
        {
            // The dialog is seeded with the keywords parsed from the current tags text plus those
            // of the current UI engine's connections. `using` disposes the window after Run
            // returns.
            using (var win = new AddKeywordWindow(KeywordsManager.GetKeywords(txtTags.Buffer.Text, EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections)))
            {
                if (win.Run() == (int)ResponseType.Ok)
                {
                    // On OK the existing tags are replaced, not merged, with the selected keywords
                    // joined by single spaces. For example, a and b give "a b".
                    var tags = string.Empty;
                    foreach (var tag in win.SelectedKeywords)
                    {
                        tags += tag + " ";
                    }
                    txtTags.Buffer.Text = tags.TrimEnd();
                }
            }
        }

        private void OnOverrideToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSelectHosts(object sender, EventArgs args)
        {
            var host = UIManager.SelectHost(null);

            // A null or empty result means nothing was chosen, and the text is left unchanged.
            if (string.IsNullOrEmpty(host))
            {
                return;
            }

            // Each selected host is appended on its own line, so repeated selections build a
            // newline-separated list and duplicates are not filtered.
            txtHosts.Buffer.Text += host + Environment.NewLine;
        }

        private void OnSwitchPage(object sender, SwitchPageArgs args)
        {
            SetControlStates();
        }

        private void OnDescriptionToggle(object sender, EventArgs args)
        {
            if (radText.Active)
            {
                // The child names "text", "rtf" and "url" must match the stack children in the
                // Glade layout. With no transition, the switch is immediate.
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

        private void OnAlternateHostsModeToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnExpireToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
