/*
 * Edits a connection's documentation settings: whether the documentation tab is shown, the
 * documentation type, the external documentation kind, a Confluence link and a title. The
 * constructor fills three enum combo boxes, each preselecting the connection's current value, and
 * copies the two text fields. Labels beside the combos show the inherited values computed by
 * HandbookManager. Changing a combo refreshes those labels and enables the external-only widgets.
 * SaveInConnection reads each combo's active row back through the shared value column and copies
 * the text fields into the target connection.
 */
namespace Client.Views.Connections
{
    using System.Runtime.CompilerServices;
    using Client.Utils;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;
    using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;

    public partial class ConnectionDocumentationSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the ListStore column holding the enum value. All three stores are read through
        /// it, so every store must keep its value in this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly ComboBox cbShowDocumentationTab;

        [Builder.Object]
        private readonly ListStore storeShowDocumentationTab;

        [Builder.Object]
        private readonly Label lblInheritedShowDocumentationTab;

        [Builder.Object]
        private readonly ComboBox cbDocumentationType;

        [Builder.Object]
        private readonly ListStore storeDocumentationType;

        [Builder.Object]
        private readonly Label lblInheritedDocumentationType;

        [Builder.Object]
        private readonly SizeGroup sgDocumentationType;

        [Builder.Object]
        private readonly ComboBox cbDocumentationExternalType;

        [Builder.Object]
        private readonly ListStore storeDocumentationExternalType;

        [Builder.Object]
        private readonly Entry txtConfluenceDocumentation;

        [Builder.Object]
        private readonly Button butNavigateConfluence;

        [Builder.Object]
        private readonly Entry txtDocumentationTitle;

