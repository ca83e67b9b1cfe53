/*
 * Shows a sidebar list of metadata categories next to a tab view that holds one page controller
 * per category. The constructors build all six categories into mCategories and observe
 * representedObject, and each change rebuilds the visible Categories array. AwakeFromNib binds
 * each page's isEditable to this controller and adds one tab per category in mCategories order,
 * then selects General. Selection through the table delegate or the selection-index binding goes
 * through SelectedCategory, which rebinds the chosen page and switches the tab. OK is approved
 * only when the base and every visible page approve, and Release unbinds the pages and detaches
 * the tab handler.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInformationViewController")]
    public class ConnectionMetaInformationViewController : ConnectionModelViewController
    {
        #region Falgiarism errors warning properties

        [Export("isEditable")]
        public bool IsEditable { get; set; }

        #endregion

        public new ConnectionMetaInformationView View => (ConnectionMetaInformationView)base.View;

        #region NSObject bindings

        /// <summary>
        /// The visible subset of mCategories, exposed to key-value coding so the sidebar list can
        /// bind to it; the setter raises the change notifications by hand.
        /// </summary>
        [Export("categories")]
        private Category[] Categories
        {
            get { return _categories; }
            set
            {
                WillChangeValue("categories");
                _categories = value;
                DidChangeValue("categories");
            }
        }

        [Export("categorySelectionIndexes")]
        private NSIndexSet CategorySelectionIndexes
        {
            // Returns an index into Categories, not into the tabs, and falls back to row 0 when
            // there is no list or no selection.
            get
            {
                if (Categories == null || SelectedCategory == null)
                {
                    return new NSIndexSet(0);
                }

                return new NSIndexSet(Array.IndexOf(Categories, SelectedCategory));
            }
            set
            {
                // An empty index set reports NSNotFound as FirstIndex, which fails the length
                // check, so clearing the table selection leaves SelectedCategory unchanged.
                if (value.FirstIndex >= 0 && value.FirstIndex < (nuint)Categories.Length)
                {
                    SelectedCategory = Categories[value.FirstIndex];
                }
            }
        }

        #endregion


        #region Private fields

        [Outlet] private NSTabView tabView { get; set; }

        private Category[] _categories;
        private Category _selectedCategory;
        private Category SelectedCategory
        {
            get { return _selectedCategory; }
            // Only the selected page has its representedObject bound to this controller's
            // representedObject; the previous page is unbound first, so hidden pages stop
            // following model changes.
            set
            {
                WillChangeValue("selectedCategory");
                if (value != _selectedCategory)
                {
                    _selectedCategory?.ViewController.Unbind(new NSString("representedObject"));
                    _selectedCategory = value;
                    _selectedCategory.ViewController.Bind(new NSString("representedObject"), this, "representedObject", ObjectHelper.NSDictionaryEmpty);

                    // Tab positions follow mCategories order and not the visible list: with
                    // Contact hidden, Purchase is row 3 in Categories but tab 4, so the tab is
                    // found by object through the same enumeration AwakeFromNib used to add the
                    // tabs.
                    tabView.SelectAt(Array.IndexOf(mCategories.Values.ToArray(), _selectedCategory));
                }
                DidChangeValue("selectedCategory");
            }
        }

        [Outlet] private NSTextField testField { get; set; }

        private const string ContactCategoryId = "contact";
        private const string GeneralCategoryId = "general";
        private const string HardwareCategoryId = "hardware";
        private const string NotesCategoryId = "notes";
        private const string PurchaseCategoryId = "purchase";
        private const string SoftwareCategoryId = "software";
        /// <summary>
        /// Holds all six categories whatever is visible; its enumeration order sets the tab order.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, Category> mCategories = new System.Collections.Generic.Dictionary<string, Category>();

        [Outlet] private NSTableView tvCategories { get; set; }

        #endregion

        public ConnectionMetaInformationViewController(IntPtr handle) : base(handle)
        {
            InitializeComponent();
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInformationViewController(NSCoder coder) : base(coder)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the nib named "ConnectionMetaInformationView" and sets the editable flag before
        /// the categories are built.
        /// </summary>
        public ConnectionMetaInformationViewController(bool isEditable) : base("ConnectionMetaInformationView")
        {
            IsEditable = isEditable;

            InitializeComponent();
        }

        private void ReleaseDesignerOutlets()
        {
            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (testField != null)
            {
                testField.Dispose();
                testField = null;
            }

            if (tvCategories != null)
            {
                tvCategories.Dispose();
                tvCategories = null;
            }
        }

        private void InitializeComponent()
        {
            mCategories.Add(GeneralCategoryId, new Category(Properties.UIResources.gbGeneral, Properties.Resources.ComputerTemplate, new ConnectionMetaInfoGeneralViewController()));
            mCategories.Add(SoftwareCategoryId, new Category(Properties.UIResources.gbSoftware, Properties.Resources.SoftwareTemplate, new ConnectionMetaInfoSoftwareViewController()));
            mCategories.Add(HardwareCategoryId, new Category(Properties.UIResources.gbHardware, Properties.Resources.HardwareTemplate, new ConnectionMetaInfoHardwareViewController()));
            mCategories.Add(ContactCategoryId, new Category(Properties.UIResources.gbContact, Properties.Resources.NavContactTemplate, new ConnectionMetaInfoContactViewController()));
            mCategories.Add(PurchaseCategoryId, new Category(Properties.UIResources.gbPurchase, Properties.Resources.PurchaseTemplate, new ConnectionMetaInfoPurchaseViewController()));
            mCategories.Add(NotesCategoryId, new Category(Properties.UIResources.gbNotes, Properties.Resources.NoteTemplate, new ConnectionMetaInfoNotesViewController()));

            ObservingHandler.StartObserving(this, "representedObject", NSKeyValueObservingOptions.Initial, ObjectValueChanged);
        }

        /// <summary>
        /// Rebuilds the visible list in a fixed order. For a virtual server with no notes, and a
        /// root connection that does not allow information notes, the list is General, Software,
        /// Hardware, Purchase; if Contact or Notes was selected at that moment, the selection falls
        /// back to General.
        /// </summary>
        private void ObjectValueChanged()
        {
            var cs = new System.Collections.Generic.List<Category>
            {
                mCategories[GeneralCategoryId],
                mCategories[SoftwareCategoryId],
                mCategories[HardwareCategoryId]
            };

            if (ConnectionModel != null && ConnectionModel.Connection.ConnectionType != ConnectionType.VirtualServer)
            {
                cs.Add(mCategories[ContactCategoryId]);
            }
            else if (SelectedCategory == mCategories[ContactCategoryId])
            {
                SelectedCategory = mCategories[GeneralCategoryId]; ;
            }

            cs.Add(mCategories[PurchaseCategoryId]);

            // Notes stays visible while the connection has note text, even when the root
            // connection does not allow notes.
            if (!string.IsNullOrEmpty(ConnectionModel?.Connection.MetaInformation.Notes) || (RootConnectionManager.HasRootConnection && RootConnectionManager.RootConnection.Root.AllowInformationNote))
            {
                cs.Add(mCategories[NotesCategoryId]);
            }
            else if (SelectedCategory == mCategories[NotesCategoryId])
            {
                SelectedCategory = mCategories[GeneralCategoryId];
            }

            Categories = cs.ToArray();
        }

        public override void AwakeFromNib()
        {
            // Every page, visible or not, follows this controller's isEditable through a binding.
            mCategories.ForEach(x => x.Value.ViewController.Bind("isEditable".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty));
            mCategories.ForEach(x => {
                var tab = new NSTabViewItem();
                // Each page takes the model this controller holds when the nib wakes.
                x.Value.ViewController.ConnectionModel = this.ConnectionModel;
                tab.View = x.Value.ViewController.View;

                this.tabView.Add(tab);
            });

            tabView.DidSelect += TabSelected;

            base.AwakeFromNib();

            // Runs after the tabs are added, because the setter selects a tab by index.
            SelectedCategory = mCategories[GeneralCategoryId];

            tvCategories.Delegate = new CategoryTableViewDelegate(this);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Only visible categories are asked; the loop stops at the first page that refuses.
            foreach (var category in Categories)
            {
                if (!category.ViewController.OnBeforeOKClick())
                {
                    return false;
                }
            }

            return true;
        }

        private void TabSelected(object o, NSTabViewItemEventArgs evt)
        {
            // Maps the tab index back to its page through the mCategories order shared with the
            // tab list.
            mCategories.Values.ToArray()[tabView.IndexOf(evt.Item)].ViewController.UpdateLayout();
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Only visible categories are unbound here.
            Categories?.ForEach(x => x?.ViewController?.Unbind("representedObject".ToNSString()));

            if (NSThread.IsMain && tabView != null) // Cannot access a disposed object named "Daldevel.RemoteDesktopManager.ConnectionMetaInformationView".
            {
                tabView.DidSelect -= TabSelected;
            }

            return true;
        }

        /// <summary>
        /// Sidebar item exposing "name" and "icon" to key-value coding for the table bindings, and
        /// linking to the page controller shown for it.
        /// </summary>
        private class Category : NSObject
        {
            private NSImage icon;

            public Category(string name, NSImage icon, BaseConnectionMetaInfoController viewController)
            {
                Name = (NSString)name;
                this.Icon = icon;
                ViewController = viewController;
            }

            [Export("icon")]
            public NSImage Icon
            {
                get { return icon; }
                set
                {
                    WillChangeValue("icon");
                    icon = value;
                    DidChangeValue("icon");
                }
            }

            [Export("name")]
            public NSString Name { get; private set; }

            public BaseConnectionMetaInfoController ViewController { get; set; }
        }

        private class CategoryTableViewDelegate : NSTableViewDelegate
        {
            private readonly ConnectionMetaInformationViewController mConnectionMetaInformationViewController;

            public CategoryTableViewDelegate(ConnectionMetaInformationViewController mConnectionMetaInformationViewController)
            {
                this.mConnectionMetaInformationViewController = mConnectionMetaInformationViewController;
            }

            public override void SelectionIsChanging(NSNotification notification)
            {
                if (notification.Object is NSTableView tv)
                {
                    // The table row indexes Categories, the same array the list is bound to.
                    mConnectionMetaInformationViewController.SelectedCategory = mConnectionMetaInformationViewController.Categories[tv.SelectedRow];
                }
            }
        }

    }
}
