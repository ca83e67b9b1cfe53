/*
 * Hosts an Avalonia settings form for the AI assistant connection type inside an AppKit view
 * controller. The engine constructor wraps the view model in an AvaloniaView. LoadView pins that
 * view to all four edges of the controller's view and fills the form from the current connection.
 * OnBeforeOKClick then validates the form and writes it back into the same connection. The view
 * model is created with the controller and shared by both steps.
 */
#nullable enable
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Serilog;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(AIAssistantConnectionTypeDescriptor))]
    public class AIAssistantConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Only the engine constructor creates this view. With the native-handle or coder
        /// constructors it stays null, and LoadView then adds no subview and loads nothing into the
        /// form.
        /// </summary>
        private readonly AvaloniaView<AIAssistantConnectionSettingsViewModel>? avaloniaView;

        private readonly AIAssistantConnectionSettingsViewModel viewModel = new();

        #region Constructor

        public AIAssistantConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
            
        }

        public AIAssistantConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
            
        }

        public AIAssistantConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
            avaloniaView = new AvaloniaView<AIAssistantConnectionSettingsViewModel>(this.viewModel, engine);
        }

        #endregion
        
        public override void LoadView()
        {
            base.LoadView();

            if (this.avaloniaView == null)
            {
                return;
            }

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
                    1.0f, 0)
            });

            // Fills the form from the connection held by ConnectionModel, using the engine given
            // to the base constructor.
            this.viewModel.LoadConnectionInControls(Engine, ConnectionModel.Connection);
        }

        public override bool OnBeforeOKClick()
        {
            // Invalid form input stops the OK step with false before anything is written to the
            // connection.
            if (!this.viewModel.CanSaveFromControls())
                return false;

            // The connection's own type and subtype are passed back unchanged, and the save result
            // becomes this method's result.
            return this.viewModel.SaveConnectionFromControls(ConnectionModel.Connection,
                ConnectionModel.Connection.ConnectionType,
                ConnectionModel.Connection.ConnectionSubType
            );
        }
    }
}
