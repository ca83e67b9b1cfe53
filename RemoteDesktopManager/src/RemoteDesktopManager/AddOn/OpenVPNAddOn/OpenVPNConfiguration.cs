using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
    /// <summary>
    /// OpenVPN connection settings, read from and written to XML text.
    /// </summary>
    public class OpenVPNConfiguration
    {
        private static XmlSerializer serializer;

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenVPNConfiguration()
        {
            // The host list starts empty, not null, and the login title starts empty so that it
            // matches its default.
            this.HostConfigurations = new List<OpenVPNConnection>();

            this.LoginWindowTitle = string.Empty;

            // The default wait time is 15 seconds, but this value is not in the XML, so every load
            // sets it back to 15.
            this.WaitTime = 15;
        }

        /// <summary>
        /// A List of additional parameters
        /// </summary>
        public List<String> AdditionalParameters
        {
            // Stays null unless it is set or read from XML.
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --allow-float protocol flag (for peer to peer only)
        /// </summary>
        public bool AllowFloat
        {
            get;
            set;
        }

        /// <summary>
        /// Encrypted password
        /// </summary>
        public string AuthPasswordEncrypted
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --auth-retry parameter
        /// </summary>
        public string AuthRetry
        {
            get;
            set;
        }

        /// <summary>
        /// Store credentials
        /// </summary>
        public bool AuthStoreCredentials
        {
            get;
            set;
        }

        /// <summary>
        /// Username
        /// </summary>
        public string AuthUserName
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --auth-user-pass
        /// </summary>
        public bool AuthUserPass
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --ca parameter (server CA file)
        /// </summary>
        public byte[] CAFileData
        {
            get;
            set;
        }

        /// <summary>
        /// CA file name
        /// </summary>
        public string CAFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Client certificate
        /// </summary>
        public byte[] CertFileData
        {
            get;
            set;
        }

        /// <summary>
        /// Client certificate filename
        /// </summary>
        public string CertFileName
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --cipher parameter (encrypt packets with cipher algorithm)
        /// </summary>
        public string Cipher
        {
            get;
            set;
        }

        /// <summary>
        /// Clear log on connect
        /// </summary>
        public bool ClearLog
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --comp-lzo protocol flag
        /// </summary>
        public bool CompLZO
        {
            get;
            set;
        }

        /// <summary>
        /// Configuration filename (can be empty)
        /// </summary>
        public string ConfigFile
        {
            get;
            set;
        }

        /// <summary>
        /// Configuration file selection type (enum defined in main Dialog class)
        /// </summary>
        public int ConfigType
        {
            // Stored as a plain int, so values are not checked here.
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --connect-retry parameter
        /// </summary>
        public int ConnectRetry
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --connect-retry-max parameter
        /// </summary>
        public int ConnectRetryMax
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --echo parameter
        /// </summary>
        public bool Debug
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --dev parameter
        /// </summary>
        public string Device
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --dev-node parameter
        /// </summary>
        public string DeviceNode
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --explicit-exit-notify parameter (OpenVPN 2.X only)
        /// </summary>
        public bool ExplicitExitNotify
        {
            get;
            set;
        }

        /// <summary>
        /// Hide 'Connection Status' window
        /// </summary>
        public bool HideConnectStatus
        {
            get;
            set;
        }

        /// <summary>
        /// List of host configurations (remote && port)
        /// </summary>
        public List<OpenVPNConnection> HostConfigurations
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --http-proxy parameter
        /// </summary>
        public string HttpProxy
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --http-proxy parameter
        /// </summary>
        public string HttpProxyPort
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --http-proxy-retry parameter
        /// </summary>
        public bool HttpProxyRetry
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --http-proxy-timeout parameter
        /// </summary>
        public int HttpProxyTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Client key
        /// </summary>
        public byte[] KeyFileData
        {
            get;
            set;
        }

        /// <summary>
        /// Client key filename
        /// </summary>
        public string KeyFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Encrypted key password
        /// </summary>
        public string KeyPasswordEncrypted
        {
            get;
            set;
        }

        /// <summary>
        /// Store key password
        /// </summary>
        public bool KeyStoreCredentials
        {
            get;
            set;
        }

        /// <summary>
        /// Kill existing OpenVPN sessions before connect
        /// </summary>
        public bool KillExistingSessions
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --lport parameter
        /// </summary>
        public int LocalPort
        {
            get;
            set;
        }

        /// <summary>
        /// Login window title
        /// </summary>
        [DefaultValue("")]
        public string LoginWindowTitle
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --mute parameter
        /// </summary>
        public int Mute
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --mute-replay-warnings parameter
        /// </summary>
        public bool MuteReplayWarnings
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --ns-cert-type parameter (OpenVPN 2.X only)
        /// </summary>
        public bool NSCertType
        {
            get;
            set;
        }

        /// <summary>
        /// Connection name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --nobind protocol flag
        /// </summary>
        public bool NoBind
        {
            get;
            set;
        }

        /// <summary>
        /// Client PKCS #12 certificate store (instead of CERT and KEY)
        /// </summary>
        public byte[] PKCS12FileData
        {
            get;
            set;
        }

        /// <summary>
        /// Client PKCS #12 certificate store filename
        /// </summary>
        public string PKCS12FileName
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --persist-key flag
        /// </summary>
        public bool PersistKey
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --persist-tun flag
        /// </summary>
        public bool PersistTun
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --proto parameter (general protocol setting)
        /// </summary>
        public string Protocol
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --remote-random flag
        /// </summary>
        public bool RemoteRandom
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --resolv-retry parameter
        /// </summary>
        public string ResolveRetry
        {
            get;
            set;
        }

        /// <summary>
        /// Time in seconds to send credentials with no errors (ReConfirmed the username password was successfully sent)
        /// </summary>
        public int SendCredentialsTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Number of seconds to show balloon tips after connection has been established (-1 for ever, 0 to hide)
        /// </summary>
        public int ShowBalloonTips
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --socks-proxy parameter
        /// </summary>
        public string SocksProxy
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --socks-proxy proxy port
        /// </summary>
        public string SocksProxyPort
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --socks-proxy-retry flag
        /// </summary>
        public bool SocksProxyRetry
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --tls-auth parameter
        /// </summary>
        public string TLSKey
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --tls-auth file
        /// </summary>
        public byte[] TLSKeyFile
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --tls-client, --tls-server or neither
        /// </summary>
        public int TLSType
        {
            get;
            set;
        }

        /// <summary>
        /// Use PKCS #12 Client Certificate
        /// </summary>
        public bool UsePKCS12
        {
            get;
            set;
        }

        /// <summary>
        /// OpenVPN's --verb parameter
        /// </summary>
        public int Verb
        {
            get;
            set;
        }

        /// <summary>
        /// The number of seconds before connection times out
        /// </summary>
        [XmlIgnore]
        public int WaitTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the serializer for this class.
        /// </summary>
        private static XmlSerializer Serializer
        {
            // One serializer is built the first time it is needed and then reused; without a lock,
            // two threads at once may each build one.
            get
            {
                if (serializer == null)
                    serializer = new XmlSerializer(typeof(OpenVPNConfiguration));

                return serializer;
            }
        }

        /// <summary>
        /// Sets from xml.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>OpenVPNConfiguration</returns>
        public static OpenVPNConfiguration FromXml(string parameters)
        {
            // Null or empty input gives a default configuration instead of an error.
            if (string.IsNullOrEmpty(parameters))
                return new OpenVPNConfiguration();

            // The text is read as UTF-8; input that is not valid XML makes Deserialize throw.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                return (OpenVPNConfiguration)Serializer.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Converts to xml.
        /// </summary>
        /// <returns>XML</returns>
        public string ToXml()
        {
            MemoryStream memoryStream = new MemoryStream();

            try
            {
                Serializer.Serialize(memoryStream, this);

                // The stream is decoded as UTF-8 to match FromXml, so the output can be read back
                // the same way.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            finally
            {
                // The stream is disposed even when Serialize throws.
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }
    }
}
