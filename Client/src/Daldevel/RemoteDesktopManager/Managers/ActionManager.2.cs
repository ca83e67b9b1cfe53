/*
 * UI-side action handlers that run security and state checks, open GTK dialogs, and act on
 * connection entries. Adding an entry, adding favorites and renaming each check permissions first,
 * then run one or two dialogs, then refresh the view. Importers pass a file-picker callback that
 * collects connections into a local list or array, which is returned once the picker call returns.
 * The Browse methods build a filtered candidate list, show a selection window and return the
 * picked entry, or null on cancel. The Can* predicates only decide whether a command is allowed
 * and change nothing.
 */
using Daldevel.RemoteDesktopManager.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ConnectionTools.IdleTiming;
using Daldevel.RemoteDesktopManager.Business.Extensions;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.ScriptExecutors;
using Daldevel.RemoteDesktopManager.Business.SmartPanel;
using Daldevel.RemoteDesktopManager.Client.Windows;
using Daldevel.RemoteDesktopManager.Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Client.Windows.Import;
using Daldevel.RemoteDesktopManager.Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Client.Windows.ConnectionSettings.Passwords;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Rdp.Client;
using Daldevel.RemoteDesktopManager.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void AddGroup(ConnectionEngine engine, IConnectionSource source, bool refresh)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (source != null)
            {
                var conn = source.CurrentConnection;
            }

            // Adding needs both add permission in the context and a ready data source; otherwise
            // an access-denied error is shown and nothing is added.
            if (!engine.Context.AllowAdd || !engine.DataSource.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            // When source is null, the group-level permission check is made with a null group.
            if (!engine.Security.CanAddInGroup(source?.CurrentGroup).Result)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            Connection connection;

            // Two steps in sequence: this window chooses the new connection, then the editor below
            // fills it in; cancelling either one aborts before anything is saved.
            using (var win = new AddConnectionWindow(engine))
            {
                if (win.Run() != (int)ResponseType.Accept)
                    return;
                connection = win.SelectedConnection;
            }

            // An entry without a group is placed in the group currently selected in the main form,
            // not in the source's group.
            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = UIManager.FrmMain.CurrentGroup;
            }

            using (var win = ConnectionEditorManager.GetEditor(engine, connection))
            {
                if (win.Run() != (int)ResponseType.Accept)
                    return;

                // The connection is added only after the editor is accepted, and the optional
                // refresh runs only after the add.
                ConnectionManager.AddConnection(engine, connection);
                if (refresh)
                {
                    AfterAddRefresh(engine, connection);
                }
            }
        }

        public static void AddToLocalFavorite(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (engine.IsOffline || engine.IsReadOnly) return;

            // Because && binds tighter than ||, this exits when source is null or when both the
            // current connection and the current connection with group are null.
            if (source == null || source.CurrentConnection == null && source.CurrentConnectionWithGroup == null)
                return;

            var customFolderName = string.Empty;

            // The folder picker appears only when more than one favorite folder exists; with one
            // folder or none, customFolderName stays empty.
            if (FavoriteManager.Folders.Length > 1)
            {
                using (var selectWin = new SelectFavoriteFolderWindow())
                {
                    if (selectWin.Run() != (int)ResponseType.Ok)
                        return;

                    customFolderName = selectWin.CurrentCustomFolder;
                }
            }

            // A selected group is added as one favorite through its group connection; otherwise
            // each selected connection is added separately to the same folder.
            if (source.IsGroupSelected)
            {
                FavoriteManager.AddToFavorite(source.CurrentGroupConnection, customFolderName);
            }
            else
            {
                foreach (var connection in source.CurrentConnections)
                {
                    FavoriteManager.AddToFavorite(connection, customFolderName);
                }
            }

            // The source view is refreshed first, then the main form reloads all of its connection
            // views so the new favorites show up.
            source.RefreshView(false);
            UIManager.FrmMain.LoadAllConnectionView();
        }

        public static Connection[] ImportFromAsbru(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var connections = new List<Connection>();

            // The user is asked once per file whether it holds ciphered values, and that answer is
            // passed to the importer. A file that throws is reported and logged, and the remaining
            // files are still imported.
            UIManager.ShowOpenPanel(FilterConsts.YAML_FILTER, true, files =>
            {
                foreach (var file in files)
                {
                    var decrytValue = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoesXContainsCipheredValues, file));
                    try
                    {
                        connections.AddRange(AsbruImporter.Import(engine, file, decrytValue));
                    }
                    catch (Exception ex)
                    {
                        UIService.ShowMessage($"{MsgResources.UnableToLoadTheSessionFromFile}{file}");
                        LogManager.LogDebug(ex);
                    }
                }
            });

            // Holds only what the callback added by the time ShowOpenPanel returns.
            return connections.ToArray();
        }

        public static Connection[] ImportFromRoyalTS(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var importedConnections = new List<Connection>();

            UIService.ShowOpenPanel(FilterConsts.RTS_FILTER, false, files =>
            {
                if (ArrayUtils.IsNullOrEmpty(files))
                {
                    return;
                }

                foreach (var file in files)
                {
                    try
                    {
                        // The importer is chosen by extension substring: "rtsx" goes to the V2
                        // importer, "rtsz" to the V3 importer, and anything else, including no
                        // extension, to the base importer. For example, "export.RTSZ" becomes
                        // "rtsz" after lowering and goes to V3.
                        var ext = FileUtils.GetExtension(file);
                        if (!string.IsNullOrEmpty(ext) && ext.ToLower().Contains("rtsx"))
                        {
                            importedConnections.AddRange(RoyalTSV2Importer.Import(engine, file));
                        }
                        else if (!string.IsNullOrEmpty(ext) && ext.ToLower().Contains("rtsz"))
                        {
                            importedConnections.AddRange(RoyalTSV3Importer.Import(engine, file));
                        }
                        else
                        {
                            importedConnections.AddRange(RoyalTSImporter.Import(engine, file));
                        }
                    }
                    catch (Exception ex)
                    {
                        UIService.ShowMessage($"{MsgResources.UnableToLoadTheSessionFromFile}{file}");
                        LogManager.LogDebug(ex);
                    }
                }
            }, true, true);

            return importedConnections.ToArray();
        }

        public static Connection[] ImportFromRDCM(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Starts empty so a cancelled or empty file selection returns an empty array rather
            // than null.
            Connection[] importedConnections = Array.Empty<Connection>();

            UIService.ShowOpenPanel(FilterConsts.RDCM_FILTER, false, files =>
            {
                if (ArrayUtils.IsNullOrEmpty(files))
                {
                    return;
                }

                // Only the first selected file is imported; any others are ignored.
                var file = files[0];

                importedConnections = RDCMImporter.Import(engine, file);

                // If the importer returns nothing, a message is shown, and whatever it returned,
                // null or empty, becomes the result.
                if (ArrayUtils.IsNullOrEmpty(importedConnections))
                {
                    UIService.ShowMessage($"{MsgResources.NoSessionFound}\r\n\r\n{file}");
                    return;
                }

            }, true, true);

            return importedConnections;
        }

        /// <summary>
        /// Unlike the file-based importers, every failure or cancel path here returns null, not an
        /// empty array, so callers must check for null.
        /// </summary>
        public static Connection[] ImportFromCSV(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            using (var win = new ImportGenericCsvWindow())
            {
                if (win.Run() != (int)ResponseType.Ok)
                    return null;

                var result = CsvImportManager.Import(engine, win.CsvImportSettingResults);
                if (result == null)
                {
                    return null;
                }

                // A non-empty ErrorMessage takes priority over any connections in the result.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    UIManager.ShowErrorMessage(result.ErrorMessage);
                    return null;
                }

                if (ArrayUtils.IsNullOrEmpty(result.Connections))
                {
                    UIManager.ShowMessage(MsgResources.NoEntryFound);
                    return null;
                }

                return result.Connections;
            }
        }

        public static void ImportFromNetworkScan()
        {
            using (var win = new ImportNetworkScanWindow())
            {
                win.Run();
            }
        }

        public static void ApplicationLogs()
        {
            EmbeddedViewManager.OpenEmbeddedLogView();
        }

        public static void BeginRename(IConnectionSource source)
        {
            if (source == null)
                return;

            if (source.IsConnectionRootSelected)
                return;

            // Uses the current UI engine, not an engine passed in by the caller.
            var engine = EngineCurrencyManager.CurrentUIEngine;

            // Renaming needs both edit rights and any required checkout to be fulfilled for the
            // current user; if either fails, the rename is silently skipped.
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, source.CurrentConnectionWithGroup, true, false);
            if (!checkoutInfo.CanEdit(engine.Context.User.UserID) || !checkoutInfo.IsRequiredCheckoutFulfilled(engine.Context.User.UserID))
                return;

            // The entry is refreshed before inline rename starts, so the rename works on current
            // data.
            DoRefreshBeforeEditEntry(engine, source);
            source.BeginRename();
        }

        public static void BeginCustomFavoriteFolderRename(ConnectionEngine engine, ITreeConnectionSource source)
        {
            if (source == null)
                return;

            if (source.IsConnectionRootSelected)
                return;

            // Same checkout rule as BeginRename, but it uses the engine passed in instead of the
            // current UI engine.
            var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, source.CurrentConnectionWithGroup, true, false);
            if (!checkoutInfo.CanEdit(engine.Context.User.UserID) || !checkoutInfo.IsRequiredCheckoutFulfilled(engine.Context.User.UserID))
                return;

            DoRefreshBeforeEditEntry(engine, source);
            source.BeginRename();
        }

        public static void BrowseContacts(ConnectionEngine engine, ComboBox cbContacts, bool allowAdd = true, Connection[] connections = null, ContactConnectionType contactConnectionType = ContactConnectionType.Contact)
        {
            // Works only when the combo box's model is a ListStore, because the matching step
            // below walks its rows.
            if (!(cbContacts?.Model is ListStore store))
                return;

            EngineCurrencyManager.AssertNotNull(ref engine);

            // With no list supplied, personal and global contacts are merged; for any type other
            // than Contact, only entries whose MetaInformation.ContactType matches are kept.
            if (connections == null)
            {
                if (contactConnectionType == ContactConnectionType.Contact)
                {
                    connections = engine.Contacts.Concat(engine.GlobalContacts).ToArray();
                }
                else
                {
                    connections = engine.Contacts.Concat(engine.GlobalContacts).Where(connection => connection.MetaInformation.ContactType == contactConnectionType).ToArray();
                }
            }

            string contactName = string.Empty;
            Daldevel.Drawing.Image contactIcon;
            ConnectionContent contactType = ConnectionContent.Contact;

            // Picks the dialog title, icon and content type to match the contact kind; for
            // example, Team gives the teams title, the Team icon and ConnectionContent.Team.
            // Contact and any unlisted value use the contact-list defaults.
            switch (contactConnectionType)
            {
                case ContactConnectionType.Team:
                    contactName = UIResources.gbTeams;
                    contactIcon = ImageResources.GetSvgLargeImage(SvgNames.Team, ImagePaletteType.Settings);
                    contactType = ConnectionContent.Team;
                    break;
                case ContactConnectionType.Company:
                    contactName = UIResources.gbCompanies;
                    contactIcon = ImageResources.GetSvgLargeImage(SvgNames.Company, ImagePaletteType.Settings);
                    contactType = ConnectionContent.Company;
                    break;
                case ContactConnectionType.Site:
                    contactName = UIResources.lblSites;
                    contactIcon = ImageResources.GetSvgLargeImage(SvgNames.Site, ImagePaletteType.Settings);
                    contactType = ConnectionContent.Site;
                    break;

                default:
                    contactName = UIResources.gbContactList;
                    contactIcon = ImageResources.GetSvgLargeImage(SvgNames.Contact, ImagePaletteType.Settings);
                    contactType = ConnectionContent.Contact;
                    break;
            }

            var selectedEntry = UIManager.ShowSelectEntry(engine, connections, contactName, contactIcon, contactType);

            if (selectedEntry == null)
                return;

            // Column 1 of each row is expected to hold a Connection. The first row whose ID
            // matches the chosen entry becomes active, and returning true stops the walk; if no
            // row matches, the combo selection stays as it was.
            store.Foreach(((model, path, iter) =>
            {
                var model1 = model.GetValue(iter, 1);

                if (model1 is not Connection entry)
                {
                    return false;
                }

                if (entry.ID != selectedEntry.ID)
                {
                    return false;
                }

                cbContacts.SetActiveIter(iter);
                return true;
            }));
        }

        /// <summary>
        /// Filters contacts by type before delegating. Since the list is then non-null, the other
        /// overload skips its own filtering and uses this list unchanged.
        /// </summary>
        public static void BrowseContacts(ConnectionEngine engine, ComboBox cbContacts, ContactConnectionType contactConnectionType, bool allowAdd = true, Connection[] connections = null)
        {
            if (cbContacts == null)
                return;

            EngineCurrencyManager.AssertNotNull(ref engine);

            if (connections == null)
            {
                if (contactConnectionType == ContactConnectionType.Contact)
                {
                    connections = engine.Contacts.Concat(engine.GlobalContacts).ToArray();
                }
                else
                {
                    connections = engine.Contacts.Concat(engine.GlobalContacts).Where(connection => connection.MetaInformation.ContactType == contactConnectionType).ToArray();
                }
            }

            BrowseContacts(engine, cbContacts, allowAdd, connections, contactConnectionType);
        }

        public static Connection BrowseCredentials(ConnectionEngine engine, Connection[] connections = null, bool includeSealedCredentials = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (connections == null)
            {
                // With no list supplied, every credential entry in the engine is a candidate.
                connections = engine.FindConnections(ConnectionContent.Credential);
            }

            if (!includeSealedCredentials)
            {
                // Sealed credentials are dropped unless the caller asks for them.
                connections = connections?.Where(c => c.SealState != SealState.Sealed).ToArray();
            }

            // The list given to the window has each legacy child's Group replaced by its parent's
            // group, so children appear under the parent's folder.
            if (connections != null)
                connections = connections?.Select(c =>
                {
                    c.Group = c.IsChildLegacy ? c.ParentLegacy.Group : c.Group;
                    return c;
                }).ToArray();

            using (var win = new CredentialSelectionWindow(engine, connections))
            {
                // The selection counts only when the window returns Accept; any other response
                // gives null.
                if (win.Run() != (int)ResponseType.Accept)
                    return null;

                return win.SelectedConnection;
            }
        }

        public static void BrowseHelpTypingMacro()
        {
            TrackingManager.OpenUrl("https://redirection.example/typing-macro-help");
        }

        public static Connection BrowseHosts(ConnectionEngine engine, Connection[] connections = null)
        {
            // Falls back to all host entries; legacy children are then shown under their parent's
            // group, as in BrowseCredentials.
            if (connections == null)
            {
                connections = engine.FindConnections(ConnectionContent.Host);
            }

            connections = connections?.Select(c =>
            {
                c.Group = c.IsChildLegacy ? c.ParentLegacy.Group : c.Group;
                return c;
            }).ToArray();


            using var win = new SelectEntryWindow(engine, ConnectionContent.Any)
            {
                HeaderTitle = UIResources.lblHostList,
                HeaderImage = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Host, ImagePaletteType.Settings)
            };

            win.LoadConnectionList(connections);

            // This window confirms with Ok, not Accept; any other response returns null.
            if (win.Run() != (int)ResponseType.Ok)
                return null;

            return win.SelectedConnection;
        }

        public static Connection BrowseSessions(ConnectionEngine engine, ConnectionType[] connectionTypes, Guid[] ignoreConnections = null, Predicate<Connection> predicate = null, bool isUserVault = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Three optional filters run in order, and each one is skipped when its argument is
            // null or empty. For example, connectionTypes = [RDP] and an ignore list holding one
            // ID keeps only RDP entries whose ID is not that ID.
            var connections = engine.Connections;
            if (!ArrayUtils.IsNullOrEmpty(connectionTypes))
            {
                connections = connections
                    .Where(c => connectionTypes.Contains(c.ConnectionType))
                    .ToArray();
            }

            if (!ArrayUtils.IsNullOrEmpty(ignoreConnections))
            {
                // An entry is kept only if its ID differs from every ignored ID.
                connections = connections
                    .Where(c => ignoreConnections.All(g => g != c.ID))
                    .ToArray();
            }

            if (predicate != null)
            {
                connections = connections
                    .Where(c => predicate.Invoke(c))
                    .ToArray();
            }

            using (var win = new SelectEntryWindow(engine, ConnectionContent.Any)
            {
                HeaderTitle = UIResources.lblMatchingEntrieslist,
                HeaderImage = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Session, ImagePaletteType.Settings)
            })
            {
                win.LoadConnectionList(connections);

                if (win.Run() != (int)ResponseType.Ok)
                    return null;

                return win.SelectedConnection;
            }
        }

        public static bool CanAddChild(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            // Returns false at once when there is no source, sub-connections are not supported, or
            // the user cannot edit the current connection.
            if (source == null || !SubConnectionManager.IsSupported(null) || !engine.Security.CanEdit(source.CurrentConnection).Result)
            {
                return false;
            }

            // A child can be added only under a single selected connection that is not a group,
            // not the root and not already a sub-connection, and whose type is a session, data
            // entry, contact or session script tool.
            if (!source.IsGroupSelected && !source.IsConnectionRootSelected)
            {
                var conn = source.CurrentConnection;
                if (conn != null && !conn.IsSubConnection)
                {
                    return ConnectionDefinitionManager.IsSessionType(source.CurrentConnection, true) ||
                            ConnectionDefinitionManager.IsDataEntryType(source.CurrentConnection, true) ||
                            ConnectionDefinitionManager.IsContactType(source.CurrentConnection, true) ||
                            ConnectionDefinitionManager.IsSessionScriptToolType(source.CurrentConnection, true);
                }
            }

            return false;
        }

        public static bool CanCopyConnectionString(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Checks run cheapest first: missing or external-repository entries, then
            // connection-string support by type, then whether the user may view the password.
            if (currentConnection == null || currentConnection.IsExternalRepository)
            {
                return false;
            }
            if (!ConnectionTypeManager.SupportConnectionString(engine, currentConnection))
            {
                return false;
            }
            return engine.Security.CanViewPassword(currentConnection);
        }

        public static bool CanCopyCustom(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!ConnectionTypeService.IsSupported(engine, connection))
            {
                return false;
            }

            // When a credential type is found, it must support copying both credentials and
            // domain; when none is found, this check is skipped.
            var credentialType = CredentialTypeManager.Find(engine, connection);
            if (credentialType != null)
            {
                if (!credentialType.SupportCopyCredentials || !credentialType.SupportCopyDomain)
                {
                    return false;
                }
            }

            // The final answer depends on the role being allowed to view sensitive information for
            // this connection.
            return engine.Role.CanViewSensitiveInformation(connection);
        }

        public static bool CanCopyDomain(ConnectionEngine engine, Connection currentConnection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            // Null entries, external-repository entries and entries whose CredentialConnectionID
            // equals this fixed identifier string can never have their domain copied.
            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(engine, currentConnection))
            {
                return false;
            }

            var credentialType = CredentialTypeManager.Find(engine, currentConnection);
            if (credentialType != null && (!credentialType.SupportCopyCredentials || !credentialType.SupportCopyDomain))
            {
                return false;
            }

            // Custom entries qualify only if their data entry has a Domain or a WebDomain.
            if (currentConnection.ConnectionType == ConnectionType.Custom)
            {
                return !string.IsNullOrEmpty(currentConnection.DataEntry.Domain) || !string.IsNullOrEmpty(currentConnection.DataEntry.WebDomain);
            }

            // The three Keeper PAM types also need edit rights or password-view rights; all other
            // types that pass the earlier checks return true.
            if (currentConnection.ConnectionType == ConnectionType.KeeperPAM || currentConnection.ConnectionType == ConnectionType.KeeperPAMUser || currentConnection.ConnectionType == ConnectionType.KeeperPAMDBSQL)
            {
                return engine.Security.CanEdit(currentConnection).Result || engine.Security.CanViewPassword(currentConnection);
            }
            else
            {
                return true;
            }
        }

        public static bool CanCopyHostName(Connection[] currentConnections)
        {
            // Custom, KeeperPAMUser, DynamicWMI and DynamicSnmp entries do not change the flag.
            // Each other entry sets it from its own repository state, so the last such entry in
            // the array decides the result. An empty array, or one holding only excluded types,
            // gives false.
            if (currentConnections == null)
            {
                return false;
            }
            bool flag = false;
            foreach (Connection connection in currentConnections)
            {
                if (connection.ConnectionType != ConnectionType.Custom && connection.ConnectionType != ConnectionType.KeeperPAMUser && connection.ConnectionType != ConnectionType.DynamicWMI && connection.ConnectionType != ConnectionType.DynamicSnmp)
                {
                    flag = !connection.IsExternalRepository;
                }
            }
            return flag;
        }

        public static bool CanCopyHostName(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }
            // The same four types are excluded here; any other non-null entry qualifies unless it
            // comes from an external repository.
            switch (currentConnection.ConnectionType)
            {
                case ConnectionType.KeeperPAMUser:
                case ConnectionType.DynamicSnmp:
                case ConnectionType.DynamicWMI:
                case ConnectionType.Custom:
                    return false;
            }
            return !currentConnection.IsExternalRepository;
        }
    }
}
