/*
 * Builds, in code, the Application Close preferences page. It makes one grid box with three
 * checkbox rows, each bound through Cocoa bindings to a key path on this controller, then pins the
 * grid view to a new base view on all four edges. Toggling a checkbox writes straight to the bound
 * property, so the class needs no action handlers, and its Title and Icon identify the page.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class ApplicationCloseGeneralPreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Held as a field so the grid exists before LoadView, which adds the box and rows to it
		/// and then takes its view.
		/// </summary>
		UIGrid.UIGrid _grid = new UIGrid.UIGrid(UIResources.gridApplicationClose);

        [Export("initWithCoder:")]
        public ApplicationCloseGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

		public ApplicationCloseGeneralPreferencesViewController() : base("ApplicationCloseGeneralPreferencesView")
		{
		}

        public override AppKit.NSImage Icon
        {
            get
            {
				return AppKit.NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

		public override void LoadView()
		{
			//create settings
			var settings = this._grid.CreateBox(UIResources.gbApplicationClose);

			var row1 = settings.CreateRow();
			var row2 = settings.CreateRow();
			var row3 = settings.CreateRow();

			//////Settings
			var confirmOnExitCheckBox = new UICheckBoxCell(UIResources.lblConfirmExit);
			// The "value" binding ties the checkbox state to the ConfirmOnExit key path on this
			// controller, so that key must be key-value coding compliant; the next two rows follow
			// the same pattern.
			confirmOnExitCheckBox.NativeButton.Bind("value", this, "ConfirmOnExit");
			row1.AddCell(confirmOnExitCheckBox);

            var confirmOpenConnectionOnCloseCheckBox = new UICheckBoxCell(UIResources.lblCheckOpenedConnectionOnClose);
            confirmOpenConnectionOnCloseCheckBox.NativeButton.Bind("value", this, "ConfirmOpenConnectionOnClose");
            row2.AddCell(confirmOpenConnectionOnCloseCheckBox);

            var confirmCheckedInSessionCheckBox = new UICheckBoxCell(UIResources.lblVerifyCheckedOutSessionsOnClose);
            confirmCheckedInSessionCheckBox.NativeButton.Bind("value", this, "ConfirmCheckedInSessions");
            row3.AddCell(confirmCheckedInSessionCheckBox);

			// this.View
			this.View = new BaseView (new CoreGraphics.CGRect (0, 0, 410, 200));
			var gridView = this._grid.GetView();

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
			// Title is assigned before base.Initialize runs, so it is already set when the base
			// code executes.
			this.Title = UIResources.butApplicationClose;
			base.Initialize();
		}
	}
}
