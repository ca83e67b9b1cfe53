/*
 * Opens RDP entries in the external macOS Remote Desktop client. An .rdp file is taken from the
 * entry's path or written to a temp file, and the first installed client application found is
 * launched with the macOS open command. When a temp file was written and autofill is allowed, an
 * AppleScript runs in the background to fill in the session password. ApplyOpenConnectionMode
 * adjusts console and screen settings first, and the result is an RDPConfigured connection result.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Diagnostics;

using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Text;
using AppKit;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RDPConnectionTypeDescriptor), false)]
    public class RemoteDesktopConnector : BaseConnector
    {      
        #region Constructor

        public RemoteDesktopConnector()
        {
        }

        #endregion

        #region Public methods

        public static void ClearCredentials()
        {

        }

        #endregion

        #region Base Class Override        

        /// <summary>
        /// After the base adjustments, Default forces a console session, Normal forces full screen
        /// and ForceNewSession turns the console off; any other mode gets only the base changes. A
        /// null connection is ignored.
        /// </summary>
        public override void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
                return;

            base.ApplyOpenConnectionMode(connection, openConnectionMode);
            switch (openConnectionMode)
            {
                case OpenConnectionMode.Default:
                    connection.Console = true;
                    break;
                case OpenConnectionMode.Normal:
                    connection.ScreenSize = ScreenSize.FullScreen;
                    break;
                case OpenConnectionMode.ForceNewSession:
                    connection.Console = false;                
                    break;
            }
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // When the installation check fails and the first expected client file name is set, a
            // status tooltip is shown and null is returned; otherwise the launch goes ahead.
            if (!Managers.InstallationPathManager.EnsureConfigured(RDPConnectionTypeDescriptor.InstallationPath.ApplicationName))
            {

                if (RDPConnectionTypeDescriptor.InstallationPath.CheckFileNames != null &&
                        RDPConnectionTypeDescriptor.InstallationPath.CheckFileNames[0] != null)
                {
                UserNotificationService.ShowStatusToolTip(MsgResources.UnableToFindMacMicrosoftRemoteDesktopClient, MsgResources.UnableToFindMacMicrosoftRemoteDesktopClient, null);
                return null;
            }
			}

            string tempFile;
            string rdpBinary;
            string args = CreateProcessStartCommand(connection, out tempFile, out rdpBinary, openConnectionMode);
            {

                Process.Start(new ProcessStartInfo("open", args) { UseShellExecute = false });

                // Autofill runs only when it is not disabled in the options, assistive access
                // reports true and a temp file was created. An entry pointing at its own .rdp file
                // leaves tempFile null and skips autofill.
                if (!Managers.OptionManager.Options.RDPDisableExternalSessionPasswordAutoFill){
                    if (ApplicationManager.CheckAssistiveAccessEnabled() == true){

                        if (!String.IsNullOrEmpty(tempFile))
                        {

                            // The temp file's name without its extension, and a subtitle made of
                            // the entry name and formatted URL, are passed to the script along
                            // with the password.
                            var filename = Daldevel.Hub.Interoperability.Common.FileUtils.GetFileNameWithoutExtension(tempFile);
                            var subTitle = $"{connection.Name} ({BusinessHelper.FormatIPv6(connection.Url)})";
                            var password = connection.HostPassword;
                            var scriptText = ManifestManager.GetText("MRDAppleScriptFunctionMaxMethodArgument");


                            // The script template comes from the manifest, and each text argument
                            // is escaped before being formatted in. The certificate validation
                            // option is passed as lower-case "true" or "false".
                            var script = new NSAppleScript(String.Format(scriptText,
                            5,
                           filename.Escape(),
                            subTitle.Escape(),
                            password.Escape(),
                            Managers.OptionManager.Options.RDPEnableExternalSessionCertificateValidation.ToString().ToLower()
                            ));


                            // The script runs on a thread-pool task, so Connect returns without
                            // waiting for it; its error is only reported in a message box
                            // afterwards.
                            Task.Run(IntegrateRDPExternalSessionsImpl);

                            void IntegrateRDPExternalSessionsImpl()
                            {
                                script.ExecuteAndReturnError(out var error);

                                var result = new NSString("NSAppleScriptErrorMessage");
                                if (error != null && error.ContainsKey(result))
                                {
                                    var errorStr = error.ValueForKey(result).ToString();
                                    {
                                        MsgBox.ShowMessage(string.Format(MsgResources.FailedToAutofillMicrosoftRemoteDesktopExternalSession, errorStr));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The result is returned as soon as the client is launched and does not depend on
            // whether the autofill script succeeded.
            return new RemoteDesktopManager.Business.Connectors.Results.ConnectionResult(ConnectionType.RDPConfigured, connection, openConnectionMode, null);
        }

        /// <summary>
        /// Creates temp connection configuration file.
        /// </summary>
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
        internal static string CreateTempFile(Connection connection, string uniqueFileName, OpenConnectionMode openConnectionMode)
        {
            string rdpContent;

            // A non-empty Data field makes the content come from EmbeddedData decoded as UTF-8;
            // otherwise the import/export service writes the RDP content for the chosen open mode.
            // Either way, the content is saved as a UTF-16 .rdp file named from uniqueFileName.
            if (!String.IsNullOrEmpty(connection.Data))
            {
                rdpContent = System.Text.Encoding.UTF8.GetString(connection.EmbeddedData);
            }
            else
            {
                rdpContent = ImportExportService.WriteToRDP(connection, openConnectionMode);
            }

            return CreateTempConnectionConfigurationFile(rdpContent, uniqueFileName, ".rdp", Encoding.Unicode);
        }

        private static string CreateProcessStartCommand(Connection connection, out string tempFile, out string appName, OpenConnectionMode openConnectionMode)
        {
            string rdpFile;

           if (String.IsNullOrEmpty(connection.RDPFileName))
            {
                rdpFile = CreateTempFile(connection, connection.Name, openConnectionMode);
                tempFile = rdpFile;
            }
            else
            {
                rdpFile = Daldevel.Hub.Interoperability.Common.FileUtils.GetFullPath(connection.RDPFileName);
                tempFile = null;
            }

            appName = string.Empty;
            string rdpBinary = string.Empty;
            // Candidate client names are tried in order until one resolves to an installed
            // application path. If none resolves, appName holds the last name tried and the app
            // path stays empty. The result looks like: -g 125x50 -a "/Applications/Client.app"
            // "/tmp/Name.rdp".
            for (int i = 0; i < RDPConnectionTypeDescriptor.InstallationPath.CheckFileNames.Length && string.IsNullOrEmpty(rdpBinary); ++i)
            {
                appName = RDPConnectionTypeDescriptor.InstallationPath.CheckFileNames[i];
                rdpBinary = NSWorkspace.SharedWorkspace.FullPathForApplication(appName);
            }

            // The file path is quoted, and so is the app path when one resolved; an empty one
            // adds no argument.
            return "-g 125x50 -a " + (string.IsNullOrEmpty(rdpBinary) ? rdpBinary : QuoteArgument(rdpBinary)) + " " + QuoteArgument(rdpFile);
        }

        /// <summary>
        /// Wraps a value in double quotes and escapes it backslash by backslash. Backslashes are
        /// counted, and those before a quote are doubled plus one, so a\"b becomes "a\\\"b". Those
        /// before any other character are kept as they are, and trailing ones are doubled so the
        /// closing quote stays unescaped, so dir\ becomes "dir\\". A null value gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(c);
                backslashes = 0;
            }

            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        #endregion
    }
}
#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
