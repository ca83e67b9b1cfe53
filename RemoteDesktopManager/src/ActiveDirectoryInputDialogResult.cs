/*
 * Declares six enums of Active Directory options: domain type, filter mode, computer type, object
 * type, duplicate check and search scope. A member with no explicit value takes the previous value
 * plus one, so in ActiveDirectoryDomainType NotSupportedByLinux is 13.
 */
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    public enum ActiveDirectoryDomainType
    {
        Custom = 0,
        LDAP = 1,
        MyDomain = 2,
        LDAPConnectionString,
        MachineDomain,
        Auto,
        ManualMyDomain,
        ManualFQDN,
        Manual,
        Domain,
        Specific,
        SelectDomain,
        LocalDomain,
        NotSupportedByLinux,
    }

    
    public enum ActiveDirectoryFilterMode
    {
        Default = 0,
        Custom = 1,
        Back,
        None,
        LdapQuery,
        Include,
    }

    
    public enum ActiveDirectoryComputerType
    {
        All = 0,
        Server = 1,
        None,
    }

    
    public enum ActiveDirectoryObjectType
    {
        Computer = 0,
        Group = 1,
        User = 2
    }

    
    public enum ActiveDirectoryDuplicateCheck
    {
        Root = 0,
        DestinationGroup = 1,
        GroupSession,
        ActiveDirectoryGroupEntry,
        Folder,
        Group,
        Global,
    }

    
    public enum ActiveDirectorySearchScope
    {
        OneLevel = 0,
        Subtree = 1,
        SingleLevel,
        /// <summary>
        /// Onelevel is an alias holding OneLevel's value 0, not a new value, so turning 0 into text
        /// may give either name.
        /// </summary>
        Onelevel = OneLevel,
    }
}
