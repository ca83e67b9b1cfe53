/*
 * Lets the user pick which entry and tool types are excluded, with a category tree in tcTypes
 * (shown by ovCategories) and the matching types in acTypes. AwakeFromNib copies the stored
 * ExcludedTypes into a working list, builds the category tree and observes its selection. Each
 * selection change or Filter change then rebuilds the type list through Update. Each listed
 * NSTypeItem reports checkbox changes back through UpdateExcluded. The working list is written to
 * the settings only in OnBeforeOKClick.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using ObjCRuntime;
using System.Collections.Generic;
using System.Linq;
namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsTypeAvailabilityViewController")]
	public class DataSourceSettingsTypeAvailabilityViewController : BgalvoTecSourceSettingsViewController
	{
		/// <summary>
		/// Working copy of excluded type or tool IDs. An ID present here is shown unchecked, and an
		/// absent one is shown checked.
		/// </summary>
		List<string> contraintedtype = new List<string>();
		/// <summary>
		/// Case-insensitive substring filter on names. Null or empty lets every name through.
		/// </summary>
		string filter;
		#region Constructors
		// Called when created from unmanaged code
		public DataSourceSettingsTypeAvailabilityViewController(IntPtr handle) : base(handle)
		{			
		}
		
		[Export("initWithCoder:")]
		public DataSourceSettingsTypeAvailabilityViewController(NSCoder coder) : base(coder)
		{			
		}
		
		public DataSourceSettingsTypeAvailabilityViewController() : base("DataSourceSettingsTypeAvailabilityView", NSBundle.MainBundle)
		{
		}
		#endregion

		[Outlet]
		NSArrayController acTypes { get; set; }
		[Outlet]
		NSOutlineView ovCategories { get; set; }
		[Outlet]
		NSTreeController tcTypes { get; set; }

		[Export("filter")]
		public string Filter
		{
			get { return filter; }
			// Exported for key-value binding. Each assignment rebuilds the list for the selected
			// category at once.
			set
			{
				filter = value;
				Update();
			}
		}

		// Shortcuts
		new public DataSourceSettingsTypeAvailabilityView View
		{
			get { return (DataSourceSettingsTypeAvailabilityView)base.View; }
		}

		[Action("SelectAll:")]
		void OnItemSelectAll(NSObject sender)
		{
			// Affects only the rows acTypes currently arranges. Each setter call also removes the
			// ID from the working exclusion list.
			foreach (NSObject obj in acTypes.ArrangedObjects())
			{
				((NSTypeItem)obj).IsIncluded = true;
			}
		}

		[Action("UnSelectAll:")]
		void OnItemUnSelectAll(NSObject sender)
		{
			// Each setter call adds the row's ID to the working exclusion list, at most once.
			foreach (NSObject obj in acTypes.ArrangedObjects())
			{
				((NSTypeItem)obj).IsIncluded = false;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (acTypes != null)
			{
				acTypes.Dispose();
				acTypes = null;
			}

			if (tcTypes != null)
			{
				tcTypes.Dispose();
				tcTypes = null;
			}

			if (ovCategories != null)
			{
				ovCategories.Dispose();
				ovCategories = null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Copied rather than referenced, so toggling checkboxes does not touch the stored
			// settings before OK.
			foreach (string str in DataSourceSettingsModel.DataSourceSettings.ExcludedTypes)
			{
				contraintedtype.Add(str);
			}
			
			// Any new selection in the category tree repopulates the type list.
			ObservingHandler.StartObserving(tcTypes, (string)"selectedObjects", NSKeyValueObservingOptions.New, (obj, newvalue, oldvalue) =>
			{
				Update();
			});

			UpdateCategories();
			// Rows are ordered by the "name" key, ascending, compared case-insensitively.
			acTypes.SortDescriptors = new NSObject[] { new NSSortDescriptor("name", true, new Selector("caseInsensitiveCompare:")) };
		}

		public override bool OnBeforeOKClick()
		{
			// Replaces the stored exclusions with the current working list.
			DataSourceSettingsModel.DataSourceSettings.ExcludedTypes = contraintedtype.ToArray();
			return base.OnBeforeOKClick();

		}

        /// <summary>
        /// Keeps the working list in step with a checkbox. For example, unchecking "A" adds "A"
        /// only if absent. Checking "A" removes it, and checking an ID not in the list changes
        /// nothing.
        /// </summary>
        public void UpdateExcluded(string entry, bool included)
        {
            if (!included)
            {
                if (!this.contraintedtype.Contains(entry))
                {
                    this.contraintedtype.Add(entry);
                }
                return;
            }
            if (this.contraintedtype.Contains(entry))
            {
                bool flag = this.contraintedtype.Remove(entry);
            }
        }
		

		/// <summary>
		/// Lists each descriptor the support service accepts whose name passes the filter. Its
		/// checkbox starts from the working exclusion list.
		/// </summary>
		private void AddTypes(IConnectionTypeDescriptor[] types)
		{
			foreach (IConnectionTypeDescriptor obj in types)
			{
				if (Kernel.SupportService.IsSupported(obj) && !CheckFilter(obj.Name))
				{
					bool id = CheckIsIncluded(obj.TypeID);

					acTypes.AddObject(new NSTypeItem(obj, id, this));
				}
			}
		}

		private bool CheckIsIncluded(string id)
		{
			return !contraintedtype.Contains(id);
		}

		/// <summary>
		/// Returns true when the name should be hidden. For example, with filter "rdp", the name
		/// "Microsoft RDP" lowercases to contain "rdp", so it returns false and the row is shown.
		/// </summary>
		private bool CheckFilter(string name)
		{
			if (this.Filter != null)
			{
				return !name.ToLower().Contains(this.Filter.ToLower()); 
			}

			return false;
		}

		/// <summary>
		/// Builds a non-leaf session node (category All) with four category children. Leaf nodes
		/// follow for the other item types. Then the first row is selected so a category is active
		/// from the start.
		/// </summary>
		private void UpdateCategories()
		{

			NSMutableArray children = new NSMutableArray();
			children.Add(new NSNodeItem(ItemTypeEnum.Connection, Properties.UIResources.butRemoteConnections, ConnectionCategory.RemoteConnection));
			children.Add(new NSNodeItem(ItemTypeEnum.Connection, Properties.UIResources.butVirtualizationConnections, ConnectionCategory.Virtualization));
			children.Add(new NSNodeItem(ItemTypeEnum.Connection, Properties.UIResources.butCloudExplorerConnections, ConnectionCategory.CloudExplorer));
			children.Add(new NSNodeItem(ItemTypeEnum.Connection, Properties.UIResources.butOtherConnections, ConnectionCategory.Other));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Connection, Properties.UIResources.gbSession, ConnectionCategory.All, children));

			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Virtuality, Properties.UIResources.butInformation));

			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Contact, Properties.UIResources.butContactConnections));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Document, Properties.UIResources.butDocumentConnections));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Folder, Properties.UIResources.gbFolder));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Credentials, Properties.UIResources.butCredentials));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Synchronizer, Properties.UIResources.butSynchronizers));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.VPN, Properties.UIResources.gbVPN));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Macro, Properties.UIResources.gbMacroScriptTool));
			tcTypes.AddObject(new NSNodeItem(ItemTypeEnum.Tool, Properties.UIResources.butApplicationTool));
            
 
			ovCategories.SelectRow(0, false);
		}
		

		/// <summary>
		/// Does nothing while no category is selected. Only the first selected node counts. The
		/// list is cleared, then refilled by item type.
		/// </summary>
		private void Update()
		{
			if (tcTypes.SelectedNodes != null)
			{
				if (tcTypes.SelectedNodes.Length != 0)
				{
					NSNodeItem selected = (NSNodeItem)tcTypes.SelectedNodes[0].RepresentedObject;
					acTypes.Clear();

					switch (selected.ntype)
					{
						case ItemTypeEnum.Connection:
							foreach (ConnectionTypeDescriptor descriptor in ConnectionTypeManager.Descriptors)
							{
								// Connection types must be supported and not system types. They
								// must also match the node's category, unless the node is the All
								// root.
								if (Kernel.SupportService.IsSupported(descriptor) && !descriptor.IsSystem && (selected.ncategory == ConnectionCategory.All || selected.ncategory == descriptor.ConnectionCategory))
								{
									if (!CheckFilter(descriptor.Name))
									{
										bool id = CheckIsIncluded(descriptor.TypeID);

										acTypes.AddObject(new NSTypeItem(descriptor, id, this));
									}
								}
							}
							// Returns here so connection and tool nodes skip the generic
							// descriptor lookup below.
							return;
						case ItemTypeEnum.Tool:
							foreach (SessionTool descriptor in SessionToolManager.SessionTools)
							{
								// Tools whose default visibility is Dissimulated, Submenu or
								// Toolbar are never offered.
								if (descriptor.DefaultVisibility != MacroScriptToolVisibility.Dissimulated && descriptor.DefaultVisibility != MacroScriptToolVisibility.Submenu && descriptor.DefaultVisibility != MacroScriptToolVisibility.Toolbar)
								{
									if (!CheckFilter(descriptor.Name))
									{
										// Tools use their ID as the exclusion key, the same list
										// as connection TypeIDs.
										bool id = CheckIsIncluded(descriptor.ID);

										acTypes.AddObject(new NSTypeItem(descriptor, id, this));
									}
								}
							}
							return;
					}

					// Every other item type asks ConnectionManager for its descriptors by item
					// type.
					IConnectionTypeDescriptor[] descriptors = ConnectionManager.GetDescriptors(selected.ntype);
					AddTypes(descriptors);
					

				}
			}
		}

		#region Nested Classes
		

		/// <summary>
		/// Category tree node. NSTreeController reads children, childrenCount, leaf and name
		/// through the exported keys. Update reads ntype and ncategory to decide what to list. Only
		/// the constructor taking children makes a non-leaf node. The others keep an empty children
		/// array, and the two-argument one uses category All.
		/// </summary>
		private class NSNodeItem : NSObject
		{
			private readonly string name;
			private readonly ItemTypeEnum type;
			private readonly ConnectionCategory category;
			private readonly bool isLeaf;
			readonly NSMutableArray children = new NSMutableArray();

			public NSNodeItem(ItemTypeEnum type, string name, ConnectionCategory category, NSMutableArray children)
			{
				this.children = children;
				this.category = category;
				this.name = name;
				isLeaf = false;
				this.type = type;
			}

			public NSNodeItem(ItemTypeEnum type, string name, ConnectionCategory category)
			{
				this.category = category;
				this.name = name;
				isLeaf = true;
				this.type = type;
			}

			public NSNodeItem(ItemTypeEnum type, string name)
			{
				this.category = ConnectionCategory.All;
				this.name = name;
				isLeaf = true;
				this.type = type;
			}

			[Export("children")]
			public NSArray Children
			{
				get { return children; }
			}

			[Export("childrenCount")]
			public nuint ChildrenCount
			{
				get { return children.Count; }
			}

			public ConnectionCategory ncategory
			{
				get
				{
					return category;
				}
			}

			[Export("leaf")]
			public bool IsLeaf
			{
				get { return isLeaf; }
			}

			[Export("name")]
			public string Name
			{
				get { return name; }
			}

			public ItemTypeEnum ntype
			{
				get { return type; }
			}
		}

		/// <summary>
		/// One row of the type list. Its exported isIncluded, icon and name keys are read through
		/// bindings. It holds the controller so every checkbox change updates the working exclusion
		/// list.
		/// </summary>
		private class NSTypeItem : NSObject
		{
			string name, id;
			bool isIncluded;
			NSImage icon;
			readonly NSMutableArray children = new NSMutableArray();
			readonly DataSourceSettingsTypeAvailabilityViewController controller;

			public NSTypeItem(IConnectionTypeDescriptor descriptor, bool isIncluded, DataSourceSettingsTypeAvailabilityViewController controller)
			{
				id = descriptor.TypeID;
				name = descriptor.Name;
				icon = (NSImage)descriptor.DefaultSmallImage;
				this.isIncluded = isIncluded;
				this.controller = controller;
			}

			public NSTypeItem(SessionTool description, bool isIncluded, DataSourceSettingsTypeAvailabilityViewController controller)
			{
				name = description.Name;
				id = description.ID;
				icon = (NSImage)description.SmallImage;
				this.isIncluded = isIncluded;
				this.controller = controller;
			}

			/// <summary>
			/// The descriptor's TypeID or the tool's ID, used as the key in the exclusion list.
			/// </summary>
			public string nid
			{
				get { return id; }
				set { id = value; }
			}

			[Export("icon")]
			public NSImage Icon
			{
				get
				{
					return icon;
				}

				set
				{
					// Key-value change notifications let bound views refresh the icon.
					WillChangeValue("icon");
					icon = value;
					DidChangeValue("icon");
				}
			}

			[Export("isIncluded")]
			public bool IsIncluded
			{
				get { return isIncluded; }
				set
				{
					WillChangeValue("isIncluded");
					isIncluded = value;
					DidChangeValue("isIncluded");
					// Runs after the change notifications for every assignment, whether from a
					// checkbox or from Select All / Unselect All.
					controller.UpdateExcluded(this.nid, isIncluded);
				}
			}

			[Export("name")]
			public string Name
			{
				get { return name; }
				
			}
		}

		#endregion

	}
}
