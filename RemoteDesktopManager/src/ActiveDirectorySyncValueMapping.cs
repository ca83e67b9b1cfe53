/*
 * Declares the sync value mappings. After the explicit 0 to 3, members count on implicitly, so
 * DNSHostName is 4 and Default, listed last, is 13 rather than 0.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    public enum ActiveDirectorySyncValueMapping
    {
        SameAsSessionName = 0,
        CommonName = 1,
        DNSHostNameFQDN = 2,
        SameAsTemplateHost = 3,
        DNSHostName,
        MachineNameAndDescription,
        MachineName,
        ConnectionHost,
        None,
        AttributeCn,
        AttributeDnsHostName,
        TemplateHostOrSessionName,
        CombinationOfAllAttributes,
        Default,
    }
}
