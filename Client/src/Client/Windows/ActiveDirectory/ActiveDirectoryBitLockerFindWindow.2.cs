/*
 * Lets the user search the whole directory, starting at the default naming context, for BitLocker
 * recovery records by typing part of their identifier, and copy one of them to the clipboard. Each
 * edit of the search box reruns DoSearch. DoSearch clears the list store and, when the text is not
 * empty, adds one row for each matching recovery entry, keeping the LDAPEntry itself in the last
 * column. Activating a row reads that entry back, formats the password, computer, date and
 * password ID, copies the result and shows a tray notification.
 */
using System;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.ActiveDirectory;

public class ActiveDirectoryBitLockerFindWindow : BaseModalDialog
{
    /// <summary>
    /// Column indexes of storeBitLockerKeys; AppendValues in DoSearch passes its values in this
    /// same order, so the two must change together.
    /// </summary>
    private const int MODEL_ID_BITLOCKER_COMPUTER = 0;
    private const int MODEL_ID_BITLOCKER_CREATION_DATE = 1;
    private const int MODEL_ID_BITLOCKER_PASSWORD_ID = 2;
    private const int MODEL_ID_BITLOCKER_IMAGE = 3;
    private const int MODEL_ID_BITLOCKER_VALUE = 4;

    [UI] private readonly SearchEntry txtSearch = null;
    [UI] private readonly TreeView tvBitLockerKeys = null;
    [UI] private readonly ListStore storeBitLockerKeys = null;

    private readonly LDAPConnection ldapConnection;

    public ActiveDirectoryBitLockerFindWindow(LDAPConnection ldapConnection) : this(ldapConnection,
        BuilderHelper.CreateBuilder(nameof(ActiveDirectoryBitLockerFindWindow) + ".cs"))
    {
    }

    private ActiveDirectoryBitLockerFindWindow(LDAPConnection ldapConnection, Builder builder) : base(
        builder.GetRawOwnedObject(nameof(ActiveDirectoryBitLockerFindWindow)))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.ldapConnection = ldapConnection;

        // An empty search only clears the store, so the dialog opens with an empty list and sends
        // no query until the user types.
        DoSearch(string.Empty);
    }

    /// <summary>
    /// Keeps what follows the first '=' in each comma-separated part and joins the parts with dots,
    /// e.g. "CN=x,CN=PC1,DC=corp" gives "x.PC1.corp"; a part without '=' is kept whole because
    /// IndexOf returns -1.
    /// </summary>
    public static string ConvertToCanonicalName(string dn)
    {
        var parts = dn.Split(',');
        for (var i = 0; i < parts.Length; i++)
        {
            parts[i] = parts[i].Substring(parts[i].IndexOf('=') + 1);
        }

        return string.Join(".", parts);
    }

    private void DoSearch(string text)
    {
        storeBitLockerKeys.Clear();

        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        var properties = new[]
        {
            "displayName", "cn", "ou", "distinguishedName", "objectClass", "whenCreated", "msFVE-RecoveryPassword",
            "msFVE-RecoveryGUID"
        };
        var objectFilter = new LDAPFilter
        {
            FilterType = LDAPFilterType.Equals, AttributeName = "objectClass", AttributeValue = "msFVE-RecoveryInformation"
        };
        // The cn condition is an opening brace followed by the typed text; combined by And with
        // the objectClass test, only recovery-information entries are returned.
        var ouFilter = new LDAPFilter
        {
            FilterType = LDAPFilterType.Substrings, AttributeName = "cn", AttributeValue = $"{{{text}"
        };
        var filter = new LDAPFilter {FilterType = LDAPFilterType.And, FilterComponents = new[] {ouFilter, objectFilter}};

        var result = ldapConnection.Search(ldapConnection.DefaultNamingContext, LDAPScope.Subtree, filter,
            attributesToReturn: properties, attributesOnly: true);

        foreach (var entry in result.Entries)
        {
            var passwordId = string.Empty;
            // The password ID is shown only when the stored GUID has exactly 16 bytes, the length
            // the Guid constructor needs; otherwise that column stays empty.
            var idArray = entry.Properties["msFVE-RecoveryGUID"].First().ArrayValue;
            if (idArray.Length == 16)
            {
                passwordId = new Guid(idArray).ToString().ToUpper();
            }

            // The computer name is the second dotted part of the canonical name, the value after
            // the record's own CN, so "CN=x,CN=PC1,..." gives "PC1".
            storeBitLockerKeys.AppendValues(ConvertToCanonicalName(entry.DistinguishedName).Split('.')[1],
                entry.Properties["whenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture),
                passwordId, ImageResources.GetSvgSmallImage(SvgNames.Copy).ToPixbuf(), entry);
        }
    }

    private void OnSearchChange(object sender, EventArgs args)
    {
        DoSearch(txtSearch.Text);
    }

    private void OnRowActivated(object sender, RowActivatedArgs args)
    {
        // Uses the current selection rather than args.Path, and does nothing unless the hidden
        // column holds an LDAPEntry.
        if (!tvBitLockerKeys.Selection.GetSelected(out var iter) ||
            storeBitLockerKeys.GetValue(iter, MODEL_ID_BITLOCKER_VALUE) is not LDAPEntry row)
        {
            return;
        }

        var passwordId = string.Empty;
        var idArray = row.Properties["msFVE-RecoveryGUID"].First().ArrayValue;
        if (idArray.Length == 16)
        {
            passwordId = new Guid(idArray).ToString().ToUpper();
        }

        var password = row.Properties["msFVE-RecoveryPassword"][0].StringValue;

        // The format gets the first 28 password characters as {0}, the rest as {1}, then computer,
        // date and ID; a password shorter than 28 characters makes the range throw.
        ClipboardManager.SetText(
            string.Format(MsgResources.BitLockerMessageFormat, password[..28], password[28..], ConvertToCanonicalName(row.DistinguishedName).Split('.')[1], row.Properties["whenCreated"][0].DateTimeValue.ToString(CultureInfo.CurrentCulture), passwordId));

        TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
            string.Format(MsgResources.TheBitLockerRecoveryPasswordXWasCopiedToTheClipboard, password),
            ImageResources.RibbonCopyPasswordLarge);
    }
}
