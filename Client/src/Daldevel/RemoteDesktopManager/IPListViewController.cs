/*
 * Shows the IP list entries of one connection in an NSArrayController that feeds a simple and an
 * advanced table view, with a text filter that refreshes the list after a pause in typing.
 * LoadConnectionInControls must run first: it stores the connection model, reads its display mode,
 * starts observing that mode and calls RefreshIPList, which wraps matching items in IPListData and
 * keeps the non-matching ones in hiddenIPItems. Add, delete and edit change the array controller,
 * then SaveIPList writes the arranged rows and the hidden items back to the connection and saves
 * it. A nested table delegate sets up the template, copy-name and copy-host buttons of each row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit.Extensions;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Cloud.ApiWrapper.TeamPassGroupService;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Controller for the IP list tab; its KVO-exported properties are the binding targets for the
	/// nib's controls.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "If we are using a literal here, it's to put directly into code, not for displaying to the user.")]
	[Register("IPListViewController")]
	public class IPListViewController : BaseViewController
	{
		/// <summary>
		/// Cached enum values for the display-mode picker, built on the first read of
		/// AvailableIPListDiplayModes and reused after that.
		/// </summary>
		private NSArray? availableIPListDiplayModes;
		private ConnectionModel? connectionModel = null;
		private string? filter;
		/// <summary>
		/// Current display mode; SetControlState treats the value 0 as the simple layout.
		/// </summary>
		private DataEntryIPListDisplayMode ipListDisplayMode;
		private bool isSimpleDisplay;

		/// <summary>
		/// Debounce timer for the filter: each Filter set restarts it, so RefreshIPList runs only
		/// once typing pauses for InputTimeoutInterval.
		/// </summary>
		private readonly System.Timers.Timer filterTimer = new System.Timers.Timer(InputTimeoutInterval);
		/// <summary>
		/// Interval in milliseconds; keystrokes arriving less than 250 ms apart keep restarting the
		/// timer and lead to a single refresh.
		/// </summary>
		private const int InputTimeoutInterval = 250;

		private NSSortDescriptor[] sortDescriptors = Array.Empty<NSSortDescriptor>();

		/// <summary>
		/// Items that the filter excluded at the last RefreshIPList; SaveIPList appends them so
		/// that saving while filtered does not drop them.
		/// </summary>
		private DataEntryIPListItem[] hiddenIPItems = Array.Empty<DataEntryIPListItem>();

		public IPListViewController(NativeHandle handle) : base(handle)
		{
		}


		[Export("initWithCoder:")]
		public IPListViewController(NSCoder coder) : base(coder)
		{
		}


		public IPListViewController(ConnectionEngine engine) : base(engine, "IPListView", NSBundle.MainBundle)
		{
		}

		[Export("availableIPListDiplayModes")]
		public NSArray AvailableIPListDiplayModes
		{
			get
			{
				if (availableIPListDiplayModes == null) availableIPListDiplayModes = UIHelper.GetEnumValues<DataEntryIPListDisplayMode>(null);
				return availableIPListDiplayModes;
			}
		}


		public new IPListView View => (IPListView)base.View;

		[Outlet]
		private NSArrayController acIPList { get; set; }

		[Outlet]
		private ActionBar actionBar { get; set; }

		[Outlet]
		private NSTableView tvIPList { get; set; }

		[Outlet]
		private NSTableView tvIPListAdvanced { get; set; }

		[Export("filter")]
		private string? Filter
		{
			get
			{
				return filter;
			}

			set
			{
				WillChangeValue("filter");
				filter = value;
				filterTimer.Stop();
				filterTimer.Start();
				DidChangeValue("filter");
			}
		}


		[Export("isSimpleDisplay")]
		private bool IsSimpleDisplay
		{
			get
			{
				return isSimpleDisplay;
			}

			set
			{
				WillChangeValue("isSimpleDisplay");
				isSimpleDisplay = value;
				DidChangeValue("isSimpleDisplay");
			}
		}


		[Export("selectedIPListDisplayMode")]
		private EnumValueModel? SelectedIPListDisplayMode
		{
			// Write-only binding target; a null or undefined enum value falls back to mode 0, the
			// simple display.
			set
			{
				WillChangeValue("selectedIPListDisplayMode");

				// if value is empty or not defined
				if (value == null || !Enum.IsDefined(typeof(DataEntryIPListDisplayMode), value.Value))
				{
					ipListDisplayMode = 0;
				}
				else
				{
					ipListDisplayMode = (DataEntryIPListDisplayMode) value.Value;
				}

				DidChangeValue("selectedIPListDisplayMode");
			}
		}


		[Export("sortDescriptors")]
		private NSSortDescriptor[] SortDescriptors
		{
			get
			{
				return sortDescriptors;
			}

			set
			{
				WillChangeValue("sortDescriptors");
				sortDescriptors = value;
				DidChangeValue("sortDescriptors");
			}
		}


		/// <summary>
		/// Delete is enabled for any selection, while Edit is enabled only for exactly one selected
		/// row, which EditIP relies on when it reads index 0.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			actionBar.TranslatesAutoresizingMaskIntoConstraints = false;

			actionBar.AddActionButton(AddIP, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
			NSButton butDelete = actionBar.AddActionButton(DeleteIP, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
			butDelete.Bind("enabled", acIPList, "selectionIndexes", new BindingOptions {ValueTransformer = new HasSelectionTransformer()});
			NSButton butEdit = actionBar.AddActionButton(EditIP, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
			butEdit.Bind("enabled", acIPList, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });

			// Each table view gets its own delegate instance so that row buttons in both layouts
			// are wired.
			tvIPList.Delegate = new TableViewDelegate(Engine, this);
			tvIPListAdvanced.Delegate = new TableViewDelegate(Engine, this);

			// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default,
			// so the handler stops the timer and marshals the refresh to the UI thread before it
			// touches the array controller.
			filterTimer.Elapsed +=(sender, e) =>
			{
				filterTimer.Stop();
				Kernel.UIService.Invoke(() => RefreshIPList());
			};
		}

		/// <summary>
		/// A null model is ignored, and passing the same instance again does nothing, so the
		/// observer is not registered twice and the list is not reloaded.
		/// </summary>
		public void LoadConnectionInControls(ConnectionModel connectionModel)
		{
			if (connectionModel == null)
			{
				return;
			}

			if (this.connectionModel != connectionModel)
			{
				this.connectionModel = connectionModel;

				// The mode is copied straight into the field with manual KVO notifications, which
				// skips the fallback check in the SelectedIPListDisplayMode setter.
				WillChangeValue("selectedIPListDisplayMode");
				ipListDisplayMode = this.connectionModel.DataEntry.DataEntryConnection.IPListDisplayMode;
				DidChangeValue("selectedIPListDisplayMode");

				// The Initial option runs SetControlState at once, so IsSimpleDisplay matches the
				// loaded mode before any later change.
				ObservingHandler.StartObserving(this, "self.selectedIPListDisplayMode", NSKeyValueObservingOptions.Initial, SetControlState);

				RefreshIPList();
			}
		}

		public void RefreshIPList()
		{
			var all = connectionModel.DataEntry.DataEntryConnection.GetDataEntryIPItemValues().ToArray();
			var list = all
					.Where(x =>
							string.IsNullOrEmpty(filter) ||
							x.Name.ToLower().Contains(filter.ToLower()) ||
							x.Host.ToLower().Contains(filter.ToLower()) ||
							x.IP.ToLower().Contains(filter.ToLower()) ||
							x.Description.ToLower().Contains(filter.ToLower()) ||
							x.VlanID.ToLower().Contains(filter.ToLower()) ||
							x.IPRange.ToLower().Contains(filter.ToLower()) ||
							x.Subnet.ToLower().Contains(filter.ToLower()) ||
							x.Gateway.ToLower().Contains(filter.ToLower()) ||
							x.FirewallZone.ToLower().Contains(filter.ToLower()) ||
							x.DHCPRange.ToLower().Contains(filter.ToLower()) ||
							x.DHCPServer.ToLower().Contains(filter.ToLower()))
					.ToArray();
			// The split is by reference identity, so two items with equal values are still placed
			// independently into the visible or hidden set.
			hiddenIPItems = all.Where(x => !list.Any(y => ReferenceEquals(x, y))).ToArray();

			acIPList.Content = new NSMutableArray();
			NSMutableArray newlist = new NSMutableArray();

			foreach (var item in list)
			{
				newlist.Add(new IPListData(item));
			}

			acIPList.Content = newlist;
		}
		/// <summary>
		/// The sheet edits a blank item; on OK a new record is built from the dialog's fields and
		/// appended as a wrapper, and its saved position follows the controller's arranged order.
		/// </summary>
		private void AddIP(object sender, EventArgs args)
		{
			DataEntryIPListItem item = new DataEntryIPListItem();

			EditDataEntryIPListValueController viewController = new EditDataEntryIPListValueController(Engine, item, true);
			if (DialogHelper.RunSheetForController(viewController) == System.Windows.Forms.DialogResult.OK)
			{
				IPListData data = new IPListData(new DataEntryIPListItem {
					Name = viewController.IPName,
					Host = viewController.Host,
					IP = viewController.IP,
					Description = viewController.IPDescription,
					IPRange = viewController.IPRange,
					Subnet = viewController.Subnet,
					VlanID = viewController.VlanID,
					Gateway = viewController.Gateway,
					FirewallZone = viewController.Firewall,
					DHCPServer = viewController.DHCPServer,
					DHCPRange = viewController.DHCPRange });

				acIPList.AddObject(data);

				SaveIPList();
			}
		}

		/// <summary>
		/// After a Yes answer the whole selection is removed and the remaining rows plus the hidden
		/// items are saved.
		/// </summary>
		private void DeleteIP(object sender, EventArgs args)
		{
			if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem) == System.Windows.Forms.DialogResult.Yes)
			{
				// Every selected object is removed.
				acIPList.Remove(acIPList.SelectedObjects);

				SaveIPList();
			}
		}

		/// <summary>
		/// Uses the first selected row; the toolbar button needs a single selection and the
		/// double-click path needs a non-empty one. On OK only the wrapper's properties change,
		/// which is enough because SaveIPList rebuilds each record from those properties and not
		/// from Item.
		/// </summary>
		private void EditIP(object sender, EventArgs args)
		{
			IPListData? ipListData = acIPList.SelectedObjects[0] as IPListData;
			DataEntryIPListItem? item = ipListData?.Item;
			EditDataEntryIPListValueController viewController = new EditDataEntryIPListValueController(Engine, item, true);
			if (DialogHelper.RunSheetForController(viewController) == System.Windows.Forms.DialogResult.OK)
			{
				ipListData.Name = viewController.IPName;
				ipListData.Host = viewController.Host;
				// HostItem is rebuilt so that sorting on the host column uses the edited host.
				ipListData.HostItem = new IPListData.IPHost(viewController.Host);
				ipListData.IP = viewController.IP;
				ipListData.IPDescripton = viewController.IPDescription;
				ipListData.IPRange = viewController.IPRange;
				ipListData.Subnet = viewController.Subnet;
				ipListData.VlanID = viewController.VlanID;
				ipListData.Gateway = viewController.Gateway;
				ipListData.Firewall = viewController.Firewall;
				ipListData.DHCPServer = viewController.DHCPServer;
				ipListData.DHCPRange = viewController.DHCPRange;

				SaveIPList();
			}
		}
		/// <summary>
		/// The stored list is rebuilt from ArrangedObjects, which reflects the current filter and
		/// sort. Records hidden by the filter are kept and written back after the visible ones.
		/// </summary>
		private void SaveIPList()
		{
			SortableBindingList<DataEntryIPListItem> newIpList = new SortableBindingList<DataEntryIPListItem>();

			// Example: with three visible rows sorted by name and two hidden items, the stored
			// list holds the three in sorted order followed by the two hidden ones.
			foreach (var data in acIPList.ArrangedObjects())
			{
				IPListData? item = data as IPListData;

				DataEntryIPListItem i = new DataEntryIPListItem {
					Name = item.Name,
					Host = item.Host,
					IP = item.IP,
					Description = item.IPDescripton,
					IPRange = item.IPRange,
					Subnet = item.Subnet,
					VlanID = item.VlanID,
					Gateway = item.Gateway,
					FirewallZone = item.Firewall,
					DHCPServer = item.DHCPServer,
					DHCPRange = item.DHCPRange
				};

				newIpList.Add(i);
			}

			foreach (var hidden in hiddenIPItems)
			{
				newIpList.Add(hidden);
			}

			// The new array replaces the connection's list before the connection is saved to the
			// current data source and the connection list is refreshed.
			connectionModel.DataEntry.DataEntryConnection.IPList = newIpList.ToArray();

			ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connectionModel.Connection);
			ConnectionManager.RefreshConnections(Engine);
		}

		/// <summary>
		/// Mode 0 selects the simple table; any other mode selects the advanced one through the
		/// IsSimpleDisplay binding.
		/// </summary>
		private void SetControlState()
		{
			IsSimpleDisplay = ipListDisplayMode == 0;
		}

		/// <summary>
		/// Double-click opens the editor only when a row is selected.
		/// </summary>
		[Action("tvDoubleCLick:")]
		private void tvDoubleCLick(NSObject sender)
		{
			if (acIPList.SelectedObjects.Length != 0)
			{
				EditIP(null, null);
			}
		}

		/// <summary>
		/// Disposes each outlet that is still set and clears its reference.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (acIPList != null)
			{
				acIPList.Dispose();
				acIPList = null;
			}

			if (actionBar != null)
			{
				actionBar.Dispose();
				actionBar = null;
			}

			if (tvIPList != null)
			{
				tvIPList.Dispose();
				tvIPList = null;
			}

			if (tvIPListAdvanced != null)
			{
				tvIPListAdvanced.Dispose();
				tvIPListAdvanced = null;
			}
		}

		/// <summary>
		/// Table delegate that sets up the buttons in each new row view and handles their clicks
		/// for the owning controller.
		/// </summary>
		private class TableViewDelegate : NSTableViewDelegate
		{
			private readonly IPListViewController host;
			private readonly ConnectionEngine engine;

			public TableViewDelegate(ConnectionEngine engine, IPListViewController host)
			{
				this.engine = engine;
				this.host = host;
			}


			/// <summary>
			/// Walks from the clicked button to its cell's IPListData and returns silently if any
			/// step does not match; then copies the host, records the copy through
			/// TouchCopyUserName and shows a tray notification.
			/// </summary>
			public void ButCopyHostClick(object sender, EventArgs args)
			{
				if (sender is not NSButton button)
				{
					return;
				}

				if (button.Superview is not NSTableCellView cell)
				{
					return;
				}

				if (cell.ObjectValue is not IPListData data)
				{
					return;
				}

				ClipboardManager.Copy(engine, data.Host);
				DataEntryConnectionTypeManager.TouchCopyUserName(engine, host.connectionModel.Connection, null, data.Host);
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
			}
			/// <summary>
			/// Same walk as ButCopyHostClick, but copies the row's name.
			/// </summary>
			public void ButCopyNameClick(object sender, EventArgs args)
			{
				if (sender is not NSButton button)
				{
					return;
				}

				if (button.Superview is not NSTableCellView cell)
				{
					return;
				}

				if (cell.ObjectValue is not IPListData data)
				{
					return;
				}

				ClipboardManager.Copy(engine, data.Name);
				DataEntryConnectionTypeManager.TouchCopyUserName(engine, host.connectionModel.Connection, null, data.Name);
				TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
			}

			/// <summary>
			/// Lets the user pick a template and stops if none is chosen. A new connection of the
			/// template's type takes the row's name and host, its settings are applied onto the
			/// template, and the template is opened with multiple connections allowed.
			/// </summary>
			public void ButTemplateClick(object sender, EventArgs args)
			{
				if (sender is not NSButton button)
				{
					return;
				}

				if (button.Superview is not NSTableCellView cell)
				{
					return;
				}

				if (cell.ObjectValue is not IPListData data)
				{
					return;
				}

				Connection template = Kernel.TemplateService.SelectTemplate(templates: Kernel.TemplateService.Templates.ToArray(), allowLocalTemplates: true);
				if (template == null)
				{
					return;
				}
				Connection connection = ConnectionManager.CreateConnectionDynamicInstance(
						engine,
						template.ConnectionType);

				connection.Name = data.Name;
				connection.Host = data.Host;
				TemplateManager.ApplySpecificSettingsToTemplate(engine, template, connection);
				template.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
				ActionManager.OpenConnection(engine, template);

			}

			/// <summary>
			/// Only row views with 6 or 13 subviews are handled. Each button is found by the
			/// identifier of its column view's first subview. The handler is removed before it is
			/// registered, so reused row views do not collect duplicate click handlers. A missing
			/// button returns early, which also skips the buttons after it.
			/// </summary>
			public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
			{
				if (rowView == null || rowView.Subviews == null || (rowView.Subviews.Length != 6 && rowView.Subviews.Length != 13))
				{
					return;
				}

				NSView? templateView = rowView.Subviews.Where(x => x.Subviews[0].Identifier == "template").FirstOrDefault();
				if (templateView == null || templateView.Subviews.Length < 1)
				{
					return;
				}

				NSButton? buttonTemplate = rowView.Subviews.Where(x => x.Subviews[0].Identifier == "template").FirstOrDefault().Subviews[0] as NSButton;
				if (buttonTemplate == null)
				{
					return;
				}

				buttonTemplate.ToolTip = $"{UIResources.mnuOpenFromTemplate}...";
				buttonTemplate.Image = ImageResources.GetSvgSmallImage("Template", Color.WhiteSmoke);
				buttonTemplate.Activated -= ButTemplateClick;
				// Registration goes through the controller's EventSubscriptionHandler, which
				// receives both the add and the remove delegates for the button.
				host.EventSubscriptionHandler.RegisterEventHandler(ButTemplateClick, eventHandler => buttonTemplate.Activated += eventHandler, eventHandler => buttonTemplate.Activated -= eventHandler);

				NSView? copyNameView = rowView.Subviews.Where(x => x.Subviews[0].Identifier == "copyName").FirstOrDefault();
				if (copyNameView == null || rowView.Subviews == null || copyNameView.Subviews.Length < 1)
				{
					return;
				}

				NSButton? buttonCopyName = copyNameView.Subviews[0] as NSButton;
				if (buttonCopyName == null)
				{
					return;
				}

				buttonCopyName.ToolTip = $"{UIResources.mnuClipboardName}";
				buttonCopyName.Image = ImageResources.GetSvgSmallImage("CopyName", Color.WhiteSmoke);
				buttonCopyName.Activated -= ButCopyNameClick;
				host.EventSubscriptionHandler.RegisterEventHandler(ButCopyNameClick, eventHandler => buttonCopyName.Activated += eventHandler, eventHandler => buttonCopyName.Activated -= eventHandler);

				NSView? copyHostView = rowView.Subviews.Where(x => x.Subviews[0].Identifier == "copyHost").FirstOrDefault();
				if (copyHostView == null || rowView.Subviews == null || copyHostView.Subviews.Length < 1) return;

				var buttonCopyHost = copyHostView.Subviews[0] as NSButton;
				if (buttonCopyHost == null) return;

				buttonCopyHost.ToolTip = $"{UIResources.mnuClipboardHost}";
				buttonCopyHost.Image = ImageResources.GetSvgSmallImage("CopyHost", Color.WhiteSmoke);
				buttonCopyHost.Activated -= ButCopyHostClick;
				host.EventSubscriptionHandler.RegisterEventHandler(ButCopyHostClick, eventHandler => buttonCopyHost.Activated += eventHandler, eventHandler => buttonCopyHost.Activated -= eventHandler);
			}
		}

		/// <summary>
		/// Bindable row model: each setter brackets the field change with will/did notifications
		/// for its exported key, so bound cells update when EditIP assigns new values.
		/// </summary>
		private class IPListData : NSObject
		{

			private string? dHCPRange;
			private string? dHCPServer;
			private string? firewall;
			private string? gateway;
			private string? host;
			private string? ip;
			private string? ipDescription;
			/// <summary>
			/// Host wrapped as a sortable value; see IPHost.
			/// </summary>
			private IPHost ipHost;
			private string? iPRange;
			private string? name;
			private string? subnet;
			private string? vlanID;

			/// <summary>
			/// Copies every field from the stored record and keeps the record itself in Item.
			/// </summary>
			public IPListData(DataEntryIPListItem dataEntry)
			{
				name = dataEntry.Name;
				host = dataEntry.Host;
				ip = dataEntry.IP;
				ipDescription = dataEntry.Description;
				HostItem = new IPHost(dataEntry.Host);
				Item = dataEntry;
				IPRange = dataEntry.IPRange;
				VlanID = dataEntry.VlanID;
				Subnet = dataEntry.Subnet;
				Gateway = dataEntry.Gateway;
				Firewall = dataEntry.FirewallZone;
				DHCPServer = dataEntry.DHCPServer;
				DHCPRange = dataEntry.DHCPRange;
			}

			[Export("dHCPRange")]
			public string? DHCPRange
			{
				get
				{
					return dHCPRange;
				}

				set
				{
					WillChangeValue("dHCPRange");
					dHCPRange = value;
					DidChangeValue("dHCPRange");
				}
			}


			[Export("dHCPServer")]
			public string? DHCPServer
			{
				get
				{
					return dHCPServer;
				}

				set
				{
					WillChangeValue("dHCPServer");
					dHCPServer = value;
					DidChangeValue("dHCPServer");
				}
			}


			[Export("firewall")]
			public string? Firewall
			{
				get
				{
					return firewall;
				}

				set
				{
					WillChangeValue("firewall");
					firewall = value;
					DidChangeValue("firewall");
				}
			}


			[Export("gateway")]
			public string? Gateway
			{
				get
				{
					return gateway;
				}

				set
				{
					WillChangeValue("gateway");
					gateway = value;
					DidChangeValue("gateway");
				}
			}


			[Export("host")]
			public string? Host
			{
				get
				{
					return host;
				}

				set
				{
					WillChangeValue("host");
					host = value;
					DidChangeValue("host");
				}
			}


			[Export("ip")]
			public string? IP
			{
				get
				{
					return ip;
				}

				set
				{
					WillChangeValue("ip");
					ip = value;
					DidChangeValue("ip");
				}
			}


			[Export("hostItem")]
			public IPHost HostItem
			{
				get
				{
					return ipHost;
				}

				set
				{
					WillChangeValue("host");
					ipHost = value;
					DidChangeValue("host");
				}
			}


			[Export("ipDescription")]
			public string? IPDescripton
			{
				get
				{
					return ipDescription;
				}

				set
				{
					WillChangeValue("ipDescription");
					ipDescription = value;
					DidChangeValue("ipDescription");
				}
			}


			[Export("iPRange")]
			public string? IPRange
			{
				get
				{
					return iPRange;
				}

				set
				{
					WillChangeValue("iPRange");
					iPRange = value;
					DidChangeValue("iPRange");
				}
			}

			/// <summary>
			/// The record this row was built from; EditIP passes it to the edit dialog.
			/// </summary>
			public DataEntryIPListItem Item { get; set; }
			[Export("name")]
			public string? Name
			{
				get
				{
					return name;
				}

				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}


			[Export("subnet")]
			public string? Subnet
			{
				get
				{
					return subnet;
				}

				set
				{
					WillChangeValue("subnet");
					subnet = value;
					DidChangeValue("subnet");
				}
			}


			[Export("vlanID")]
			public string? VlanID
			{
				get
				{
					return vlanID;
				}

				set
				{
					WillChangeValue("vlanID");
					vlanID = value;
					DidChangeValue("vlanID");
				}
			}

			/// <summary>
			/// NSString subclass holding a host string so a sort descriptor can call ipCompare: on
			/// it instead of plain string comparison.
			/// </summary>
			public class IPHost : NSString
			{
				private readonly string host;

				public IPHost(string ipHost)
				{
					host = ipHost;
				}


				[Export("ipCompare:")]
				public NSComparisonResult IPCompare(IPHost aString)
				{
					// IPManager.Compare's sign is mapped to the AppKit result: negative gives
					// Ascending, positive gives Descending and zero gives Same.
					int result = IPManager.Compare(host, aString.host);

					if (result < 0)
					{
						return NSComparisonResult.Ascending;
					}
					else if (result > 0)
					{
						return NSComparisonResult.Descending;
					}
					else return NSComparisonResult.Same;
				}
			}
		}
	}
}
