/*
 * Hosts an Avalonia view inside an AppKit view controller for an embedded connection. A subclass
 * calls InitializeViewModel, which loads the engine into the view model, routes the view model's
 * close callback to Close through the thread manager, and builds the AvaloniaView. ViewDidLoad
 * then pins that view to all four edges of the controller's view and starts the connection on a
 * background task. Disconnecting tells the view model it closed, and Release frees the Avalonia
 * view only after the base release succeeds. InitializeViewModel must therefore run before the
 * view loads, or ViewDidLoad neither shows anything nor connects.
 */
using System.Threading.Tasks;
using AppKit;
using Avalonia;
using Avalonia.Controls.Platform;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Embedding;
using Avalonia.Embedding.Offscreen;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.Input;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor.Views;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager
{
    public class BaseEmbeddedAvaloniaViewController : BaseEmbeddedViewController, INSMenuDelegate
    {
        protected BaseConnectionViewModel avaloniaViewModel;

        private AvaloniaView avaloniaView;

        public BaseEmbeddedAvaloniaViewController(Managers.ConnectionEngine engine, EmbeddedConnectionResult connectionResult, string nibName) : base(engine, connectionResult, nibName)
        {
        }

        /// <summary>The Avalonia view is made in code, so no nib is named.</summary>
        public BaseEmbeddedAvaloniaViewController(Managers.ConnectionEngine engine, EmbeddedConnectionResult connectionResult) : this(engine, connectionResult, null)
        {
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            avaloniaViewModel.DidClose();
        }

        public override bool Release()
        {
            // A false result from the base release returns early and leaves the Avalonia view
            // unreleased.
            if(!base.Release())
            {
                return false;
            }

            avaloniaView?.Release();

            return true;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // No view exists when InitializeViewModel was never called, so nothing is added and no
            // connection starts.
            if (avaloniaView == null)
            {
                return;
            }

            this.View.AddSubview(this.avaloniaView);

            // Multiplier 1 and constant 0 on left, top, right and bottom make the Avalonia view
            // exactly fill the controller's view.
            this.View.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                });

            // ConnectAsync is started on a thread-pool task and the task is discarded, so
            // ViewDidLoad returns without waiting for the connection.
            _ = Task.Run(() =>
            {
                avaloniaViewModel.ConnectAsync();
            });
        }

        /// <summary>
        /// Builds a fresh view model through its parameterless constructor and hands it to the
        /// overload below.
        /// </summary>
        protected void InitializeViewModel<TViewModel>() where TViewModel : BaseConnectionViewModel, new()
        {
            this.InitializeViewModel(new TViewModel());
        }

        protected void InitializeViewModel<TViewModel>(TViewModel viewModel) where TViewModel : BaseConnectionViewModel
        {
            (viewModel as BaseConnectionViewModel)?.LoadEngine(this.Engine);

            this.avaloniaViewModel = viewModel;
            // Close is sent through ThreadManager.Invoke, not called directly from whatever thread
            // raises OnClose.
            this.avaloniaViewModel.OnClose = () => Managers.ThreadManager.Invoke(this.Close);

            this.avaloniaView = new AvaloniaView<TViewModel>(viewModel, this.Engine);
        }
    }
}
