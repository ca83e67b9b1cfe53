/*
 * Builds the Dashboard preferences page in code. A single General box holds two checkbox rows,
 * each bound to a key path on this controller, and the grid's view is then pinned edge to edge
 * inside a new base view. Title and Icon identify the page.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class DashboardUserInterfacePreferencesViewController : BasePreferencesViewController
    {
		UIGrid.UIGrid _grid = new UIGrid.UIGrid(UIResources.gridDashboard);

        [Export("initWithCoder:")]
        public DashboardUserInterfacePreferencesViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Unlike the Application Close page, this passes no view name to the base constructor.
        /// </summary>
        public DashboardUserInterfacePreferencesViewController()
        {
        }

        public override AppKit.NSImage Icon
        {
            get
            {
				return AppKit.NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
            }
        }

        public override void LoadView()
        {
            // create this.UI
            var box = this._grid.CreateBox(UIResources.gbGeneral);
            // Both rows are created up front, in display order, before any cell is added;
            // CreateCheckboxRow is used here where the Application Close page uses CreateRow.
            var row1 = box.CreateCheckboxRow();
            var row2 = box.CreateCheckboxRow();

            UICheckBoxCell cb1 = new UICheckBoxCell(UIResources.lblAutoFocusDashboard);
            // Binds the checkbox state to the AutoFocusDashboard key path, so toggling it writes
            // the preference with no action handler.
            cb1.NativeButton.Bind("value", this, "AutoFocusDashboard");
            row1.AddCell(cb1);

            UICheckBoxCell cb2 = new UICheckBoxCell(UIResources.lblAllowSpecialOpenInDashboard);
            cb2.NativeButton.Bind("value", this, "AllowSpecialOpenInDashboard");
          row2.AddCell(cb2);

            //all done
            // this.View
            this.View = new BaseView(new CoreGraphics.CGRect(0, 0, 410, 200));
            var gridView = this._grid.GetView();

			// Multiplier 1 and constant 0 on all four edges make the grid view cover the 410 by
			// 200 starting frame and follow it if it is resized.
			this.View.AddConstraints(
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0)
            );
            this.View.AddSubview(gridView);
        }

        protected override void Initialize()
        {
            this.Title = UIResources.butDashboard;
            base.Initialize();
        }
    }
}
