/*
 * Builds the Intel AMT connection editor as a tab view holding General, Settings and Advanced
 * pages, each with its own settings controller. The constructor creates the three page
 * controllers. LoadView builds the view in code, binds each page's connectionModel to this
 * controller's, and sizes the window from the pages. Selecting a tab resizes the window to that
 * page, OK validation runs through every page, and edit-mode changes are pushed down to each page.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Localization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(IntelAMTConnectionTypeDescriptor))]
    public class IntelAMTConnectionSettingsViewController : BaseSettingsViewController
    {
        private readonly IntelAMTSettingsTabViewController _intelAMTSettingsTabViewController;
        /// <summary>
        /// Array order is tab order; labels are matched in ResizeWindowForSelectedPage and must be
        /// unique, since Single throws when no page or several pages match.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _tabPages;
        private NSTabView _tabView;

        public IntelAMTConnectionSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }
        /// <summary>
        /// An empty nib name is passed because LoadView builds the whole view in code.
        /// </summary>
        public IntelAMTConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, String.Empty, NSBundle.MainBundle)
        {
            _intelAMTSettingsTabViewController = new IntelAMTSettingsTabViewController(ConnectionTypeDescriptor);

            _tabPages = new[] {
                new TabPage<BaseSettingsViewController>(Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral, new IntelAMTGeneralTabViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(Daldevel.RemoteDesktopManager.Properties.UIResources.gbSettings,  _intelAMTSettingsTabViewController),
                new TabPage<BaseSettingsViewController>(Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced, new IntelAMTAdvancedTabViewController(ConnectionTypeDescriptor))
            };
        }

        #region Base Overrides

        public override void LoadView()
        {
            View = new BaseView();

            _tabView = new NSTabView
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
            };

            // Each switch recomputes the preferred size from the newly selected page's own
            // preferred size, with the same 20 and 46 padding as the initial sizing.
            _tabView.DidSelect += (sender, e) => ResizeWindowForSelectedPage();

			// The initial preferred size is the largest width and the largest height across all
			// pages, plus the tab border and strip padding. With pages of 400x300 and 350x420, it becomes 420x466.
			nfloat maxHeight = 0, maxWidth = 0;

			_tabPages.ForEach(tabPage =>
            {
                var tabViewItem = new NSTabViewItem
                {
                    Label = tabPage.Label
                };

				// A page without a controller still gets a tab, but with no view and no effect on
				// the size.
				if (tabPage.ViewController != null)
				{
					// The binding makes every page follow this controller's connectionModel, so
					// all tabs edit the same model.
					tabPage.ViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

					tabViewItem.View = tabPage.ViewController.View;

					if (tabViewItem.View.Frame.Height > maxHeight)
                        maxHeight = tabViewItem.View.Frame.Height;

                    if (tabViewItem.View.Frame.Width > maxWidth)
                        maxWidth = tabViewItem.View.Frame.Width;
                }
                    
                _tabView.Add(tabViewItem);
            });

			View.PreferredSize = new CGSize(maxWidth + 20, maxHeight + 46);
            View.AddSubview(_tabView);
        }

        public override bool OnBeforeOKClick()
        {
            bool result = base.OnBeforeOKClick();

			_tabPages.ForEach(tabPage =>
            {
                // The non-short-circuit &= still calls each page's check after an earlier one
                // fails, so every page can report its own problem.
                result &= tabPage.ViewController.OnBeforeOKClick();
			});

			if (!result)
                return false;

            return result;
        }

        protected override void ConnectionEditModeChanged()
        {
            base.ConnectionEditModeChanged();

			foreach (var tabPage in _tabPages)
			{
				// Pages receive the mode after the base update, which keeps them in step with this
				// controller.
				tabPage.ViewController.ConnectionEditMode = ConnectionEditMode;
			}
        }

        #endregion


        private void ResizeWindowForSelectedPage()
        {
			var tabPage = _tabPages.Single(_ => _.Label == _tabView.Selected.Label);

			View.PreferredSize = new CGSize(tabPage.ViewController.View.PreferredSize.Width + 20, tabPage.ViewController.View.PreferredSize.Height + 46);
        }
    }
}
