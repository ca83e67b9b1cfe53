/*
 * Writes a connection's document to a chosen file and defines two small ID-matching helpers.
 * SaveToFile prefers the connection's embedded offline data. Without that data it asks
 * DocumentTypeManager to export the document as bytes. It then writes the file, may open the
 * containing folder, logs the export and records the outcome in the shared result field. Each
 * matcher holds a child connection and compares another connection's ID to it.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.VisualTree;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Constants;
using Daldevel.RemoteDesktopManager.Dialogs;
using Daldevel.RemoteDesktopManager.EP;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Presenters.CommandBuilder;
using Daldevel.RemoteDesktopManager.Presenters.CommandBuilder.Strategy;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.Device;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs._1Password;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.Delinea;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.HashiCorpVault;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.Keeper;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.OnePassword;
using Daldevel.RemoteDesktopManager.Presenters.Wizard.PWMs.Pam;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.RemoteDesktopManager.UI.Daldevel.Utilities;
using Daldevel.RemoteDesktopManager.UI.ViewModels;
using Daldevel.RemoteDesktopManager.UI.ViewModels.Security;
using Daldevel.RemoteDesktopManager.UI.Views;
using Daldevel.RemoteDesktopManager.UI.Views.HelpRes;
using Daldevel.Server.ApiWrapper.DelineaDaldevelServer.Model;
using Daldevel.Server.ApiWrapper.HashiCorp.Model;
using Daldevel.Server.ApiWrapper.OnePasswordDaldevelServer.Model;
using Daldevel.Server.ApiWrapper.Password_ManagerDaldevelServer.Model;
using Daldevel.Terminal;
using Daldevel.Utils;
using DaldevelGo.Rdp;
using DaldevelGo.Rpc;
using Google.Protobuf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System.IO;
using System.Timers;
using static Daldevel.RemoteDesktopManager.EngineAPI.DataSource;

namespace Daldevel.RemoteDesktopManager.Managers;

public static partial class ActionManager
{
	private sealed partial class ExportDocumentContext
	{
		internal void SaveToFile(string selectedFile)
		{
			// A blank or whitespace path does nothing, and result keeps whatever value it had
			// before.
			if (!string.IsNullOrWhiteSpace(selectedFile))
			{
				byte[] data;
				// Fresh export is used unless the connection flags embedded offline data and that
				// data's bytes are non-null.
				if (!connection.HasOfflineEmbeddedDataInfo || connection.OfflineEmbeddedDataInfo?.Data == null)
				{
					byte[] array = DocumentTypeManager.ExportDocumentToBytes(engine, connection);
					// A null export sets FailedUnknown and returns before any file is written.
					if (array == null)
					{
						result = ExportDocumentResult.FailedUnknown;
						return;
					}
					data = array;
				}
				else
				{
					data = connection.OfflineEmbeddedDataInfo?.Data;
				}
				// File.WriteAllBytes replaces an existing file. Its I/O exceptions escape, so
				// result is not set to Success in that case.
				File.WriteAllBytes(selectedFile, data);
				if (openFolder)
				{
					FileManager.BrowseFolder(FileUtils.GetDirectoryName(selectedFile));
				}
				// The log entry is written only after the bytes are on disk.
				LogManager.LogConnectionInformation(engine, new LogConnectionInformationInfo(connection, engine.DataSource.IDString, connection.RepositoryID, MsgResources.LogDocumentExported), true);
				result = ExportDocumentResult.Success;
			}
		}
	}

	/// <summary>
	/// child must be assigned before IsSameId is called, because the comparison reads child.ID.
	/// </summary>
	private sealed class FirstChildMatcher
	{
		public Connection child;

		internal bool IsSameId(Connection c)
		{
			return c.ID == child.ID;
		}
	}

	/// <summary>
	/// Same logic as FirstChildMatcher, but it holds a separate child reference.
	/// </summary>
	private sealed class SecondChildMatcher
	{
		public Connection child;

		internal bool IsSameId(Connection c)
		{
			return c.ID == child.ID;
		}
	}
}
