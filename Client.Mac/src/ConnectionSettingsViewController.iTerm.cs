/*
 * Builds a tabbed editor for iTerm connection entries from seven child settings controllers, one
 * per tab. The constructor creates the children. LoadView binds each child to this controller's
 * connectionModel and wraps each child's view in a container sized to the largest child. Selecting
 * a tab resizes the preferred size to fit that tab. OK validation runs this controller's check and
 * then every child's check, and font panel messages go to the selected child.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(ITermConnectionTypeDescriptor))]
    public class ITermConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Labels are also lookup keys: _selectedTabPage matches the tab view's selected label
        /// against them, so every label must occur exactly once.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _tabPageViewController;
        private NSTabView _tabView;

        /// <summary>
        /// The nib name and bundle are null, so the view comes from the LoadView override rather
        /// than from a nib.
        /// </summary>
        public ITermConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, null) { 
            // Each child gets the descriptor held by the base class, so all seven pages describe
            // the same connection type.
            _tabPageViewController = new TabPage<BaseSettingsViewController>[]
            {
                new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new ITermConnectionGeneralSettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbConnection, new ITermConnectionCommandSettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbDisplay, new ITermConnectionDisplaySettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbConsole, new ITermConnectionColorSettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbSshSettings, new ITermConnectionPortForwardingSettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbAdvanced, new ITermConnectionAdvancedSettingsViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbOther, new ITermConnectionInputSettingsViewController(ConnectionTypeDescriptor))
            };
        }

        private BaseSettingsViewController _selectedTabPage
        {
            get
            {
                // Single throws unless exactly one page has the selected label, and _tabView
                // exists only after LoadView has run.
                return _tabPageViewController.Single(p => p.Label == _tabView.Selected.Label).ViewController;
            }
        }

        public override void LoadView()
        {
            View = new BaseView();

            _tabView = new NSTabView();
            // The tab view starts at the root view's frame and then follows its size through the
            // autoresizing mask.
            _tabView.Frame = View.Frame;
            _tabView.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;
            // The window's preferred size follows whichever tab is shown.
            _tabView.DidSelect += (sender, e) => ResizeTabViewToMaximum();

            View.AddSubview(_tabView);

            // Every child controller is bound to this controller's connection model, so all tabs
            // edit the same entry.
            _tabPageViewController.ForEach(tabPage =>
            {
                    tabPage.ViewController.Bind(Extensions.ToNSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
            });

            // Reading each child's View loads it, so sizes are known before any tab is built;
            // children of 400x300 and 450x250 give every container 450x300.
            var maximumBreadt = _tabPageViewController.Max(item => item.ViewController.View.Frame.Width);
            var maximumHeight = _tabPageViewController.Max(item => item.ViewController.View.Frame.Height);

            _tabPageViewController.ForEach(tabPage => {
                var tabPageView = new NSTabViewItem();
                tabPageView.Label = tabPage.Label;
                if (tabPage.ViewController != null)
                {
                    //We use a parent view so resize does not affect anything, we also allows a padding of 20 px
                    var parentView = new FlippedView();
                    // All containers share one size, so switching tabs does not change the tab
                    // view's content area.
                    parentView.SetFrameSize(new CGSize(maximumBreadt, maximumHeight));
                    tabPageView.View = parentView;

                    parentView.AddSubview(tabPage.ViewController.View);
                    // The child sits 20 points in from the container's corner on both axes.
                    tabPage.ViewController.View.SetFrameOrigin(new CGPoint(20, 20));

                }
                _tabView.Add(tabPageView);
                     
            });
        }

        public override bool OnBeforeOKClick()
        {
            // The &= operator does not short-circuit, so every child's OnBeforeOKClick still runs
            // after an earlier failure; the result is true only if all checks passed.
            var isValid = base.OnBeforeOKClick();
     
            _tabPageViewController.ForEach(tabPage => {
                isValid &= tabPage.ViewController.OnBeforeOKClick();
            });

            return isValid;
        }


        private void ResizeTabViewToMaximum()
        {
            // The selected tab's preferred size plus fixed margins: a tab preferring 400x300
            // yields 420x346.
            View.PreferredSize =
                new CGSize(_selectedTabPage.View.PreferredSize.Width + 20,
                    _selectedTabPage.View.PreferredSize.Height + 46);
        }


        /// <summary>
        /// The font panel sends changeFont: up the responder chain; it is passed on only if the
        /// selected child handles the selector, and waitUntilDone true runs it synchronously on the
        /// current thread.
        /// </summary>
        [Export("changeFont:")]
        void ChangeFont(NSObject fontPanel)
        {

            var viewController = _selectedTabPage;
            if (viewController != null &&
                viewController.RespondsToSelector(Selectors.ChangeFont))
            {
                viewController.PerformSelector(Selectors.ChangeFont, NSThread.Current, fontPanel, true);
            }
        }
    }
}
