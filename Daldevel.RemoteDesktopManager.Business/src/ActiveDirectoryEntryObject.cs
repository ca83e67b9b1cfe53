/*
 * Wraps an LDAPEntry and exposes its directory attributes as read-only properties. Each property
 * reads from Entry when accessed, so the values follow whichever entry is currently assigned. Most
 * properties return the first value of one named attribute. CommonName falls back through several
 * naming attributes, and LastLogon converts a Windows file time to a UTC DateTime.
 */
using Daldevel.NetworkManagement.LDAP;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryEntryObject
{
    public string? AccountName => Entry.Properties["SAMAccountName"][0].StringValue;

    public string? CommonName
    {
        get
        {
            // Tries cn, ou, name and dc in that order and returns the first non-empty one, or an
            // empty string. For example, a domain component object whose only set attribute is dc
            // "corp" yields "corp".
            if (Entry.Properties["cn"][0].StringValue != string.Empty)
            {
                return Entry.Properties["cn"][0].StringValue;
            }
            if (Entry.Properties["ou"][0].StringValue != string.Empty)
            {
                return Entry.Properties["ou"][0].StringValue;
            }
            if (Entry.Properties["name"][0].StringValue != string.Empty)
            {
                return Entry.Properties["name"][0].StringValue;
            }
            if (Entry.Properties["dc"][0].StringValue != string.Empty)
            {
                return Entry.Properties["dc"][0].StringValue;
            }
            return string.Empty;
        }
    }

    public string? Description => Entry.Properties["description"][0].StringValue;

    public bool Disabled => Entry.IsDisabled;

    public string? DisplayName => Entry.Properties["DisplayName"][0].StringValue;

    public string DistinguishedName => Entry.DistinguishedName;

    public string? Email => Entry.Properties["mail"][0].StringValue;

    /// <summary>
    /// Required at creation but still settable; every computed property reads it afresh.
    /// </summary>
    public required LDAPEntry Entry { get; set; }

    public bool IsLocked => Entry.IsLocked;

    public DateTime? LastLogon
    {
        get
        {
            // A zero file time is treated as never logged on and gives null. Values that
            // FromFileTimeUtc rejects as out of range are caught below and also give null.
            long fileTimeValue = Entry.Properties["lastLogon"].First().LongValue;

            if (fileTimeValue == 0)
            {
                return null;
            }
            try
            {
                return DateTime.FromFileTimeUtc(fileTimeValue);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Active Directory stores pwdLastSet as 0 when the password must be changed at next logon, so
    /// the flag compares the string form with "0".
    /// </summary>
    public bool MustChangePasswordAtNextLogon => Entry.Properties["pwdLastSet"][0].StringValue == "0";

    public string? ObjectType => Entry.ObjectClass;

    /// <summary>
    /// Reads the same attribute as AccountName.
    /// </summary>
    public string? SAMAccountName => Entry.Properties["SAMAccountName"][0].StringValue;

    public DateTime? WhenChanged => Entry.Properties["whenChanged"][0].DateTimeValue;

    public DateTime? WhenCreated => Entry.Properties["whenCreated"][0].DateTimeValue;
}
