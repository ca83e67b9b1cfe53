// ActionStateManager.StatusAndImport.cs's states whose commands call the Linux program's forms (its main window's ReinitializeWindow, ViewAdministrationLogs(engine),
// SelectSecurityProviderWindow, the static SessionMenuManager imports), moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Client.Windows.Select;
using DaldevelToolkit.MessageDialog;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.BusinessRule;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DependencyInjection;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Presentations;
using Daldevel.RemoteDesktopManager.Sessions;
using Daldevel.RemoteDesktopManager.Translations;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using System;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        internal static ActionState ResetLayoutState => resetLayoutState ??= new ActionState
        {
            Command = (session, source) => UIManager.FrmMain.ReinitializeWindow(),
        };

        /// <summary>
        /// Also disabled while the engine is offline, even when AllowEnabled passes.
        /// </summary>
        internal static ActionState AdministrationLogsState => administrationLogsState ??= new ActionState
        {
            Visible = (source, states) => states.Engine.DataSource != null && states.Engine.DataSource.Log.IsAdministrationLogSupported && states.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AccessAdministrationLogs),
            Enabled = (source, states) => AllowEnabled(states) && !states.Engine.IsOffline,
            Command = (engine, source) => ActionManager.ViewAdministrationLogs(engine),
        };

        internal static ActionState SecurityProviderState => securityProviderState ??= new ActionState()
        {
            Visible = (source, states) => SupportSecurity(states) && states.Engine.Context.IsAdministrator && !states.Engine.DataSource.MustResolveSensitiveProperties && states.Engine.DataSource.Security.IsSecurityProviderSupported,
            Enabled = (source, states) => AllowEnabled(states) && IsNotReadOnlyMode(states),
            Command = (engine, source) =>
            {
                // If enterprise validation fails, the command returns without opening the window.
                if (!RegistrationManager.ValidateEnterprise())
                {
                    return;
                }
                                
                using SelectSecurityProviderWindow selectSecurityProviderWindow = new(EngineCurrencyManager.CurrentUIEngine, null);
                // The using declaration disposes the window once Run returns.
                selectSecurityProviderWindow.Run();
            },
        };

        /// <summary>
        /// With a null filter and a null start path, DoImport receives no preset file type or
        /// folder.
        /// </summary>
        internal static ActionState ImportConnectionState => importConnectionState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.DoImport(engine, null, null),
        };

        internal static ActionState ImportRDPState => importRDPState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.DoImport(engine, FilterConsts.RDP_FILTER, null),
        };

        internal static ActionState ImportJsonState => importJsonState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) =>
            {
                // An expired data source stops the import before any file picker opens.
                if (ConnectionManager.DataSource.IsExpired)
                {
                    UIManager.ShowExpiredSubscriptionMessage();
                    return;
                }

                UIService.ShowOpenPanel(FilterConsts.JSON_FILTER, false, files =>
                {
                    // A null or empty list means no file was chosen, so nothing happens.
                    if (files == null || files.Length < 1)
                    {
                        return;
                    }

                    // Only the first selected file is imported.
                    string fileName = files[0];

                    // The try/catch is inside the invoked delegate, so import failures become a
                    // message instead of escaping the callback.
                    ThreadManager.Invoke(() =>
                                         {
                                             try
                                             {
                                                 // Imported entries target the source's current
                                                 // group.
                                                 RDMExport rdmExport = JsonImportManager.Import(engine, fileName, source.CurrentGroup, null);
                                                 if (rdmExport == null)
                                                 {
                                                     // A null result ends the import here without a
                                                     // message.
                                                     return;
                                                 }

                                                 // The file parsed but held no entries, so the
                                                 // message names the file.
                                                 if (rdmExport.Connections.IsNullOrEmpty())
                                                 {
                                                     UIManager.ShowMessage(MsgResources.NoSessionFound + "\n\n" + fileName);
                                                     return;
                                                 }

                                                 // The user then picks which parsed entries to keep.
                                                 SessionMenuManager.SelectImportSessionList(engine, rdmExport.Connections);
                                             }
                                             catch (Exception ex)
                                             {
                                                 // Any exception is reported as an invalid file
                                                 // format with its message attached.
                                                 UIManager.ShowErrorMessage(MsgResources.InvalidFileFormat + "\n" + ex.Message);
                                             }
                                         });

                }, true);

            }
        };

        internal static ActionState ImportRemminaState => importRemminaState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.DoImport(engine, FilterConsts.REMMINA_FILTER, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/remmina")),
        };

        #region Remote SettingsManager.ExternalApps

        internal static ActionState ImportFromSSHConfigFileState => importFromSSHConfigFileState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.ImportFromSSHConfigFile(),
        };

        internal static ActionState ImportFromAsbruState => importFromAsbruState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.ImportFromAsbru(engine),
        };

        internal static ActionState ImportFromRoyalTSState => importFromRoyalTSState ??= new ActionState
        {
            Enabled = (source, states) => CanImport(states),
            Command = (engine, source) => SessionMenuManager.ImportFromRoyalTS(engine),
        };

        #endregion
    }
}
