/*
 * Lets the user pick report types by category. AwakeFromNib loads the view model, fills the
 * category tree, and fills the type list sorted by text. It then watches the category selection.
 * Each selection change makes the nested array controller re-filter the types through CanDisplay
 * and select the first result. CurrentReport collects the descriptors of the selected types, a
 * double click on a type presses the dialog's OK button, and Release drops the observer once the
 * base release succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Collection;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Generated;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using Constants = Daldevel.RemoteDesktopManager.Constants;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ReportListViewController")]
    public class ReportListViewController : BaseViewController
	{
        string reportType;
        /// <summary>
        /// Exported for bindings; its SelectedObject drives both the type filter and the observer
        /// registered in AwakeFromNib.
        /// </summary>
        readonly SimpleTreeModel categoriesModel = new SimpleTreeModel();
        readonly ReportItemTypeListViewModel typesViewModel = new ReportItemTypeListViewModel();
        /// <summary>
        /// Holds every type; the filtering is done only by ReportTypesArrayController when it
        /// arranges objects.
        /// </summary>
        readonly BaseArrayModel typesModel = new SimpleArrayModel();

        public ReportListViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ReportListViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named ReportList in the main bundle.
        /// </summary>
        public ReportListViewController() : base("ReportList", NSBundle.MainBundle)
        {
        }

        public ReportListViewController(string type)
        {
            reportType = type;
        }

        [Outlet]
        ReportTypesArrayController acTypes { get; set; }

        [Outlet]
        SimpleCollectionView cvTypes { get; set; }

        [Outlet]
        NSOutlineView ovCategories { get; set; }

        [Outlet]
        NSTreeController tcCategories { get; set; }

        /// <summary>
        /// Each outlet is disposed and nulled only if set, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acTypes != null)
            {
                acTypes.Dispose();
                acTypes = null;
            }

            if (cvTypes != null)
            {
                cvTypes.Dispose();
                cvTypes = null;
            }

            if (ovCategories != null)
            {
                ovCategories.Dispose();
                ovCategories = null;
            }

            if (tcCategories != null)
            {
                tcCategories.Dispose();
                tcCategories = null;
            }
        }

        [Export("categoriesModel")]
        public SimpleTreeModel CategoriesModel
        {
            get { return categoriesModel; }
        }

        public ReportDescriptor[] CurrentReport
        {
            get
            {
                // Returns an empty array rather than null when nothing is selected.
                if (!acTypes.SelectedObjects.Any())
                {
                    return new ReportDescriptor[0];
                }

                var reports = new List<ReportDescriptor>();
                // Selected entries without a content item or descriptor are skipped, so three
                // selected types with one null descriptor give an array of two.
                foreach (var selectedObj in acTypes.SelectedObjects)
                {
                    var item = ((BindingNode) selectedObj).GetContentObject<ReportItem>();
                    if (item != null && item.ReportDescriptor != null)
                    {
                        reports.Add(item.ReportDescriptor);
                    }
                }

                return reports.ToArray();
            }
        }

        [Export("typesModel")]
        public BaseArrayModel TypesModel
        {
            get { return typesModel; }
        }

        public new ReportListView View
        {
            get
            {
                // Throws InvalidCastException if the loaded view is not a ReportListView.
                return (ReportListView)base.View;
            }
        }

        [Register("ReportTypesArrayController")]
        class ReportTypesArrayController : NSArrayController
        {
            /// <summary>
            /// Points back to the owning controller, so the filter can read its category selection
            /// and view model; AwakeFromNib sets it.
            /// </summary>
            ReportListViewController container;

            public ReportTypesArrayController (System.IntPtr handle) : base (handle)
            {
            }

            internal ReportListViewController Container
            {
                set
                {
                    this.container = value;
                }

                get
                {
                    return this.container;
                }
            }

            public override NSObject[] ArrangeObjects(NSObject[] objects)
            {
                var filteredObjects = new List<BindingNode>();

                // Reading Container here needs AwakeFromNib to have set it before any arrange
                // call, or this throws NullReferenceException.
                var selectedCategory = (TreeNode) Container.CategoriesModel.SelectedObject;

                // With no category selected the arranged list is empty, so no types show at all.
                if (selectedCategory == null)
                {
                    var objs = filteredObjects.ToArray();
                    return base.ArrangeObjects(objs);
                }

                var selection = ((BindingNode) selectedCategory).GetContentObject<ReportItem>();

                // Each object is cast to BindingNode and kept only when CanDisplay accepts its
                // ReportItem for the selected category's ReportItem.
                foreach (BindingNode itemObj in objects)
                {
                    var item = itemObj.GetContentObject<ReportItem>();
                    if (Container.typesViewModel.CanDisplay(item, selection))
                    {
                        filteredObjects.Add(itemObj);
                    }
                }
 
                var objs2 = filteredObjects.ToArray();
                return base.ArrangeObjects(objs2);
            }
        }

	    public override void AwakeFromNib()
	    {
	        // Loaded first, because the images, categories and types used below all come from the
	        // view model.
	        typesViewModel.Load();

            // Set before the models are filled, since filling them can make the array controller
            // arrange and read Container.
            acTypes.Container = this;
	        cvTypes.Images = typesViewModel.TypeImages;
            ovCategories.Delegate = new CategoriesOutlinedViewDelegate(typesViewModel.CategoryImages);
            cvTypes.OnDoubleClick += CvTypes_OnDoubleClick;

            CategoriesModel.InsertObjects(typesViewModel.Categories.ToArray());
            var arr = typesViewModel.Types.ToArray();
            // Culture-aware ordinal-free comparison by Text, e.g. "Usage" sorts before "Zones".
            Array.Sort(arr, (i1,i2) => (int) string.Compare(i1.Text, i2.Text));
            TypesModel.InsertObjects(arr);

	        // Registered with no options and a zero context, so ObserveValue tells its
	        // notifications apart only by object and key path.
	        CategoriesModel.AddObserver(this, Constants.SelectedObject, default(NSKeyValueObservingOptions), IntPtr.Zero);

	        base.AwakeFromNib();

	        // A zero delay defers InitializeTree to a later pass of the run loop instead of
	        // running it here.
	        this.PerformSelector(new Selector("initializeTree"), null, 0);
        }

	    [Export("initializeTree")]
        public void InitializeTree()
	    {
	        // Expanding first makes every nested category a row, so row 0 is the first top-level
	        // category.
	        ovCategories.ExpandAll();
	        // Selects the first row whenever at least one row exists after expanding.
	        if (ovCategories.RowCount > 0)
	        {
	            ovCategories.SelectRow(0, false);
	        }
        }

	    public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
	    {
	        if (ofObject == CategoriesModel)
	        {
	            if (keyPath == Constants.SelectedObject)
	            {
	                // Re-runs ArrangeObjects, so the types shown match the new category.
	                acTypes.RearrangeObjects();

	                // A selection of -1 means no row is selected; selecting row 0 keeps a
	                // category, and so a type filter, in place.
	                if (ovCategories.SelectedRow == -1)
	                {
	                    ovCategories.SelectRow(0, false);
                    }

                    // Selects the first filtered type, so CurrentReport has something to return
                    // right after the category changes.
                    acTypes.SelectionIndex = 0;
	            }
	        }
	    }

	    public override bool Release()
	    {
	        if (base.Release())
	        {
	            // Pairs with the AddObserver in AwakeFromNib; the observer is removed only when
	            // the base release reports success.
	            CategoriesModel.RemoveObserver(this, Constants.SelectedObject, IntPtr.Zero);
	            return true;
	        }
	        return false;
	    }

	    void ClickOk()
	    {
            // Clicking the host's OK button runs the dialog's normal OK path instead of closing it
            // directly.
            DialogHost.OKButton.PerformClick(this);
        }

        void CvTypes_OnDoubleClick(object sender, EventArgs e)
        {
            ClickOk();
        }

	    class CategoriesOutlinedViewDelegate : NSOutlineViewDelegate
	    {
	        readonly ImageListIndexToImageTransformer trans;

            public CategoriesOutlinedViewDelegate(ImageList iList)
            {
                this.trans = new ImageListIndexToImageTransformer(iList);
            }

	        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
	        {
	            // Reuses or creates a cell with the DefaultGroupTableCellView identifier, then
	            // rebinds it to the current item.
	            var view = (NSTableCellView) outlineView.MakeView("DefaultGroupTableCellView", this);
	            view.TextField.Bind("value".ToNSString(), item, "Text", ObjectHelper.NSDictionaryEmpty);
	            // The transformer turns the item's Icon value, an index into the image list, into
	            // the image the image view shows.
	            view.ImageView.Bind("value".ToNSString(), item, "Icon", NSDictionary.FromObjectAndKey(trans, AppkitConstants.NSValueTransformerBindingOption));
                return view;
            }
	    }
    }
}
