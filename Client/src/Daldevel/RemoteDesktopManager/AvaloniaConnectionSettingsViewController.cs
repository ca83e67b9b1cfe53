/*
 * One generic AppKit host for Avalonia settings forms, attached by two
 * AvaloniaEditorForTypeDescriptor attributes to two connection types, each with its own view model
 * type. The caller supplies the view model, which the constructor wraps in an AvaloniaView.
 * LoadView pins that view to the controller's view, loads the connection into the form and starts
 * observing credentialSourceMode, so the form is told when the credential source changes.
 * OnBeforeOKClick validates the form and saves it back into the same connection.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [AvaloniaEditorForTypeDescriptor(typeof(CyberArkSIAConnectionTypeDescriptor), typeof(CyberArkSIAConnectionSettingsViewModel))]
    [AvaloniaEditorForTypeDescriptor(typeof(CyberArkPSMProxyConnectionTypeDescriptor), typeof(CyberArkPSMProxyConnectionSettingsViewModel))]
    public class AvaloniaConnectionSettingsViewController<TViewModel> : BaseSettingsViewController
        where TViewModel : class, IConnectionSettings
    {
        private readonly AvaloniaView<TViewModel>? avaloniaView;

        /// <summary>
        /// Only the engine constructor assigns this field. With the native-handle or coder
        /// constructors it stays null, which is why LoadView and OnBeforeOKClick guard it.
        /// </summary>
        private readonly TViewModel viewModel;

        #region Constructor

        public AvaloniaConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }

        public AvaloniaConnectionSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        public AvaloniaConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel) : base(engine, descriptor)
        {
            this.viewModel = viewModel;
            avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
        }

        #endregion

        public override void LoadView()
        {
            base.LoadView();
            // Without the Avalonia view nothing is loaded and credentialSourceMode is not
            // observed.
            if (this.avaloniaView == null)
                return;
            // Add the Avalonia view to the view controller's main view
            View.AddSubview(this.avaloniaView);
            // Set up Auto Layout constraints to fill the container
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Left,
                    1.0f, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Right,
                    1.0f, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top,
                    1.0f, 0),
                NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Bottom,
                    1.0f,
                    0)
            });
            this.viewModel?.LoadConnectionInControls(Engine, ConnectionModel.Connection);
            // Observation starts after the initial load. Each later change of ConnectionModel's
            // credentialSourceMode calls NotifyCredentialRepositoryModeChanged, which reads the
            // current mode itself.
            ObservingHandler.StartObserving(this.ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.New, NotifyCredentialRepositoryModeChanged);
        }

        public void NotifyCredentialRepositoryModeChanged()
        {
            // The view model receives true for every credential source except Manual, and false
            // for Manual.
            this.viewModel?.NotifyCredentialRepositoryModeChanged(this.ConnectionModel.CredentialSourceMode != CredentialSource.Manual);
        }

        public override bool OnBeforeOKClick()
        {
            // A controller built without a view model refuses the OK step.
            if (this.viewModel == null)
            {
                return false;
            }
            if (!this.viewModel.CanSaveFromControls())
                return false;

            return this.viewModel.SaveConnectionFromControls(ConnectionModel.Connection,
                ConnectionModel.Connection.ConnectionType,
                ConnectionModel.Connection.ConnectionSubType
            );
        }
    }
}
