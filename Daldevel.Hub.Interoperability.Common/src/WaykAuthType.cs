/*
 * Authentication choices: Default 0, PromptForPermission 1, SecureRemotePassword 2.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum WaykAuthType
    {
        Default = 0,
        PromptForPermission = 1,
        SecureRemotePassword = 2,
    }
}
