/*
 * Hosts an Avalonia view model that has no connection inside a native AppKit tab. The constructor
 * wires the view model's close callback and builds the AvaloniaView. LoadView creates the BaseView
 * container, ViewDidLoad adds the Avalonia view and pins it to all four edges, and Disconnecting
 * tells the view model it closed.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.Config;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor.Views;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Allow to display a view that supports a vmViewModel class into a BaseView control (native NSView)
    /// </summary>
    /// <typeparam name="TViewModel">A class that extends BaseViewModel</typeparam>
    public class EmbeddedNoConnectionAvaloniaViewController<TViewModel> : BaseEmbeddedViewController where TViewModel : BaseViewModel
    {
        private readonly AvaloniaView<TViewModel> avaloniaView;
        private readonly TViewModel viewModel;
        private readonly string tabTitle;

        /// <summary>
        /// The tab caption is the fixed title passed to the constructor, not anything read from the
        /// view model.
        /// </summary>
        public override string Text => tabTitle;

        public EmbeddedNoConnectionAvaloniaViewController(ConnectionEngine engine, TViewModel viewModel, string tabTitle) : base(engine)
        {
            this.tabTitle = tabTitle;
            this.viewModel = viewModel;
            // Set before the AvaloniaView is created, so a close request is routed to Close
            // through ThreadManager.Invoke.
            this.viewModel.OnClose = OnViewModelCloseRequest;
            avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
        }

        public override void Disconnecting()
        {
            base.Disconnecting();
            // Runs after the base disconnect logic, so the view model is told it closed last.
            viewModel.DidClose();
        }

        public override void LoadView() 
        {
            View = new Client.BaseView(Engine);
        }

        public override void ViewDidLoad() 
        {
            base.ViewDidLoad();

            // No connect step is scheduled after layout, unlike the connection-bound controller.
            View.AddSubview(avaloniaView);

            // Multiplier 1 and constant 0 on all four edges make the Avalonia view fill the
            // BaseView exactly and follow its resizes.
            View.AddConstraints(new[] 
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private void OnViewModelCloseRequest() => ThreadManager.Invoke(Close);
    }
}
