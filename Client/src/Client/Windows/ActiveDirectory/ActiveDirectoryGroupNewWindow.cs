/*
 * Creates an Active Directory group under a given parent container from a name, a sAM account name
 * and a chosen type and scope. The name field mirrors into the sAM field as it is typed, and OK
 * checks that both are non-empty before saving. Saving turns scope and type into groupType flag
 * bits, builds a new entry with objectClass top and group, and adds it over the connection. It
 * then reports a duplicate, another LDAP failure or success.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryGroupNewWindow : BaseModalDialog
    {
        [UI] private readonly Entry txtGroupName = null;
        [UI] private readonly Entry txtSamAccountName = null;
        [UI] private readonly ComboBox cbActiveDirectoryGroupType = null;
        [UI] private readonly ListStore storeActiveDirectoryGroupType = null;
        [UI] private readonly ComboBox cbActiveDirectoryGroupScope = null;
        [UI] private readonly ListStore storeActiveDirectoryGroupScope = null;

        private readonly LDAPConnection ldapConnection;
        /// <summary>
        /// DN of the container that receives the new group; it is appended unchanged after the
        /// group's CN.
        /// </summary>
        private readonly string parentOU;

        public ActiveDirectoryGroupNewWindow(string parentOU, LDAPConnection ldapConnection) : this(parentOU, ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        ActiveDirectoryGroupNewWindow(string parentOU, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryGroupNewWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.ldapConnection = ldapConnection;
            this.parentOU = parentOU;

            // The combo boxes are filled only after Autoconnect has assigned them.
            cbActiveDirectoryGroupType.PopulateLocalized(ActiveDirectoryGroupType.GlobalSecurity);
            cbActiveDirectoryGroupScope.PopulateLocalized(ActiveDirectoryGroupScope.DomainLocal);
        }

        /// <summary>
        /// Each comma-separated part is cut after its first '='; a part with no '=' gives IndexOf
        /// -1 and so stays whole. Results go into a new array, leaving the split output untouched.
        /// </summary>
        static string ConvertToCanonicalName(string dn)
        {
            // translate distinguished name to dot notation (CN=AAA,OU=BBB,DC=domain,DC=local to AAA.BBB.domain.local)
            string[] initialSplit = dn.Split(',');
            var splitDN = new string[initialSplit.Length];
            for (int index = 0; index < initialSplit.Length; index++)
            {
                splitDN[index] = initialSplit[index].Substring(initialSplit[index].IndexOf('=') + 1);
            }

            return string.Join(".", splitDN);
        }

        void SaveModification()
        {
            try
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);

                // A scope not matched by the switch leaves the base flags at zero.
                uint userGroupFlags = 0;

                switch (cbActiveDirectoryGroupScope.GetSelectedValue<ActiveDirectoryGroupScope>())
                {
                    case ActiveDirectoryGroupScope.Global:
                        userGroupFlags = LDAPEntry.GroupTypeGlobal;
                        break;
                    case ActiveDirectoryGroupScope.DomainLocal:
                        userGroupFlags = LDAPEntry.GroupTypeDomainLocal;
                        break;
                    case ActiveDirectoryGroupScope.Universal:
                        userGroupFlags = LDAPEntry.GroupTypeUniversal;
                        break;
                }

                // Only GlobalSecurity adds the security bit; any other type keeps just the scope
                // bit.
                if (cbActiveDirectoryGroupType.GetSelectedValue<ActiveDirectoryGroupType>() == ActiveDirectoryGroupType.GlobalSecurity)
                {
                    userGroupFlags |= LDAPEntry.GroupTypeSecurity;
                }

                // For a name the escape helper leaves as is, Sales with parentOU
                // OU=Groups,DC=corp,DC=local gives CN=Sales,OU=Groups,DC=corp,DC=local. Casting
                // groupType to int writes it as a signed 32-bit decimal, so a value with the top
                // bit set comes out negative instead of above int.MaxValue.
                LDAPEntry ldapGroupEntry = new LDAPEntry
                {
                    DistinguishedName = $"CN={ActiveDirectoryHelper.EscapeDNValue(txtGroupName.Text)},{parentOU}",
                    Properties =
                    {
                        ["objectClass"] = { Value = new[] { "top", "group" } },
                        ["sAMAccountName"] = { Value = txtSamAccountName.Text },
                        ["groupType"] = { Value = ((int)userGroupFlags).ToString() }
                    }
                };


                var result = ldapConnection.AddEntry(ldapGroupEntry);
                // A duplicate name gets its own message before the generic check; returning here
                // still runs the finally block.
                if (result.ResultCode == (uint)LDAPResultCode.EntryAlreadyExists)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheGroupAlreadyExists);
                    return;
                }

                if (result.ResultCode != (uint)LDAPResultCode.Success)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }

                UIManager.ShowMessage(MsgResources.TheGroupHasBeenSuccessfullyCreated);
            }
            finally
            {
                // Runs on success, on each early return and on exceptions, so the progress
                // indicator is not left showing.
                UIManager.HideWaitProgress();
            }
        }

        void OnGroupNameChange(object sender, System.EventArgs args)
        {
            // Runs on every change of the group name, so any manual edit to the sAM field is
            // overwritten by the next name change.
            txtSamAccountName.Text = txtGroupName.Text;
        }

        void OnOk(object sender, System.EventArgs args)
        {
            // Validation failures return before saving and leave the dialog open, with the
            // offending field passed along to the message.
            if (string.IsNullOrEmpty(txtGroupName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheGroupNameIsRequired, txtGroupName);
                return;
            }

            if (string.IsNullOrEmpty(txtSamAccountName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheSamAccountNameIsRequired, txtSamAccountName);
                return;
            }

            SaveModification();
            Respond(ResponseType.Ok);
        }
    }
}
