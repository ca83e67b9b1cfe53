/*
 * Shows one computer object from Active Directory for viewing and lets the user switch its
 * disabled state. The constructor reloads the entry by its distinguished name. When the entry
 * exists, it fills the text fields, the shared attribute list and the list of BitLocker recovery
 * records stored beneath it. Activating a BitLocker row copies a formatted recovery block to the
 * clipboard, and activating an attribute opens the shared property editor. OK writes back only
 * userAccountControl, and only when the checkbox changed the disabled bit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.ActiveDirectory;

public class ActiveDirectoryComputerPropertiesWindow : BaseModalDialog
{
    /// <summary>
    /// Column order of storeBitLockerKeys; LoadBitLockerKeys appends values in this order and the
    /// activation handler reads the entry from the last column.
    /// </summary>
    private const int MODEL_ID_BITLOCKER_CREATION_DATE = 0;
    private const int MODEL_ID_BITLOCKER_PASSWORD_ID = 1;
    private const int MODEL_ID_BITLOCKER_RECOVERY_PASSWORD = 2;
    private const int MODEL_ID_BITLOCKER_IMAGE = 3;
    private const int MODEL_ID_BITLOCKER_VALUE = 4;

    [UI] private readonly Entry txtCommonName = null;
    [UI] private readonly Entry txtAccountName = null;
    [UI] private readonly Entry txtDistinguishedName = null;
    [UI] private readonly CheckButton chkDisabled = null;
    [UI] private readonly TreeView tvBitLockerKeys = null;
    [UI] private readonly ListStore storeBitLockerKeys = null;
    [UI] private readonly TreeView tvAttributes = null;
    [UI] private readonly ListStore storeAttributes = null;

    private readonly LDAPEntry activeDirectoryObject;
    private readonly LDAPConnection ldapConnection;

    public ActiveDirectoryComputerPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection) :
        this(activeDirectoryObject, ldapConnection,
            BuilderHelper.CreateBuilder(nameof(ActiveDirectoryComputerPropertiesWindow) + ".cs"))
    {
    }

    private ActiveDirectoryComputerPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection,
        Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryComputerPropertiesWindow)))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.activeDirectoryObject = activeDirectoryObject;
        this.ldapConnection = ldapConnection;

        // Replaces the passed entry with a fresh read from the server; if that returns null the
        // controls stay empty and SaveModification later does nothing.
        this.activeDirectoryObject = ldapConnection.GetEntry(activeDirectoryObject.DistinguishedName);

        if (this.activeDirectoryObject == null)
        {
            return;
        }

        LoadDataInControls();

        LoadBitLockerKeys();
    }

    private void LoadDataInControls()
    {
        txtAccountName.Text = activeDirectoryObject.Properties["samAccountName"][0].StringValue;
        txtCommonName.Text = activeDirectoryObject.Properties["cn"][0].StringValue;
        txtDistinguishedName.Text = activeDirectoryObject.DistinguishedName;
        // The checkbox starts from IsDisabled, but SaveModification compares the edited state with
        // the stored userAccountControl, not with this initial value.
        chkDisabled.Active = activeDirectoryObject.IsDisabled;

        ActiveDirectoryObjectPropertiesWindow.LoadAttributesListView(tvAttributes, activeDirectoryObject,
            ldapConnection);
    }

    private void LoadBitLockerKeys()
    {
        var objectFilter = new LDAPFilter
        {
            FilterType = LDAPFilterType.Equals,
            AttributeName = "objectClass",
            AttributeValue = "msFVE-RecoveryInformation"
        };

        // Recovery records sit under the computer object, so the search starts at its DN with
        // subtree scope and filters only on objectClass.
        var result = ldapConnection.Search(activeDirectoryObject.DistinguishedName, LDAPScope.Subtree, objectFilter,
            attributesToReturn: new[]
            {
                "msFVE-RecoveryGUID", "cn", "distinguishedName", "objectClass", "msFVE-RecoveryPassword", "WhenCreated"
            }, attributesOnly: true);

        foreach (var entry in result.Entries)
        {
            // The GUID bytes go straight to the Guid constructor, which requires exactly 16 bytes;
            // the entry goes in the last column for OnBitLockerRowActivated.
            storeBitLockerKeys.AppendValues(
                entry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture),
                new Guid(entry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper(),
                entry.Properties["msFVE-RecoveryPassword"][0].StringValue,
                ImageResources.GetSvgSmallImage(SvgNames.Copy).ToPixbuf(), entry);
        }
    }

    private void SaveModification()
    {
        if (activeDirectoryObject == null)
        {
            return;
        }

        var modifications = new List<LDAPModification>();

        // uint.Parse throws if the stored value is not a number. If the checkbox already matches
        // the flag, OR or AND-NOT leaves the value unchanged, no modification is added and no
        // request is sent.
        var userAccountControl = uint.Parse(activeDirectoryObject.Properties["userAccountControl"][0].StringValue);

        var newUserAccountControl = userAccountControl;

        if (chkDisabled.Active)
        {
            newUserAccountControl |= LDAPEntry.AccountDisabled;
        }
        else
        {
            newUserAccountControl &= ~LDAPEntry.AccountDisabled;
        }

        if (userAccountControl != newUserAccountControl)
        {
            modifications.Add(new LDAPModification
            {
                ModificationType = LDAPModificationType.Replace,
                AttributeName = "userAccountControl",
                Values = new[] {newUserAccountControl.ToString()}
            });
        }

        if (modifications.Count <= 0)
        {
            return;
        }

        try
        {
            UIManager.ShowWaitProgress(MsgResources.Saving);

            // All collected changes go in one ModifyEntry call. A failure code is shown as a
            // message, and finally hides the progress indicator even if the call throws.
            var result = ldapConnection.ModifyEntry(activeDirectoryObject.DistinguishedName, modifications.ToArray());

            if (result.ResultCode != LDAPResultCode.Success)
            {
                ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
            }
        }
        finally
        {
            UIManager.HideWaitProgress();
        }
    }

    private void OnBitLockerRowActivated(object sender, RowActivatedArgs args)
    {
        if (!tvBitLockerKeys.Selection.GetSelected(out var iter) ||
            storeBitLockerKeys.GetValue(iter, MODEL_ID_BITLOCKER_VALUE) is not LDAPEntry row)
        {
            return;
        }

        var password = row.Properties["msFVE-RecoveryPassword"][0].StringValue;

        // The password is split after its 28th character over two indented lines. The computer
        // name comes from the computer's dNSHostName, not from the record's DN, followed by the
        // creation date in the current culture and the uppercase ID.
        ClipboardManager.SetText($"Recovery Password:\n" +
                                 $"      {password[..28]}\n" +
                                 $"      {password[28..]}\n" +
                                 $"\n" +
                                 $"Computer: {activeDirectoryObject.Properties["dNSHostName"][0].StringValue}\n" +
                                 $"Date: {row.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture)}\n" +
                                 $"Password ID: {new Guid(row.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper()}");

        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
            string.Format(MsgResources.TheBitLockerRecoveryPasswordXWasCopiedToTheClipboard, password),
            ImageResources.RibbonCopyPasswordLarge);
    }

    private void OnAttributeActivated(object sender, RowActivatedArgs args)
    {
        // Hands the attribute tree view, the reloaded entry and the connection to the shared
        // editor in ActiveDirectoryObjectPropertiesWindow.
        ActiveDirectoryObjectPropertiesWindow.OpenPropertyEditor(tvAttributes, activeDirectoryObject, ldapConnection);
    }

    private void OnOk(object sender, EventArgs args)
    {
        // SaveModification returns early when the entry could not be loaded or when nothing
        // changed.
        SaveModification();
    }
}
