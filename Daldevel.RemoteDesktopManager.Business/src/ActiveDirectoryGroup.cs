/*
 * Represents a directory group, initialised like any other SAM-account object. It also carries the
 * groupType bit flags for group scope and the security-group bit.
 */
using System.DirectoryServices;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class ActiveDirectoryGroup(DirectoryEntry directoryEntry, string descriptionAttributeOverride, Action<Exception>? errorLogger) : ActiveDirectorySamAccountObject(directoryEntry, descriptionAttributeOverride, errorLogger)
{
    public const uint GROUP_SCOPE_DOMAINLOCAL = 0x00000004;
    public const uint GROUP_SCOPE_GLOBAL = 0x00000002;
    public const uint GROUP_SCOPE_UNIVERSAL = 0x00000008;
    public const uint GROUP_TYPE_SECURITY = 0x80000000;
}
