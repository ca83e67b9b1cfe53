/*
 * Collects a group name, sAM account name, group type and scope, then creates the group as a new
 * entry directly under the given parent DN. The constructor fills both combo boxes with localized
 * enum values, selecting Security and Local. Typing a group name copies it into the sAM account
 * name field. OK checks that both names are present, runs SaveModification to build and add the
 * LDAPEntry, and then responds Ok.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory;

public class ActiveDirectoryGroupNewWindow : BaseModalDialog
{
    [UI] private readonly Entry txtGroupName = null;
    [UI] private readonly Entry txtSamAccountName = null;
    [UI] private readonly ComboBox cbActiveDirectoryGroupType = null;
    [UI] private readonly ListStore storeActiveDirectoryGroupType = null;
    [UI] private readonly ComboBox cbActiveDirectoryGroupScope = null;
    [UI] private readonly ListStore storeActiveDirectoryGroupScope = null;

    private readonly LDAPConnection ldapConnection;
    private readonly string parentOU;

    public ActiveDirectoryGroupNewWindow(string parentOU, LDAPConnection ldapConnection) : this(parentOU,
        ldapConnection,
        BuilderHelper.CreateBuilder(nameof(ActiveDirectoryGroupNewWindow) + ".cs"))
    {
    }

    private ActiveDirectoryGroupNewWindow(string parentOU, LDAPConnection ldapConnection, Builder builder) : base(
        builder.GetRawOwnedObject(nameof(ActiveDirectoryGroupNewWindow)))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.ldapConnection = ldapConnection;
        this.parentOU = parentOU;

        cbActiveDirectoryGroupType.PopulateLocalized(ActiveDirectoryGroupType.Security);
        cbActiveDirectoryGroupScope.PopulateLocalized(ActiveDirectoryGroupScope.Local);
    }

    /// <summary>
    /// Does the same conversion as the BitLocker find window but writes into a new array, e.g.
    /// "OU=Sales,DC=corp,DC=com" gives "Sales.corp.com".
    /// </summary>
    private static string ConvertToCanonicalName(string dn)
    {
        var parts = dn.Split(',');

        var result = new string[parts.Length];

        for (var i = 0; i < parts.Length; i++)
        {
            result[i] = parts[i].Substring(parts[i].IndexOf('=') + 1);
        }

        return string.Join(".", result);
    }

    private void SaveModification()
    {
        try
        {
            UIManager.ShowWaitProgress(MsgResources.Saving);

            // Starts at zero, so a scope outside the three cases leaves only the security bit, if
            // any.
            var groupType = 0u;

            switch (cbActiveDirectoryGroupScope.GetSelectedValue<ActiveDirectoryGroupScope>())
            {
                case ActiveDirectoryGroupScope.Local:
                    groupType = 0x4u;
                    break;
                case ActiveDirectoryGroupScope.Global:
                    groupType = 0x2u;
                    break;
                case ActiveDirectoryGroupScope.Universal:
                    groupType = 0x8u;
                    break;
            }

            if (cbActiveDirectoryGroupType.GetSelectedValue<ActiveDirectoryGroupType>() ==
                ActiveDirectoryGroupType.Security)
            {
                // Security adds the high bit to the scope bit, e.g. Global security gives 0x2 |
                // 0x80000000 = 0x80000002.
                groupType |= 0x80000000u;
            }

            // Only the group name is escaped; parentOU is appended unchanged, so it must already
            // be a valid DN.
            var entry = new LDAPEntry{
                DistinguishedName = $"CN={ActiveDirectoryHelper.EscapeDNValue(txtGroupName.Text)},{parentOU}"
            };

            entry.Properties["objectClass"].Value = new[] {"top", "group"};
            entry.Properties["sAMAccountName"].Value = txtSamAccountName.Text;
            // Written as a signed 32-bit number, so the unchecked cast turns 0x80000002 into
            // "-2147483646", while a Local distribution group stays "4".
            entry.Properties["groupType"].Value = unchecked((int)groupType).ToString();

            var result = ldapConnection.AddEntry(entry);

            // An existing entry gets its own message and other failure codes go through the shared
            // LDAP error display; finally hides the progress indicator in every case.
            if (result.ResultCode == LDAPResultCode.EntryAlreadyExists)
            {
                UIManager.ShowErrorMessage(MsgResources.TheGroupAlreadyExists);
            }
            else if (result.ResultCode != LDAPResultCode.Success)
            {
                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
            }
            else
            {
                UIManager.ShowMessage(MsgResources.TheGroupHasBeenSuccessfullyCreated);
            }
        }
        finally
        {
            UIManager.HideWaitProgress();
        }
    }

    private void OnGroupNameChange(object sender, EventArgs args)
    {
        // Every change to the group name overwrites the sAM account name, so a custom sAM name has
        // to be typed after the group name.
        txtSamAccountName.Text = txtGroupName.Text;
    }

    private void OnOk(object sender, EventArgs args)
    {
        // Empty names are rejected before any LDAP call, and the group name is checked first.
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
        // Runs after the save attempt whatever the result code, since failures are reported inside
        // SaveModification; only an exception thrown there skips it.
        Respond(ResponseType.Ok);
    }
}
