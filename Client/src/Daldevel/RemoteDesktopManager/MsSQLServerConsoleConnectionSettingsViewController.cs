/*
 * Hosts an Avalonia-based SQL Server connection editor inside an AppKit settings view controller.
 * The engine-and-descriptor constructor wraps the controller's own view model in an AvaloniaView;
 * LoadView then pins that view to every edge of the native view and fills the view model from the
 * current connection. When the user confirms, OnBeforeOKClick first asks the view model whether
 * the control values can be saved and only then writes them back into the connection.
 */
using AppKit;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor.Views;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation.Avalonia.Extensions;
using Daldevel.RemoteDesktopManager.Presentation.Avalonia.Services;
using Daldevel.RemoteDesktopManager.Tools;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor))]
    public class MsSQLServerConsoleConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Stays null when the controller is created from a native handle or coder, because only
        /// the engine constructor assigns it.
        /// </summary>
        private readonly AvaloniaView<SQLServerConnectionSettingsViewModel>? avaloniaView;

        /// <summary>
        /// Created at field initialisation, so every constructor path has a view model even when no
        /// Avalonia view exists.
        /// </summary>
        private readonly SQLServerConnectionSettingsViewModel viewModel = new SQLServerConnectionSettingsViewModel();

        public MsSQLServerConsoleConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public MsSQLServerConsoleConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public MsSQLServerConsoleConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
            this.avaloniaView = new AvaloniaView<SQLServerConnectionSettingsViewModel>(this.viewModel, engine);
        }

        public override void LoadView()
        {
            base.LoadView();

            // Controllers built from a handle or coder have no hosted view, so layout and loading
            // are skipped entirely.
            if (this.avaloniaView is null)
            {
                return;
            }
            
            View.AddSubview(this.avaloniaView);
            // Multiplier 1 and constant 0 on all four edges make the Avalonia view exactly fill
            // the controller's view.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Bottom, 1, 0)
            });
            
            // Runs after the view is attached and constrained, so the controls receive the
            // connection's values once they are in place.
            this.viewModel.LoadConnectionInControls(this.Engine, this.ConnectionModel.Connection);
        }

        public override bool OnBeforeOKClick()
        {
            // Validation gate: if the view model rejects the current input, nothing is written to
            // the connection.
            if (!this.viewModel.CanSaveFromControls())
            {
                return false;
            }
            
            // The save result becomes the OK result, using the connection's existing type and
            // subtype.
            return this.viewModel.SaveConnectionFromControls(
                this.ConnectionModel.Connection,
                this.ConnectionModel.Connection.ConnectionType,
                this.ConnectionModel.Connection.ConnectionSubType);
        }
    }
}
