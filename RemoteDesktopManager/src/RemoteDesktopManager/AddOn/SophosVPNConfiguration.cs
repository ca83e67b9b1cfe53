/*
 * Holds the settings of one Sophos VPN entry as a flat set of public properties and converts them
 * to and from XML text. ToXml writes the current values through a single XmlSerializer, built on
 * first use and kept in a static field, then decodes the bytes as UTF-8. FromXml hands the text to
 * SerializationManager to rebuild an instance. Each host the entry can reach is a
 * SophosVPNConnection kept in HostConfigurations and written as child elements of the same XML.
 */
using Daldevel.RemoteDesktopManager;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace RemoteDesktopManager.AddOn
{
    public class SophosVPNConfiguration
    {
        /// <summary>
        /// Sets the values that the DefaultValue attributes below declare, so a new object already
        /// matches what the serializer treats as default. AdditionalParameters is not set here and
        /// stays null until assigned.
        /// </summary>
        public SophosVPNConfiguration()
        {
            this.GoogleAuthToken = string.Empty;
            this.HostConfigurations = new System.Collections.Generic.List<SophosVPNConnection>();
            this.LoginWindowTitle = string.Empty;
            this.LoginWindowTitleKey = string.Empty;
            this.WaitTime = 15;
            this.UseClientMode = true;
            this.OTPSource = OpenVPNOTPSource.Fixed;
            this.TwoFactorAuthenticatorType = OpenVPNTwoFactorAuthenticatorType.Soft;
        }

        #region Properties

        public bool AllowFloat { get; set; }

        public System.Collections.Generic.List<string> AdditionalParameters
        {
            get; set;
        }

        public string AuthPasswordEncrypted { get; set; }

        public string AuthRetry { get; set; }

        public bool AuthStoreCredentials { get; set; }

        public string AuthUserName { get; set; }

        public bool AuthUserPass { get; set; }

        public byte[] CAFileData { get; set; }

        public string CAFileName { get; set; }

        public byte[] CertFileData { get; set; }

        public string CertFileName { get; set; }

        public string Cipher { get; set; }

        public bool ClearLog { get; set; }

        public bool CompLZO { get; set; }

        public string ConfigFile { get; set; }

        public int ConfigType { get; set; }

        public int ConnectRetry { get; set; }

        public int ConnectRetryMax { get; set; }

        public bool Debug { get; set; }

        public string Device { get; set; }

        public string DeviceNode { get; set; }

        public bool ExplicitExitNotify { get; set; }

        /// <summary>
        /// XmlIgnore keeps this token out of the XML, so ToXml never writes it and it is not stored
        /// with the other settings.
        /// </summary>
        [XmlIgnore]
        public string GoogleAuthToken { get; set; }

        public bool HideConnectStatus { get; set; }

        public System.Collections.Generic.List<SophosVPNConnection> HostConfigurations { get; set; }

        public string HttpProxy { get; set; }

        public string HttpProxyPort { get; set; }

        public bool HttpProxyRetry { get; set; }

        public int HttpProxyTimeout { get; set; }

        public byte[] KeyFileData { get; set; }

        public string KeyFileName { get; set; }

        public string KeyPasswordEncrypted { get; set; }

        public bool KeyStoreCredentials { get; set; }

        public bool KillExistingSessions { get; set; }

        public int LocalPort { get; set; }

        /// <summary>
        /// When the value equals this default, the serializer skips the element. The constructor
        /// sets the same empty string, so an object created with it already holds the value a
        /// missing element stands for.
        /// </summary>
        [DefaultValue("")]
        public string LoginWindowTitle { get; set; }

        [DefaultValue("")]
        public string LoginWindowTitleKey { get; set; }

        public int Mute { get; set; }

        public bool MuteReplayWarnings { get; set; }

        public string Name { get; set; }

        public bool NoBind { get; set; }

        public bool NSCertType { get; set; }

        public string OTPConnectionID { get; set; }

        /// <summary>
        /// The attribute only tells the serializer when to skip writing the value; it does not set
        /// it, so the constructor sets the same value.
        /// </summary>
        [DefaultValue(OpenVPNOTPSource.Fixed)]
        public Daldevel.RemoteDesktopManager.OpenVPNOTPSource OTPSource { get; set; }

        public bool PersistKey { get; set; }

        public bool PersistTun { get; set; }

        public byte[] PKCS12FileData { get; set; }

        public string PKCS12FileName { get; set; }

        public string Protocol { get; set; }

        public bool RemoteRandom { get; set; }

        public string ResolveRetry { get; set; }

        public int SendCredentialsTimeout { get; set; }

        public int ShowBalloonTips { get; set; }

        public string SocksProxy { get; set; }

        public string SocksProxyPort { get; set; }

        public bool SocksProxyRetry { get; set; }

        public string TLSKey { get; set; }

        public byte[] TLSKeyFile { get; set; }

        public int TLSType { get; set; }

        [DefaultValue(OpenVPNTwoFactorAuthenticatorType.Soft)]
        public OpenVPNTwoFactorAuthenticatorType TwoFactorAuthenticatorType
        {
            get; set;
        }

        public bool UseAuthenticationFile { get; set; }

        /// <summary>
        /// True is the default here and in the constructor, so an entry in client mode writes no
        /// element for this property and only false ever appears in the XML.
        /// </summary>
        [DefaultValue(true)]
        public bool UseClientMode { get; set; }

        public bool UsePKCS12 { get; set; }

        public int Verb { get; set; }

        /// <summary>
        /// Also kept out of the XML, so ToXml never writes it; the constructor gives 15.
        /// </summary>
        [XmlIgnore]
        public int WaitTime { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Passes the text and the flag true to SerializationManager, which does the reading; the
        /// result is whatever that call returns.
        /// </summary>
        public static SophosVPNConfiguration FromXml(string parameters)
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<SophosVPNConfiguration>(parameters, true);
        }

        /// <summary>
        /// Serializes into a memory buffer rather than a string writer, then turns the buffer's
        /// bytes into a string with UTF-8. The using block disposes the stream once the string is
        /// built.
        /// </summary>
        public string ToXml()
        {
            using (MemoryStream stm = new MemoryStream())
            {
                SophosVPNConfiguration.Serializer.Serialize(stm, this);
                return Encoding.UTF8.GetString(stm.ToArray());
            }
        }

        #endregion

        #region Variables

        private static XmlSerializer serializer;

        /// <summary>
        /// Builds the XmlSerializer on first use and reuses it afterwards, since building one for a
        /// type is costly and ToXml can run many times.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (SophosVPNConfiguration.serializer == null)
                {
                    SophosVPNConfiguration.serializer = new XmlSerializer(typeof(SophosVPNConfiguration));
                }

                return SophosVPNConfiguration.serializer;
            }
        } 
        #endregion


    }
}
