/*
 * Carries the settings for a quick connect: the target host and port, credentials, gateway and tab
 * title, plus an optional prebuilt connection. The constructor only sets the connection mode to
 * Automatic; every other property starts at its type default.
 */
using System.Globalization;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Services.Managers
{
    public class QuickConnectParameter
    {
        public QuickConnectParameter()
        {
            ConnectionMode = OpenConnectionMode.Automatic;
        }

        #region Properties

        /// <summary>
        /// Represents the connection to create
        /// </summary>
        public Business.Connection Connection { get; set; }

        public OpenConnectionMode ConnectionMode { get; set; }
        public string CredentialID { get; set; }
        public CredentialSourceMode CredentialSourceMode { get; set; }

        /// <summary>
        /// Domain of the connection
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// The gateway the connection goes through; Guid.Empty for none.
        /// </summary>
        public Guid GatewayID { get; set; }
        public string DynamicCredentialID { get; set; }
        public string HostName { get; set; }
        public SecureString Password { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Text view of Port. Reads use the invariant culture, so 3389 gives "3389". Writes parse
        /// with the current culture and leave Port unchanged for null or empty input. When parsing
        /// fails, as with "abc" or an overflowing "99999999999", Port becomes 0.
        /// </summary>
        public string PortString
        {
            get { return this.Port.ToString(CultureInfo.InvariantCulture); }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        this.Port = int.Parse(value);
                    }
                    catch
                    {
                        this.Port = 0;
                    }
                }
            }
        }

        public string QuickConnectType { get; set; }
        public string RDGateway { get; set; }
        public string TabTitle { get; set; }

        /// <summary>
        /// Username of the connection
        /// </summary>
        public string UserName { get; set; }
        #endregion Properties
    }
}
