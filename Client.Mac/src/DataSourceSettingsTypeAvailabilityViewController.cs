/*
 * Builds a settings panel where the user chooses which entry, connection and tool types a data
 * source excludes. A fixed category tree is placed in a tree controller, and any change of its
 * selection, or of the Filter text, runs FilterItems, which refills an array controller with one
 * TypeAvailabilityItem per eligible type whose name contains the filter text. Setting an item's
 * bound isIncluded value calls back into UpdateExcluded, which edits a working list of excluded
 * IDs seeded from the settings in AwakeFromNib. That list is written back to the data source
 * settings only in OnBeforeOKClick.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Core.Managers;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Brokers;
using Core.Types;
using Daldevel.RemoteDesktopManager.MacOS.Helper;


namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsTypeAvailabilityViewController")]
    public class DataSourceSettingsTypeAvailabilityViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Outlets are connected when the nib loads, so they are null before AwakeFromNib and after
        /// DeloopView.
        /// </summary>
        [Outlet]
        NSArrayController acTypes { get; set; }
        [Outlet]
        NSOutlineView ovCategories { get; set; }
        [Outlet]
        NSTreeController tcTypes { get; set; }

        /// <summary>
        /// Search text. When it is null, IsFiterMatch hides nothing.
        /// </summary>
        string filter;

        /// <summary>
        /// Working copy of the excluded type and tool IDs. It is edited while the panel is open and
        /// copied into the settings only on OK, and UpdateExcluded keeps it free of duplicates.
        /// </summary>
        List<string> excludedTypes = new List<string>();

        public DataSourceSettingsTypeAvailabilityViewController(IntPtr handle) : base(handle)
        {
        }
		
        [Export("initWithCoder:")]
        public DataSourceSettingsTypeAvailabilityViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the DataSourceSettingsTypeAvailability nib from the main bundle.
        /// </summary>
        public DataSourceSettingsTypeAvailabilityViewController() : base("DataSourceSettingsTypeAvailability", NSBundle.MainBundle)
        {

        }

		/// <summary>
		/// Exported for key-value coding so it can be bound from the nib, and each new value
		/// rebuilds the list at once.
		/// </summary>
		[Export("filter")]
		public string Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				this.filter = value;
				// Rebuilding here keeps the list in step with the text. For example, a filter of
				// "rd" keeps only names containing "rd" in any letter case.
				FilterItems();
			}
		}



		/// <summary>
		/// Hides the base View with the concrete type. The hard cast throws InvalidCastException if
		/// the loaded view is of another class.
		/// </summary>
		public DataSourceSettingsTypeAvailabilityView View
		{
			get
			{
				return (DataSourceSettingsTypeAvailabilityView)base.View;
			}
		}

		/// <summary>
		/// Marks every item the array controller currently holds as included. Because acTypes only
		/// holds the selected category after filtering, types outside the current list keep their
		/// state. Each assignment goes through the IsIncluded setter, so excludedTypes is updated
		/// item by item.
		/// </summary>
		[Action("SelectAll:")]
		void SelectAll(NSObject sender)
		{
			foreach (DataSourceSettingsTypeAvailabilityViewController.TypeAvailabilityItem arrangedObject in acTypes.ArrangedObjects())
			{
				arrangedObject.IsIncluded = true;
			}
		}

		/// <summary>
		/// Mirror of SelectAll: each shown item is set to excluded, which adds its ID to
		/// excludedTypes at most once.
		/// </summary>
		[Action("UnSelectAll:")]
		void UnSelectAll(NSObject sender)
		{
			foreach (DataSourceSettingsTypeAvailabilityViewController.TypeAvailabilityItem arrangedObject in acTypes.ArrangedObjects())
			{
				arrangedObject.IsIncluded = false;
			}
		}

		/// <summary>
		/// Disposes the three outlet objects and clears the references, so a second call skips them
		/// through the null checks.
		/// </summary>
		void DeloopView()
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

            // Seeded before the observer and the categories are set up, so the first list built
            // already reflects the stored exclusions.
            foreach (string excluded in this.DataSourceSettingsModel.DataSourceSettings.ExcludedTypes)
            {
                this.excludedTypes.Add(excluded);
            }

			// Any change in the tree's selection rebuilds the item list for the newly selected
			// category.
			ObservingHandler.StartObserving(tcTypes, "selectionIndexPaths", NSKeyValueObservingOptions.New, (keyPath, observedObject, change) => {
				FilterItems();
			});

			FillCategories();
			// Rows are sorted by the items' exported name in ascending order, ignoring case in the
			// user's locale.
			NSArrayController x = acTypes;
			x.SortDescriptors = new[] {
				new NSSortDescriptor("name", true, new Selector("localizedCaseInsensitiveCompare:")),
			};

		}

		/// <summary>
		/// The working list is copied into the settings only here. Until then, edits touch
		/// excludedTypes alone.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
		    this.DataSourceSettingsModel.DataSourceSettings.ExcludedTypes = this.excludedTypes.ToArray();

		    return base.OnBeforeOKClick();
		}
      

        /// <summary>
        /// Treats excludedTypes as a set, so excluding an ID already present or including an absent
        /// ID does nothing. For example, starting from [A], UpdateExcluded("A", false) leaves [A],
        /// and UpdateExcluded("A", true) then gives [].
        /// </summary>
        public void UpdateExcluded(string entry, bool included)
        {
            if (!included)
            {
                if (!this.excludedTypes.Contains(entry))
                {
                    this.excludedTypes.Add(entry);
                } 
            } else if (this.excludedTypes.Contains(entry)) {
                bool removed = this.excludedTypes.Remove(entry);
            }
        }


        /// <summary>
        /// Adds one item per descriptor that the support service accepts and whose name passes the
        /// filter, reading its inclusion from excludedTypes. It is used for every category other
        /// than sessions and session tools.
        /// </summary>
        private void AddConnections(IConnectionTypeDescriptor[] connections)
        {
            foreach (IConnectionTypeDescriptor connection in connections)
            {
                if (Kernel.SupportService.IsSupported(connection))
                {
                    if (!this.IsFiterMatch(connection.Name))
                    {
                        bool isIncluded = this.IsIncluded(connection.TypeID);
                        this.acTypes.AddObject(new TypeAvailabilityItem(connection, isIncluded, this));
                    }
                }
            }
        }


        /// <summary>
        /// A type counts as included unless its ID is in the working exclusion list.
        /// </summary>
        private bool IsIncluded(string typeId)
        {
            return !this.excludedTypes.Contains(typeId);
        }

        /// <summary>
        /// Returns true when the item should be hidden, and callers pass the display name. Hiding
        /// happens only when a filter is set and the lower-cased name lacks the lower-cased filter.
        /// With filter "Web", "SSH Shell" gives true (hidden) and "Web Browser" gives false (kept).
        /// </summary>
        private bool IsFiterMatch(string typeId)
        {
            return this.Filter != null ? !typeId.ToLower().Contains(this.Filter.ToLower()) : false;
        }

        /// <summary>
        /// Builds the fixed category tree: a Session parent with four connection-category children,
        /// then one leaf for each other item type. It then selects the first row.
        /// </summary>
        private void FillCategories()
        {
            // Sessions
            var group1 = new NSMutableArray();
            group1.Add(new CategoryTreeNode(ItemTypeEnum.Session, UIResources.butRemoteConnections, ConnectionCategory.RemoteConnection));
            group1.Add(new CategoryTreeNode(ItemTypeEnum.Session, UIResources.butVirtualizationConnections, ConnectionCategory.VirtualizationConnection));
            group1.Add(new CategoryTreeNode(ItemTypeEnum.Session, UIResources.butCloudExplorerConnections, ConnectionCategory.CloudExplorerConnection));
            group1.Add(new CategoryTreeNode(ItemTypeEnum.Session, UIResources.butOtherConnections, ConnectionCategory.OtherConnection));
            // The parent carries ConnectionCategory.All, so selecting it lists session types of
            // every category, while each child narrows the list to its own category.
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Session, UIResources.gbSession, ConnectionCategory.All, group1));

            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Information, UIResources.butInformation));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Contact, UIResources.butContactConnections));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Document, UIResources.butDocumentConnections));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Folder, UIResources.gbFolder));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.Credentials, UIResources.butCredentials));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.HistoryDefinition, UIResources.butSynchronizers));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.VPN, UIResources.gbVPN));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.MacroScriptTool, UIResources.lblMacroScriptTool));
            this.tcTypes.AddObject(new CategoryTreeNode(ItemTypeEnum.SessionTool, UIResources.butApplicationTool));

            // Selects row 0, the Session parent, replacing any current selection.
            this.ovCategories.SelectRow(0, false);
        }

        /// <summary>
        /// Rebuilds acTypes from the first selected node only. With no selection, the list is left
        /// as it is rather than cleared.
        /// </summary>
        private void FilterItems()
        {
            if (this.tcTypes.SelectedNodes != null)
            {
                if (this.tcTypes.SelectedNodes.Length > 0)
                {
                    CategoryTreeNode node = (CategoryTreeNode)this.tcTypes.SelectedNodes[0].RepresentedObject;

                    // Cleared before the switch so each category starts from an empty list.
                    this.acTypes.Clear();
                    switch (node.ItemType)
                    {
                        // Session types must be supported, not system types, and in the node's
                        // category, or any category when the node holds All.
                        case ItemTypeEnum.Session:
                            {
                                foreach (ConnectionTypeDescriptor t in ConnectionTypeManager.Descriptors)
                                {
                                    if (Kernel.SupportService.IsSupported(t))
                                    {
                                        if (!t.IsSystem)
                                        {
                                            if (node.ConnectionCategory == ConnectionCategory.All || node.ConnectionCategory == t.ConnectionCategory)
                                            {
                                                if (!this.IsFiterMatch(t.Name))
                                                {
                                                    bool isIncluded = this.IsIncluded(t.TypeID);
                                                    this.acTypes.AddObject(new TypeAvailabilityItem(t, isIncluded, this));
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case ItemTypeEnum.SessionTool:
                            {
                                foreach (var t in SessionToolManager.SessionTools)
                                {
                                    // Tools whose default visibility is any of the three hidden
                                    // values are never offered. Exclusions for tools are keyed by
                                    // the tool's ID.
                                    if (t.DefaultVisibility != MacroScriptToolVisibility.Hidden && t.DefaultVisibility != MacroScriptToolVisibility.DataSourceGroupHidden && t.DefaultVisibility != MacroScriptToolVisibility.EntryHidden)
                                    {
                                        if (!this.IsFiterMatch(t.Name))
                                        {
                                            bool isIncluded = this.IsIncluded(t.ID);
                                            this.acTypes.AddObject(new TypeAvailabilityItem(t, isIncluded, this));
                                        }
                                    }
                                }
                                break;
                            }
                        // Every other item type takes its descriptors from ConnectionManager and
                        // goes through the support and filter checks in AddConnections.
                        default:
                            {
                                IConnectionTypeDescriptor[] types = ConnectionManager.GetDescriptors(node.ItemType);
                                this.AddConnections(types);
                                break;
                            }
                    }
                }
            }
        }

		/// <summary>
		/// Tree node read by the tree controller through the exported keys children, childrenCount,
		/// leaf and name. ItemType and ConnectionCategory are read only by FilterItems.
		/// </summary>
		class CategoryTreeNode : NSObject
        {
			/// <summary>
			/// Leaf constructors keep this empty array, so childrenCount reports 0 for them.
			/// </summary>
			readonly NSMutableArray children = new NSMutableArray();
			readonly bool isLeaf;

			/// <summary>
			/// Parent node: it uses the given array as its children and is never a leaf.
			/// </summary>
			public CategoryTreeNode(ItemTypeEnum itemType, string name, ConnectionCategory connectionCategory, NSMutableArray children)
            {
				this.children = children;
                this.connectionCategory = connectionCategory;
                this.name = name;
                this.isLeaf = false;
                this.itemType = itemType;
            }

            public CategoryTreeNode(ItemTypeEnum itemType, string name, ConnectionCategory connectionCategory)
            {
                this.connectionCategory = connectionCategory;
                this.name = name;
                this.isLeaf = true;
                this.itemType = itemType;
            }

            /// <summary>
            /// Leaf for a non-session item type. Its category is set to All and is not consulted by
            /// FilterItems.
            /// </summary>
            public CategoryTreeNode(ItemTypeEnum itemType, string name)
            {
                this.connectionCategory = ConnectionCategory.All;
                this.name = name;
                this.isLeaf = true;
                this.itemType = itemType;
            }

			[Export("children")]
			public NSArray Children
			{
				get
				{
					return children;
				}
			}

			[Export("childrenCount")]
			public nuint ChildrenCount
			{
				get
				{
					return children.Count;
				}
			}

			readonly ConnectionCategory connectionCategory;
			public ConnectionCategory ConnectionCategory
			{
				get
				{
					return this.connectionCategory;
				}
			}

			[Export("leaf")]
			public bool IsLeaf
			{
				get
				{
					return isLeaf;
				}
			}

			readonly string name;
			[Export("name")]
            public string Name {
                get {
                    return this.name;
                }
            }
			readonly ItemTypeEnum itemType;
			public ItemTypeEnum ItemType
			{
				get
				{
					return this.itemType;
				}
			}
        }

        /// <summary>
        /// One row of the type list. It keeps a reference to the controller so that changing
        /// IsIncluded updates the controller's exclusion list.
        /// </summary>
        class TypeAvailabilityItem : NSObject
        {  
			string typeId;
			readonly string typeName;
			readonly DataSourceSettingsTypeAvailabilityViewController controller;
			NSImage image;
			bool included;
            /// <summary>
            /// Takes the ID, name and small image from a connection descriptor. The caller supplies
            /// the inclusion flag from excludedTypes.
            /// </summary>
            public TypeAvailabilityItem(IConnectionTypeDescriptor type, bool included, DataSourceSettingsTypeAvailabilityViewController controller)
            {
                this.typeId = type.TypeID;
                this.typeName = type.Name;
                this.image = type.DefaultSmallImage.ToNSImage();
                this.included = included;
                this.controller = controller;
            }

            /// <summary>
            /// Same as above for a session tool, whose ID is used as the exclusion key.
            /// </summary>
            public TypeAvailabilityItem(SessionTool type, bool included, DataSourceSettingsTypeAvailabilityViewController controller)
            {
                this.typeName = type.Name;
                this.typeId = type.ID;
                this.image = type.SmallImage.ToNSImage();
                this.included = included;
                this.controller = controller;
            }

            public string TypeId
            {
                get { return this.typeId; }
                set { this.typeId = value; }
            }

			[Export("icon")]
			public NSImage Icon {
                get {
                    return this.image;
                }
                // The Will/DidChangeValue calls bracket the change so bound views see the new
                // icon.
                set {
                    this.WillChangeValue("icon");
                    this.image = value;
                    this.DidChangeValue("icon");
                }
            }
			[Export("isIncluded")]
			public bool IsIncluded
			{
                get {
                    return included;
                }
                // Raises key-value notifications for bound views, then reports the new state to
                // the controller. Setting the same value again still calls UpdateExcluded, which
                // then changes nothing.
                set {
                    this.WillChangeValue("isIncluded");
                    this.included = value;
                    this.DidChangeValue("isIncluded");
                    this.controller.UpdateExcluded(this.TypeId, this.included);
                }
            }
			[Export("name")]
            public string Name
            {
                get { return this.typeName;}
            }
        }
    }
}
