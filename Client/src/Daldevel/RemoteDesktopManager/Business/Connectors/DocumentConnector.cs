/*
 * Opens document entries by starting an external program on a prepared file. Connect first calls
 * PrepareProcessStartInfo, which produces the document through DocumentTypeService, checks it,
 * applies the read-only option and builds the command line, working directory and elevation
 * settings. Connect then passes the result to Execute, which starts the process and wraps it in a
 * ConnectionResult. Failures show a message or are logged, and Connect returns null instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Client;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	// Each document type descriptor is registered twice, once with false and once with true as the
	// second attribute argument, so this connector is chosen for both values.
	[ConnectorForConnectionTypeDescriptor(typeof (CertificateDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (CertificateDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (DefaultDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (DefaultDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (EmailDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (EmailDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (ExcelDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (ExcelDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (HtmlDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (HtmlDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (ImageDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (ImageDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (OneNoteDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (OneNoteDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (PDFDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (PDFDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (PhonebookDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (PhonebookDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (PowerPointDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (PowerPointDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (RichTextEditorDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (RichTextEditorDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (SpreadsheetDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (SpreadsheetDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (TextEditorDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (TextEditorDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (VideoDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (VideoDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (VisioDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (VisioDocumentTypeDescriptor), true)]
	[ConnectorForConnectionTypeDescriptor(typeof (WordDocumentTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof (WordDocumentTypeDescriptor), true)]
	public class DocumentConnector : BaseCoreConnector
	{
		public DocumentConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		// Returns null when the document cannot be opened, after showing a message if the file is
		// missing. filename is always assigned: string.Empty when connection is null, otherwise
		// whatever PrepareDocument returned.
		public ProcessStartInfo PrepareProcessStartInfo(Connection connection, out string filename, OpenConnectionMode openConnectionMode)
		{
			if (connection == null)
			{
				filename = string.Empty;
				return null;
			}
			// The returned value is either a file path or a value that StringUtils.IsHttp accepts,
			// and it decides every later branch.
			filename = DocumentTypeService.PrepareDocument(Engine, connection, true);

			// A value accepted by IsHttp skips the existence check, read-only handling and quoting
			// and is started as it is, so Program, WorkingDirectory, RunAsAdministrator and
			// UseShellExecute do not apply to it.
			if (StringUtils.IsHttp(filename))
			{
				return new ProcessStartInfo(filename);
			}

			if (string.IsNullOrEmpty(filename))
			{
				return null;
			}

			// GetFullPath resolves a relative name against the process's current directory before
			// the existence check.
			if (!File.Exists(Path.GetFullPath(filename)))
			{
				UIService.ShowErrorMessage(MsgResources.TheFileDoesNotExist);
				return null;
			}

			if (connection.Document.ReadOnly)
			{
				// This runs before launch, so the read-only state is set by the time the external
				// program opens the file.
				DocumentTypeManager.SetReadOnlyStateOnOpen(Engine, connection, filename, openConnectionMode);
			}

			string programm;
			string parameters;
			//when no program is set, we take the default one defined in the OS
			if (string.IsNullOrEmpty(connection.Document.Program))
			{
				// xdg-open hands the file to the desktop's default application for its type.
				programm = "xdg-open";
				// Variables in the file name are expanded and surrounding quotes removed, so
				// quoting is applied only once, at the end.
				parameters = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(Engine, filename));
			}
			else
			{
				// The configured program is expanded and unquoted in the same way as the file
				// name, then requoted with EnsureQuote.
				programm = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(Engine, connection.Document.Program));
				programm = StringUtils.EnsureQuote(programm);		
				parameters = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(Engine, filename));
			}
			
			// A program that begins with '.' is treated as relative and made absolute against the
			// current directory.
			if (programm.StartsWith("."))
				programm = Path.GetFullPath(programm);

			// The file name is quoted here once for both branches, after every earlier step has
			// removed its quotes.
			parameters = StringUtils.EnsureQuote(parameters);

			ProcessStartInfo processStartInfo = new ProcessStartInfo(programm, parameters);


			// The working directory becomes the folder of the program's full path. For example,
			// /usr/bin/gedit gives /usr/bin, while the bare name xdg-open resolves against the
			// current directory, so that directory is used. NullToEmpty covers GetDirectoryName
			// returning null for a root path.
			if (connection.Document.UseDefaultWorkingDirectory)
			{
				string path = Path.GetFullPath(StringUtils.RemoveQuotes(programm));
				if (!string.IsNullOrEmpty(path))
				{
					processStartInfo.WorkingDirectory = StringUtils.NullToEmpty(Path.GetDirectoryName(path));
				}
			}
			else if (!string.IsNullOrEmpty(connection.Document.WorkingDirectory))
			{
				// Used only when UseDefaultWorkingDirectory is off; an empty value leaves the
				// ProcessStartInfo default in place.
				processStartInfo.WorkingDirectory = StringUtils.RemoveQuotes(connection.Document.WorkingDirectory);
			}

			if (connection.Document.RunAsAdministrator)
			{
				BusinessHelper.SetProcessStartInfoForRunAsAdmin(processStartInfo);
			}

			// Assigned last, so the process starts with the entry's UseShellExecute value
			// regardless of the earlier steps.
			processStartInfo.UseShellExecute = connection.Document.UseShellExecute;

			return processStartInfo;
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			string filename;
			ProcessStartInfo processStartInfo = this.PrepareProcessStartInfo(connection, out filename, openConnectionMode);

			// Any message for this case was already shown during preparation, so Connect only
			// returns null.
			if (processStartInfo == null || string.IsNullOrEmpty(filename))
			{
				return null;
			}

			try
			{
				return Execute(connection, filename, processStartInfo, openConnectionMode);
			}
			catch (Win32Exception ex)
			{
				string message = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, filename, ex.Message);
				LogManager.LogInfo(message);
				UIService.ShowErrorMessage(message);
			}

			return null;
		}

		// Any exception from Start is printed to the console and reported as no application being
		// able to open the file, and null is returned. A started process is returned inside a
		// File-type ConnectionResult with the current session-recording parameters.
		private static ConnectionResult Execute(Connection connection, string fileName, ProcessStartInfo processStartInfo, OpenConnectionMode openConnectionMode)
		{
			Process process = new Process { StartInfo = processStartInfo };
			try
			{
				process.Start();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				UIManager.ShowMessage("No application knows how to open " + fileName);
				return null;
			}

			// A negative Id only shows the message; the result is still built and returned.
			if (process.Id < 0)
			{
				UIManager.ShowMessage("No application knows how to open " + fileName);
			}

			return new ConnectionResult(ConnectionType.File, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
		}
	}
}
