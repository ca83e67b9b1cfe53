/*
 * Shows and edits an Active Directory group. The constructor re-reads the entry from the server,
 * then fills the name fields, the type and scope combos from the groupType bits, the member list
 * and the shared attribute list. Add and Remove change only the local member store. Nothing
 * reaches the server until OK passes validation and SaveModification compares the store and combos
 * against the entry read at load time. That comparison becomes one ModifyEntry call, and a changed
 * common name is then applied as a separate RenameDN.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryGroupPropertiesWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtGroupName = null!;
        [UI] private readonly Entry txtSamAccountName = null!;
        [UI] private readonly ComboBox cbActiveDirectoryGroupType = null!;
        [UI] private readonly ComboBox cbActiveDirectoryGroupScope = null!;
        [UI] private readonly Button butAdd = null!;
        [UI] private readonly Button butRemove = null!;
        [UI] private readonly TreeView tvMembers = null!;
        [UI] private readonly ListStore storeMembers = null!;
        [UI] private readonly TreeView tvAttributes = null!;
        [UI] private readonly ListStore storeAttributes = null!;

        /// <summary>
        /// Set in the constructor by a fresh read from the server. It stays the load-time snapshot
        /// that SaveModification compares against, and nothing in this class refreshes it after a
        /// save.
        /// </summary>
        private readonly LDAPEntry activeDirectoryObject;
        private readonly LDAPConnection ldapConnection;

        public ActiveDirectoryGroupPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection) : this(activeDirectoryObject, ldapConnection, BuilderHelper.CreateBuilder())
        {
            
        }

        private ActiveDirectoryGroupPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryGroupPropertiesWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.activeDirectoryObject = activeDirectoryObject;
            this.ldapConnection = ldapConnection;
            // Re-reads the entry by DN so the dialog shows the server's current values rather than
            // those the caller passed. The result may be null, which is checked below.
            this.activeDirectoryObject = ldapConnection.GetEntry(activeDirectoryObject.DistinguishedName);

            // The combos are filled with their defaults before the null check, so they hold Local
            // and Security even when the entry could not be read.
            WidgetUtils.PopulateLocalized(cbActiveDirectoryGroupScope, ActiveDirectoryGroupScope.Local);
            WidgetUtils.PopulateLocalized(cbActiveDirectoryGroupType, ActiveDirectoryGroupType.Security);

            if (this.activeDirectoryObject == null)
            {
                return;
            }

            LoadDataInControls();
        }

        /// <summary>
        /// Adds a row whose column 0 is the display name and column 1 the raw DN value that
        /// SaveModification reads back. The name is the text after '=' in the first comma-separated
        /// part: "CN=Alice,OU=Staff,DC=x" gives "Alice". With no '=', IndexOf returns -1, so the
        /// whole first part is kept.
        /// </summary>
        private static void AppendGroupMemberToStore(ITreeModel model, Asn1OctetString member)
        {
            string[] split = member.StringValue.Split(',');
            string name = split[0];
            name = name[(name.IndexOf('=') + 1)..];
            WidgetUtils.AppendValues(model, name, member);
        }

        private void LoadDataInControls()
        {
            if (this.activeDirectoryObject is null)
            {
                return;
            }

            txtSamAccountName.Text = activeDirectoryObject.Properties["samAccountName"][0].StringValue;
            txtGroupName.Text = activeDirectoryObject.Properties["cn"][0].StringValue;

            // groupType is stored as a signed 32-bit number, so groups with the high bit set are
            // negative. For example, -2147483646 is 0x80000002: the high bit plus scope bit 2,
            // shown as a global security group.
            int groupType = int.Parse(activeDirectoryObject.Properties["groupType"][0].StringValue);

            // The type combo already defaults to Security and is switched only when the high bit
            // is clear.
            if (!Convert.ToBoolean(groupType & 0x80000000))
            {
                WidgetUtils.SetValue(cbActiveDirectoryGroupType, ActiveDirectoryGroupType.Distribution, -1);
            }

            // Scope bits are checked in order 4, 2, 8; if none is set the combo keeps its domain local
            // default.
            if (Convert.ToBoolean(groupType & 0x00000004))
            {
                WidgetUtils.SetValue(cbActiveDirectoryGroupScope, ActiveDirectoryGroupScope.Local, -1);
            }
            else if (Convert.ToBoolean(groupType & 0x00000002))
            {
                WidgetUtils.SetValue(cbActiveDirectoryGroupScope, ActiveDirectoryGroupScope.Global, -1);
            }
            else if (Convert.ToBoolean(groupType & 0x00000008))
            {
                WidgetUtils.SetValue(cbActiveDirectoryGroupScope, ActiveDirectoryGroupScope.Universal, -1);
            }

            var members = activeDirectoryObject.Properties["member"];

            foreach (Asn1OctetString member in members)
            {
                AppendGroupMemberToStore(storeMembers, member);
            }

            // The attribute list is filled by the helper of the generic properties window, so
            // activating a row opens the same editors as there.
            ActiveDirectoryObjectPropertiesWindow.LoadAttributesListView(tvAttributes, activeDirectoryObject, ldapConnection);
        }

        private void SaveModification()
        {
            UIManager.ShowWaitProgress(MsgResources.EnablingTheUser);
            try
            {
                // All attribute changes are gathered into one list so they reach the server in a
                // single ModifyEntry call.
                var modifications = new List<LDAPModification>();

                if (this.txtSamAccountName.Text != this.activeDirectoryObject.Properties["sAMAccountName"][0].StringValue)
                {
                    modifications.Add(new LDAPModification()
                    {
                        ModificationType = LDAPModificationType.Replace,
                        AttributeName = "sAMAccountName",
                        Values = new string[] { this.txtSamAccountName.Text }
                    });
                }

                // Member values as read at load time. They are compared against the rows now in
                // the store to build the add and remove changes.
                Asn1OctetString[] storeMembers1 = this.activeDirectoryObject.Properties["member"].ToArray();

                var groupMembers = new List<Asn1OctetString>();

                // Collects column 1 of each row. Returning false tells GTK to keep iterating, so
                // every row is visited.
                this.storeMembers.Foreach((m, _, i) =>
                {
                    if (m.GetValue(i, 1) is Asn1OctetString groupMember)
                    {
                        groupMembers.Add(groupMember);
                    }

                    return false;
                });

                // A member in the store but not in the original gets an Add, and the next loop
                // gives a Remove to each original member no longer in the store. Matching uses
                // Contains, so it relies on Asn1OctetString equality. Example: original {A, B} and
                // store {B, C} give Add C and Remove A.
                foreach (Asn1OctetString groupMember in groupMembers)
                {
                    if (!storeMembers1.Contains(groupMember))
                    {
                        modifications.Add(new LDAPModification()
                        {
                            AttributeName = "member",
                            ModificationType = LDAPModificationType.Add,
                            Values = new string[] { groupMember.StringValue }
                        });
                    }
                }

                foreach (Asn1OctetString member in storeMembers1)
                {
                    if (!groupMembers.Contains(member))
                    {
                        modifications.Add(new LDAPModification()
                        {
                            AttributeName = "member",
                            ModificationType = LDAPModificationType.Remove,
                            Values = new string[] { member.StringValue }
                        });
                    }
                }

                // Casting the parsed int to uint keeps the bit pattern, so -2147483646 becomes
                // 0x80000002 and can be compared with typeValue.
                uint groupType = (uint)int.Parse(this.activeDirectoryObject.Properties["groupType"][0].StringValue);

                // typeValue is rebuilt from the two combos alone, as one scope bit plus the
                // security bit, not from the stored groupType.
                uint typeValue = 0;

                var selectedScope = WidgetUtils.GetSelectedValue<ActiveDirectoryGroupScope>(cbActiveDirectoryGroupScope);

                switch (selectedScope)
                {
                    case ActiveDirectoryGroupScope.Local:
                        typeValue = 0x00000004;
                        break;
                    case ActiveDirectoryGroupScope.Global:
                        typeValue = 0x00000002;
                        break;
                    case ActiveDirectoryGroupScope.Universal:
                        typeValue = 0x00000008;
                        break;
                }

                if (WidgetUtils.GetSelectedValue<ActiveDirectoryGroupType>(cbActiveDirectoryGroupType) == ActiveDirectoryGroupType.Security)
                {
                    typeValue |= 0x80000000;
                }
                else
                {
                    typeValue &= 0x7FFFFFFF;
                }

                // A Replace is added only when the rebuilt value differs. It is written back as a
                // signed int, matching how it was read. Example: Universal plus Security gives
                // 0x80000008, sent as "-2147483640".
                if (typeValue != groupType)
                {
                    modifications.Add(new LDAPModification()
                    {
                        AttributeName = "groupType",
                        ModificationType = LDAPModificationType.Replace,
                        Values = new string[] { ((int)typeValue).ToString() }
                    });
                }

                // With no attribute changes the modify call is skipped. A failing result shows the
                // LDAP error and returns before any rename is attempted.
                if (modifications.Count > 0)
                {
                    var ldapResult = this.ldapConnection.ModifyEntry(this.activeDirectoryObject.DistinguishedName, modifications.ToArray());

                    if (ldapResult.ResultCode != 0)
                    {
                        ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                        return;
                    }
                }

                // The rename runs after ModifyEntry because that call targets the load-time DN.
                // Renaming first would leave it addressing a name that no longer exists.
                if (this.activeDirectoryObject.Properties["cn"][0].StringValue != this.txtGroupName.Text)
                {
                    // Keeps the parent part of the DN after the first unescaped comma. Example:
                    // "CN=Old,OU=G,DC=x" with name "New" gives "CN=New,OU=G,DC=x". The name is
                    // inserted with DN special characters escaped.
                    string newDistinguishedName = "CN=" + ActiveDirectoryHelper.EscapeDNValue(this.txtGroupName.Text) + "," + this.activeDirectoryObject.DistinguishedName[(ActiveDirectoryHelper.IndexOfRdnSeparator(this.activeDirectoryObject.DistinguishedName) + 1)..];
                    var ldapResult = this.ldapConnection.RenameDN(this.activeDirectoryObject.DistinguishedName, newDistinguishedName);

                    if (ldapResult.ResultCode != 0)
                    {
                        ActiveDirectoryHelper.ShowLDAPErrorMessage(ldapResult);
                        return;
                    }
                }

                UIManager.ShowMessage(MsgResources.TheGroupHasBeenSuccessfullyModified);
            }
            catch (Exception exception)
            {
                // Any exception is shown as an error message and not rethrown. The finally block
                // removes the wait indicator in every case, including the early returns above.
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured + "\r\n" + exception.Message);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        private void OnAttributeActivated(object sender, RowActivatedArgs args)
        {
            ActiveDirectoryObjectPropertiesWindow.OpenPropertyEditor(tvAttributes, activeDirectoryObject, ldapConnection);
        }

        private void OnAdd(object? sender, EventArgs args)
        {
            // The selection window reports its choice through SelectedObject. Only the DN of the
            // chosen entry is added, and only to the local store.
            using var window = new ActiveDirectoryObjectSelectionWindow(ldapConnection);

            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var selectedObject = window.SelectedObject;

            if (selectedObject is null)
            {
                return;
            }

            AppendGroupMemberToStore(this.storeMembers, new Asn1OctetString(selectedObject.DistinguishedName));
        }

        private void OnRemove(object? sender, EventArgs args)
        {
            // Only the local store changes; the member is removed on the server when OK saves.
            if (!this.tvMembers.Selection.GetSelected(out var treeIter))
            {
                return;
            }

            this.storeMembers.Remove(ref treeIter);
        }

        private void OnOk(object? sender, EventArgs args)
        {
            // Both names are required. A validation message is shown for the empty field and the
            // method returns before saving.
            if (string.IsNullOrEmpty(this.txtGroupName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheGroupNameIsRequired, this.txtGroupName);
                return;
            }
            else if (string.IsNullOrEmpty(this.txtSamAccountName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheSamAccountNameIsRequired, this.txtSamAccountName);
                return;
            }

            // The dialog answers OK once SaveModification returns. Failures inside that method are
            // reported by message only.
            this.SaveModification();
            this.Respond(ResponseType.Ok);
        }
    }
}
