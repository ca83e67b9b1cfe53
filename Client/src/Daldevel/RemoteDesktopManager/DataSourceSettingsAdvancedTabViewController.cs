/*
 * Builds the advanced settings tab, which shows the database ID in a read-only field. LoadView
 * creates a new BaseView and fills it with the grid that DBIDTableView returns. That getter builds
 * a new grid on every read, so LoadView reads it once into a local. The ID is assigned to the
 * field once when the grid is built, not bound, and nothing here updates it afterwards.
 */
using System;

using Foundation;
using Client;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsAdvancedTabViewController : BgalvoTecSourceSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public DataSourceSettingsAdvancedTabViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DataSourceSettingsAdvancedTabViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Passes a nib name and the main bundle to the base, but LoadView below does not call the
		/// base, so View is always built in code.
		/// </summary>
		public DataSourceSettingsAdvancedTabViewController() : base("DataSourceSettingsAdvancedTabViewController", NSBundle.MainBundle)
		{
			
		}
        #endregion



        public override void LoadView()
        {
            this.View = new BaseView();

            var dbidTable = this.DBIDTableView;

            // Each constraint has multiplier 1 and constant 0, which pins all four edges of the
            // grid to the root view so the grid fills the tab.
            this.View.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(dbidTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(dbidTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(dbidTable, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(dbidTable, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Trailing, 1, 0),
            });

            this.View.AddSubview(dbidTable);
        }

        private NSView DBIDTableView
        {
            get
            {
                UIGrid.UIGrid grid = new UIGrid.UIGrid("DataSourceSettingsTableViewController.cs");

                var box = grid.CreateBox();

                var topRow = box.CreateRow(32);

                var lblDBID = new UILabelCell(UIResources.lblDatabaseID, 200);
                topRow.AddCell(lblDBID);

                var dbidUI = new UITextFieldCell(400);
                // The string is copied into the field here; DBID is not bound, so later changes to
                // the model do not show.
                dbidUI.NativeTextField.StringValue = DataSourceSettingsModel.DataSourceSettings.DBID;
                // Turning Editable off means the ID cannot be changed from this tab.
                dbidUI.NativeTextField.Editable = false;                
                topRow.AddCell(dbidUI);
                
                return grid.GetView();
            }
        }
    }
}
