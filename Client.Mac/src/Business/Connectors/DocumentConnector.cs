/*
 * Launches document entries on macOS. PrepareProcessStartInfo turns a connection into a filename
 * and a ProcessStartInfo, using the system open command unless the entry names its own program.
 * Connect passes both to StartDocument, which sends web addresses to the browser service and
 * otherwise starts the process and asks NSWorkspace which application handles the file. A null
 * anywhere along the way means no ConnectionResult, and a Win32Exception at launch is logged and
 * shown to the user.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using AppKit;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(ImageDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PDFDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PDFDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ExcelDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(EmailDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(EmailDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ExcelDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(ImageDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(WordDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(VisioDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(VisioDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(VideoDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(VideoDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(WordDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(DefaultDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(CertificateDocumentTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(CertificateDocumentTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(DefaultDocumentTypeDescriptor), false)]
    public class DocumentConnector : BaseConnector
    {
        public DocumentConnector()
        {
        }

        // Returns null when the document can't be launched. filename is set to the resolved
        // document path or URL, and Connect needs both it and the start info to go on; a null
        // connection sets filename to empty.
        public static ProcessStartInfo PrepareProcessStartInfo(Connection connection, out string filename)
        {
            if (connection == null)
            {
                filename = string.Empty;
                return null;
            }

            filename = DocumentTypeService.PrepareDocument(connection);

            // The web check runs before the empty and existence checks, so a URL gets a bare start
            // info with no program, working directory or admin settings.
            if (StringUtils.IsHttp(filename))
            {
                return new ProcessStartInfo(filename);
            }

            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            // A local file that doesn't exist is reported to the user and stops the launch.
            if (!File.Exists(Path.GetFullPath(filename)))
            {
                bool result = UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist, false);
                return null;
            }

            string program;
            string args;

            // With no program set, the file is passed to the system open command. Variables in
            // both the program and the file name are expanded and their quotes stripped before
            // quoting is applied again.
            if (string.IsNullOrEmpty(connection.Document.Program))
            {
                program = "open";
                args = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(filename));
            }
            else
            {
                program = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(connection.Document.Program));
                program = StringUtils.EnsureQuote(program, false);

                args = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(filename));
            }

            // A program path that starts with a dot is resolved against the current directory, so
            // ./tools/viewer becomes an absolute path.
            if (program.StartsWith("."))
            {
                program = Path.GetFullPath(program);
            }

            args = StringUtils.EnsureQuote(args, false);

            ProcessStartInfo psi = new ProcessStartInfo(program, args);

            // The default working directory is the program's folder. For the bare name open,
            // GetFullPath resolves it against the current directory, so that directory is used.
            if (connection.Document.UseDefaultWorkingDirectory)
            {
                string fullProgramName = Path.GetFullPath(StringUtils.RemoveQuotes(program));
                if (!string.IsNullOrEmpty(fullProgramName))
                {
                    psi.WorkingDirectory = StringUtils.NullToEmpty(Path.GetDirectoryName(fullProgramName));
                }
            }
            else if (!string.IsNullOrEmpty(connection.Document.WorkingDirectory))
            {
                psi.WorkingDirectory = StringUtils.RemoveQuotes(connection.Document.WorkingDirectory);
            }

            if (connection.Document.RunAsAdministrator)
            {
                BusinessHelper.SetProcessStartInfoForRunAsAdmin(psi);
            }

            // Shell execution follows the entry's own setting and is applied after any admin
            // adjustments.
            psi.UseShellExecute = connection.Document.UseShellExecute;
            
            return psi;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            string filename;

            ProcessStartInfo psi = PrepareProcessStartInfo(connection, out filename);
            if (psi == null || string.IsNullOrEmpty(filename))
            {
                return null;
            }

            try
            {
                return StartDocument(connection, filename, psi, openConnectionMode);
            }
            catch (Win32Exception e)
            {
                // The message combines the filename with the system error text. It is logged and
                // shown, and Connect returns no result.
                string txt = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, filename, e.Message);
                LogManager.LogInfo(txt);
                bool result = UIService.ShowErrorMessage(txt, false);
                return null;
            }
        }

        private static ConnectionResult StartDocument(Connection connection, string filename, ProcessStartInfo psi, OpenConnectionMode openConnectionMode)
        {
            if (StringUtils.IsHttp(filename))
            {
                // URLs open through the browser service, whose result is returned directly.
                return WebBrowserService.OpenBrowser(filename);
            }

            Process p = Process.Start(psi);
            // NSWorkspace is asked which application handles the file. If none is named, the user
            // is told, but the started process still produces a result.
            var t = NSWorkspace.SharedWorkspace.GetInfo(filename, out var applicationName, out var bundleidentifier);
            if (string.IsNullOrEmpty(applicationName))
            {
                var ex = DialogHelper.ShowMessage(MsgResources.ApplicationNotFound + filename, NSAlertStyle.Informational);
            }
            // When the open command was the launcher, the started process is only that launcher,
            // so no process is kept in the result. A process from a user-chosen program is kept.
            return new ConnectionResult(ConnectionType.Document, connection, openConnectionMode, psi.FileName == "open" ? null : p);
        }
    }
}
