/*
 * Names Azure sign-in methods as bit flags, so one value can hold several.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Flags]
    public enum AzureAuthenticationType
    {
        /// <summary>
        /// Zero means no method is set.
        /// </summary>
        None = 0,
        VisualStudio = 1,
        VisualStudioCode = 2,
        AzureCLI = 4,
        AzurePowerShell = 8,
        InteractiveBrowser = 16,
        OAuth = 32,
        Client = 64,
        ClientSecret = 128,
    }
}
