using Daldevel.NetworkManagement.LDAP;

namespace Core.Objects;

/// <summary>
/// An Active Directory object read from an LDAP entry; the SAM account object fills its account
/// name and description.
/// </summary>
public class ActiveDirectoryObject
{
    public ActiveDirectoryObject(LDAPEntry directoryEntry)
    {
        Entry = directoryEntry;
    }

    public string AccountName { get; set; }

    public string Description { get; set; }

    public LDAPEntry Entry { get; }
}
