using System.Threading.Tasks;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Allow to display a view that supports a vmViewModel class into a BaseView control (native NSView)
    /// </summary>
    /// <typeparam name="TViewModel">A class that extends BaseConnectionViewModel</typeparam>
    public class EmbeddedAvaloniaViewController<TViewModel> : BaseEmbeddedViewController where TViewModel : BaseConnectionViewModel
    {
        private readonly AvaloniaView<TViewModel> avaloniaView;
        private readonly TViewModel viewModel;

        /// <summary>
        /// The view model is given its close callback and engine before the Avalonia view wraps it.
        /// </summary>
        public EmbeddedAvaloniaViewController(ConnectionEngine engine, Connection connection, TViewModel viewModel) : base(engine)
        {
            Connection = connection;

            this.viewModel = viewModel;
            this.viewModel.OnClose = OnViewModelCloseRequest;
            this.viewModel.LoadEngine(engine);
            avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
        }

        public override void Disconnecting()
        {
            base.Disconnecting();
            // The view model is told it closed after the base disconnect logic runs.
            viewModel.DidClose();
        }

        public override void LoadView() 
        {
            View = new Client.BaseView(Engine);

            // Connection is handed to the view model at view load, after the constructor set it on
            // this controller.
            viewModel.Connection = Connection;
        }

        public override void OnEngineChanged() 
        {
            base.OnEngineChanged();

            // Passes a replaced engine on to the view model.
            if (viewModel != null)
                viewModel.LoadEngine(Engine);
        }

        public override void ViewDidLoad() 
        {
            base.ViewDidLoad();

            View.AddSubview(avaloniaView);

            // Pins the Avalonia view to all four edges so it fills the tab.
            View.AddConstraints(new[] 
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });

            //This needs to be a delayed because the Avalonia view is busy laying out and avalonia will throw if we touch its focus manager in the same time
            Task.Delay(500).ContinueWith(_ => viewModel.ConnectAsync());
        }

        /// <summary>
        /// The close request may come from another thread, so Close runs through ThreadManager.
        /// </summary>
        private void OnViewModelCloseRequest() => ThreadManager.Invoke(Close);
    }
}
