/*
 * Edits a multi-valued attribute of one directory entry. Existing values are loaded into a list
 * with their formatted text in column 0 and the raw value in column 1, and Add and Remove change
 * only that list. On OK, column 1 of the list is compared against the entry's values as passed in.
 * The differences are sent as Add and Remove modifications in one ModifyEntry call. The editing
 * controls are disabled when the schema marks the attribute SystemOnly.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System.Collections.Generic;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryPropertyListEditorWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtName = null!;
        [UI] private readonly Entry txtValue = null!;
        [UI] private readonly Button butAdd = null!;
        [UI] private readonly Button butRemove = null!;
        [UI] private readonly TreeView tvValues = null!;
        [UI] private readonly ListStore storeValues = null!;

        /// <summary>
        /// The entry as given by the caller. It is the baseline the save compares against and is
        /// never re-read here.
        /// </summary>
        private readonly LDAPEntry entry;
        private readonly LDAPConnection ldapConnection;
        private readonly string propertyName;
        private readonly LDAPEntry schemaEntry;

        public ActiveDirectoryPropertyListEditorWindow(LDAPEntry entry, LDAPEntry schemaEntry, string propertyName, LDAPConnection ldapConnection) : this(entry, schemaEntry, propertyName, ldapConnection, BuilderHelper.CreateBuilder())
        {
            
        }

        private ActiveDirectoryPropertyListEditorWindow(LDAPEntry entry, LDAPEntry schemaEntry, string propertyName, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryPropertyListEditorWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.entry = entry;
            this.schemaEntry = schemaEntry;
            this.propertyName = propertyName;
            this.ldapConnection = ldapConnection;

            this.LoadDataInControls();
        }

        private void LoadDataInControls()
        {
            txtName.Text = propertyName;

            // Each value is displayed using the attribute's schema syntax, while the raw value
            // goes in column 1 for saving.
            string? schemaSyntax = schemaEntry.Properties["attributeSyntax"].First().StringValue;

            foreach (var property in entry.Properties[propertyName])
            {
                storeValues.AppendValues(property.ToString(schemaSyntax), property);
            }

            // For SystemOnly attributes the value box and both buttons are disabled, which leaves
            // the list read-only.
            if (schemaEntry.Properties["SystemOnly"].First().StringValue == "TRUE")
            {
                this.txtValue.Sensitive = false;
                this.butRemove.Sensitive = false;
                this.butAdd.Sensitive = false;
            }
        }

        private void SaveModification()
        {
            UIManager.ShowWaitProgress(MsgResources.Saving);

            try
            {
                var modifications = new List<LDAPModification>();
                // The values the entry held when the window was opened; the list rows are compared
                // against these.
                var attributes = this.entry.Properties[this.propertyName];

                var newValues = new List<Asn1OctetString>();

                // Returning false keeps GTK's Foreach going, so column 1 of every row is
                // collected.
                storeValues.Foreach((m, _, i) =>
                {
                    if (m.GetValue(i, 1) is Asn1OctetString attributeValue)
                    {
                        newValues.Add(attributeValue);
                    }

                    return false;
                });

                // Rows not in the original become Add modifications, and originals missing from
                // the list become Remove, matched by Contains on Asn1OctetString. Example:
                // original {x, y} and list {y, z} give Add z and Remove x.
                foreach (var newValue in newValues)
                {
                    if (!attributes.Contains(newValue))
                    {
                        var modification = new LDAPModification()
                        {
                            ModificationType = LDAPModificationType.Add,
                            AttributeName = this.propertyName,
                            Values = new[] { newValue.StringValue }
                        };
                        modifications.Add(modification);
                    }
                }

                foreach (var attribute in attributes)
                {
                    if (!newValues.Contains(attribute))
                    {
                        var modification = new LDAPModification()
                        {
                            ModificationType = LDAPModificationType.Remove,
                            AttributeName = this.propertyName,
                            Values = new[] { attribute.StringValue }
                        };
                        modifications.Add(modification);
                    }
                }

                // Nothing is sent when the values match, and a failing result is reported by
                // message only. There is no catch here, so an exception propagates after finally
                // hides the wait indicator.
                if (modifications.Count > 0)
                {
                    var ldapResult = this.ldapConnection.ModifyEntry(this.entry.DistinguishedName, modifications.ToArray());

                    if (ldapResult.ResultCode != 0)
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

        private void OnAdd(object? sender, System.EventArgs args)
        {
            // The trimmed text is both shown and stored as the raw value, so leading and trailing
            // spaces are not saved. The new row is selected so Remove can act on it at once.
            string value = txtValue.Text.Trim();
            Asn1OctetString octetString = new Asn1OctetString(value);
            TreeIter iter = storeValues.AppendValues(value, octetString);
            txtValue.Text = string.Empty;
            tvValues.Selection.SelectIter(iter);
        }

        private void OnRemove(object? sender, System.EventArgs args)
        {
            if (!this.tvValues.Selection.GetSelected(out var treeIter))
            {
                return;
            }

            this.storeValues.Remove(ref treeIter);
        }

        private void OnValueChange(object? sender, System.EventArgs args)
        {
            // Add is enabled only when the box holds non-whitespace text.
            this.butAdd.Sensitive = !string.IsNullOrWhiteSpace(this.txtValue.Text);
        }

        private void OnSelectionChange(object? sender, System.EventArgs args)
        {
            // Remove follows the selection, so it is enabled only while a row is selected.
            this.butRemove.Sensitive = tvValues.Selection.GetSelected(out _);
        }

        private void OnOk(object? sender, System.EventArgs args)
        {
            // Saves at once; no dialog response is set in this handler.
            SaveModification();
        }
    }
}
