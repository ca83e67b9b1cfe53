/*
 * Hosts a group connection settings view model in a native entry settings controller and, for
 * database groups, supplies the dialog that edits a connection string. Loading pushes the
 * connection into the view model and starts observing the model's credential source mode, which
 * keeps the view model's repository flag and control states in step. OK and save write the
 * controls back with the group type taken from the connection's group details. The constructor
 * sets a callback on the database settings view model, found directly or as the first database tab
 * of a tabbed group. That callback resolves the stored string, prefills a prompt, shows it and
 * returns the edited values.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

public sealed class GroupSettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel> where TViewModel : BaseGroupConnectionSettingsViewModel
{
    // ReSharper disable once UnusedMember.Global
    public GroupSettingsAvaloniaViewController(ObjCRuntime.NativeHandle handle)
        : base(handle)
    {
    }

    // ReSharper disable once UnusedMember.Global
    public GroupSettingsAvaloniaViewController(Foundation.NSCoder coder)
        : base(coder)
    {
    }

    public GroupSettingsAvaloniaViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel)
        : base(engine, descriptor, viewModel)
    {
        SetupPlatformCallbacks(viewModel);
    }

    public override void LoadConnectionInControls(Connection connection)
    {
        base.LoadConnectionInControls(connection);
        ViewModel?.LoadConnectionInControls(Engine, connection);
    }

    public override void LoadView()
    {
        base.LoadView();

        ViewModel?.LoadConnectionInControls(Engine, ConnectionModel.Connection);
        // The Initial option runs the handler once right away, so UseCredentialRepository is set
        // from the current mode before any change happens.
        ObservingHandler.StartObserving(ConnectionModel, "credentialSourceMode", Foundation.NSKeyValueObservingOptions.New | Foundation.NSKeyValueObservingOptions.Initial, OnCredentialSourceModeChanged);
    }

    /// <summary>
    /// Unlike SaveConnectionFromControls, this does not call the base; it saves directly and
    /// returns false when there is no view model.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (ViewModel == null)
            return false;
        
        var connection = ConnectionModel.Connection;
        return ViewModel.SaveConnectionFromControls(connection, connection.GroupDetails.GroupType, connection.ConnectionSubType);
    }
    
    public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
    {
        var baseSaveOk = base.SaveConnectionFromControls(connection, connectionType, connectionSubType);

        if (!baseSaveOk)
            return false;

        // A missing view model makes the save fail, and for the view model the group type takes
        // the place of the connectionType that was passed in.
        return ViewModel?.SaveConnectionFromControls(connection, connection.GroupDetails.GroupType, connectionSubType) ?? false;
    }

    protected override void ConnectionEditModeChanged()
    {
        base.ConnectionEditModeChanged();
        
        if (ViewModel != null)
        {
            ViewModel.ConnectionEditMode = ConnectionEditMode;
        }
    }

    private void OnCredentialSourceModeChanged()
    {
        if (ViewModel == null)
            return;
        
        // Any mode other than None means credentials come from a repository, and SetControlStates
        // then refreshes the controls to match.
        ViewModel.UseCredentialRepository = ConnectionModel.CredentialSourceMode != CredSourceMode.None;
        ViewModel.SetControlStates();
    }

    private void SetupPlatformCallbacks(TViewModel viewModel)
    {
        if (viewModel is not DatabaseGroupSettingsViewModel and not GenericTabGroupSettingsViewModel)
            return;

        // For a tabbed group only the first DatabaseGroupSettingsViewModel tab gets the callback;
        // a tabbed group without one returns at the null check below.
        var databaseViewModel = viewModel as DatabaseGroupSettingsViewModel
                               ?? (viewModel as GenericTabGroupSettingsViewModel)?.Tabs.OfType<DatabaseGroupSettingsViewModel>().FirstOrDefault();

        if (databaseViewModel == null)
            return;
        
        databaseViewModel.EditConnectionStringCallback = (dataSourceType, dataProviderType, connectionString, advancedParams) =>
        {
            try
            {
                // The Local connection string mode resolves against the user engine; every other
                // mode uses the shared engine.
                var engine = (databaseViewModel.SelectedConnectionStringMode == ConnectionStringMode.Local ? Engine.UserEngine : Engine.SharedEngine);
                // The reveal is logged before resolving, so it is recorded even if parsing fails
                // later and the error path is taken.
                databaseViewModel.AddAuditEntry(MsgResources.ConnectionStringWasRevealed);

                var resolvedConnectionString = ActionManager.ResolvePassword(engine, connectionString);
                
                var connectionStringPromptViewModel = new ConnectionStringPromptViewModel();
                connectionStringPromptViewModel.CurrentDataSourceType = dataSourceType;
                connectionStringPromptViewModel.CurrentDataProvider = dataProviderType;

                // Each lookup takes a list of alternative parameter names for one setting.
                var integratedSecurityValue = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.IntegratedSecurityParamNames);
                var connectionTimeOutValue = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.ConnectionTimeOutParamNames);
                var attachDbFileValue = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.AttachDatabaseParamNames);
                var port = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.PortParamNames);

                connectionStringPromptViewModel.Host = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.HostParamNames);
                connectionStringPromptViewModel.Username = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.UserIdParamNames);
                connectionStringPromptViewModel.Password = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.PasswordParamNames);
                connectionStringPromptViewModel.AdvancedParametersString = advancedParams;

                var database = ConnectionStringManager.GetParamValueFromConnectionString(resolvedConnectionString, ConnectionStringConsts.DatabaseNameParamNames);

                // The database name goes to Database for the generic database source and to
                // MySqlDatabase for MySQL; any other source type leaves both unset.
                if (dataSourceType == ConnectionStringDataSourceType.Database)
                {
                    connectionStringPromptViewModel.Database = database;
                }
                else if (dataSourceType == ConnectionStringDataSourceType.MySQL)
                {
                    connectionStringPromptViewModel.MySqlDatabase = database;
                }
                
                connectionStringPromptViewModel.CurrentSQLFilePath = attachDbFileValue;

                // A port of "1433" becomes 1433m; a non-numeric port throws, and the catch turns
                // that into the invalid connection string message.
                if (!string.IsNullOrEmpty(port))
                    connectionStringPromptViewModel.Port = Convert.ToDecimal(port);

                // An attach file value with the Database source selects SQLFile; the same value
                // with MySQL, or no value at all, selects Server.
                if (!string.IsNullOrEmpty(attachDbFileValue) && dataSourceType == ConnectionStringDataSourceType.Database)
                    connectionStringPromptViewModel.CurrentDatabaseType = ConnectionDatabaseType.SQLFile;
                else
                    connectionStringPromptViewModel.CurrentDatabaseType = ConnectionDatabaseType.Server;

                // Any value except "False" or "no" (in any case) turns on Active Directory
                // credentials.
                if (!string.IsNullOrEmpty(integratedSecurityValue) && !string.Equals(integratedSecurityValue, "False", StringComparison.OrdinalIgnoreCase) && !string.Equals(integratedSecurityValue, "no", StringComparison.OrdinalIgnoreCase))
                    connectionStringPromptViewModel.CurrentCredentialType = CredentialConnectionType.ActiveDirectory;

                // As with the port, a non-numeric timeout such as "abc" throws and ends in the
                // error path, which returns null.
                if (!string.IsNullOrEmpty(connectionTimeOutValue))
                    connectionStringPromptViewModel.ConnectionTimeOut = Convert.ToInt32(connectionTimeOutValue);

                // Any dialog result other than OK returns null, the same value the error path
                // returns.
                if (ViewLocator.ShowDialog(connectionStringPromptViewModel) != System.Windows.Forms.DialogResult.OK)
                    return null;

                // Returns the prompt's rebuilt connection string with the data source type,
                // provider and advanced parameters, any of which the user may have changed in the
                // dialog.
                return (connectionStringPromptViewModel.ConnectionString, connectionStringPromptViewModel.CurrentDataSourceType, connectionStringPromptViewModel.CurrentDataProvider, connectionStringPromptViewModel.AdvancedParametersString);
            }
            catch
            {
                // Any exception while resolving, parsing or showing the dialog shows one generic
                // error and returns null.
                UIManager.ShowErrorMessage(MsgResources.InvalidConnectionString, null, null);
                return null;
            }
        };
    }
}
