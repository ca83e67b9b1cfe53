/*
 * Hosts a panel view model's Avalonia view inside a connection editor view, inset on every side by
 * contentPadding. LoadView builds the view, loads the current connection into the view model, then
 * adds and constrains the view. Later connection changes reload the view model only once the view
 * exists. OK succeeds without saving when there is no connection; otherwise it requires CanSave
 * and then SaveConnection. Release releases the Avalonia view only after the base release
 * succeeds.
 */
using System.Runtime.InteropServices;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager
{
    public sealed class ConnectionPanelAvaloniaViewController<TViewModel> : ConnectionModelViewController
        where TViewModel : BaseConnectionPanelViewModel
    {
        private readonly NFloat contentPadding;
        private AvaloniaView<TViewModel> avaloniaView;

        public ConnectionPanelAvaloniaViewController(Managers.ConnectionEngine engine, TViewModel viewModel, NFloat contentPadding = default)
            : base(engine)
        {
            PanelViewModel = viewModel;
            this.contentPadding = contentPadding;
        }

        public TViewModel PanelViewModel
        {
            get;
        }

        public override void LoadView()
        {
            base.LoadView();

            avaloniaView = new AvaloniaView<TViewModel>(PanelViewModel, Engine);
            LoadPanelConnection();

            View.AddSubview(avaloniaView);
            // The right and bottom constants are negated so the padding pulls those edges inward;
            // with the default padding of zero, the view fills its parent.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, contentPadding),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, -contentPadding),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -contentPadding),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, contentPadding),
            });
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            var connection = ConnectionModel?.Connection;
            if (connection == null)
            {
                return true;
            }

            // The && short-circuits, so SaveConnection runs only when CanSave passes.
            return PanelViewModel.CanSave(connection) && PanelViewModel.SaveConnection(connection);
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            avaloniaView?.Release();
            return true;
        }

        protected override void ConnectionDidChange()
        {
            base.ConnectionDidChange();
            // Before LoadView runs, the view model is left alone, because LoadView performs the
            // first load itself.
            if (avaloniaView != null)
            {
                LoadPanelConnection();
            }
        }

        private void LoadPanelConnection()
        {
            var connection = ConnectionModel?.Connection;
            if (connection == null)
                return;

            PanelViewModel.LoadConnection(Engine, connection);
        }
    }
}
