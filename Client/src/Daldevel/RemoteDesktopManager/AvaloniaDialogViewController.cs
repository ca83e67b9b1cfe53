/*
 * Hosts an Avalonia dialog view model inside a native AppKit view controller. The constructor
 * wraps the view model in an AvaloniaView and copies window chrome settings from the nested
 * Avalonia control. LoadView installs that view, sizes it, and subscribes to the view model's
 * close request. Close then forwards any result other than None to DialogHost. Engine changes and
 * Release are passed on to the wrapped view.
 */
using System;
using AppKit;
using Avalonia.Layout;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public sealed class AvaloniaDialogViewController<TViewModel> : BaseViewController where TViewModel : BaseDialogViewModel
    {
        public AvaloniaDialogViewController(TViewModel dialogViewModel, bool isSheet) : base(dialogViewModel.Engine)
        {
            this.dialogViewModel = dialogViewModel;
            avaloniaView = new(dialogViewModel, dialogViewModel.Engine);

            var nestedAvaloniaView = avaloniaView.NestedAvaloniaView;

            // Without a nested view, the error is logged and the title, resize and button settings
            // keep their defaults. The isSheet field also stays false.
            if (nestedAvaloniaView is null)
            {
                LogManager.LogSilentError("Failed to create view for dialogViewModel");
                return;
            }

            // Sheets hide the close and maximize buttons. This happens before the settings are
            // copied below, so CloseButtonVisible is picked up as false.
            if (isSheet)
            {
                nestedAvaloniaView.CloseButtonVisible = false;
                nestedAvaloniaView.MaximizeButtonVisible = false;
            }

            Title = nestedAvaloniaView.Title;
            CanResize = nestedAvaloniaView.CanResize;
            CloseButtonVisible = nestedAvaloniaView.CloseButtonVisible;
            MiniaturizeButtonVisible = nestedAvaloniaView.MinimizeButtonVisible;
            this.isSheet = isSheet;
        }

        public override bool HideFooter => true;

        private readonly AvaloniaView<TViewModel> avaloniaView;
        private readonly TViewModel dialogViewModel;
        private readonly bool isSheet;

        public override void LoadView()
        {
            View = avaloniaView;
            if (dialogViewModel is null)
            {
                return;
            }

            // Lets the view model close its own dialog through Close.
            dialogViewModel.OnCloseDialog += Close;

            var nestedAvaloniaView = avaloniaView.NestedAvaloniaView;
            if (nestedAvaloniaView is null)
            {
                return;
            }

            // Measuring against unlimited space yields the control's natural DesiredSize, which
            // becomes the preferred size.
            nestedAvaloniaView.Measure(new(double.PositiveInfinity, double.PositiveInfinity));
            View.PreferredSize = new(nestedAvaloniaView.DesiredSize.Width, nestedAvaloniaView.DesiredSize.Height);

            // The minimum is the smaller of MinWidth and the desired width, or the desired width
            // when MinWidth is not positive. With a desired width of 400: MinWidth 0 gives 400,
            // 300 gives 300, and 500 gives 400. Height follows the same rule.
            var minWidth = Convert.ToInt32(nestedAvaloniaView.MinWidth <= 0 ? nestedAvaloniaView.DesiredSize.Width : Math.Min(nestedAvaloniaView.MinWidth, nestedAvaloniaView.DesiredSize.Width));
            var minHeight = Convert.ToInt32(nestedAvaloniaView.MinHeight <= 0 ? nestedAvaloniaView.DesiredSize.Height : Math.Min(nestedAvaloniaView.MinHeight, nestedAvaloniaView.DesiredSize.Height));

            View.AddConstraints([
                NSLayoutConstraint.Create(View, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, minWidth),
                NSLayoutConstraint.Create(View, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, minHeight)
            ]);

            // An infinite maximum means unbounded, so an upper constraint is added only when a
            // finite maximum is set.
            if (!double.IsPositiveInfinity(nestedAvaloniaView.MaxWidth))
            {
                View.AddConstraint(NSLayoutConstraint.Create(View, NSLayoutAttribute.Width, NSLayoutRelation.LessThanOrEqual, 1, (nfloat)nestedAvaloniaView.MaxWidth));
            }

            if (!double.IsPositiveInfinity(nestedAvaloniaView.MaxHeight))
            {
                View.AddConstraint(NSLayoutConstraint.Create(View, NSLayoutAttribute.Height, NSLayoutRelation.LessThanOrEqual, 1, (nfloat)nestedAvaloniaView.MaxHeight));
            }

            // Resizable dialogs clear any fixed Width/Height with NaN so the Avalonia content
            // follows the host view's size instead of its own.
            if (CanResize)
            {
                nestedAvaloniaView.Width = double.NaN;
                nestedAvaloniaView.Height = double.NaN;
            }
        }

        public override void OnEngineChanged()
        {
            base.OnEngineChanged();
            avaloniaView?.LoadEngine(Engine);
        }

        /// <summary>
        /// If the base refuses to release, the Avalonia view is kept and false is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            avaloniaView?.Release();
            return true;
        }

        private void Close(System.Windows.Forms.DialogResult dialogResult)
        {
            // A None result is ignored, and the dialog stays open.
            if (dialogResult is System.Windows.Forms.DialogResult.None)
            {
                return;
            }

            DialogHost?.Close(dialogResult);
        }
    }
}
