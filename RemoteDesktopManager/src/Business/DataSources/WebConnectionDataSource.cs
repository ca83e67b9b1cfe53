/*
 * Downloads XML text over HTTP from the address held in FileName and deserializes it into
 * connections. The source is marked read-only, deprecated and removed, and its save and delete
 * calls do nothing but return false. Credentials are kept only as an encrypted string, and any
 * download failure is logged, shown to the user and turned into a UserCancelConnectionException.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Net;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class WebConnectionDataSource : BaseConnectionDataSource
    {
        #region Properties

        public override Image DashboardImageLarge
        {
            get
            {
                return ImageResources.DashboardWebLarge;
            }
        }

        public override Image ImageLarge
        {
            get
            {
                return ImageResources.DataSourceWebLarge;
            }
        }

        public override Image ImageSmall
        {
            get
            {
                return ImageResources.DataSourceWebSmall;
            }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.External;

        public override DataSourceType DataSourceType => DataSourceType.HTTP;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Todo;

        public string Domain { get; set; }

        /// <summary>
        /// Hides the base FileName; this value is the URL that GetConnections downloads and
        /// GetDataSourceFileName returns.
        /// </summary>
        public new string FileName { get; set; }

        public override bool IsDeprecated => true;

        public override bool IsReadOnly => true;

        public override bool IsRemoved => true;

        /// <summary>
        /// Not serialized; the plain text is derived on each read from SafePassword, which is what
        /// gets stored. A null or empty value maps to an empty SafePassword without calling the
        /// encryption manager, and reading it back then gives an empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    // Encryption and decryption must both use Key(), otherwise stored SafePassword
                    // values cannot be read back.
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        public string SafePassword { get; set; }

        public override string SvgName
        {
            get { return SvgNames.Web; }
        }

        public override string TypeName
        {
            get { return BusinessResources.DataSourceType_Web; }
        }

        public string UserName { get; set; }
        
        #endregion
        
        #region Constructors

        public WebConnectionDataSource()
        {
        }
        
        #endregion
        
        #region Public
        
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (dataSource is WebConnectionDataSource src)
            {
                src.FileName = this.FileName;
                src.UserName = this.UserName;
                src.Password = this.Password;
                src.Domain = this.Domain;
            }
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();

            // Goes through the Password setter, so SafePassword becomes empty as well.
            this.Password = string.Empty;
            this.UserName = string.Empty;
        }

        public override bool DeleteConnection(Connection connection)
        {
            return false;
        }

        public override Connection[] GetConnections(Managers.ConnectionEngine engine = null)
        {
            var content = ReadXmlFileFromWeb(this.FileName, this.UserName, this.Password, this.Domain);

            // ReadXmlFileFromWeb throws on failure instead of returning null, so IsReady is set
            // only after a completed download.
            if (content == null)
                return null;

            this.IsReady = true;

            // An empty response body yields null without calling the deserializer; otherwise the
            // text must hold a serialized Connection array.
            return string.IsNullOrEmpty(content) ? null : (Connection[])SerializationManager.LoadObjectFromString(content, typeof(Connection[]), false);
        }

        public override string GetDataSourceFileName()
        {
            return this.FileName;
        }

        public override bool? SaveConnection(Connection connection, Managers.ConnectionEngine engine = null)
        {
            return false;
        }

        #endregion
        
        #region Private
        
        private static string Key()
        {
            return "{7BD504FC-86DF-4bdd-AB15-744A491732D0}";
        }
        
        private static string ReadXmlFileFromWeb(string url, string userName, string password, string domain)
        {
            try
            {
                var request = WebRequest.Create(new Uri(url)) as HttpWebRequest;

                // Credentials are attached only when both user name and password are non-empty;
                // the domain is added only when it too is set.
                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    if (string.IsNullOrEmpty(domain))
                    {
                        request.Credentials = new NetworkCredential(userName, password);
                    }
                    else
                    {
                        request.Credentials = new NetworkCredential(userName, password, domain);
                    }
                }

                // Asks for the connection to be closed after this single request.
                request.KeepAlive = false;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    using (var stream = response.GetResponseStream())
                    {
                        // The body is read with StreamReader defaults, UTF-8 unless a byte order
                        // mark says otherwise.
                        using (var stringReader = new System.IO.StreamReader(stream))
                        {
                            return stringReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, shown to the user, then rethrown as
                // UserCancelConnectionException carrying the original message, so callers get
                // either the whole body or an exception.
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + ex.Message);
                throw new UserCancelConnectionException(ex.Message);
            }
        }
        
        #endregion
    }
}
