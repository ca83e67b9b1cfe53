/*
 * Result holding a credential dynamic parameter browse result and a connected flag.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAuthAnvilEntryResult
    {
        CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; }
        Boolean IsConnected { get; }
    }
}
