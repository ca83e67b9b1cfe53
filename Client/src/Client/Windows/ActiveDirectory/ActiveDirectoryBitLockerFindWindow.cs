/*
 * Searches the directory for BitLocker recovery records whose cn matches the typed text, and
 * copies a chosen record's recovery password to the clipboard. Each change to the search text
 * clears the list. For non-empty text it then runs one subtree LDAP search from the default naming
 * context and adds a row per entry, keeping the entry itself in the last column. Activating a row
 * reads that stored entry back, formats the password with computer name, date and password ID,
 * puts the text on the clipboard and shows a tray notification.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.ActiveDirectory
{
    public class ActiveDirectoryBitLockerFindWindow : BaseModalDialog
    {
        /// <summary>
        /// These stay null until builder.Autoconnect in the constructor assigns them from the UI
        /// definition, so nothing may touch them before that call.
        /// </summary>
        [UI] private readonly SearchEntry txtSearch = null;
        [UI] private readonly TreeView tvBitLockerKeys = null;
        [UI] private readonly ListStore storeBitLockerKeys = null;

        private readonly LDAPConnection ldapConnection;

        /// <summary>
        /// Column indices of storeBitLockerKeys, in the same order as the values passed to
        /// AppendValues in DoSearch; the last column holds the LDAPEntry itself.
        /// </summary>
        private const int MODEL_ID_BITLOCKER_COMPUTER = 0;
        private const int MODEL_ID_BITLOCKER_CREATION_DATE = 1;
        private const int MODEL_ID_BITLOCKER_PASSWORD_ID = 2;
        private const int MODEL_ID_BITLOCKER_IMAGE = 3;
        private const int MODEL_ID_BITLOCKER_VALUE = 4;

        public ActiveDirectoryBitLockerFindWindow(LDAPConnection ldapConnection) : this(ldapConnection, BuilderHelper.CreateBuilder())
        {
        }

        ActiveDirectoryBitLockerFindWindow(LDAPConnection ldapConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(ActiveDirectoryBitLockerFindWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.ldapConnection = ldapConnection;

            // An empty string only clears the store, so the dialog opens with an empty list until
            // text is typed.
            DoSearch(string.Empty);
        }

        /// <summary>
        /// Each part is cut after its first '='. A part with no '=' gives IndexOf -1, so
        /// Substring(0) keeps it whole. The split array is overwritten in place before joining.
        /// </summary>
        public static string ConvertToCanonicalName(string dn)
        {
                // translate distinguished name to dot notation (CN=AAA,OU=BBB,DC=domain,DC=local to AAA.BBB.domain.local)
            string[] splitDN = dn.Split(',');
            for (int index = 0; index < splitDN.Length; index++)
            {
                splitDN[index] = splitDN[index].Substring(splitDN[index].IndexOf('=') + 1);
            }
            return string.Join(".", splitDN);
        }
        
        void DoSearch(string text)
        {
            // Clearing first makes every call replace the rows rather than add to them, including
            // the empty-text case that returns right after.
            storeBitLockerKeys.Clear();
            
            if (string.IsNullOrEmpty(text)) {
                return;
            }
            string[] attributes = new string[] { "displayName", "cn", "ou", "distinguishedName", "objectClass", "whenCreated", "msFVE-RecoveryPassword", "msFVE-RecoveryGUID" };
            LDAPFilter isBitLockerRecord = new LDAPFilter {
            FilterType = LDAPFilterType.Equal,
            AttributeName = "objectClass",
            AttributeValue = "msFVE-RecoveryInformation"
            };
            // The typed text is prefixed with an opening brace, so typing 1A2B sends {1A2B as the
            // substring value for cn.
            LDAPFilter matchBitLockerRecoveryGUID = new LDAPFilter {
                FilterType = LDAPFilterType.Substring,
                AttributeName = "cn",
                AttributeValue = $"{{{text}"
            };
            // Both conditions must hold: the object is a recovery-information record and its cn
            // matches the typed text.
            LDAPFilter ldapFilter = new LDAPFilter {
                FilterType = LDAPFilterType.And,
                FilterComponents = new LDAPFilter[] { matchBitLockerRecoveryGUID, isBitLockerRecord }
            };
        
        
            foreach (LDAPEntry entry in ldapConnection.Search(ldapConnection.DefaultNamingContext, LDAPScope.Subtree, ldapFilter, null, 100, attributes, true).Entries) {
                string recoveryGUID = string.Empty;
                byte[] msFVERecoveryGUID = entry.Properties["msFVE-RecoveryGUID"].First().ArrayValue;
                // new Guid(byte[]) throws unless it gets exactly 16 bytes, so any other length
                // leaves the ID empty instead of failing the whole search.
                if (msFVERecoveryGUID.Length == 16) {
                    recoveryGUID = new Guid(msFVERecoveryGUID).ToString().ToUpper();
                }
                // Index 1 of the dotted name is the second DN component. For example,
                // CN={id},CN=PC01,OU=Sites,DC=corp,DC=local gives PC01, the object directly above
                // the record.
                storeBitLockerKeys.AppendValues(ConvertToCanonicalName(entry.DistinguishedName).Split('.')[1], entry.Properties["whenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture), recoveryGUID, ImageResources.GetSvgSmallImage(SvgNames.Copy).ToPixbuf(), entry);
            }
        }

        void OnSearchChange(object sender, EventArgs args)
        {
            DoSearch(txtSearch.Text);
        }

        void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Reads the selected row rather than args.Path. With no selection, or with a last
            // column that is not an LDAPEntry, nothing is copied.
            if (!tvBitLockerKeys.Selection.GetSelected(out TreeIter selectedIter) ||
                storeBitLockerKeys.GetValue(selectedIter, MODEL_ID_BITLOCKER_VALUE) is not LDAPEntry ldapEntry)
            {
                return;
            }
            

            string recoveryGUID = string.Empty;
            byte[] msFVERecoveryGUID = ldapEntry.Properties["msFVE-RecoveryGUID"].First().ArrayValue;
            if (msFVERecoveryGUID.Length == 16) {
                recoveryGUID = new Guid(msFVERecoveryGUID).ToString().ToUpper();
            }
            
            string recoveryPassword = ldapEntry.Properties["msFVE-RecoveryPassword"][0].StringValue;
            // Substring(0, 28) throws if the password is shorter than 28 characters. The two
            // pieces, the computer name, the date and the ID fill the format arguments in that
            // order.
            string copiedMessage = string.Format(MsgResources.BitLockerMessageFormat, recoveryPassword.Substring(0, 28), recoveryPassword.Substring(28), ConvertToCanonicalName(ldapEntry.DistinguishedName).Split('.')[1], ldapEntry.Properties["whenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture), recoveryGUID);
            ClipboardManager.SetText(copiedMessage);
            // The notification text includes the full recovery password, not just the formatted
            // message.
            TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, string.Format(MsgResources.TheBitLockerRecoveryPasswordXWasCopiedToTheClipboard, recoveryPassword), ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
        }
    }
}
