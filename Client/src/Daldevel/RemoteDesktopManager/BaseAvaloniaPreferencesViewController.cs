/*
 * Base class for preferences pages whose content is an Avalonia view bound to a view model. The
 * constructor keeps the view model and wraps it in an AvaloniaView. LoadView supplies a plain
 * BaseView, and ViewDidLoad adds the Avalonia view inside it, pinned with a 10-point margin on
 * every side. Subclasses reach the view model through the protected field, for example to read its
 * values back when the page closes.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseAvaloniaPreferencesViewController<TViewModel> : BasePreferencesViewController
        where TViewModel : class
    { 
        /// <summary>
        /// Built once in the constructor, so it already exists when ViewDidLoad adds it to the
        /// view.
        /// </summary>
        private readonly AvaloniaView<TViewModel> avaloniaView;
        protected readonly TViewModel viewModel;

        public BaseAvaloniaPreferencesViewController(Managers.ConnectionEngine engine, TViewModel viewModel) : base(engine)
        {
            this.viewModel = viewModel;
            avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
        }

        public override void LoadView()
        {
            View = new BaseView(Engine);
        }

        public override void OnEngineChanged()
        {
            base.OnEngineChanged();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            View.AddSubview(avaloniaView);

            // Left and top use +10 while right and bottom use -10, so every edge of the Avalonia
            // view sits 10 points inside the container.
            View.AddConstraints(new[] {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, -10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -10)
            });
        }
    }
}
