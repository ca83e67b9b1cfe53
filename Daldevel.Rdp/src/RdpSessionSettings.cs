/*
 * Property bag for one RDP connection; RdpSession copies most of it into the native context when
 * connecting and writes Width and Height back when they are not positive. Defaults include port
 * 3389, 32-bit color, 100 percent scaling, and redirection, network level authentication and
 * shortcut forwarding switched on.
 */
using Daldevel.Sessions;

namespace Daldevel.Rdp
{
    public class RdpSessionSettings : ISessionSettings, IViewOnlySessionSettings
    {
        public int AfterLoginDelay { get; set; }
        public string AfterLoginProgram { get; set; }
        public bool ConsoleMode { get; set; }

        /// <summary>
        /// CodecLevel and KeyboardLayout are passed to the native side exactly as stored.
        /// </summary>
        public int CodecLevel { get; set; } = 0x08;
        public int ColorDepth { get; set; } = 32;
        public uint DesktopScaleFactor { get; set; } = 100;
        public bool DisableBitmapCache { get; set; }
        public bool DisableFullWindowDrag { get; set; }
        public bool DisableMenuAnims { get; set; }
        public bool DisableThemes { get; set; }
        public bool DisableWallpaper { get; set; }
        public string Domain { get; set; }
        public uint DeviceScaleFactor { get; set; } = 100;

        public bool AllowDesktopComposition { get; set; } = true;
        public bool AllowFontSmoothing { get; set; } = true;
        public bool BitmapCacheEnabled { get; set; } = true;

        public bool FontSmoothing { get; set; }
        public bool GatewayBypassLocal { get; set; }
        public bool GatewayHttpTransport { get; set; }
        public bool GatewayRpcTransport { get; set; }
        public string GatewayDomain { get; set; }
        /// <summary>
        /// Gateway options are applied only when this is non-empty.
        /// </summary>
        public string GatewayHostname { get; set; }
        public string GatewayPassword { get; set; }
        public uint GatewayPort { get; set; }
        public string GatewayUsername { get; set; }
        /// <summary>
        /// Zero or negative is replaced with 768 at connect time, and Width likewise with 1024,
        /// overwriting these properties.
        /// </summary>
        public int Height { get; set; }
        public string Hostname { get; set; }
        public bool IsViewOnly { get; set; }
        public int KeyboardLayout { get; set; } = 0x7F;

        /// <summary>
        /// LoadBalanceInfo and PreConnectionBlob are skipped when null or whitespace.
        /// </summary>
        public string LoadBalanceInfo { get; set; }
        public string Password { get; set; }
        public string PreConnectionBlob { get; set; }
        public bool RedirectCapture { get; set; }
        /// <summary>
        /// May be null, meaning no individually redirected drives.
        /// </summary>
        public RedirectedDrive[] RedirectedDrives { get; set; }
        public bool RedirectHomeDrive { get; set; } 
        public bool RedirectSmartDevices { get; set; }
        public bool RestrictedAdminMode { get; set; }
        public bool SandboxedSession { get; set; }
        /// <summary>
        /// When false, Win and Alt presses and releases, and any key pressed or released while one
        /// of them is held, are not sent to the server.
        /// </summary>
        public bool SendKeyboardShortcuts { get; set; } = true;
        public bool SmartSizing { get; set; } = false;

        public bool NetworkLevelAuthentication { get; set; } = true;
        public uint Port { get; set; } = 3389;

        public bool RedirectAllDrives { get; set; } = true;
        public bool RedirectAudio { get; set; } = true;
        public bool RedirectClipboard { get; set; } = true;
        public string Username { get; set; }
        public int Width { get; set; }

    }
}
