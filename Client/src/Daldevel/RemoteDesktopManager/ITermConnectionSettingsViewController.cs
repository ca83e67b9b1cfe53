/*
 * Builds a tabbed settings editor for the iTerm connection type, with seven child settings
 * controllers each shown on its own tab. LoadView creates the tab view and binds every child's
 * representedObject to this controller's. It sizes all tab content views to the largest child and
 * resizes the host view whenever a tab is selected. OK validation runs across all children, and
 * font-change messages go only to the selected page.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(ITermConnectionTypeDescriptor))]
    public class ITermConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Each page pairs a tab label with its child controller. CurrentSettingsView finds the
        /// selected page by label, so labels must be unique or Single throws.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _pages;

        private NSTabView _tabView;

        private BaseSettingsViewController CurrentSettingsView => _pages.Single(m => m.Label == _tabView.Selected.Label).ViewController;

        public ITermConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, null, null)
        {
            // Every child gets this controller's descriptor, and the order here sets the tab
            // order.
            _pages = new[]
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

        public override void LoadView()
        {
            View = new BaseView();
            _tabView = new NSTabView
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
            };
            // Each tab switch recomputes PreferredSize from the page that is now shown.
            _tabView.DidSelect += (sender, e) => ResizeToCurrentView();
            View.AddSubview(_tabView);

            // Binding each child's representedObject to this controller's makes all pages edit the
            // same object that is set on the parent.
            _pages.ForEach(m => m.ViewController.Bind("representedObject".ToNSString(), this, "representedObject", ObjectHelper.NSDictionaryEmpty));

            // Reading each child's View loads it, so frames are known before the tab content is
            // sized.
            var maxWidth = _pages.Max(m => m.ViewController.View.Frame.Width);
            var maxHeight = _pages.Max(m => m.ViewController.View.Frame.Height);

            _pages.ForEach(item =>
            {
                var tabpage = new NSTabViewItem { Label = item.Label };

                if (item.ViewController != null)
                {
                    var contentView = new FlippedView();
                    // Every content view takes the largest child size, so tabs share one content
                    // area; child widths of 400 and 520 give 520 on all tabs.
                    contentView.SetFrameSize(new CGSize(maxWidth, maxHeight));
                    tabpage.View = contentView;
                    contentView.AddSubview(item.ViewController.View);
                    // Insets the child 20 points from each edge of its content view.
                    item.ViewController.View.SetFrameOrigin(new CGPoint(20, 20));
                }
                _tabView.Add(tabpage);
            });
        }

        public override bool OnBeforeOKClick()
        {
            var ok = base.OnBeforeOKClick();
            // Using &= instead of stopping early still runs every child's check after one fails,
            // so every page validates. The result is true only if the base check and all children
            // pass.
            _pages.ForEach(p => ok &= p.ViewController.OnBeforeOKClick());
            if (!ok) return false;
            return ok;
        }

        private void ResizeToCurrentView()
        {
            // Pads the child's preferred size for the tab chrome; a 400x300 child gives 420x346.
            View.PreferredSize = new CGSize(CurrentSettingsView.View.PreferredSize.Width + 20,
                CurrentSettingsView.View.PreferredSize.Height + 46);
        }

        /// <summary>
        /// The export lets changeFont: reach this controller, which passes it on only when the
        /// selected page handles that selector.
        /// </summary>
        [Export("changeFont:")]
        private void OnChangeFont(NSObject sender)
        {
            if (CurrentSettingsView != null && CurrentSettingsView.RespondsToSelector(Selectors.ChangeFont))
            {
                CurrentSettingsView.PerformSelector(Selectors.ChangeFont, NSThread.Current, sender, true);
            }
        }
    }
}
