/*
 * Edits one attribute of a directory entry in a modal dialog and writes the change back over an
 * LDAP connection. The schema entry's attributeSyntax picks the editor the stack shows: a spin
 * button for integers, a localized combo for booleans, and a text entry otherwise. Its SystemOnly
 * flag makes the dialog read-only. On OK the value is taken from the same editor and compared with
 * the stored text, then sent as a single Replace or Delete modification. The Clear button sets a
 * flag that forces the Delete path.
 */
using System.Linq;

using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using Daldevel.NetworkManagement.LDAP;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryPropertyValueEditorWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtName;
        [UI] private readonly Stack stkValue;
        [UI] private readonly Entry txtValue;
        [UI] private readonly SpinButton sbValue;
        [UI] private readonly ComboBox cbActiveDirectoryValueBoolean;
        [UI] private readonly ListStore storeActiveDirectoryValueBoolean;
        [UI] private readonly Button butClear;

        private readonly LDAPEntry entry;
        private readonly LDAPConnection ldapConnection;
        private readonly string propertyName;
        private readonly LDAPEntry schemaEntry;
        /// <summary>
        /// Set by OnClear and never reset; once true, SaveModification treats the new value as
        /// empty whatever the editors hold.
        /// </summary>
        private bool cleared;

        public ActiveDirectoryPropertyValueEditorWindow(LDAPEntry entry, LDAPEntry schemaEntry, string propertyName, LDAPConnection ldapConnection) : this(entry, schemaEntry, propertyName, ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        private ActiveDirectoryPropertyValueEditorWindow(LDAPEntry entry, LDAPEntry schemaEntry, string propertyName, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject("ActiveDirectoryPropertyValueEditorWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.entry = entry;
            this.schemaEntry = schemaEntry;
            this.propertyName = propertyName;
            this.ldapConnection = ldapConnection;

            cbActiveDirectoryValueBoolean.PopulateLocalized<ActiveDirectoryBooleanValue>(ActiveDirectoryBooleanValue.None);

            LoadDataInControls();
        }

        private void LoadDataInControls()
        {
            txtName.Text = this.propertyName;
            // First() throws when the schema entry has no attributeSyntax value, so the schema
            // entry must carry one.
            string attributeSyntax = this.schemaEntry.Properties["attributeSyntax"].First().StringValue;
            // The text entry is filled for every syntax, although it is only shown when the syntax
            // is neither integer nor boolean.
            this.txtValue.Text = this.entry.Properties[this.propertyName].ToString(attributeSyntax);
            if (attributeSyntax == LDAPSyntax.INTEGER)
            {
                this.sbValue.Text = this.entry.Properties[this.propertyName].ToString(attributeSyntax);
                this.stkValue.VisibleChild = this.sbValue;
            }
            else if (attributeSyntax == LDAPSyntax.BOOLEAN)
            {
                string value = this.entry.Properties[this.propertyName].ToString(attributeSyntax);
                // Directory booleans are stored as upper-case text, so the comparison is against
                // "TRUE" and "FALSE"; any other text leaves the combo as populated.
                if (value == bool.TrueString.ToUpper())
                {
                    cbActiveDirectoryValueBoolean.SetValue(ActiveDirectoryBooleanValue.True);
                }
                else if (value == bool.FalseString.ToUpper())
                {
                    cbActiveDirectoryValueBoolean.SetValue(ActiveDirectoryBooleanValue.False);
                }
                this.stkValue.VisibleChild = this.cbActiveDirectoryValueBoolean;
            }
            else
            {
                this.stkValue.VisibleChild = this.txtValue;
            }

            // For system-only attributes the Clear button and all three editors are disabled,
            // which leaves the dialog as a viewer.
            if (this.schemaEntry.Properties["SystemOnly"].First().StringValue == bool.TrueString.ToUpper())
            {
                this.butClear.Sensitive = false;
                this.txtValue.Sensitive = false;
                this.sbValue.Sensitive = false;
                this.cbActiveDirectoryValueBoolean.Sensitive = false;
            }
        }

        private void SaveModification()
        {
            UIManager.ShowWaitProgress(MsgResources.Saving);

            try
            {
                string attributeSyntax = this.schemaEntry.Properties["attributeSyntax"].First().StringValue;
                // The original is rendered with the same syntax as on load, so it compares like
                // for like with the editor text.
                string originalValue = this.entry.Properties[this.propertyName].ToString(attributeSyntax);
                string newValue = this.txtValue.Text;
                if (attributeSyntax == LDAPSyntax.INTEGER)
                {
                    newValue = this.sbValue.Text;
                }
                else if (attributeSyntax == LDAPSyntax.BOOLEAN)
                {
                    // Maps the combo back to the directory's upper-case text; any choice other
                    // than True or False yields empty text, which leads to a Delete.
                    ActiveDirectoryBooleanValue booleanAttributeValue = this.cbActiveDirectoryValueBoolean.GetSelectedValue<ActiveDirectoryBooleanValue>();
                    if (booleanAttributeValue == ActiveDirectoryBooleanValue.True)
                    {
                        newValue = bool.TrueString.ToUpper();
                    }
                    else if (booleanAttributeValue == ActiveDirectoryBooleanValue.False)
                    {
                        newValue = bool.FalseString.ToUpper();
                    }
                    else
                    {
                        newValue = string.Empty;
                    }
                }

                if (this.cleared)
                {
                    newValue = string.Empty;
                }

                LDAPModification ldapModification = null;
                // No request is sent when the text is unchanged. Example: stored "5" with spin
                // button "5" sends nothing, spin button "7" sends Replace with "7", and Clear
                // sends Delete naming the stored "5". When both old and new values are empty,
                // nothing is sent.
                if (newValue != originalValue)
                {
                    if (string.IsNullOrEmpty(newValue))
                    {
                        ldapModification = new LDAPModification { ModificationType = LDAPModificationType.Delete, AttributeName = this.propertyName, Values = new string[] { originalValue } };
                    }
                    else
                    {
                        ldapModification = new LDAPModification { ModificationType = LDAPModificationType.Replace, AttributeName = this.propertyName, Values = new string[] { newValue } };
                    }
                }

                if (ldapModification != null)
                {
                    LDAPResult ldapResult = this.ldapConnection.ModifyEntry(this.entry.DistinguishedName, new[] { ldapModification });
                    // A failed modify only shows the LDAP error; the finally block still hides the
                    // wait indicator.
                    if (ldapResult.ResultCode != (uint)LDAPResultCode.Success)
                    {
                        ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                    }
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// The editors are reset only for display; the cleared flag is what makes the save delete
        /// the attribute.
        /// </summary>
        private void OnClear(object sender, System.EventArgs args)
        {
            this.txtValue.Text = string.Empty;
            this.sbValue.Value = 0;
            this.cbActiveDirectoryValueBoolean.SetValue(ActiveDirectoryBooleanValue.False);
            this.cleared = true;
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            SaveModification();
        }
    }
}
