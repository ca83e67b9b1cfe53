using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration that define the user control level accepted while connecting to a connection
    /// </summary>
    [SharedModel]
    public enum AuthentificationLevel
    {
        /// <summary>
        /// The descriptions give the text shown for each level.
        /// </summary>
        [Description("Connect, Don't warn me")]
        ConnectDontWarnMe,

        [Description("Don't connect")]
        DontConnect,

        [Description("Warn me")]
        WarnMe,

        [Description("Client compatible encryption")]
        EncryptionClientCompatible,

        [Description("Server authentication required")]
        ServerAuthenticationRequired,

        /// <summary>The entry takes the global option's level (the RDP view reads it so).</summary>
        Default,

        // The GTK RDP session's names for the same levels.
        UseDefault = Default,
        DoNotCheckCertificate = ConnectDontWarnMe,
    }
}
