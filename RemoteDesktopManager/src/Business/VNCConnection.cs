/*
 * Holds the settings of one VNC connection entry: host, port, encoding, compression, keyboard and
 * mouse mapping, display selection and two credentials, serialized to XML through the public
 * properties. Both passwords are kept only in encrypted form, in SafePassword and MsSafePassword.
 * The non-serialized Password and MsPassword properties encrypt on write and decrypt on read with
 * the key from GetEncryptionKey. The credential overrides accept both the VNC and
 * AppleRemoteDesktop entry types, and a new password is written to both password fields at once.
 */
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region VNCConnection
    [Serializable()]
    public class VNCConnection : BaseConnection, IWelbetorConnection
    {
        /// <summary>
        /// Most values here equal the member's DefaultValue attribute. XmlSerializer leaves out a
        /// value equal to its DefaultValue, so on reading the value set here is the one that
        /// remains. For example, CustomCompressionLevel 6 is omitted from the XML and comes back as
        /// 6 only because this constructor sets it.
        /// </summary>
        public VNCConnection()
        {
            ConfigFileName = string.Empty;
            Host = string.Empty;
            Options = string.Empty;
            SafePassword = string.Empty;
            EmbeddedConfiguration = string.Empty;
            MsUser = string.Empty;
            MsSafePassword = string.Empty;
            MsDomain = string.Empty;
            DSM = string.Empty;
            StretchMode = false;
            ShowStatus = true;
            ScreenColorDepth = VNCColorDepth.CFull;
            ViewOnly = false;
            // -1 matches the DefaultValue on EmbeddedDelayx64Only, so the default is not written
            // to the XML.
            EmbeddedDelayx64Only = -1;
            RequestSharedSession = true;
            MouseCursorMode = VNCCursorMode.TrackLocally;
            TrackMouseMovement = true;
            EmulateThreeButton = true;
            SwapMouseButtons = false;
            PreferredEncoding = VNCEncoding.Default;
            KeyboardLayout = VNCKeyboardLayout.Default;
            CustomCompressionLevel = 6;
            JPEGCompressionLevel = 6;
            DisableClipboard = false;
            ProxyHost = string.Empty;
            SelectDisplayMode = VNCSelectDisplayMode.Default;
            SelectDisplayIndex = 0;
            AuthentificationType = VNCAuthentificationType.Vnc;
            // The left side is the property and the right side is the enum type of the same name;
            // C# resolves the member access on the type.
            ARDSessionSelectRequestType = ARDSessionSelectRequestType.Virtual;
            Scaled = true;
            AltKeySymbol = VNCKeySymbol.Alt;
            // The ARD variant of the Alt mapping defaults to MetaKey rather than Alt, separate
            // from AltKeySymbol.
            ARDAltKeySymbol = VNCKeySymbol.MetaKey;
            CommandKeySymbol = VNCKeySymbol.LWin;
            CtrlKeySymbol = VNCKeySymbol.ControlKey;
            ShiftKeySymbol = VNCKeySymbol.ShiftKey;
            // Both CommandKeySymbol and the Windows key map to LWin by default.
            WindowskeySymbol = VNCKeySymbol.LWin;
            RenderingEngineMac = RenderingEngine.Default;
        }

        [DefaultValue(VNCKeySymbol.Alt)]
        public VNCKeySymbol AltKeySymbol { get; set; }

        [DefaultValue(VNCKeySymbol.MetaKey)]
        public VNCKeySymbol ARDAltKeySymbol { get; set; }

        [DefaultValue(ARDSessionSelectRequestType.Virtual)]
        public ARDSessionSelectRequestType ARDSessionSelectRequestType { get; set; }

        [DefaultValue(VNCAuthentificationType.Vnc)]
        public VNCAuthentificationType AuthentificationType { get; set; }

        [DefaultValue(VNCKeySymbol.LWin)]
        public VNCKeySymbol CommandKeySymbol { get; set; }

        [DefaultValue("")]
        public string ConfigFileName { get; set; }

        /// <summary>The file the viewer writes its log to; empty for none.</summary>
        [DefaultValue("")]
        public string LogPath { get; set; } = string.Empty;

        [DefaultValue(VNCKeySymbol.ControlKey)]
        public VNCKeySymbol CtrlKeySymbol { get; set; }

        [DefaultValue(6)]
        public int CustomCompressionLevel { get; set; }

        [DefaultValue("")]
        public string DSM { get; set; }

        [DefaultValue(false)]
        public bool DisableClipboard { get; set; }

        [DefaultValue("")]
        public string EmbeddedConfiguration { get; set; }

        /// <summary>
        /// The Daldevel Gateway token sent before the VNC handshake when the session goes through the gateway.
        /// </summary>
        [DefaultValue("")]
        public string PreConnectionBlob { get; set; } = string.Empty;

        /// <summary>
        /// -1 is the default here and in the constructor; the two must stay equal for an omitted
        /// element to read back the same.
        /// </summary>
        [DefaultValue(-1)]
        public int EmbeddedDelayx64Only { get; set; }

        [DefaultValue(true)]
        public bool EmulateThreeButton { get; set; }

        [DefaultValue(false)]
        public bool FullScreen { get; set; }

        [DefaultValue(false)]
        public bool HideToolStrip { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(6)]
        public int JPEGCompressionLevel { get; set; }

        [DefaultValue(VNCKeyboardLayout.Default)]
        public VNCKeyboardLayout KeyboardLayout { get; set; }

        [DefaultValue(VNCCursorMode.TrackLocally)]
        public VNCCursorMode MouseCursorMode { get; set; }

        [DefaultValue("")]
        public string MsDomain { get; set; }

        /// <summary>
        /// The MS credential's password, stored only as MsSafePassword. Null or empty input gives
        /// an empty MsSafePassword, and an empty one reads back as "" without decrypting.
        /// </summary>
        [XmlIgnoreAttribute]
        public string MsPassword
        {
            get
            {
                if (string.IsNullOrEmpty(MsSafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(MsSafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    MsSafePassword = string.Empty;
                }
                else
                {
                    MsSafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }
        /// <summary>
        /// Used by both Password and MsPassword, so both stored passwords decrypt with the same
        /// key.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        [DefaultValue("")]
        public string MsSafePassword { get; set; }

        [DefaultValue("")]
        public string MsUser { get; set; }

        [DefaultValue("")]
        public string Options { get; set; }

        [DefaultValue("")]
        public string OtherParameters { get; set; }

        /// <summary>
        /// The VNC password, kept as SafePassword and handled like MsPassword: empty stays empty in
        /// both directions, and anything else passes through EncryptBasic or DecryptBasic with the
        /// same key.
        /// </summary>
        [XmlIgnoreAttribute]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }

        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue(VNCEncoding.Default)]
        public VNCEncoding PreferredEncoding { get; set; }

        [DefaultValue("")]
        public string ProxyHost { get; set; }

        /// <summary>
        /// The DefaultValue matches what the constructor sets, so the default is left out of the
        /// XML.
        /// </summary>
        [DefaultValue(RenderingEngine.Default)]
        public RenderingEngine RenderingEngineMac { get; set; }

        [DefaultValue(true)]
        public bool RequestSharedSession { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(true)]
        public bool Scaled { get; set; }

        [DefaultValue(VNCColorDepth.CFull)]
        public VNCColorDepth ScreenColorDepth { get; set; }

        [DefaultValue(VNCResolutionQuality.Default)]
        public VNCResolutionQuality ResolutionQuality { get; set; }

        [DefaultValue(0)]
        public int SelectDisplayIndex { get; set; }

        [DefaultValue(VNCSelectDisplayMode.Default)]
        public VNCSelectDisplayMode SelectDisplayMode { get; set; }

        [DefaultValue(VNCKeySymbol.ShiftKey)]
        public VNCKeySymbol ShiftKeySymbol { get; set; }

        [DefaultValue(true)]
        public bool ShowStatus { get; set; }

        [DefaultValue(false)]
        public bool StretchMode { get; set; }

        [DefaultValue(false)]
        public bool SwapMouseButtons { get; set; }

        [DefaultValue(true)]
        public bool TrackMouseMovement { get; set; }

        [DefaultValue(false)]
        public bool UseConfigFile { get; set; }

        [DefaultValue(VNCEmbeddedType.Default)]
        public VNCEmbeddedType VNCEmbeddedType { get; set; }

        [DefaultValue(VNCType.RealVNC)]
        public VNCType VNCType { get; set; }

        [DefaultValue(false)]
        public bool ViewOnly { get; set; }

        [DefaultValue(VNCKeySymbol.LWin)]
        public VNCKeySymbol WindowskeySymbol { get; set; }

        /// <summary>
        /// Clears only the MS user and domain here, after the base class's part; Host and the other
        /// connection settings stay.
        /// </summary>
        public override void ClearCredententialAndPersonalInformation()
        {
            base.ClearCredententialAndPersonalInformation();
            MsUser = string.Empty;
            MsDomain = string.Empty;
        }

        /// <summary>
        /// Empties both passwords; each setter turns "" into an empty stored value.
        /// </summary>
        public override void ClearCredentential()
        {
            base.ClearCredentential();
            Password = string.Empty;
            MsPassword = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy of the same runtime type, so the cast does not give
        /// null. If VNCConfig is a reference type, the clone and the original share that one
        /// object.
        /// </summary>
        public VNCConnection Clone()
        {
            VNCConnection clone = this.MemberwiseClone() as VNCConnection;
            return clone;
        }

        /// <summary>
        /// Only the MS domain is set. The entry type may be VNC or AppleRemoteDesktop; any other
        /// type, or null, returns false with nothing changed.
        /// </summary>
        protected internal override bool SetCredentialDomain(Connection connection, ConnectionType entryType, string sourcePassword,  string newDomain)
        {
            if ((entryType != ConnectionType.VNC && entryType != ConnectionType.AppleRemoteDesktop) || newDomain == null)
                return false;
            MsDomain = newDomain;
            return true;
        }
        /// <summary>
        /// One new password replaces both the VNC password and the MS password, each stored
        /// encrypted. An empty string clears both.
        /// </summary>
        protected internal override bool SetCredential(Connection connection, ConnectionType entryType, string sourcePassword, string newPassword)
        {
            if ((entryType != ConnectionType.VNC && entryType != ConnectionType.AppleRemoteDesktop) || newPassword == null)
                return false;
            this.Password = newPassword;
            MsPassword = newPassword;
            return true;
        }

        /// <summary>
        /// Sets MsUser only, since this class has no other user name field. It takes the same entry
        /// types as the other setters and also returns false for null.
        /// </summary>
        protected internal override bool SetCredentialUser(Connection connection, ConnectionType entryType, string sourcePassword, string newUserName)
        {
            if ((entryType != ConnectionType.VNC && entryType != ConnectionType.AppleRemoteDesktop) || newUserName == null)
                return false;
            MsUser = newUserName;
            return true;
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public VNCClipboardEncoding ClipboardEncoding { get; set; }
        /// <summary>
        /// Has no DefaultValue attribute and is not set in the constructor, so it starts as its
        /// type's default value.
        /// </summary>
        public VNCConfig VNCConfig { get; set; }
    }
    #endregion
}
