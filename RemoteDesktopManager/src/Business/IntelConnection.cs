/*
 * Stores an Intel AMT KVM connection: host, port, redirection type and a full set of VNC viewer
 * options such as encoding, compression, colour depth, mouse handling and key mappings, plus
 * credentials. It implements IVNCConnection, and the Ms properties expose its user name and
 * password, with the password decrypted on each read. As in the sibling connection classes, only
 * the encrypted SafePassword is serialized, and Password is the decrypting view. Policy clearing
 * and the _set overrides let callers blank or replace the password and user name, the latter only
 * when the type is IntelAMT.
 */
using System;
using Daldevel.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region Intel Connection
    [Serializable]
    public class IntelConnection : BaseConnection, IVNCConnection
    {
        /// <summary>
        /// These values match the [DefaultValue] attributes, so XmlSerializer omits untouched
        /// members. Port, FullScreen and Scaled are not set here and keep 0 and false, which also
        /// match their attributes.
        /// </summary>
        public IntelConnection()
        {
            ConfigFileName = string.Empty;
            Host = string.Empty;
            SafePassword = string.Empty;
            Username = string.Empty;
            RedirectionType = IntelAMTKVMRedirectionType.TCPRedirection;
            VNCEmbeddedType = VNCEmbeddedType.Default;
            VNCType = VNCType.DefaultEmbeddedConfiguration;
            EmbeddedDelayx64Only = -1;
            OtherParameters = string.Empty;
            DSM = string.Empty;
            StretchMode = false;
            ShowStatus = true;
            ScreenColorDepth = VNCColorDepth.CFull;
            ViewOnly = false;
            RequestSharedSession = true;
            MouseCursorMode = VNCCursorMode.TrackLocally;
            TrackMouseMovement = true;
            EmulateThreeButton = true;
            SwapMouseButtons = false;
            PreferredEncoding = VNCEncoding.Default;
            CustomCompressionLevel = 6;
            JPEGCompressionLevel = 6;
            DisableClipboard = false;
            ProxyHost = string.Empty;
            OtherParameters = string.Empty;
            AltKeySymbol = VNCKeySymbol.Alt;
            CommandKeySymbol = VNCKeySymbol.MetaKey;
            CtrlKeySymbol = VNCKeySymbol.ControlKey;
            ShiftKeySymbol = VNCKeySymbol.ShiftKey;
            WindowsKeySymbol = VNCKeySymbol.LWin;
            RenderingEngineMac = RenderingEngine.Default;
        }

        #region Properties

        /// <summary>
        /// The key-symbol properties map each local modifier key to the VNCKeySymbol that is sent;
        /// the constructor sets all five.
        /// </summary>
        [DefaultValue(VNCKeySymbol.Alt)]
        public VNCKeySymbol AltKeySymbol { get; set; }

        [DefaultValue(VNCKeySymbol.MetaKey)]
        public VNCKeySymbol CommandKeySymbol { get; set; }

        [DefaultValue("")]
        public string ConfigFileName { get; set; }

        [DefaultValue(VNCKeySymbol.ControlKey)]
        public VNCKeySymbol CtrlKeySymbol { get; set; }

        [DefaultValue(6)]
        public int CustomCompressionLevel { get; set; }

        [DefaultValue("")]
        public string DSM { get; set; }

        [DefaultValue(false)]
        public bool DisableClipboard { get; set; }

        [DefaultValue(-1)]
        public int EmbeddedDelayx64Only { get; set; }

        [DefaultValue(true)]
        public bool EmulateThreeButton { get; set; }

        [DefaultValue(false)]
        public bool FullScreen { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(6)]
        public int JPEGCompressionLevel { get; set; }

        [DefaultValue(VNCCursorMode.TrackLocally)]
        public VNCCursorMode MouseCursorMode { get; set; }

        /// <summary>
        /// This always returns null because the class has no domain field.
        /// </summary>
        public string MsDomain
        {
            get { return null; }
        }

        /// <summary>
        /// It reads through Password, so SafePassword is decrypted on every access, and an empty
        /// SafePassword gives an empty string.
        /// </summary>
        public string MsPassword
        {
            get { return Password; }
        }

        /// <summary>
        /// MsUser returns Username, so any change made through _setUserName is visible here as
        /// well.
        /// </summary>
        public string MsUser
        {
            get { return Username; }
        }

        [DefaultValue("")]
        public string OtherParameters { get; set; }

        /// <summary>
        /// Only SafePassword reaches XML. An empty SafePassword returns empty without calling
        /// DecryptBasic, and assigning null or empty stores an empty SafePassword rather than an
        /// encrypted value.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword)){ return string.Empty; };
                return Managers.EncryptionManager.DecryptBasic(SafePassword, salt());
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { SafePassword = string.Empty; return; }
                SafePassword = Managers.EncryptionManager.EncryptBasic(value, salt());
            }
        }
        
        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue(VNCEncoding.Default)]
        public VNCEncoding PreferredEncoding { get; set; }

        [DefaultValue("")]
        public string ProxyHost { get; set; }

        [DefaultValue(IntelAMTKVMRedirectionType.TCPRedirection)]
        public IntelAMTKVMRedirectionType RedirectionType { get; set; }

        [DefaultValue(RenderingEngine.Default)]
        public RenderingEngine RenderingEngineMac { get; set; }

        [DefaultValue(true)]
        public bool RequestSharedSession { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(false)]
        public bool Scaled { get; set; }

        [DefaultValue(VNCColorDepth.CFull)]
        public VNCColorDepth ScreenColorDepth { get; set; }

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

        [DefaultValue("")]
        public string Username { get; set; }

        [DefaultValue(VNCEmbeddedType.Default)]
        public VNCEmbeddedType VNCEmbeddedType { get; set; }

        [DefaultValue(VNCType.DefaultEmbeddedConfiguration)]
        public VNCType VNCType { get; set; }

        [DefaultValue(false)]
        public bool ViewOnly { get; set; }

        [DefaultValue(VNCKeySymbol.LWin)]
        public VNCKeySymbol WindowsKeySymbol { get; set; }
        #endregion

        /// <summary>
        /// The base clearing runs first, then SafePassword is emptied through the Password setter's
        /// empty-value branch.
        /// </summary>
        public override void ClearPasswordOnPolicy()
        {
            base.ClearPasswordOnPolicy();
            Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The members added here are enums, ints, bools and
        /// strings, so the copy needs no further work at this level.
        /// </summary>
        public IntelConnection Clone()
        {
            IntelConnection clone = MemberwiseClone() as IntelConnection;
            return clone;
        }

        /// <summary>
        /// It returns false for any type other than IntelAMT or for a null newPassword; otherwise
        /// it stores the value encrypted through Password.
        /// </summary>
        protected internal override bool _setPassword(Connection connection, ConnectionType type, string password, string newPassword)
        {
            if (type != ConnectionType.IntelAMT || newPassword == null)
                return false;
            Password = newPassword;
            return true;
        }

        /// <summary>
        /// The same rule applies here, and the value is written to Username. An empty string is
        /// accepted and clears it.
        /// </summary>
        protected internal override bool _setUserName(Connection connection, ConnectionType type, string imageId, string userName)
        {
            if (type != ConnectionType.IntelAMT || userName == null)
                return false;
            Username = userName;
            return true;
        }

        /// <summary>
        /// This salt is passed to both EncryptBasic and DecryptBasic in Password, so reads use the
        /// same value as writes.
        /// </summary>
        private static readonly System.Security.SecureString _p97 = StringUtils.ToSecureString("97");

        private static string salt() { return StringUtils.UnSecureStringToString(_p97); }
    }
    #endregion
}
