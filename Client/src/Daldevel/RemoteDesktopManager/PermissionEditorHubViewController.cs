/*
 * Hosts the Avalonia permissions hub view inside this AppKit view controller, loading the current
 * connection into the view model and saving the controls back on OK or on demand.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Services;
using AppKit;
using Avalonia.Controls.ApplicationLifetimes;

namespace Daldevel.RemoteDesktopManager
{
    public class PermissionEditorHubViewController : ConnectionModelViewController
    {
        private PermissionsHubViewModel permissionsHubViewModel;
        private readonly bool isBatchOverride;

        public PermissionEditorHubViewController(ConnectionEngine engine, bool isBatchOverride = false) : base(engine)
        {
            this.isBatchOverride = isBatchOverride;
        }

        public override void LoadView()
        {
            base.LoadView();
            permissionsHubViewModel = new PermissionsHubViewModel(Engine, isBatchOverride);
            var avaloniaView = new AvaloniaView<PermissionsHubViewModel>(permissionsHubViewModel, Engine)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // Fills the controls from the connection before the view is added to the hierarchy.
            permissionsHubViewModel.LoadConnectionInControls(Engine, ConnectionModel.Connection);

            View.AddSubview(avaloniaView);
            // Four zero-offset constraints pin the Avalonia view to every edge of the container,
            // so it resizes with it.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Left, 1.0f, 0.0f)
            }); 
        }        

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;
            
            // Outside a hub data source the OK step always fails, even after base validation
            // passed.
            if (!global::Daldevel.RemoteDesktopManager.Managers.DataSourceManager.IsHub)
                return false;

            var val = this.permissionsHubViewModel.SaveConnectionFromControls(ConnectionModel.Connection);
            return val;
        }

        public void SavePermissions()
        {
            // Writes the controls back without checking the result, so it must run after LoadView
            // has created the view model.
            permissionsHubViewModel.SaveConnectionFromControls(ConnectionModel.Connection);
        }
    }

}
