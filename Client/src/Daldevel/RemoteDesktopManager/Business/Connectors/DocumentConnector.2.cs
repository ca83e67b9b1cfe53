/*
 * Opens document entries outside the application by building a ProcessStartInfo from the entry and
 * its prepared document file, then starting a process for it. PrepareProcessStartInfo does the
 * preparation and returns null for every reason not to open. Connect turns that null into a
 * cancelled connection and otherwise hands off to Execute. Execute starts the process and wraps it
 * in a ConnectionResult. Each document type in the attributes is declared for both embedded and
 * non-embedded use, and both lead to the same external launch.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using VariableManager = Daldevel.RemoteDesktopManager.Managers.VariableManager;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PDFDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ExcelDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(WordDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(DefaultDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(ImageDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(CertificateDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(VisioDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(VideoDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(EmailDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(CertificateDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PDFDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(ExcelDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(WordDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(DefaultDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(ImageDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(VisioDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(VideoDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(EmailDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor), embedded: true)]
    public class DocumentConnector : BaseConnector
    {
        // Returns null whenever nothing should be launched. The out filename is set to the empty
        // string for a null connection, or otherwise to whatever PrepareDocument produced, so
        // callers can use it in messages.
        public static ProcessStartInfo PrepareProcessStartInfo(Connection connection, out string filename)
        {
            ProcessStartInfo p;


            if (connection == null)
            {
                filename = string.Empty;
                return null;
            }
            filename = Kernel.DocumentTypeService.PrepareDocument(connection, true);

            // The order of the checks matters here. A web address is launched as is, before the
            // empty and file-existence checks, because it is not a local file and File.Exists
            // would reject it.
            if (StringUtils.IsHttp(filename))
            {
                return new ProcessStartInfo(filename);
            }

            // An empty result cancels without a message, unlike the missing-file case below.
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            // A relative path resolves against the current directory, so docs/a.pdf is checked as
            // <current dir>/docs/a.pdf.
            if (!File.Exists(Path.GetFullPath(filename)))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist, false);
                return null;
            }

            string program;
            string arguments;

            // With no program configured, xdg-open receives the expanded file path and picks the
            // handler itself. Otherwise the configured program, with its variables expanded, is
            // launched with the file path as its argument.
            if (string.IsNullOrEmpty(connection.Document.Program))
            {
                program = "xdg-open";
                arguments = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(filename));
            }
            else
            {
                // Quotes are stripped before EnsureQuote is applied, so a value entered with
                // quotes reaches EnsureQuote in the same form as one entered without them.
                program = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(connection.Document.Program));
                program = StringUtils.EnsureQuote(program, false);
                arguments = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(filename));
            }

            // A program given relative to the current directory, such as ./tools/view, is turned
            // into an absolute path.
            if (program.StartsWith("."))
            {
                program = Path.GetFullPath(program);
            }

            arguments = StringUtils.EnsureQuote(arguments, false);

            p = new ProcessStartInfo(program, arguments);


            if (connection.Document.UseDefaultWorkingDirectory)
            {
                // The working directory becomes the folder of the program's absolute path. For the
                // default xdg-open, GetFullPath resolves the bare name against the current
                // directory, so that directory is used. GetDirectoryName can return null for a
                // root path, hence NullToEmpty.
                string path = Path.GetFullPath(StringUtils.RemoveQuotes(program));

                if (!string.IsNullOrEmpty(path))
                {
                    p.WorkingDirectory = StringUtils.NullToEmpty(Path.GetDirectoryName(path));
                }
            }
            else if (!string.IsNullOrEmpty(connection.Document.WorkingDirectory))
            {
                // An explicit working directory is used only when the default one is not
                // requested. With neither, ProcessStartInfo keeps its own default.
                p.WorkingDirectory = StringUtils.RemoveQuotes(connection.Document.WorkingDirectory);
            }

            if (connection.Document.RunAsAdministrator)
            {
                BusinessHelper.SetProcessStartInfoForRunAsAdmin(p);
            }

            // Assigned last, so the entry's setting overrides any UseShellExecute value set
            // earlier on p, including any set by the run-as-administrator helper.
            p.UseShellExecute = connection.Document.UseShellExecute;

            return p;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            string filename;
            ProcessStartInfo p = PrepareProcessStartInfo(connection, out filename);

            // A web address gets past this check, because PrepareProcessStartInfo returns a start
            // info for it along with a non-empty filename.
            if (p == null || string.IsNullOrEmpty(filename))
            {
                return null;
            }

            try
            {
                return Execute(connection, filename, p, openConnectionMode);
            }
            catch (Win32Exception ex)
            {
                // A Win32Exception escaping Execute is logged, shown with the file name and the
                // system message, and cancels the connection by returning null.
                string msg = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, filename, ex.Message);
                LogManager.LogInfo(msg);
                Kernel.UIService.ShowErrorMessage(msg, false);
                return null; //connection cancel
            }
        }

        // A failed Start is only reported to the user, not rethrown. Null is then returned so the
        // connection is cancelled.
        private static ConnectionResult Execute(Connection connection, string fileName, ProcessStartInfo processStartInfo, OpenConnectionMode openConnectionMode)
        {
            Process process = new Process();
            process.StartInfo = processStartInfo;

            try
            {
                process.Start();
            }
            catch (System.Exception ex)
            {
                // The exception detail goes only to the console; the user sees a generic message
                // naming the file.
                System.Console.WriteLine(ex);
                UIManager.ShowMessage("No application knows how to open " + fileName);
                return null; //connection cancel
            }

            // A negative Id only triggers the message; a ConnectionResult holding the process is
            // still returned.
            if (process.Id < 0)
            {
                UIManager.ShowMessage("No application knows how to open " + fileName);
            }

            // The result carries the started process and the current session recording parameters.
            return new ConnectionResult(ConnectionType.Document, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
        }
    }
}
