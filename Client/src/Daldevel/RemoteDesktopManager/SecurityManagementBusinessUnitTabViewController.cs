/*
 * Shows the data source's business units in a table and lets the user add, remove, edit and
 * refresh them from an action bar. AwakeFromNib sets up the bar's buttons and does the first load.
 * Each edit or delete goes through the data source's Security object and is followed by
 * RefreshBusinessUnit, which rebuilds the list through LoadBusinessUnitList. Rows are
 * BusinessUnitObject wrappers held in the acBusinessUnit array controller, and their exported keys
 * let bindings read the entity's fields.
 */
using System;
using System.Linq;
using CoreGraphics;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using ObjCRuntime;
using System.Windows.Forms;
using daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityManagementBusinessUnitTabViewController")]
	public partial class SecurityManagementBusinessUnitTabViewController : BaseSecurityManagementViewController
	{
		// Called when created from unmanaged code
		public SecurityManagementBusinessUnitTabViewController (NativeHandle handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SecurityManagementBusinessUnitTabViewController (NSCoder coder) : base (coder)
		{
		}
		// Call to load from the XIB/NIB file
		public SecurityManagementBusinessUnitTabViewController (Managers.ConnectionEngine engine, SecurityManagementViewController parent, Business.DataSources.BaseConnectionDataSource dataSource) : base (engine, "SecurityManagementBusinessUnitTabView", NSBundle.MainBundle, parent, dataSource)
		{
		}
		
		public new SecurityManagementBusinessUnitTabView View
		{
			get
			{
				return (SecurityManagementBusinessUnitTabView) base.View;
			}
		}

		protected override NSArrayController arrayList
		{
			get
			{
				return this.acBusinessUnit;
			}
		}

		protected override NSTableView tableViewList
		{
			get
			{
				// The table is found in the view by the tag of the action bar's own table view,
				// not held in an outlet.
				return (NSTableView)this.View.ViewWithTag(this.abBusinessUnit.tableView.Tag);
			}
		}

		[Outlet]
		private ActionBar abBusinessUnit { get; set; }

		[Outlet]
		private NSArrayController acBusinessUnit { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.abBusinessUnit.AddActionButton(AddBusinessUnit, NSImage.ImageNamed(NSImageName.AddTemplate), Properties.UIResources.lblAdd);
			// Remove and Edit take their enabled state from the array controller's
			// selectionIndexes through HasSelectionTransformer, so they follow the table
			// selection; Add and Refresh have no such binding.
			this.abBusinessUnit.AddActionButton(RemoveBusinessUnit, NSImage.ImageNamed(NSImageName.RemoveTemplate), Properties.UIResources.gbRemove).Bind("enabled", this.acBusinessUnit, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
			this.abBusinessUnit.AddActionButton(EditBusinessUnit, NSImage.ImageNamed(NSImageName.ActionTemplate), Properties.UIResources.lblEdit).Bind("enabled", this.acBusinessUnit, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
			this.abBusinessUnit.AddActionButton(RefreshBusinessUnit, NSImage.ImageNamed(NSImageName.RefreshTemplate), Properties.UIResources.lblRefresh);

			this.LoadBusinessUnitList();
		}
		
		/// <summary>
		/// Does nothing, so a base-class refresh request leaves the list as it is; this tab's list
		/// changes only through LoadBusinessUnitList.
		/// </summary>
		public override void RefreshDataList(bool forceRefresh)
		{
		}

		/// <summary>
		/// Edits the first selected unit in a modal sheet, then saves it and reloads the list; with
		/// nothing selected, or a selected object that is not a BusinessUnitObject, it returns
		/// without opening anything.
		/// </summary>
		private void EditBusinessUnit(object obj, EventArgs e)
		{
			if (this.acBusinessUnit.SelectedObjects.Length == 0)
				return;

			var bus = this.acBusinessUnit.SelectedObjects[0] as BusinessUnitObject;

			if (bus == null)
				return;

			var infoView = new BusinessUnitInfoViewController(Engine, bus.businessUnitEntity);

			try
			{
				DialogHelper.RunSheetForController(infoView, true);
			}
			finally
			{
				// Released in finally so the controller is freed even if running the sheet throws.
				infoView.Release();
			}

			// Save and reload run after the sheet closes, on the same entity object that was
			// passed to the sheet's controller.
			this.dataSource.Security.SaveBusinessUnit(this.Engine, bus.businessUnitEntity);
			this.RefreshBusinessUnit(obj, e);
		}

		private void LoadBusinessUnitList()
		{
			// Without business-unit support the method returns and leaves the array controller's
			// content unchanged.
			if (!this.dataSource.Security.IsBusinessUnitSupported)
				return;

			// Only the entity list is used; the second tuple element is discarded.
			var (entities, _) = this.dataSource.Security.GetBusinessUnits();

			var list = new NSMutableArray();

			foreach (var p in entities)
			{
				list.Add(new BusinessUnitObject(p));
			}

			this.acBusinessUnit.Content = list;
		}

		/// <summary>
		/// Keeps the selection by position, not by entity: if row 2 was selected and row 1 is
		/// deleted, index 2 then points at what used to be row 3.
		/// </summary>
		private void RefreshBusinessUnit(object obj, EventArgs e)
		{
			var idx = this.acBusinessUnit.SelectionIndex;

			this.LoadBusinessUnitList();

			this.acBusinessUnit.SelectionIndex = idx;
		}

		private void RemoveBusinessUnit(object obj, EventArgs e)
		{
			if (this.acBusinessUnit.SelectedObjects.Length == 0)
				return;

			var bus = this.acBusinessUnit.SelectedObjects[0] as BusinessUnitObject;

			if (bus == null)
				return;

			// Deletion needs an explicit Yes; any other answer cancels it.
			if (Managers.UIManager.ShowYesNoQuestionMessage(string.Format(Properties.MsgResources.DoYouReallyWantToDeleteTheBusinessUnitX, bus.Name)) != DialogResult.Yes)
				return;

			// The delete is logged only when the data source reports success, but the list is
			// reloaded either way.
			if (this.dataSource.Security.DeleteBusinessUnit(bus.businessUnitEntity.ID))
				Managers.LogManager.LogBusinessUnitDeleted(this.Engine, bus.businessUnitEntity);

			this.RefreshBusinessUnit(obj, e);
		}

		[Action("businessUnitDoubleClick:")]
		private void businessUnitDoubleClick(NSObject sender)
		{
			// Double-click follows the same path as the Edit button; the null arguments pass on to
			// RefreshBusinessUnit, which does not read them.
			this.EditBusinessUnit(null, null);
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.abBusinessUnit != null)
			{
				this.abBusinessUnit.Dispose();
				this.abBusinessUnit = null;
			}

			if (this.acBusinessUnit != null)
			{
				this.acBusinessUnit.Dispose();
				this.acBusinessUnit = null;
			}
		}

		/// <summary>
		/// Wraps a business unit entity as an NSObject so bindings can read name, type and
		/// buDescription by key; each getter reads the entity on every call, so it reflects later
		/// changes to it.
		/// </summary>
		public class BusinessUnitObject : NSObject
		{
			public BusinessUnitObject(Business.Entities.BusinessUnitEntity entity)
			{
				this.businessUnitEntity = entity;
			}

			[Export("buDescription")]
			public string BuDescription
			{
				get
				{
					return this.businessUnitEntity.Description;
				}
			}
			
			public Business.Entities.BusinessUnitEntity businessUnitEntity { get; set; }

			[Export("name")]
			public string Name
			{
				get
				{
					return this.businessUnitEntity.Name;
				}
			}

			[Export("type")]
			public string Type
			{
				get
				{
					return this.businessUnitEntity.Type.ToString();
				}
			}
		}
	}
}
