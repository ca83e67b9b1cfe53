// Stand-in for the native VNC session library's session settings (not in the first commit, can't be had): what the
// GTK VNC and ARD controls set and read. The key replacements, the ARD picture quality and the kind of session
// request are kept as given; VNCSession hands the rest to IronVnc.
using System.Security;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.Vnc
{
    public class VNCConfiguration
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public SecureString Password { get; set; }

        public VncEncoding Encoding { get; set; }

        public bool DisableClipboard { get; set; }

        public bool IsAppleRemoteDesktop { get; set; }

        public bool ViewOnly { get; set; }

        public bool EmulateMiddleMouseButton { get; set; }

        public bool InvertedMouseButtons { get; set; }

        public uint CtrlKeyReplacement { get; set; }

        public uint AltKeyReplacement { get; set; }

        public uint ShiftKeyReplacement { get; set; }

        public uint WindowsKeyReplacement { get; set; }

        public string ProxyHostName { get; set; }

        public bool TrackMouseMovement { get; set; }

        public string PreConnectionBlob { get; set; }

        public VNCSelectDisplayMode DisplayMode { get; set; }

        public int SelectDisplayIndex { get; set; }

        /// <summary>ARD's picture quality, 1 (lowest) to 5 (full).</summary>
        public uint Quality { get; set; }

        /// <summary>ARD's resolution: 1 optimizes for speed (a lower resolution), otherwise full.</summary>
        public uint ResolutionQuality { get; set; }

        public SessionSelectRequestType SessionSelectRequestType { get; set; }

        /// <summary>The security type to ask for; None lets the server's list decide (Apple's for an ARD entry).</summary>
        public VncAuthenticationType AuthenticationType { get; set; }
    }

    public enum SessionSelectRequestType
    {
        USERNAME_AND_PASSWORD,
        GNOME,
        MACOS,
    }

    public enum VncAuthenticationType
    {
        None,
        VNC,
        ARD,
        ARDVNC,
        RSAAES,
        Plain,
    }
}
