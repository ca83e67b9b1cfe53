/*
 * Launches an external FTP client for an entry and reports the started process. Connect resolves
 * which application to use, going from the entry to the global option and then to
 * FtpApplication.Explorer, and proceeds only for FtpApplication.FileZilla. DoConnect finds the
 * install folder and builds the command line, either from BuildUrl, which gets its scheme from
 * BuildProtocol, or from a socket address for FtpProtocol.SerialRemoteShell. It then appends
 * OtherParams and starts the process. A missing install path or an exception while starting
 * returns null.
 */
using System;
using System.Diagnostics;
using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(FtpConnectionTypeDescriptor), false)]
    public class FtpConnector : BaseConnector
    {
        public FtpConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            FtpApplication ftpApplication = connection.Ftp.Application;

            // For example, an entry set to Default while the option is also Default ends at
            // Explorer, and an entry set to Default while the option is FileZilla ends at
            // FileZilla.
            if (ftpApplication == FtpApplication.Default)
            {
                ftpApplication = OptionManager.Options.DefaultFtpApplication;
                if (ftpApplication == FtpApplication.Default)
                {
                    ftpApplication = FtpApplication.Explorer;
                }
            }

            if (ftpApplication == FtpApplication.FileZilla)
            {
                // Passes the resolved application, so a Default entry reaches DoConnect and
                // BuildUrl as the application chosen above, not as Default.
                return DoConnect(connection, "FileZilla", "filezilla.exe", ftpApplication, openConnectionMode);
            }
            
            // Every resolved application other than FileZilla, Explorer included, returns null
            // without launching anything.
            return null;
        }

        protected static string BuildProtocol(FtpProtocol protocol, FtpApplication application)
        {
            if (application == FtpApplication.Explorer || (application == FtpApplication.Default && OptionManager.Options.DefaultFtpApplication == FtpApplication.Explorer))
            {
                return "ftp://";
            }
            else
            {
                switch (protocol)
                {
                    case FtpProtocol.Ftp:
                        return "ftp://";
                    case FtpProtocol.Ftpes:
                        return "ftpes://";
                    case FtpProtocol.Ftps:
                        return "ftps://";
                    case FtpProtocol.Sftp:
                        return "sftp://";
                    case FtpProtocol.Custom:
                        return "";
                    default:
                        return "ftp://";
                }
            }
        }

        protected static string BuildUrl(Connection connection, bool escapeDataString, FtpApplication application)
        {
            string url = String.Format("{0}", BuildProtocol(connection.Ftp.Protocol, application));
            
            // Anonymous entries get no user part and no @ at all.
            if (!connection.Ftp.Anonymous)
            {
                if (escapeDataString)
                {
                    // The escaped branch maps a null user name to empty through NullToEmpty. The
                    // raw branch appends it as is, and a null string adds nothing to the
                    // concatenation.
                    url += Uri.EscapeDataString(connection.Ftp.UserName.NullToEmpty());
                }
                else
                {
                    url += connection.Ftp.UserName;
                }
                // The colon and password are added only for a non-empty password, but the @
                // follows either way, so a user without a password gives user@host.
                if (!String.IsNullOrEmpty(connection.Ftp.Password))
                {
                    if (escapeDataString)
                    {
                        url += ":" + Uri.EscapeDataString(connection.Ftp.Password.NullToEmpty());
                    }
                    else
                    {
                        url += ":" + connection.Ftp.Password;
                    }
                }
                url += "@";
            }
            var hostname = connection.Ftp.Host;
            if (hostname.ToUpper().StartsWith("FTP://"))
                hostname = hostname.Substring(6);
            url += hostname;
            if (!String.IsNullOrEmpty(connection.Ftp.Directory))
            {
                // A slash is inserted only when the directory lacks one, so both data and /data
                // end up as host/data.
                if (!connection.Ftp.Directory.StartsWith("/"))
                {
                    url += '/';
                }
                url += connection.Ftp.Directory;
            }
            return url;
        }

        /// <summary>
        /// applicationName is the key for the installation lookup, and processApplicationName is
        /// the executable appended to the folder found. An empty applicationName skips the lookup
        /// and leaves the path empty.
        /// </summary>
        protected static ConnectionResult DoConnect(Connection connection, string applicationName, string processApplicationName, FtpApplication ftpApplication, OpenConnectionMode openConnectionMode)
        {
            string fullpathApplication = String.Empty;

            if (!String.IsNullOrEmpty(applicationName))
            {
                fullpathApplication = InstallationPathService.GetFullPathForApplication(applicationName);
                // A null, blank or double-backslash path shows an error naming the application and
                // ends with null.
                if (string.IsNullOrEmpty(fullpathApplication) || fullpathApplication.Trim().Length == 0 || fullpathApplication.Contains(@"\\"))
                {
                    bool show = UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, applicationName),false);
                    return null;
                }

                fullpathApplication += "\\" + processApplicationName;
            }

            string filezillaFtpParams = null;

            // Serial sessions replace the URL with a local socket address built from SessionName;
            // an empty SessionName leaves the arguments null.
            if (connection.Ftp.Protocol == FtpProtocol.SerialRemoteShell)
            {
                string portName = connection.Ftp.SessionName;
                if (!string.IsNullOrEmpty(portName))
                {
                    if (Char.IsNumber(portName[0]))
                    {
                        portName = "COM" + portName;
                    }

                    filezillaFtpParams = String.Format("socket://localhost/{0}", portName);
                }
            }
            else
            {
                // Escaping is turned off for FileZilla, so on the path from Connect the user name
                // and password go into the URL unescaped.
                filezillaFtpParams = BuildUrl(connection, !(ftpApplication == FtpApplication.FileZilla), ftpApplication).Trim();
            }

            try
            {
                // OtherParams follows a single space; if the arguments were null, the result is
                // the space followed by the parameters.
                if (!string.IsNullOrEmpty(connection.Ftp.OtherParams))
                {
                    filezillaFtpParams += " " + connection.Ftp.OtherParams;
                }

                ProcessStartInfo info = new ProcessStartInfo(fullpathApplication, filezillaFtpParams);
                if (fullpathApplication == null)
                {
                    return null;
                }

                // The working directory is set to the application's own folder; when
                // GetDirectoryName returns null the default is kept.
                string dir = Path.GetDirectoryName(fullpathApplication);
                if (dir != null)
                {
                    info.WorkingDirectory = dir;
                }

                Process process = Process.Start(info);
                // Process.Start can return null when no new process is started, and that null is
                // passed into the result under ConnectionType.Ftp.
                return new ConnectionResult(ConnectionType.Ftp, connection, openConnectionMode, process);
            }
            catch (Exception ex)
            {
                // Failures while starting are logged at info level with the full exception text
                // and give a null result.
                LogManager.LogInfo(ex.ToString());
                return null;
            }
        }
    }
}
