/*
 * Override modes for a setting, numbered implicitly from None (0) to GatewayOverride (27), so an
 * unset field reads as None.
 */
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define which override to use for a setting
    /// </summary>
    public enum ConnectionOverrideMode
    {
        None,
        UserSpecific,
        LocalMachineSpecific,
        Embedded,
        LocalOverride,
        UserSpecificSettings,
        Password,
        OverrideLoggingPartially,
        UseTemplatePrivateValues,
        Connection,
        RunDataEngine,
        Normal,
        CurrentUser,
        CurrentMachine,
        EmbeddedOverride,
        Child,
        SessionAdmin,
        Disabled,
        DisableAll,
        Global,
        Personalize,
        CredentialsControl,
        MultiOverride,
        /// <summary>
        /// Credentials (23) and CredentialOverride (26) are separate values, not aliases.
        /// </summary>
        Credentials,
        Session,
        ReferenceData,
        CredentialOverride,
        GatewayOverride,
    }
}
