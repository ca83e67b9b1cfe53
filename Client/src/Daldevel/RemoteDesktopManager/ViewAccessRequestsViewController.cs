/*
 * Hosts an Avalonia-based list of access requests inside a native macOS view controller. The
 * constructor builds the view model with the requested status and wraps it in an AvaloniaView tied
 * to the engine. LoadView sizes the root view, and ViewDidLoad pins the hosted view to it and
 * loads the data. Engine changes are forwarded to the hosted view, and Release frees it.
 */
using AppKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class ViewAccessRequestsViewController : Client.BaseViewController
    {
        private readonly AvaloniaView<AccessRequestsViewModel> avaloniaView;
        private readonly AccessRequestsViewModel viewModel;

        /// <summary>
        /// 1100 by 680 points, used for both the initial frame and the preferred size.
        /// </summary>
        private static readonly CGSize DialogSize = new CGSize(1100, 680);

        public ViewAccessRequestsViewController(ConnectionEngine engine, AccessRequestStatus status) : base(engine)
        {
            viewModel = new AccessRequestsViewModel { Status = status };
            avaloniaView = new AvaloniaView<AccessRequestsViewModel>(viewModel, engine);
            Title = UIResources.lblAccessRequests;
        }

        public override void LoadView()
        {
            base.LoadView();
            View.Frame = new CGRect(CGPoint.Empty, DialogSize);
            View.PreferredSize = DialogSize;
        }

        public override void OnEngineChanged()
        {
            base.OnEngineChanged();
            avaloniaView?.LoadEngine(Engine);
        }

        public override bool Release()
        {
            // If the base refuses release, the hosted view is left intact and false is returned to
            // the caller.
            if (!base.Release())
                return false;

            avaloniaView?.Release();
            return true;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            View.AddSubview(avaloniaView);

            // A multiplier of 1 and a constant of 0 on all four edges make the hosted view fill
            // the root view exactly.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left,   NSLayoutRelation.Equal, View, NSLayoutAttribute.Left,   1.0f, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, View, NSLayoutAttribute.Right,  1.0f, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top,    NSLayoutRelation.Equal, View, NSLayoutAttribute.Top,    1.0f, 0),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1.0f, 0),
            });

            // Runs after the hosted view is attached and uses the engine that is current at that
            // moment.
            viewModel.RefreshData(Engine);
        }
    }
}
