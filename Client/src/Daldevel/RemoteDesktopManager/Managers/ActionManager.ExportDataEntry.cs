/*
 * Exports a chosen set of connections to an XML zip, a CSV file or an HTML file. Export stops at
 * once if the engine's role cannot export or the array is null, and an empty array shows an error
 * instead. The remaining entries are filtered by password-view and edit rights, and their
 * password-variable flag is cleared. Then either a fixed password is used or an export window
 * gathers the selection and password, and the window is disposed in a finally block. Last, a save
 * panel for the export type supplies the target path, and the file is written only if that path is
 * not blank.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Forms;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.ADAL;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Windows.Export;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        #region actions


        #region expand


        #endregion

        #region export 



        public static void ExportDataEntry(ConnectionExportType connectionExportType, Connection[] connections, ConnectionEngine engine)
        {
            if (!engine.Role.CanExport)
            {
                return;
            }

            if (connections == null)
            {
                return;
            }

            if (!connections.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.NoDataEntryFoundToExport);
                return;
            }

            // Keeps entries whose password the user may view and which security lets them edit.
            // Entries with AllowPasswordVariable set are replaced by the result of c.Clone(true,
            // true), and the rest pass through as the same objects.
            connections = connections.Where(c => CanViewPassword(c, engine))
                  .Where(c => engine.Security.EnableEdit(c))
                  .Select(c =>
                  {
                      return c.AllowPasswordVariable ? c.Clone(true, true) : c;
                  })
                  .ToArray();

            // Entries that were not cloned already had the flag false, so this loop only changes
            // the objects returned by Clone.
            connections.ForEach(c =>
            {
                c.AllowPasswordVariable = false;
            });
            

            // These stay empty unless a branch below sets them, and an empty selection skips the
            // whole save stage.
            Connection[] selectedConnections = Array.Empty<Connection>();
            string password = string.Empty;
            // The count is taken after filtering. For example, three inputs with only one passing
            // the filters take this single-entry path, while zero or two or more survivors open
            // the multiple-selection window.
            if (connections.Length == 1)
            {
                // A lone contact with no contact password and no legacy children needs no dialog
                // and gets a fixed password.
                if (connections[0].ConnectionType == ConnectionType.Contact && string.IsNullOrEmpty(connections[0].MetaInformation.ContactPassword) && !connections[0].HasChildrenLegacy)
                {
                    selectedConnections = connections;
                    password = "Contoso";
                }
                else
                {
                    ExportSingleConnectionWindow w = new ExportSingleConnectionWindow(connectionExportType);
                    try
                    {
                        // Any response other than Ok leaves without writing, and the finally block
                        // still disposes the window.
                        if (w.Run() != (int) Gtk.ResponseType.Ok)
                        {
                            return;
                        }

                        selectedConnections = connections;
                        password = w.Password;
                        var resolveVariables = w.ResolveVariables;
                        var htmlCreateZipFile = false;
                        if (connectionExportType == ConnectionExportType.Html)
                        {
                            htmlCreateZipFile = w.HTMLCreateZipFile;
                        }
                    }
                    finally
                    {
                        w.Dispose();
                    }
                }
            }
            else
            {
                // The window is built from the filtered list, and its SelectedConnections, which
                // may be a subset, become the entries exported.
                ExportMultipleConnectionsWindow w = new ExportMultipleConnectionsWindow(connections, connectionExportType);
                try
                {
                    if (w.Run() != (int)Gtk.ResponseType.Ok && w.SelectedConnections.Any())
                    {
                        return;
                    }
                    selectedConnections = w.SelectedConnections;
                    password = w.Password;
                    var resolveVariables = w.ResolveVariables;
                    var htmlCreateZipFile = false;
                    if (connectionExportType == ConnectionExportType.Html)
                    {
                        htmlCreateZipFile = w.HTMLCreateZipFile;
                    }
                }
                finally
                {
                    w.Dispose();
                }
            }

            // The XML export type writes a zip chosen in the save panel, the CSV and HTML types a CSV or HTML file.
            if (selectedConnections.Any())
            {
                // This is offered as the default zip name, and the callback overwrites it with the
                // path the panel returns.
                string fileName = "EntryList.zip";

                if (connectionExportType == ConnectionExportType.Xml)
                {
                    Kernel.UIService.ShowSavePanel(FilterConsts.ZIP_FILTER, fileName, false, true,  (s) =>
                    {
                        fileName = s;
                    }, true);

                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        // The XML export goes through ImportExportManager, while CSV and HTML go
                        // through Kernel.ImportExportService, each with the selected entries and
                        // the password.
                        ImportExportManager.ExportConnectionToXmlFile(selectedConnections, fileName, password);
                    }
                }
                else if (connectionExportType == ConnectionExportType.Csv)
                {
                    // Only a name the save panel gives back is written; a cancel writes nothing.
                    string csvFileName = null;
                    Kernel.UIService.ShowSavePanel(FilterConsts.CSV_FILTER, "EntryList.csv", false, true, (s) =>
                    {
                        csvFileName = s;
                    }, true);

                    if (!string.IsNullOrWhiteSpace(csvFileName))
                    {
                        Kernel.ImportExportService.ExportConnectionToCsvFile(selectedConnections, csvFileName, password);
                    }
                }
                else if (connectionExportType == ConnectionExportType.Html)
                {
                    string htmlFileName = null;
                    // This follows the CSV pattern with the HTML filter: the name starts as null,
                    // so the file is written only if the panel reports a path.
                    Kernel.UIService.ShowSavePanel(FilterConsts.HTML_FILTER, "EntryList.html", false, true, (s) =>
                    {
                        htmlFileName = s;
                    }, true);

                    if (!string.IsNullOrWhiteSpace(htmlFileName))
                    {
                        Kernel.ImportExportService.ExportConnectionToHtmlFile(selectedConnections, htmlFileName, password);
                    }
                }
            }
       }


        #endregion
       


        #endregion
    }
}
