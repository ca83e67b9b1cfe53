/*
 * Settings controller for synchronizer entries that places a native automatic-sync checkbox above
 * an optional Avalonia view. LoadView seeds the KVO-exposed synchronizeAutomatically property from
 * the entry's sync settings and binds the checkbox to it. It then lays the grid across the top at
 * its minimum height, stretches the Avalonia view beneath it, and loads the connection into the
 * view model. On OK, the base check, the view model's CanSave and SaveConnectionFromControls must
 * all pass. Saving writes the checkbox value back, then lets the view model save using the
 * connection type of the matching sync type descriptor instead of the one passed in.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client.Views.Connections.SynchronizerSettings
{
    public class SyncConnectionSettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel>
        where TViewModel : BaseSyncConnectionSettingsViewModel
    {
        private bool synchronizeAutomatically;

        public SyncConnectionSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel)
            : base(engine, descriptor, viewModel)
        {
        }

        /// <summary>
        /// Exported under a KVO key so the checkbox binding can read and write it; the setter's
        /// WillChangeValue and DidChangeValue pair notifies the bound button when the value is set
        /// from code.
        /// </summary>
        [Export("synchronizeAutomatically")]
        private bool SynchronizeAutomatically
        {
            get => synchronizeAutomatically;
            set
            {
                WillChangeValue("synchronizeAutomatically");
                synchronizeAutomatically = value;
                DidChangeValue("synchronizeAutomatically");
            }
        }

        public override void LoadView()
        {
            // Assigned before the binding is made, so the checkbox starts out showing the stored
            // value.
            SynchronizeAutomatically = ConnectionModel.Connection.Sync.AutomaticSync;

            View = new Client.BaseView(Engine);
            var uiGrid = new UIGrid(Class.Name);
            var box = uiGrid.CreateBox();

            var checkbox = new UICheckBoxCell(UIResources.lblAutomaticSync);
            checkbox.NativeButton.Bind("value", this, "self.synchronizeAutomatically", null);

            box.CreateCheckboxRow(checkbox);

            var uiGridView = uiGrid.GetView();
            View.AddSubview(uiGridView);

            // Fixes the grid's height at its computed minimum, which leaves all remaining height
            // to the Avalonia view.
            uiGridView.AddConstraint(NSLayoutConstraint.Create(uiGridView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, uiGrid.GetMinimumSize().Height));

            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(uiGridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(uiGridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(uiGridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
            });

            // Without an Avalonia view, the grid is the only content and gets no bottom
            // constraint.
            if (AvaloniaView is { } avaloniaView)
            {
                View.AddSubview(avaloniaView);
                View.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, uiGridView, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                });
            }

            ViewModel?.LoadConnectionInControls(Engine, ConnectionModel.Connection);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!ViewModel.CanSave())
            {
                return false;
            }

            return SaveConnectionFromControls(ConnectionModel.Connection, ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);
        }

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            var syncTypeDescriptor = SyncTypeManager.Find(connection);

            // When no sync type matches the connection, nothing is written, not even the
            // automatic-sync flag.
            if (syncTypeDescriptor == null)
            {
                return false;
            }

            ConnectionModel.Connection.Sync.AutomaticSync = SynchronizeAutomatically;

            var syncConnectionType = syncTypeDescriptor.ConnectionType;
            // A null view model reports failure, so OK is refused.
            return ViewModel?.SaveConnectionFromControls(connection, syncConnectionType, connectionSubType) ?? false;
        }
    }
}
