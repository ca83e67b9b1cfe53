/*
 * Edits a data entry's IP list on macOS. ipListDataList holds the working DataEntryIPListItem
 * objects, and RefreshIPList rebuilds the acIPList array controller from those that match the
 * current filter, wrapping each in an IPListData object that table bindings read through key-value
 * coding. The add, edit, delete, import and view actions are wired to action bar buttons in
 * AwakeFromNib; each changes ipListDataList and then calls RefreshIPList. Typing in the filter
 * restarts a 250 ms timer whose handler refreshes on the UI thread. OnBeforeOKClick writes the
 * list back to the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataEntryIPListConnectionTypeDescriptor))]
	[Register("IPListDataEntryViewController")]
	public class IPListDataEntryViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Search text bound through the exported "filter" key; a null or empty value shows every
		/// item.
		/// </summary>
		private string filter;
		private bool isSimpleDisplay;
		/// <summary>
		/// Debounce timer: each Filter change restarts it, so the list is refreshed only once
		/// typing pauses for 250 ms.
		/// </summary>
		private readonly System.Timers.Timer filterTimer = new System.Timers.Timer(250);

		/// <summary>
		/// Working copy of the items; RefreshIPList and OnBeforeOKClick read it, and acIPList only
		/// ever shows wrappers of its members.
		/// </summary>
		private readonly List<DataEntryIPListItem> ipListDataList = new List<DataEntryIPListItem>();
		private NSSortDescriptor[] sortDescriptors = new NSSortDescriptor[0];
		
		[Export("filter")]
		private string Filter
		{
			get { return this.filter; }
			set
			{
				this.WillChangeValue("filter");
				this.filter = value;

				// Stopping before starting resets the countdown, so keystrokes 100 ms apart keep
				// postponing the refresh until 250 ms after the last one.
				this.filterTimer.Stop();
				this.filterTimer.Start();

				this.DidChangeValue("filter");
			}
		}

		/// <summary>
		/// Set by SetControlState when the entry's display mode is Simple, and exposed as
		/// "isSimpleDisplay" for view bindings.
		/// </summary>
		[Export("isSimpleDisplay")]
		private bool IsSimpleDisplay
		{
			get { return this.isSimpleDisplay; }
			set 
			{
				this.WillChangeValue("isSimpleDisplay");
				this.isSimpleDisplay = value;
				this.DidChangeValue("isSimpleDisplay");
			}
		}

		/// <summary>
		/// Exported so the table can bind its sort order; OnBeforeOKClick saves items in the order
		/// acIPList arranges them.
		/// </summary>
		[Export("sortDescriptors")]
		private NSSortDescriptor[] SortDescriptors
		{
			get { return this.sortDescriptors; }
			set 
			{
				this.WillChangeValue("sortDescriptors");
				this.sortDescriptors = value;
				this.DidChangeValue("sortDescriptors");
			}
		}
		
		/// <summary>
		/// Used by the Objective-C runtime to wrap an existing native instance.
		/// </summary>
		public IPListDataEntryViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public IPListDataEntryViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the "IPListDataEntryView" nib from the main bundle; Cocoa connects the acIPList
		/// and actionBar outlets from it before AwakeFromNib runs.
		/// </summary>
		public IPListDataEntryViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : 
			base(engine, descriptor, "IPListDataEntryView", NSBundle.MainBundle)
		{
			
		}

		public new IPListDataEntryView View
		{
			get { return (IPListDataEntryView) base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Cocoa ANDs the "enabled" and "enabled2" bindings, so Delete and Edit need both a
			// fitting selection and isEditable, while Add depends only on isEditable and View only
			// on a selection.
			var addBtn = this.actionBar.AddActionButton(AddIP, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
			addBtn.Bind("enabled", this, "isEditable", null);
			
			NSButton deleteBtn = this.actionBar.AddActionButton(DeleteIP, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
			deleteBtn.Bind("enabled", this.acIPList, "selectionIndexes", new BindingOptions() {ValueTransformer = new HasSelectionTransformer()});
			deleteBtn.Bind("enabled2", this, "isEditable", null);
			
			NSButton edtBtn = this.actionBar.AddActionButton(EditIP, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
			edtBtn.Bind("enabled", this.acIPList, "selectionIndexes", new BindingOptions() {ValueTransformer = new HasSingleSelectionTransformer()});
			edtBtn.Bind("enabled2", this, "isEditable", null);
			
			NSButton viewBtn = this.actionBar.AddActionButton(ViewIP, NSImage.ImageNamed(NSImageName.QuickLookTemplate), UIResources.lblView);
			viewBtn.Bind("enabled", this.acIPList, "selectionIndexes", new BindingOptions() {ValueTransformer = new HasSelectionTransformer()});
			// Import gets no enabled binding and stays available at all times.
			this.actionBar.AddActionButton(ImportIP, Resources.ImportTemplate, UIResources.lblImport);

			// Loads the stored items once; later changes stay in ipListDataList until
			// OnBeforeOKClick writes them back.
			this.ipListDataList.AddRange(this.ConnectionModel.DataEntry.DataEntryConnection.GetDataEntryIPItemValues());

			this.RefreshIPList();

			// The timer raises Elapsed on a thread-pool thread and would fire again, so the
			// handler stops it and hands RefreshIPList to Kernel.UIService.Invoke so the array
			// controller is touched on the UI thread.
			this.filterTimer.Elapsed += (sender, e) =>
			{
				this.filterTimer.Stop();
				Kernel.UIService.Invoke(() => this.RefreshIPList());
            };
			
			// The Initial option calls SetControlState right away, so IsSimpleDisplay is set
			// before the first display and again on each display mode change.
			this.ObservingHandler.StartObserving(this, "self.connectionModel.dataEntry.selectedIPListDisplayMode", NSKeyValueObservingOptions.Initial, this.SetControlState);
		}
		
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;
			
			// Saves what the array controller arranges first, so the saved order follows the current
			// sort, then appends the items hidden by an active filter from ipListDataList.
			var arrangedObjects = this.acIPList.ArrangedObjects();
			var ipList = new List<DataEntryIPListItem>();

			foreach (var arrangedObject in arrangedObjects)
			{
				var wrapper = arrangedObject as IPListData;
				if (wrapper != null)
                    ipList.Add(wrapper.Item);
			}

			// Items are matched by reference because each IPListData keeps the same
			// DataEntryIPListItem instance; e.g. with items A, B, C and a filter showing C then A,
			// the saved list is C, A, B.
			ipList.AddRange(this.ipListDataList.Where(x => !ipList.Any(y => ReferenceEquals(x, y))).ToArray());

			this.ConnectionModel.DataEntry.DataEntryConnection.IPList = ipList.ToArray();
			return true;
		}
		
		public void RefreshIPList()
		{
			if (this.ipListDataList != null)
			{
				// An item passes if any of its eleven text fields contains the filter, with both
				// sides lowered by ToLower, so the filter "ABC" matches "xabcx".
				var arr = this.ipListDataList.Where(x => string.IsNullOrEmpty(filter) 
				                                         || x.Name.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.Host.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.IP.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.Description.ToLower().Contains(this.filter.ToLower())
				                                         || x.VlanID.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.IPRange.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.Subnet.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.Gateway.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.FirewallZone.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.DHCPRange.ToLower().Contains(this.filter.ToLower()) 
				                                         || x.DHCPServer.ToLower().Contains(this.filter.ToLower())).ToArray();
				
				// Clearing and assigning new Content drops the previous wrappers along with their
				// selection; the new wrappers copy the item values as they are at this moment.
				this.acIPList.Clear();
				NSMutableArray ipArray = new NSMutableArray();
				
				foreach (DataEntryIPListItem item in arr)
                    ipArray.Add(new IPListData(item));

				this.acIPList.Content = ipArray;
			}
		}

		private void AddIP(object sender, EventArgs args)
		{
			// The dialog gets a blank item, and on OK a new item is built from the controller's
			// properties; Cancel leaves the list unchanged.
			var controller = new EditDataEntryIPListValueController(this.Engine, new DataEntryIPListItem(), true);
			
			try
			{
			if (DialogHelper.RunSheetForController(controller, true) == DialogResult.OK)
			{
				var testValue = new DataEntryIPListItem()
				{
					Name = controller.IPName,
					Host = controller.Host,
					IP = controller.IP,
					Description = controller.IPDescription,
					IPRange = controller.IPRange,
					Subnet = controller.Subnet,
					VlanID = controller.VlanID,
					Gateway = controller.Gateway,
					FirewallZone = controller.Firewall,
					DHCPServer = controller.DHCPServer,
					DHCPRange = controller.DHCPRange,
				};
				
				// Appended at the end; if the current filter does not match it, the item is hidden
				// from the table but is still saved.
				this.ipListDataList.Add(testValue);
				
				this.RefreshIPList();
			}
			}
			finally
			{
				// Release runs on every path, including when the sheet throws.
				controller.Release();
			}
		}

		private void DeleteIP(object sender, EventArgs args)
		{
			var result = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem);

			if (result == DialogResult.Yes)
			{
				// Only the first selected object is removed, even when several rows are selected.
				var selectedValue = this.acIPList.SelectedObjects[0] as IPListData;

				if (selectedValue == null)
					return;

				this.ipListDataList.Remove(selectedValue.Item);
				this.RefreshIPList();
			}
		}
		
		private void EditIP(object sender, EventArgs args)
		{
			var ip = this.acIPList.SelectedObjects[0] as IPListData;
			var item = ip.Item;
			// The dialog is given the existing item, and on OK its fields are written back into
			// that same instance, so its list position does not change.
			var controller = new EditDataEntryIPListValueController(this.Engine, item, true);
			
			try
			{
			if (DialogHelper.RunSheetForController(controller, true) == DialogResult.OK)
			{
				item.Name = controller.IPName;
				item.Host = controller.Host;
				item.IP = controller.IP;
				item.Description = controller.IPDescription;
				item.IPRange = controller.IPRange;
				item.Subnet = controller.Subnet;
				item.VlanID = controller.VlanID;
				item.Gateway = controller.Gateway;
				item.FirewallZone = controller.Firewall;
				item.DHCPServer = controller.DHCPServer;
				item.DHCPRange = controller.DHCPRange;
			}
			}
			finally
			{
				controller.Release();
			}
			
			// Needed even though ipListDataList holds the same instance, because the IPListData
			// wrappers copied the old field values when they were built; this also runs after
			// Cancel.
			this.RefreshIPList();
		}

		private void SetControlState()
		{
			// update the simple display settings
			this.IsSimpleDisplay = this.ConnectionModel.DataEntry.DataEntryConnection.IPListDisplayMode == DataEntryIPListDisplayMode.Simple;
		}

		private void ImportIP(object sender, EventArgs args)
		{
			var controller = new PopulateFromCurrentVaultViewController(this.Engine);
			// Passes a new array of the current items to the import dialog.
			controller.CurrentIPListItems = this.ipListDataList.ToArray();

			try
			{
				if (DialogHelper.RunSheetForController(controller, true) != DialogResult.OK)
					return;

				if (controller.ResultSelectedIPListItems == null)
					return;

				// clear the list of current item if needed
				if (controller.ClearExistingList)
					this.ipListDataList.Clear();

				// Delete current IPListItem if the host is not in the default list
				if (controller.DeleteItemIfHostNotFound)
				{
					// List of the item to delete
					var toDelete =
						this.ipListDataList.Where(ipItem =>
							controller.ResultSelectedIPListItems.All(current => current.Host != ipItem.Host)).ToArray();

					// Items are removed after toDelete is materialized, so the list is not changed
					// while the Where query is enumerating it; hosts are compared with !=, which
					// is ordinal and case-sensitive.
					foreach (var ipItem in toDelete)
						this.ipListDataList.Remove(ipItem);
				}
				
				// populate the list
				if (controller.PopulateFrom == PopulateFromCurrentVaultMode.ListOfIpDefault)
				{
					// In this mode the selected items are appended as they are, so a host already
					// in the list appears twice.
					foreach (var ipItem in controller.ResultSelectedIPListItems)
						this.ipListDataList.Add(ipItem);
				}
				else // update all fields with Host were found (complete update)
				{
					// Keyed by Host with the default case-sensitive comparer, and ToDictionary
					// throws if two selected items share a host. Example: list hosts a, b and
					// selected b', c give a, b' after the loop, and then c is appended.
					var resultSelectedIpListItems = controller.ResultSelectedIPListItems.ToDictionary(item => item.Host);

					for (int i = 0; i < this.ipListDataList.Count; i++)
					{
						DataEntryIPListItem result;
						if (resultSelectedIpListItems.TryGetValue(this.ipListDataList[i].Host, out result))
						{
							this.ipListDataList[i] = result;
							// Removing the matched key stops it from being appended again below
							// and from replacing a later list item that has the same host.
							resultSelectedIpListItems.Remove(this.ipListDataList[i].Host);
						}
					}

					// put the remaining in the list
					foreach (var ipItem in resultSelectedIpListItems.Values)
						this.ipListDataList.Add(ipItem);
				}

				this.RefreshIPList();
			}
			finally
			{
				controller.Release();
			}
		}

		private void ViewIP(object sender, EventArgs args)
		{
			var ip = this.acIPList.SelectedObjects[0] as IPListData;
			var item = ip?.Item;
			
			if (item == null)
				return;
			
			// Unlike EditIP, passes false and ignores the dialog result, writing nothing back to
			// the item.
			var controller = new EditDataEntryIPListValueController(this.Engine, item, false);
			try
			{
				DialogHelper.RunSheetForController(controller, true);
			}
			finally
			{
				controller.Release();
			}
			
		}

		[Outlet]
		private NSArrayController acIPList { get; set; }

		[Outlet]
		private ActionBar actionBar { get; set; }

		/// <summary>
		/// A double-click opens the editor only when the view is editable and a row is selected, so
		/// EditIP is never reached with an empty selection.
		/// </summary>
		[Action("tvDoubleClick:")]
		private void tvDoubleClick(NSObject sender)
		{
			if (!this.IsEditable)
				return;
			
			if (this.acIPList.SelectedObjects.Length == 0)
				return;
			
			this.EditIP(null, null);
		}

		/// <summary>
		/// Disposes the nib outlets and sets them to null, so the null checks skip them on a later
		/// call.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acIPList != null)
			{
				this.acIPList.Dispose();
				this.acIPList = null;
			}

			if (this.actionBar != null)
			{
				this.actionBar.Dispose();
				this.actionBar = null;
			}
		}

		/// <summary>
		/// Key-value-coding snapshot of one DataEntryIPListItem for table bindings; its fields are
		/// copied once in the constructor, and Item keeps the source instance so editing and saving
		/// can find it.
		/// </summary>
		class IPListData : NSObject
		{
			public IPListData(DataEntryIPListItem dataEntry)
			{
				name = dataEntry.Name;
				host = dataEntry.Host;
				iP = dataEntry.IP;
				ipDescription = dataEntry.Description;
				this.Item = dataEntry;
				// HostItem wraps the host in an IPHost, so a sort descriptor on "hostItem" can
				// order rows with ipCompare: instead of plain string order.
				this.HostItem = new IPHost(dataEntry.Host);

				// populate custom IP properties
				IPRange = dataEntry.IPRange;
				VlanID = dataEntry.VlanID;
				Subnet = dataEntry.Subnet;
				Gateway = dataEntry.Gateway;
				Firewall = dataEntry.FirewallZone;
				DHCPServer = dataEntry.DHCPServer;
				DHCPRange = dataEntry.DHCPRange;
			}

			public DataEntryIPListItem Item { get; set; }

			private string name;

			[Export("name")]
			public string Name
			{
				get { return this.name; }
				set
				{
					this.WillChangeValue("name");
					this.name = value;
					this.DidChangeValue("name");
				}
			}

			private string host;

			[Export("host")]
			public string Host
			{
				get { return this.host; }
				set
				{
					this.WillChangeValue("host");
					this.host = value;
					this.DidChangeValue("host");
				}
			}

			private IPHost ipHost;

			[Export("hostItem")]
			public IPHost HostItem
			{
				get { return this.ipHost; }
				set
				{
					this.WillChangeValue("host");
					this.ipHost = value;
					this.DidChangeValue("host");
				}
			}

			private string iP;

			[Export("iP")]
			public string IP
			{
				get { return this.iP; }
				set
				{
					this.WillChangeValue("iP");
					this.iP = value;
					this.DidChangeValue("iP");
				}
			}

			private string ipDescription;

			[Export("ipDescription")]
			public string IPDescripton
			{
				get { return this.ipDescription; }
				set
				{
					this.WillChangeValue("ipDescription");
					this.ipDescription = value;
					this.DidChangeValue("ipDescription");
				}
			}

			private string iPRange;
			[Export("iPRange")]
			public string IPRange
			{
				get { return this.iPRange; }
				set
				{
					this.WillChangeValue("iPRange");
					this.iPRange = value;
					this.DidChangeValue("iPRange");
				}
			}

			private string vlanID;
			[Export("vlanID")]
			public string VlanID
			{
				get { return this.vlanID; }
				set
				{
					this.WillChangeValue("vlanID");
					this.vlanID = value;
					this.DidChangeValue("vlanID");
				}
			}

			private string subnet;
			[Export("subnet")]
			public string Subnet
			{
				get { return this.subnet; }
				set
				{
					this.WillChangeValue("subnet");
					this.subnet = value;
					this.DidChangeValue("subnet");
				}
			}

			private string gateway;
			[Export("gateway")]
			public string Gateway
			{
				get { return this.gateway; }
				set
				{
					this.WillChangeValue("gateway");
					this.gateway = value;
					this.DidChangeValue("gateway");
				}
			}

			private string firewall;
			[Export("firewall")]
			public string Firewall
			{
				get { return this.firewall; }
				set
				{
					this.WillChangeValue("firewall");
					this.firewall = value;
					this.DidChangeValue("firewall");
				}
			}

			private string dHCPServer;
			[Export("dHCPServer")]
			public string DHCPServer
			{
				get { return this.dHCPServer; }
				set
				{
					this.WillChangeValue("dHCPServer");
					this.dHCPServer = value;
					this.DidChangeValue("dHCPServer");
				}
			}

			private string dHCPRange;
			[Export("dHCPRange")]
			public string DHCPRange
			{
				get { return this.dHCPRange; }
				set
				{
					this.WillChangeValue("dHCPRange");
					this.dHCPRange = value;
					this.DidChangeValue("dHCPRange");
				}
			}

			/// <summary>
			/// NSString subclass that carries the host text in a managed field and exposes
			/// ipCompare: by selector for sorting.
			/// </summary>
			public class IPHost : NSString
			{
				public IPHost(string ipHost)
				{
					this.host = ipHost;
				}

				[Export("ipCompare:")]
				public NSComparisonResult IPCompare(IPHost aString)
				{
					// Only the sign of IPManager.Compare matters: negative maps to Ascending,
					// positive to Descending, and zero to Same.
					var result = IPManager.Compare(this.host, aString.host);
					if (result < 0)
						return NSComparisonResult.Ascending;
					if (result > 0)
						return NSComparisonResult.Descending;
					return NSComparisonResult.Same;
				}

				private readonly string host;
			}
		}
	}
}
