/*
 * Hosts an Avalonia view model as a native preferences page. The constructor loads the current
 * options into the view model and takes the page title from it. The Avalonia view is added in
 * ViewDidLoad, options are written back when the page closes, and engine changes are passed on to
 * the view model.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public sealed class OptionPanelAvaloniaViewController<TViewModel> : BasePreferencesViewController where TViewModel : BaseOptionPanelViewModel
    {
        protected readonly TViewModel viewModel;
        private readonly AvaloniaView<TViewModel> avaloniaView;

        public OptionPanelAvaloniaViewController(ConnectionEngine engine, TViewModel viewModel)
            : base(engine)
        {
            this.viewModel = viewModel;
            
            avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
            // Options are loaded once here; later edits stay in the view model until OnClose saves
            // them into OptionManager.Options.
            this.viewModel.LoadOptions(OptionManager.Options);
            
            Title = this.viewModel.GetTitle();
        }

        public override NSImage Icon { get; }

        public override void LoadView()
        {
            View = new Client.BaseView(Engine);
        }

        public override void OnClose()
        {
            viewModel.SaveOptions(OptionManager.Options);
            base.OnClose();
        }

        public override void OnEngineChanged()
        {
            base.OnEngineChanged();
            viewModel?.LoadEngine(Engine);
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            
            View.AddSubview(avaloniaView);
            // Pins the Avalonia view with a 10-point margin on every side; the right and bottom
            // constants are negative because they are measured inward from the container's far
            // edges.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Left, 1, 10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Right, 1, -10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Bottom, 1, -10)
            });
        }

        public override bool Release()
        {
            if (!base.Release())
                return false;
            // The hosted view is released only when the base release succeeds; a false result from
            // the base leaves it in place.
            avaloniaView?.Release();
            return true;
        }
    }
}
