/*
 * Launches FTP entries in an external client. Connect resolves the application from the entry,
 * then from the global option, then falls back to InternetExplorer. Only FileZilla leads to
 * DoConnect, which locates the app bundle, builds either a PuTTY session argument or a URL through
 * BuildUrl and BuildProtocol, appends extra parameters and starts the executable. Any other
 * application, and any failure, yields no result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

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
            return ConnectWithResolvedApplication(connection, openConnectionMode);
        }

        protected static string BuildProtocol(FtpProtocol protocol, FtpApplication application)
        {
            if (application == FtpApplication.InternetExplorer || (application == FtpApplication.Default && OptionManager.Options.DefaultFtpApplication == FtpApplication.InternetExplorer))
                return "ftp://";

            switch (protocol)
            {
                case FtpProtocol.Ftp:
                    return "ftp://";
                case FtpProtocol.Ftps:
                    return "ftps://";
                case FtpProtocol.Ftpes:
                    return "ftpes://";
                case FtpProtocol.Sftp:
                    return "sftp://";
                case FtpProtocol.Scp:
                    return "scp://";
                default:
                    return "ftp://";
            }
        }

        protected static string BuildUrl(Connection connection, bool escapeDataString, FtpApplication application)
        {
            string url = string.Format("{0}", BuildProtocol(connection.Ftp.Protocol, application));

            if (!connection.Ftp.Anonymous)
            {
                if (escapeDataString)
                {
                    url += Uri.EscapeDataString(StringUtils.NullToEmpty(connection.Ftp.UserName));
                }
                else
                {
                    url += connection.Ftp.UserName;
                }

                // An empty password leaves only the user name before the @.
                if (!string.IsNullOrEmpty(connection.Ftp.Password))
                {
                    if (escapeDataString)
                    {
                        url += ":" + Uri.EscapeDataString(StringUtils.NullToEmpty(connection.Ftp.Password));
                    }
                    else
                    {
                        url += ":" + connection.Ftp.Password;
                    }
                }

                url += "@";
            }

            string host = connection.Ftp.Host;
            // A scheme prefix already present on the host is removed, ignoring case.
            string protocolPrefix = BuildProtocol(connection.Ftp.Protocol, application);
            if (host.StartsWith(protocolPrefix, StringComparison.OrdinalIgnoreCase))
            {
                host = host.Substring(protocolPrefix.Length);
            }

            url += host;

            // A directory without a leading slash gets one, so "pub" and "/pub" both end up as
            // host/pub.
            if (!string.IsNullOrEmpty(connection.Ftp.Directory))
            {
                if (!connection.Ftp.Directory.StartsWith("/"))
                {
                    url += "/";
                }
                url += connection.Ftp.Directory;
            }

            return url;
        }

        /// <summary>
        /// applicationName is an app bundle located through InstallationPathService, and
        /// processApplicationName is the executable inside it, joined as
        /// bundle/Contents/MacOS/name. An empty applicationName leaves filename empty.
        /// </summary>
        protected static ConnectionResult DoConnect(Connection connection, string applicationName, string processApplicationName, FtpApplication ftpApplication, OpenConnectionMode openConnectionMode)
        {
            string filename = string.Empty;
            if (!string.IsNullOrEmpty(applicationName))
            {
                filename = InstallationPathService.GetFullPathForApplication(applicationName);
                // A blank path, or one containing "..", is treated as not installed: the user sees
                // an error and nothing starts.
                if (string.IsNullOrEmpty(filename) || filename.Trim().Length == 0 || filename.Contains(".."))
                {
                    bool result = UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, applicationName), false);
                    return null;
                }

                filename = filename + "/Contents/MacOS/" + processApplicationName;
            }

            string parameters = null;

            // PuTTY entries load a saved session instead of a URL. A name that doesn't start with
            // a digit gets an S_ prefix, so "web" becomes -load "S_web" while "1web" stays as it
            // is; an empty session name leaves no parameters.
            if (connection.Ftp.Protocol == FtpProtocol.Putty)
            {
                string sessionName = connection.Ftp.SessionName;

                if (!string.IsNullOrEmpty(sessionName))
                {
                    if (!char.IsNumber(sessionName[0]))
                        sessionName = "S_" + sessionName;

                    parameters = string.Format("-load \"{0}\"", sessionName);
                }
            }
            else
            {
                // Credentials are URL-escaped for every application except FileZilla, which
                // receives them unescaped.
                parameters = BuildUrl(connection, ftpApplication != FtpApplication.Filezilla, ftpApplication).Trim();
            }

            try
            {
                if (!string.IsNullOrEmpty(connection.Ftp.OtherParams))
                {
                    parameters += " " + connection.Ftp.OtherParams;
                }

                var psi = new ProcessStartInfo(filename, parameters);
                if (filename == null) return null;
                // The executable's folder becomes the working directory when it has one.
                string fullfilename = Path.GetDirectoryName(filename);

                if (fullfilename != null)
                {
                    psi.WorkingDirectory = fullfilename;
                }

                Process process = Process.Start(psi);

                return new ConnectionResult(ConnectionType.Ftp, connection, openConnectionMode, process);
            }
            catch (Exception e)
            {
                // Any launch failure is logged at info level and returns no result.
                LogManager.LogInfo(e.ToString());

                return null;
            }
        }

        private static ConnectionResult ConnectWithResolvedApplication(Connection connection, OpenConnectionMode openConnectionMode)
        {
            FtpApplication app = connection.Ftp.Application;
            
            // Default falls through to the global option and then to InternetExplorer. This
            // connector doesn't launch InternetExplorer, so that case returns null.
            if (app == FtpApplication.Default)
            {
                app = OptionManager.Options.DefaultFtpApplication;

                if (app == FtpApplication.Default)
                    app = FtpApplication.InternetExplorer;
            }
            
            if (app == FtpApplication.Filezilla)
                return DoConnect(connection, "FileZilla.app", "filezilla", app, openConnectionMode);

            return null;
        }

    }
}
