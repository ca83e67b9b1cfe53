/*
 * Holds the import, browse and permission-check actions for the connection tree and its dialogs.
 * The import methods open a file panel or a window, feed the chosen files to a format importer and
 * return the connections found. Per-file failures are reported and skipped, so one bad file does
 * not stop the rest. The Browse methods fill a selection window from the current engines and hand
 * back the picked entry or mark it in a combo box. The Can* predicates run a fixed order of
 * early-exit checks against the entry, its credential descriptor and the engine's Role and
 * Security rights to decide whether a copy command may run.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.Attributes;
using Daldevel.RemoteDesktopManager.Business.Importers;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.TabListConnectionViewNameSpace;
using Client.Windows.Select;
using Client.Windows.Import;
using GLib;
using Client.Windows;
using Gtk;
using Gdk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Adds the selection to the local favorites under a folder the user picks. When offline it
        /// does nothing.
        /// </summary>
        public static void AddToLocalFavorite(IConnectionSource source)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            // Nothing is added unless the source has a current connection, either alone or with
            // its group.
            if (source == null || (source.CurrentConnection == null && source.CurrentConnectionWithGroup == null))
            {
                return;
            }

            // An empty folder name is used when the folder prompt is not shown.
            string folder = string.Empty;

            // The folder prompt appears only when more than one favorite folder exists. Cancelling
            // it aborts the whole add.
            if (FavoriteManager.Folders.Length > 1)
            {
                using (SelectFavoriteFolderWindow frm = new SelectFavoriteFolderWindow())
                    if (frm.Run() == (int) ResponseType.Ok)
                    {
                        folder = frm.CurrentCustomFolder;
                    }
                    else
                    {
                        return;
                    }
            }

            // A selected group is added as one favorite through CurrentGroupConnection. Otherwise
            // every selected connection is added on its own to the same folder.
            if (source.IsGroupSelected)
            {
                FavoriteManager.AddToFavorite(source.CurrentGroupConnection, folder);
            }
            else
            {
                foreach (Business.Connection c in source.CurrentConnections)
                {
                    FavoriteManager.AddToFavorite(c, folder);
                }
            }

            // Both the source and the main window's connection view are reloaded so the new
            // favorites appear in each.
            source.RefreshView();
            UIManager.FrmMain.LoadAllConnectionView(true);
        }
        
        /// <summary>
        /// Imports YAML session files. The callback fills the list, and the list is returned after
        /// ShowOpenPanel returns, so cancelling the panel yields an empty array.
        /// </summary>
        public static Business.Connection[] ImportFromAsbru()
        {
            List<Business.Connection> connections = new List<Business.Connection>();
            
            UIManager.ShowOpenPanel(FilterConsts.YAML_FILTER, true, files =>
            {
                foreach (string file in files)
                {
                    // The user is asked once per file whether it holds ciphered values, and the
                    // answer is passed to the importer for that file only.
                    bool isCiphered = UIManager.ShowYesNoQuestionMessage(string.Format(Properties.MsgResources.DoesXContainsCipheredValues, file));

                    try
                    {
                        connections.AddRange(AsbruImporter.Import(file, isCiphered));
                    }
                    catch (Exception ex)
                    {
                        // A file that throws is reported by name and logged, and the loop goes on
                        // with the next file. Connections from earlier files are kept.
                        UIService.ShowMessage(Properties.MsgResources.UnableToLoadTheSessionFromFile + file);
                        LogManager.LogDebug(ex);
                    }
                }
            });

            return connections.ToArray();
        }

        /// <summary>
        /// Imports Royal TS documents and picks the reader from each file's extension. An
        /// unreadable file is reported and skipped like in the YAML import.
        /// </summary>
        public static Business.Connection[] ImportFromRoyalTS()
        {
            List<Business.Connection> importedConnections = new List<Business.Connection>();
            
            UIService.ShowOpenPanel(FilterConsts.RTS_FILTER, false, files =>
            {
                // A null or empty selection leaves the result list empty.
                if (ArrayUtils.IsNullOrEmpty(files))
                {
                    return;
                }

                foreach (string file in files)
                {
                    try
                    {
                        string extension = Daldevel.Hub.Interoperability.Common.FileUtils.GetExtension(file);
                        
                        // The check uses Contains on the lower-cased extension rather than an
                        // exact match. Any extension containing "rtsx" goes to the .rtsx reader,
                        // and it is tested before "rtsz".
                        if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsx"))
                        {
                            importedConnections.AddRange(RoyalTSImporter.Import(file));
                        }
                        else if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsz"))
                        {
                            importedConnections.AddRange(RoyalTSV3Importer.Import(file));
                        }
                        else
                        {
                            // Files whose extension contains neither marker, including files with
                            // no extension, also go to the .rtsx reader. Only "rtsz" reaches
                            // RoyalTSV3Importer.
                            importedConnections.AddRange(RoyalTSImporter.Import(file));
                        }
                    }
                    catch (Exception ex)
                    {
                        UIService.ShowMessage(Properties.MsgResources.UnableToLoadTheSessionFromFile + file);
                        LogManager.LogDebug(ex);
                    }
                }
            }, true, true);

            return importedConnections.ToArray();
        }

        /// <summary>
        /// Imports one RDCM file. Only the first selected file is read, even if more are passed.
        /// </summary>
        public static Business.Connection[] ImportFromRDCM()
        {
            // Starts as an empty array, so a cancelled panel returns empty rather than null.
            Business.Connection[] importedConnections = Array.Empty<Business.Connection>();
            
            UIService.ShowOpenPanel(FilterConsts.RDCM_FILTER, false, files =>
            {
                if (ArrayUtils.IsNullOrEmpty(files))
                {
                    return;
                }

                string file = files[0];
                // The importer's result replaces the array outright, so whatever it returns, null
                // included, is what the method returns.
                importedConnections = RDCMImporter.Import(file);

                // An empty or null result is reported with the file name. The method still returns
                // that result.
                if (ArrayUtils.IsNullOrEmpty(importedConnections))
                {
                    UIService.ShowMessage(Properties.MsgResources.NoSessionFound + "\r\n\r\n" + file);
                    return;
                }
            }, true, true);

            return importedConnections;
        }

        /// <summary>
        /// Runs the generic CSV import window and returns the parsed connections. It returns null,
        /// never an empty array, on cancel, on a null result, on an error message, or when no rows
        /// were found.
        /// </summary>
        public static Business.Connection[] ImportFromCSV()
        {
            using (ImportGenericCsvWindow frm = new ImportGenericCsvWindow())
            {
                if (frm.Run() != (int) ResponseType.Ok)
                {
                    return null;
                }

                CsvImportManager.CsvImportResult result = CsvImportManager.Import(frm.CsvImportSettingResults);

                if (result is null)
                {
                    return null;
                }

                // A non-empty ErrorMessage wins over any connections in the result. The error is
                // shown and nothing is returned.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    UIManager.ShowErrorMessage(result.ErrorMessage);
                    return null;
                }

                if (ArrayUtils.IsNullOrEmpty(result.Connections))
                {
                    UIManager.ShowMessage(Properties.MsgResources.NoEntryFound);
                    return null;
                }

                return result.Connections;
            }
        }

        /// <summary>
        /// Runs the first-start data source wizard and makes its data source the default. The
        /// splash screen is hidden first so the window is not behind it.
        /// </summary>
        public static void BeginOnboarding()
        {
            SplashScreenManager.HideSplashScreen();

            try
            {
                using (OnboardingWindow frm = new OnboardingWindow())
                {
                    if (frm.Run() != (int) ResponseType.Ok)
                    {
                        return;
                    }

                    // What gets stored is the Clone result, not the window's own
                    // ConnectionDataSource object.
                    BaseConnectionDataSource dataSource = frm.ConnectionDataSource.Clone();
                    
                    // When the flag is already false at this point, the existing data source list
                    // is cleared, so the new one becomes the only entry. When it is true, the new
                    // one is added next to the existing ones.
                    if (OptionManager.Options.PromptOnboardingOnStartUp == false)
                    {
                        OptionManager.OptionSensitive.DataSourceListClear();
                    }

                    // Adding comes before SetDataSourceToDefault because the default is looked up
                    // by the new source's ID.
                    OptionManager.OptionSensitive.AddOrUpdateDataSource(dataSource);
                    OptionManager.SetDataSourceToDefault(dataSource.ID);
                }
            }
            finally
            {
                // The finally block also runs when the window is cancelled or throws. The three
                // startup prompts are always turned off and both option stores are saved, so the
                // wizard is not offered again on the next start.
                OptionManager.Options.PromptOnboardingOnStartUp = false;
                OptionManager.Options.PromptDataSourceOnStartUp = false;
                OptionManager.Options.ReOpenLastDatasource = false;
                OptionManager.SaveOptions(true);
                OptionManager.SaveOptionsSensitive();
                UIManager.RefreshView();
            }
        }

        /// <summary>
        /// Starts inline rename of the current entry. The root node cannot be renamed.
        /// </summary>
        public static void BeginRename(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }
            
            if (source.IsConnectionRootSelected)
            {
               return;
            }

            // Rename is refused while another user holds the entry checked out, or when a required
            // check-out has not been done by the current user.
            if (ConnectionStateManager.IsCheckedOutByOtherUser(source.CurrentConnectionWithGroup, null) ||
                !ConnectionStateManager.IsRequiredCheckOutFulfilled(source.CurrentConnectionWithGroup))
            {
                return;
            }

            // The entry is refreshed before editing so the rename starts from current data.
            DoRefreshBeforeEditEntry(source);

            source.BeginRename();
        }

        /// <summary>
        /// Deletes the selected custom favorite folder. The main view is refreshed only when the
        /// delete reports success, so a declined or failed delete leaves the view as is.
        /// </summary>
        public static void DeleteFavoriteCustomFolder(ITreeConnectionSource source)
        {
            if (!FavoriteCustomFolderManager.DeleteFolder(source.CurrentSelectedCustomFolder))
            {
                return;
            }

            UIManager.FrmMain.RefreshView(true);
        }

        /// <summary>
        /// Lets the user pick a contact and selects the matching row in the combo box. The combo
        /// must be backed by a ListStore; a null combo or another model type ends the call at once.
        /// </summary>
        public static void BrowseContacts(ComboBox cbContacts, bool allowAdd = true, Business.Connection[] connections = null, ContactConnectionType contactConnectionType = ContactConnectionType.Generic)
        {
            if (cbContacts?.Model is not ListStore ls)
            {
                return;
            }

            // By default the list is the data source engine's contacts followed by the global
            // engine's. For any type but Generic it is narrowed to contacts whose
            // MetaInformation.ContactType equals the requested type.
            if (connections == null)
            {
                connections = contactConnectionType == ContactConnectionType.Generic
                    ? EngineCurrencyManager.DataSourceEngine.Contacts.Concat(EngineCurrencyManager.GlobalEngine.Contacts).ToArray()
                    : EngineCurrencyManager.DataSourceEngine.Contacts.Concat(EngineCurrencyManager.GlobalEngine.Contacts).Where(connection => connection.MetaInformation.ContactType == contactConnectionType).ToArray();
            }
            
            string label = string.Empty;
            Daldevel.Drawing.Image icon;
            ConnectionContent content;

            // Chooses the selection window title by type. Team and RDP get their own titles, and
            // Generic and every other type get the contact list title.
            switch (contactConnectionType)
            {
                case ContactConnectionType.Team:
                    label = Daldevel.RemoteDesktopManager.Properties.UIResources.gbTeams;
                    icon = ImageResources.GetSvgLargeImage(SvgNames.Team);
                    content = ConnectionContent.Team;
                    break;

                case ContactConnectionType.RDP:
                    label = Daldevel.RemoteDesktopManager.Properties.UIResources.lblSites;
                    icon = ImageResources.GetSvgLargeImage(SvgNames.Site);
                    content = ConnectionContent.Site;
                    break;

                default:
                    label = Daldevel.RemoteDesktopManager.Properties.UIResources.gbContactList;
                    icon = ImageResources.GetSvgLargeImage(SvgNames.Contact);
                    content = ConnectionContent.Contact;
                    break;
            }

            // A cancelled selection returns null and leaves the combo unchanged.
            Business.Connection selectedEntry = UIManager.ShowSelectEntry(connections, false, label);

            if (selectedEntry == null)
            {
                return;
            }

            // Walks the store rows and reads column 1 as the connection. Rows holding something
            // else are skipped. The first row whose ID equals the picked entry's ID becomes
            // active, and returning true stops the walk. If no row matches, the active item stays
            // as it was.
            ls.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Business.Connection ce)
                {
                    return false;
                }
                
                if (ce.ID != selectedEntry.ID)
                {
                    return false;
                }
                
                cbContacts.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Overload with the contact type as a required argument. It builds the same default list
        /// and then delegates. Because connections is non-null by then, the other overload skips
        /// its own defaulting.
        /// </summary>
        public static void BrowseContacts(ComboBox cbContacts, ContactConnectionType contactConnectionType, bool allowAdd = true, Business.Connection[] connections = null)
        {
            if (cbContacts == null)
            {
                return;
            }

            if (connections == null)
            {
                connections = contactConnectionType == ContactConnectionType.Generic
                    ? EngineCurrencyManager.DataSourceEngine.Contacts.Concat(EngineCurrencyManager.GlobalEngine.Contacts).ToArray()
                    : EngineCurrencyManager.DataSourceEngine.Contacts.Concat(EngineCurrencyManager.GlobalEngine.Contacts).Where(connection => connection.MetaInformation.ContactType == contactConnectionType).ToArray();
            }

            BrowseContacts(cbContacts, allowAdd, connections, contactConnectionType);
        }

        
        /// <summary>
        /// Shows the credential picker and returns the chosen entry, or null. Without an explicit
        /// list it uses every credential entry of the current UI engine.
        /// </summary>
        public static Business.Connection BrowseCredentials(Business.Connection[] connections = null)
        {
            if (connections == null)
            {
                connections = EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Credential);
            }

            // Each child-legacy entry is given its ParentLegacy's Group, so it is grouped with its
            // parent in the window. A null list stays null through the null-conditional.
            connections = connections?.Select(c =>
            {
                c.Group = c.IsChildLegacy ? c.ParentLegacy.Group : c.Group;
                return c;
            }).ToArray();

            using (CredentialSelectionWindow frm = new CredentialSelectionWindow(EngineCurrencyManager.CurrentUIEngine, connections))
            {
                // This window signals a choice with ResponseType.Accept, not Ok. Any other
                // response, including closing, yields null.
                return frm.Run() != (int)ResponseType.Accept ? null : frm.SelectedConnection;
            }
        }

        /// <summary>
        /// Opens the typing macro help page through TrackingManager rather than launching the link
        /// directly.
        /// </summary>
        public static void BrowseHelpTypingMacro()
        {
            TrackingManager.OpenUrl("https://api.vendor.example/redirection/c8547dce-790f-4d8b-899d-11422cf4c68e");
        }

        /// <summary>
        /// Same flow as BrowseCredentials but for host entries, using the generic entry window with
        /// a host title and icon. Here a choice is confirmed with ResponseType.Ok.
        /// </summary>
        public static Business.Connection BrowseHosts(Business.Connection[] connections = null)
        {
            if (connections == null)
            {
                connections = EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Host);
            }

            connections = connections?.Select(c =>
            {
                c.Group = c.IsChildLegacy ? c.ParentLegacy.Group : c.Group;
                return c;
            }).ToArray();

            using SelectEntryWindow frm = new SelectEntryWindow()
            {
                HeaderTitle = UIResources.lblHostList,
                HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.Host)
            };

            frm.LoadConnectionList(connections);

            if (frm.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return frm.SelectedConnection;
        }

        /// <summary>
        /// Decides whether a sub-connection may be added under the current entry. Every check
        /// before the type tests returns false on failure.
        /// </summary>
        public static bool CanAddChild(IConnectionSource source)
        {
            if (source == null)
            {
                return false;
            }

            if (!SubConnectionManager.IsSupported)
            {
                return false;
            }

            // Requires edit rights on the current connection from its own engine. The call's
            // Result is read right away, so it waits for the permission check to finish.
            if (!EngineCurrencyManager.EngineOrDefault(source.CurrentConnection).Security.CanEdit(source.CurrentConnection).Result)
            {
                return false;
            }

            if (source.IsGroupSelected)
            {
                return false;
            }

            if (source.IsConnectionRootSelected)
            {
                return false;
            }

            // Sub-connections cannot take children of their own, so only a top-level entry passes.
            if (source.CurrentConnection is null or { IsSubConnection: true })
            {
                return false;
            }

            // Only four entry kinds accept children: sessions, data entries, contacts and session
            // script tools. Each is tested with true as the second argument, and anything else
            // returns false.
            if (ConnectionDefinitionManager.IsSessionType(source.CurrentConnection, true))
            {
                return true;
            }
            
            if (ConnectionDefinitionManager.IsDataEntryType(source.CurrentConnection, true))
            {
                return true;
            }

            if (ConnectionDefinitionManager.IsContactType(source.CurrentConnection, true))
            {
                return true;
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(source.CurrentConnection, true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The connection string may be copied only for a local-repository entry whose type
        /// supports connection strings and whose password the user may view.
        /// </summary>
        public static bool CanCopyConnectionString(Business.Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }

            if (currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (!ConnectionTypeService.SupportConnectionString(currentConnection))
            {
                return false;
            }

            return EngineCurrencyManager.EngineOrDefault(currentConnection).Security.CanViewPassword(currentConnection);
        }

        /// <summary>
        /// Decides whether the domain may be copied. Unlike CanCopyPassword, the engine is not
        /// defaulted here, so a caller must pass one for the browser types below.
        /// </summary>
        public static bool CanCopyDomain(Business.Connection currentConnection, ConnectionEngine engine)
        {
            if (currentConnection == null)
            {
                return false;
            }

            if (currentConnection.IsExternalRepository)
            {
                return false;
            }

            // Entries linked to this fixed credential identifier are refused here, in CanCopyOTP
            // and in CanCopyPassword alike.
            if (currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return false;
            }

            // With no credential descriptor the check is skipped. With one, its
            // SupportCopyCredentials must be true.
            var credentialDescriptor = CredentialTypeManager.Find(currentConnection);
            if (credentialDescriptor != null)
            {
                if (!credentialDescriptor.SupportCopyCredentials)
                {
                    return false;
                }
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                // A data entry qualifies when it has either a Domain or a WebDomain. No rights are
                // checked for this case.
                return !string.IsNullOrEmpty(currentConnection.DataEntry.Domain) || !string.IsNullOrEmpty(currentConnection.DataEntry.WebDomain);
            }

            switch (currentConnection.ConnectionType)
            {
                case ConnectionType.Firefox:
                case ConnectionType.InternetExplorer:
                case ConnectionType.Chrome:
                    // Browser entries need edit rights or password-view rights. Every other
                    // supported type may copy its domain freely.
                    return engine.Security.CanEdit(currentConnection).Result || engine.Security.CanViewPassword(currentConnection);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Array form of the host name check. Entries of the four excluded types leave the result
        /// untouched, and each other entry overwrites it with "not external". The last such entry
        /// decides: RDP external then RDP local gives true, the reverse order gives false, and an
        /// empty array gives false.
        /// </summary>
        public static bool CanCopyHostName(Business.Connection[] currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }

            bool result = false;

            foreach (Business.Connection c in currentConnections)
            {
                if (c.ConnectionType != ConnectionType.DataEntry && c.ConnectionType != ConnectionType.InternetExplorer &&
                    c.ConnectionType != ConnectionType.VMWareLocal && c.ConnectionType != ConnectionType.Heidi)
                {
                    result = !c.IsExternalRepository;
                }
            }

            return result;
        }

        /// <summary>
        /// Single-entry form: false for the four types without a host name and for
        /// external-repository entries, true otherwise.
        /// </summary>
        public static bool CanCopyHostName(Business.Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }

            switch (currentConnection.ConnectionType)
            {
                case ConnectionType.InternetExplorer:
                case ConnectionType.VMWareLocal:
                case ConnectionType.Heidi:
                case ConnectionType.DataEntry:
                    return false;
            }

            if (currentConnection.IsExternalRepository)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a one-time password may be copied. Both the entry and its linked OTP
        /// entry must pass the rights test.
        /// </summary>
        public static bool CanCopyOTP(Business.Connection currentConnection, ConnectionEngine engine)
        {
            if (currentConnection == null)
            {
                return false;
            }

            if (currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            var credentialDescriptor = CredentialTypeManager.Find(currentConnection);
            if (credentialDescriptor != null)
            {
                if (!credentialDescriptor.SupportCopyCredentials)
                {
                    return false;
                }
            }

            if (!OtpHelper.UsesOTP(currentConnection))
            {
                return false;
            }

            // Rights mean Role execute permission or Security password-view permission.
            bool currentHasRights = engine.Role.CanExecute(currentConnection) || engine.Security.CanViewPassword(currentConnection);
            // The linked OTP entry may be the entry itself, another entry, or null.
            Business.Connection linkedOTP = OtpHelper.GetLinkedOTPEntry(currentConnection, true);

            bool linkedHasRights = false;
            if (linkedOTP != null)
            {
                // When the link points back to the entry itself or is missing, the entry's own
                // rights are reused, so only one test applies. A separate linked entry must pass
                // the same test on its own, so an entry whose linked OTP lacks rights gets false.
                if (linkedOTP == currentConnection)
                {
                    linkedHasRights = currentHasRights;
                }
                else
                {
                    linkedHasRights = engine.Role.CanExecute(linkedOTP) || engine.Security.CanViewPassword(linkedOTP);
                }
            }
            else
            {
                linkedHasRights = currentHasRights;
            }

            return currentHasRights && linkedHasRights;
        }

        /// <summary>
        /// Decides whether a password may be copied. A null engine is replaced by the connection's
        /// own engine before any other check.
        /// </summary>
        public static bool CanCopyPassword(Business.Connection currentConnection, ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.EngineOrDefault(currentConnection);
            }

            if (currentConnection == null)
            {
                return false;
            }

            if (currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            // Refused only when the type is unsupported and it is also a credential type. An
            // unsupported non-credential entry continues to the later checks.
            if (!ConnectionTypeService.IsSupported(currentConnection) && ConnectionDefinitionManager.IsCredentialType(currentConnection, false))
            {
                return false;
            }
            var credentialDescriptor = CredentialTypeManager.Find(currentConnection);
            if (credentialDescriptor != null)
            {                
                if (!credentialDescriptor.SupportCopyCredentials)
                {
                    return false;
                }
            }

            // Data entries are judged by their first matching subtype in the order website, login,
            // email, wireless network. Any other subtype returns false.
            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                var dataEntry = currentConnection.DataEntry;

                // A website entry needs password-view rights and at least one of: a web password,
                // a linked credential ID or a personal credential ID. When the password is marked
                // admin-only, the user must also be an administrator or the vault owner. Otherwise
                // it returns false.
                if (dataEntry.HasType(DataEntryConnectionType.WebSite))
                {
                    if (engine.Security.CanViewPassword(currentConnection))
                    {
                        if (!string.IsNullOrEmpty(dataEntry.WebPassword) ||
                            !string.IsNullOrEmpty(dataEntry.CredentialConnectionID) ||
                            !string.IsNullOrEmpty(dataEntry.PersonalConnectionID))
                        {
                            return (!dataEntry.WebPasswordForAdministrator || engine.IsAdminOrVaultOwner);
                        }
                    }

                    return false;
                }

                if (dataEntry.HasType(DataEntryConnectionType.Login))
                {

                    // A login entry needs Role password-view rights and a non-empty password. If
                    // it is admin-only, the engine context must be an administrator; here the
                    // vault owner does not count.
                    return engine.Role.CanViewPassword(currentConnection) &&
                           !string.IsNullOrEmpty(dataEntry.Password) &&
                           (!dataEntry.PasswordForAdministrator || engine.Context.IsAdministrator);
                }

               
                if (dataEntry.HasType(DataEntryConnectionType.Email))
                {
                    // Email qualifies when any of the POP3, IMAP or SMTP passwords is set,
                    // together with password-view rights.
                    return engine.Security.CanViewPassword(currentConnection) &&
                           (!string.IsNullOrEmpty(dataEntry.EmailPOP3Password) ||
                            !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) ||
                            !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword));
                }
                
                if (dataEntry.HasType(DataEntryConnectionType.WirelessNetwork))
                {
                    // Wireless network qualifies when the network or base station password is set,
                    // together with password-view rights.
                    return engine.Security.CanViewPassword(currentConnection) &&
                           (!string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) ||
                            !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword));
                }

                return false;
            }

            // Every non-data-entry type that got this far depends only on Role password-view
            // rights, with no check that a password is actually stored.
            return engine.Role.CanViewPassword(currentConnection);
        }
    }
}
