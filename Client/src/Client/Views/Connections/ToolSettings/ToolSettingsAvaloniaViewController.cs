/*
 * Settings controller for session tool entries that hands loading and saving to its view model.
 * DefaultName prefers the view model's name and falls back to the base name when that is null or
 * empty. LoadView passes the edit mode and connection to the view model, and
 * LoadConnectionInControls reloads the view model each time the base loads. On OK, saving goes
 * through the view model using the connection's tool connection type instead of the type argument.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;

namespace Client.Views.Connections.ToolSettings
{
    public class ToolSettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel>
        where TViewModel : BaseSessionToolSettingsViewModel
    {
        public ToolSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel)
            : base(engine, descriptor, viewModel)
        {
        }

        public override string DefaultName
        {
            get
            {
                var viewModelName = ViewModel?.DefaultName;

                return string.IsNullOrEmpty(viewModelName)
                    ? base.DefaultName
                    : viewModelName;
            }
        }

        public override void LoadConnectionInControls(Connection connection)
        {
            base.LoadConnectionInControls(connection);

            // Connection isn't available until BaseConnectionViewController<TConnection,TModel>.LoadView() is called
            ViewModel?.LoadConnection(Engine, connection);
        }

        public override void LoadView()
        {
            base.LoadView();

            if (ViewModel is { } viewModel)
            {
                viewModel.ConnectionEditMode = ConnectionEditMode;
                // Edit mode is assigned just before this call, so the view model already holds it
                // when the connection is loaded.
                viewModel.LoadConnection(Engine, ConnectionModel.Connection);
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return SaveConnectionFromControls(ConnectionModel.Connection, ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);
        }

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            // A null view model yields false, which blocks OK.
            return ViewModel?.SaveConnection(connection, connection.Tools.ConnectionType, connectionSubType) ?? false;
        }
    }
}