        /// <summary>
        /// Setup order matters here: the combos and text fields are filled first, because
        /// SetControlStates reads the active row of cbDocumentationType to decide which widgets are
        /// enabled.
        /// </summary>
        public ConnectionDocumentationSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            // Each combo selects the entry's own value; the Is* predicates pick the row.
            this.cbShowDocumentationTab.PopulateLocalized<SecurityRoleOverride>(this.IsConnectionShowDocumentationTab);
            this.cbDocumentationType.PopulateLocalized<DocumentationType>(this.IsConnectionDocumentationType);
            this.cbDocumentationExternalType.PopulateLocalized<DocumentationExternalType>(this.IsConnectionDocumentationExternalType);
            this.txtConfluenceDocumentation.Text = this.Connection.ConfluenceDocumentationUrl;
            this.txtDocumentationTitle.Text = this.Connection.DocumentationTitle;
            // The type combo and its inherited label are shown only when the data source of the
            // connection's engine (or the default engine) reports documentation-type support.
            this.SetDocumentationTypeVisibility(this.cbDocumentationType);
            this.SetDocumentationTypeVisibility(this.lblInheritedDocumentationType);
            this.SetInheritedShowDocumentationTab();
            this.SetInheritedDocumentationType();
            this.SetControlStates();
        }

        /// <summary>
        /// Returns false, and the caller should treat the save as rejected, when a mandatory
        /// property fails or any combo has no active row. Values copied before the failing step
        /// stay on connectionToSave.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (this.ConnectionEditMode != ConnectionEditMode.BatchEdit)
            {
                // Batch edit skips the template's mandatory-property check. Mandatory rules are
                // taken from the template of the loaded connection, not from connectionToSave.
                if (this.VerifyMandatoryProperties(this.Connection.Template.MandatoryProperties) == false)
                {
                    return false;
                }
            }

            // The value is read from the store's value column rather than from the displayed text,
            // so the cast matches the enum the combo was populated with.
            if (this.cbShowDocumentationTab.GetActiveIter(out var iter))
            {
                connectionToSave.ShowDocumentationTab = (SecurityRoleOverride)this.storeShowDocumentationTab.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            else
            {
                return false;
            }

            if (this.cbDocumentationType.GetActiveIter(out var iter1))
            {
                connectionToSave.DocumentationType = (DocumentationType)this.storeDocumentationType.GetValue(iter1, COMBOBOX_COLUMN_VALUE);
            }
            else
            {
                return false;
            }

            if (this.cbDocumentationExternalType.GetActiveIter(out var iter2))
            {
                connectionToSave.DocumentationExternalType = (DocumentationExternalType)this.storeDocumentationExternalType.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
            }
            else
            {
                return false;
            }

            // Text fields are copied as typed, including empty strings. Variables are left
            // unresolved here and are only expanded when the link is opened.
            connectionToSave.ConfluenceDocumentationUrl = this.txtConfluenceDocumentation.Text;

            connectionToSave.DocumentationTitle = this.txtDocumentationTitle.Text;

            return true;
        }

        /// <summary>
        /// Only MandatoryProperty.Documentation is checked, against the Confluence link text; other
        /// properties fall through the switch. An empty array returns true, and the first failing
        /// property stops the loop.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach (var property in properties)
            {
                switch (property.Property)
                {
                    case MandatoryProperty.Documentation:
                    {
                        string documentation = this.txtConfluenceDocumentation.Text;
                        if (TemplateManager.VerifyMandatoryProperty(property, documentation) == false)
                        {
                            return false;
                        }
                    }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the documentation type inherited by this connection as localized enum text in the
        /// label beside the combo.
        /// </summary>
        private void SetInheritedDocumentationType()
        {
            var documentationType = HandbookManager.GetInheritedDocumentationType(this.Connection, null);

            this.lblInheritedDocumentationType.Text = LocalizationManager.GetEnumText(documentationType);
        }

        /// <summary>
        /// Same as SetInheritedDocumentationType, for the inherited documentation-tab visibility.
        /// </summary>
        private void SetInheritedShowDocumentationTab()
        {
            var tabVisibility = HandbookManager.GetInheritedDocumentationTabVisibility(this.Connection, null);

            this.lblInheritedShowDocumentationTab.Text = LocalizationManager.GetEnumText(tabVisibility);
        }

        /// <summary>
        /// Row-selection predicate passed to PopulateLocalized. It compares against the loaded
        /// Connection, not against the combo's current selection.
        /// </summary>
        private bool IsConnectionShowDocumentationTab(SecurityRoleOverride value)
        {
            return value == this.Connection.ShowDocumentationTab;
        }

        private bool IsConnectionDocumentationType(DocumentationType value)
        {
            return value == this.Connection.DocumentationType;
        }

        private bool IsConnectionDocumentationExternalType(DocumentationExternalType value)
        {
            return value == this.Connection.DocumentationExternalType;
        }

        /// <summary>
        /// Shared by the type combo and its inherited label so both are shown or hidden together.
        /// </summary>
        private void SetDocumentationTypeVisibility(Widget widget)
        {
            widget.Visible = EngineCurrencyManager.EngineOrDefault(this.Connection).DataSource.Handbook.IsSupportedDocumentationType;
        }

        /// <summary>
        /// The external documentation settings (its kind and the Confluence link) apply only while the entry's
        /// documentation is external.
        /// </summary>
        private void SetControlStates()
        {
            // When no row is active, this is false, so the external widgets are disabled.
            var isExternal = this.cbDocumentationType.GetActiveIter(out var iter)
                && (DocumentationType)this.storeDocumentationType.GetValue(iter, COMBOBOX_COLUMN_VALUE) == DocumentationType.External;

            this.cbDocumentationExternalType.Sensitive = isExternal;
            this.txtConfluenceDocumentation.Sensitive = isExternal;
            this.butNavigateConfluence.Sensitive = isExternal;
        }

        #region UI Events

        /// <summary>
        /// Variables in the link are replaced with values from the loaded connection before the
        /// browser opens it, so the field may hold a template rather than a literal URL.
        /// </summary>
        private void OnNavigateConfluence(object sender, System.EventArgs args)
        {
            var url = VariableManager.ReplaceVariables(this.txtConfluenceDocumentation.Text, this.Connection);

            WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// Refreshes the inherited label and re-evaluates which external widgets are enabled for
        /// the new type.
        /// </summary>
        private void OnDocumentationTypeChange(object sender, System.EventArgs args)
        {
            this.SetInheritedDocumentationType();
            this.SetControlStates();
        }

        /// <summary>
        /// Refreshes the inherited tab-visibility label; SetControlStates still keys only on the
        /// documentation type.
        /// </summary>
        private void OnShowDocumentationTabChange(object sender, System.EventArgs args)
        {
            this.SetInheritedShowDocumentationTab();
            this.SetControlStates();
        }

        #endregion
    }
}
