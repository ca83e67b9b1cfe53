/*
 * Shows one computer object's names, disabled state, attributes and the BitLocker recovery records
 * stored beneath it, and writes back a change to the disabled flag. The constructor re-reads the
 * entry from the server by its distinguished name and fills the controls only if that read returns
 * an entry. BitLocker rows keep their LDAPEntry in the last column, so row activation can build a
 * clipboard message from it. OK applies at most one modification, a Replace of userAccountControl,
 * and only when the checkbox changed the flag.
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

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryComputerPropertiesWindow : BaseModalDialog
    {
        /// <summary>
        /// These are assigned by builder.Autoconnect and are null before it runs.
        /// </summary>
        [UI] private readonly Entry txtCommonName = null;
        [UI] private readonly Entry txtAccountName = null;
        [UI] private readonly Entry txtDistinguishedName = null;
        [UI] private readonly TreeView tvAttributes = null;
        [UI] private readonly ListStore storeAttributes = null;
        [UI] private readonly CheckButton chkDisabled = null;
        [UI] private readonly ListStore storeBitLockerKeys = null;
        [UI] private readonly TreeView tvBitLockerKeys = null;

        private readonly LDAPEntry activeDirectoryObject;
        private readonly LDAPConnection ldapConnection;

        /// <summary>
        /// Column indices of storeBitLockerKeys, matching the order of values in LoadBitLockerKeys:
        /// date, password ID, recovery password, copy icon, entry.
        /// </summary>
        private const int MODEL_ID_BITLOCKER_CREATION_DATE = 0;
        private const int MODEL_ID_BITLOCKER_PASSWORD_ID = 1;
        private const int MODEL_ID_BITLOCKER_RECOVERY_PASSWORD = 2;
        private const int MODEL_ID_BITLOCKER_IMAGE = 3;
        private const int MODEL_ID_BITLOCKER_VALUE = 4;

        public ActiveDirectoryComputerPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection) : this(activeDirectoryObject, ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        ActiveDirectoryComputerPropertiesWindow(LDAPEntry activeDirectoryObject, LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryComputerPropertiesWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.activeDirectoryObject = activeDirectoryObject;
            this.ldapConnection = ldapConnection;

            // Replaces the passed entry with a fresh read, so the controls and the later
            // userAccountControl parse use the server's current values; the passed object only
            // supplies the DN.
            this.activeDirectoryObject = ldapConnection.GetEntry(activeDirectoryObject.DistinguishedName);
            // When the read returns null, nothing is loaded, and SaveModification later returns at
            // its null check, so the dialog saves nothing.
            if (this.activeDirectoryObject is null)
            {
                return;
            }

            LoadDataInControls();
            LoadBitLockerKeys();
        }

        void LoadDataInControls()
        {
            // Each [0] index expects the attribute to be present on the fetched entry.
            txtAccountName.Text = activeDirectoryObject.Properties["samAccountName"][0].StringValue;
            txtCommonName.Text = activeDirectoryObject.Properties["cn"][0].StringValue;
            txtDistinguishedName.Text = activeDirectoryObject.DistinguishedName;

            chkDisabled.Active = activeDirectoryObject.IsDisabled;

            // Filling the attribute list is shared with ActiveDirectoryObjectPropertiesWindow
            // through its static helper.
            ActiveDirectoryObjectPropertiesWindow.LoadAttributesListView(tvAttributes, activeDirectoryObject, ldapConnection);
        }

        void LoadBitLockerKeys()
        {
            LDAPFilter ldapFilter = new LDAPFilter
            {
                FilterType = LDAPFilterType.Equal,
                AttributeName = "objectClass",
                AttributeValue = "msFVE-RecoveryInformation"
            };

            // Searching the subtree under the computer's own DN limits results to recovery records
            // stored below that computer.
            foreach (LDAPEntry entry in ldapConnection.Search(activeDirectoryObject.DistinguishedName, LDAPScope.Subtree, ldapFilter, null, 100,
    new[] { "msFVE-RecoveryGUID", "cn", "distinguishedName", "objectClass", "msFVE-RecoveryPassword", "WhenCreated" }, true).Entries)
            {
                // The raw recovery GUID bytes become upper-case GUID text here; new Guid(byte[])
                // needs exactly 16 bytes.
                storeBitLockerKeys.AppendValues(entry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture), new Guid(entry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper(), entry.Properties["msFVE-RecoveryPassword"][0].StringValue, ImageResources.GetSvgSmallImage(SvgNames.Copy).ToPixbuf(), entry);
            }
        }

        void SaveModification()
        {
            if (activeDirectoryObject is null)
            {
                return;
            }

            List<LDAPModification> modifications = new List<LDAPModification>();

            // userAccountControl is read as decimal text; uint.Parse throws on non-numeric text.
            uint oldFlags = uint.Parse(activeDirectoryObject.Properties["userAccountControl"][0].StringValue);
            uint userAccountFlags = oldFlags;

            // Only the AccountDisabled bit is set or cleared; every other flag bit is carried over
            // from oldFlags.
            if (chkDisabled.Active)
            {
                userAccountFlags |= LDAPEntry.AccountDisabled;
            }
            else
            {
                userAccountFlags &= ~LDAPEntry.AccountDisabled;
            }

            // For example, if the account is already disabled and the box is still checked, ORing
            // sets a bit that is already set. The flags stay equal, nothing is queued and the
            // server is not contacted.
            if (oldFlags != userAccountFlags)
            {
                modifications.Add(new LDAPModification
                {
                    ModificationType = LDAPModificationType.Replace,
                    AttributeName = "userAccountControl",
                    Values = new[] { userAccountFlags.ToString() }
                });
            }

            if (modifications.Count <= 0)
            {
                return;
            }

            try
            {
                UIManager.ShowWaitProgress(MsgResources.Saving);

                // Replace sends the whole new flag value as a decimal string, not just the changed
                // bit.
                LDAPResult result = ldapConnection.ModifyEntry(activeDirectoryObject.DistinguishedName, modifications.ToArray(), true);
                // Any non-zero result code is shown as an LDAP error. The finally block still
                // hides the progress indicator on this return and on exceptions.
                if (result.ResultCode != 0)
                {
                    ActiveDirectoryHelper.ShowLDAPErrorMessage(result);
                    return;
                }
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        void OnBitLockerRowActivated(object sender, RowActivatedArgs args)
        {
            if (!tvBitLockerKeys.Selection.GetSelected(out TreeIter selectedIter))
            {
                return;
            }

            // Rows whose last column is not an LDAPEntry are ignored.
            if (!(storeBitLockerKeys.GetValue(selectedIter, MODEL_ID_BITLOCKER_VALUE) is LDAPEntry ldapEntry))
            {
                return;
            }

            string recoveryPassword = ldapEntry.Properties["msFVE-RecoveryPassword"][0].StringValue;

            // Unlike the search window, this takes the computer name from this object's
            // dNSHostName. Substring(0, 28) throws for passwords shorter than 28 characters.
            var copiedMessage = "Recovery Password:\n" +
                            "      " + recoveryPassword.Substring(0, 28) + "\n" +
                            "      " + recoveryPassword.Substring(28) + "\n\n" +
                            "Computer: " + activeDirectoryObject.Properties["dNSHostName"][0].StringValue + "\n" +
                            "Date: " + ldapEntry.Properties["WhenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture) + "\n" +
                            "Password ID: " + new Guid(ldapEntry.Properties["msFVE-RecoveryGUID"][0].ArrayValue).ToString().ToUpper();

            ClipboardManager.SetText(copiedMessage);
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.TheBitLockerRecoveryPasswordXWasCopiedToTheClipboard, recoveryPassword), ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
        }

        void OnAttributeActivated(object sender, RowActivatedArgs args)
        {
            // Editing goes to the shared editor, which receives the attribute tree view along with
            // the entry fetched in the constructor.
            ActiveDirectoryObjectPropertiesWindow.OpenPropertyEditor(tvAttributes, activeDirectoryObject, ldapConnection);
        }

        void OnOk(object sender, EventArgs args)
        {
            // Changes reach the server only here, when OK is pressed.
            SaveModification();
        }
    }
}
