// GTK form of ActionManager.ExportDocumentAs moved whole from ActionManager.ShortcutAndDelete.GtkForms.cs; the build holds its macOS form in 024 src/Managers/ActionManager.MacDocument.cs.
using System;
using Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Azure.Security.KeyVault.Secrets;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Update;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using Gtk;
using Newtonsoft.Json;
using BatchActionResult = Daldevel.RemoteDesktopManager.Business.BatchActionResult;
using BatchActionResults = Daldevel.RemoteDesktopManager.Business.BatchActionResults;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Data;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static ExportDocumentResult ExportDocumentAs(Connection connection, bool openFolder = true)
        {
            // Only offline-file entries with a known document type can be exported.
            if (connection == null || connection.ConnectionType != ConnectionType.OfflineFile)
            {
                return ExportDocumentResult.NotSupported;
            }

            if (DocumentTypeService.Find(connection) == null)
            {
                return ExportDocumentResult.NotSupported;
            }

            // When offline, a document stored as an offline connection file can be exported only
            // if its embedded data is present locally.
            if (OfflineManager.IsOffline && connection.Document.DocumentDataMode == DocumentDataMode.OfflineConnectionFile && !connection.HasOfflineEmbeddedDataInfo)
            {
                return ExportDocumentResult.NotSupported;
            }

            // The result stays Cancel if the save panel gives an empty or blank path. This assumes
            // the callback runs before the method returns.
            var exportResult = ExportDocumentResult.Cancel;

            UIManager.ShowSavePanel(DocumentTypeService.GetFilter(connection), connection.Document.Filename, selectedFile =>
            {
                if (string.IsNullOrWhiteSpace(selectedFile))
                {
                    return;
                }

                // The embedded bytes are used when present. Otherwise the document is exported to
                // bytes, and a null result reports NotSupported without writing a file.
                var buffer = (connection.HasOfflineEmbeddedDataInfo && connection.OfflineEmbeddedDataInfo?.Data != null)
                    ? connection.OfflineEmbeddedDataInfo?.Data
                    : DocumentTypeManager.ExportDocumentToBytes(connection);

                if (buffer == null)
                {
                    exportResult = ExportDocumentResult.NotSupported;
                    return;
                }

                File.WriteAllBytes(selectedFile, buffer);

                if (openFolder)
                {
                    FileManager.BrowseFolder(FileManager.GetDirectoryName(selectedFile)); 
                }

                LogManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, MsgResources.LogDocumentExported), true);

                exportResult = ExportDocumentResult.Success;
            });

            return exportResult;
        }
    }
}
