/*
 * Holds the settings of an OpenVPN entry as a flat set of properties that are turned into XML and
 * back. FromXml loads through SerializationManager, and ToXml writes with a shared, lazily created
 * XmlSerializer. The DefaultValue attributes tell XmlSerializer to leave out a member whose value
 * equals its default. When the XML is read back, an omitted member keeps whatever the constructor
 * set. Members marked XmlIgnore are never written, so they live only in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn.OpenVPNAddOn;


namespace RemoteDesktopManager.AddOn
{
    public class OpenVPNConfiguration
    {
        /// <summary>
        /// These defaults also fill in any member that the XML omits. The numeric and boolean
        /// members not set here start at zero and false.
        /// </summary>
        public OpenVPNConfiguration()
        {
            GoogleAuthToken = String.Empty;
            HostConfigurations = new List<OpenVPNConnection>();
            LoginWindowTitle = string.Empty;
            LoginWindowTitleKey = string.Empty;
            WaitTime = 15;
            // True here matches its DefaultValue(true), so the default is left out of the XML and
            // still comes back as true.
            UseClientMode = true;
        }

        /// <summary>
        /// The constructor leaves this null, unlike HostConfigurations, and XmlSerializer writes
        /// nothing for a null list.
        /// </summary>
        public List<string> AdditionalParameters { get; set; }

        public bool AllowFloat { get; set; }

        /// <summary>
        /// Stored and serialized exactly as given. Nothing in this class encrypts or decrypts it,
        /// and the same holds for KeyPasswordEncrypted.
        /// </summary>
        public string AuthPasswordEncrypted { get; set; }

        public string AuthRetry { get; set; }

        public bool AuthStoreCredentials { get; set; }

        public string AuthUserName { get; set; }

        public bool AuthUserPass { get; set; }

        /// <summary>
        /// Byte array members such as this one, CertFileData and KeyFileData are written by
        /// XmlSerializer as base64 text.
        /// </summary>
        public byte[] CAFileData { get; set; }

        public string CAFileName { get; set; }

        public byte[] CertFileData { get; set; }

        public string CertFileName { get; set; }

        public bool CheckSavePassword { get; set; }

        public string Cipher { get; set; }

        public bool ClearLog { get; set; }

        public bool CompLZO { get; set; }

        public string ConfigFile { get; set; }

        public int ConfigType { get; set; }

        public int ConfigurationType { get; set; }

        public int ConnectRetry { get; set; }

        public int ConnectRetryMax { get; set; }

        public bool Debug { get; set; }

        public string Device { get; set; }

        public string DeviceNode { get; set; }

        public string ExistingConfigurationFile { get; set; }

        public bool ExplicitExitNotify { get; set; }

        [XmlIgnore]
        public string GoogleAuthToken { get; set; }

        public bool HideConnectStatus { get; set; }

        /// <summary>
        /// Starts as an empty list so that callers can add hosts without first checking for null.
        /// </summary>
        public List<OpenVPNConnection> HostConfigurations { get; set; }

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

        [DefaultValue(OpenVPNOTPSource.None)]
        public OpenVPNOTPSource OTPSource { get; set; }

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

        [DefaultValue(OpenVPNTwoFactorAuthenticatorType.Off)]
        public OpenVPNTwoFactorAuthenticatorType TwoFactorAuthenticatorType { get; set; }

        public bool UseAuthenticationFile { get; set; }

        [DefaultValue(true)]
        public bool UseClientMode { get; set; } 

        [DefaultValue(false)]
        public bool UseFilenameAsConfigurationFilePath { get; set; }

        public bool UsePKCS12 { get; set; }

        public int Verb { get; set; }

        [XmlIgnore]
        public int WaitTime { get; set; }

        private static XmlSerializer serializer;

        /// <summary>
        /// Created on first use and reused for every later ToXml call.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(OpenVPNConfiguration));
                }
                return serializer;
            }
        }

        /// <summary>
        /// Get OpenVPN configuration from xml
        /// </summary>
        public static OpenVPNConfiguration FromXml(string parameters)
        {
            // The second argument to LoadObjectFromString is passed as true.
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<OpenVPNConfiguration>(parameters, true);
        }

        /// <summary>
        /// Generate an xml string containing the configuration
        /// </summary>
        public string ToXml()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, this);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
