/*
 * Lists the available data source types in a collection view, filtered by the category picked in
 * an outline view (All, Individual or Team) and by the option to show deprecated types, so the
 * user can pick one type to add. AwakeFromNib builds the category tree, wires the bindings between
 * the tree model, tree controller and outline view, and fills the array controller with one model
 * per type. The array controller's ArrangeObjects reads the selected category node back through
 * its Container reference and drops entries that do not match. Changing the category or the
 * deprecated checkbox re-arranges the list. The dialog's OK button is enabled only while a type is
 * selected.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Core.Graphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AddDataSourceViewController")]
    public class AddDataSourceViewController : BaseViewController
    {
        #region Outlets

#pragma warning disable 0169
        [Outlet]
        private DataSourcesArrayController acDataSources { get; set; }

        [Outlet]
        private SimpleCollectionView cvDataSources { get; set; }

        [Outlet]
        private NSOutlineView ovCategories { get; set; }

        [Outlet]
        private NSTreeController tcCategories { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (acDataSources != null)
            {
                acDataSources.Dispose();
                acDataSources = null;
            }

            if (ovCategories != null)
            {
                ovCategories.Dispose();
                ovCategories = null;
            }

            if (cvDataSources != null)
            {
                cvDataSources.Dispose();
                cvDataSources = null;
            }
        }
#pragma warning restore 0169

        #endregion

        /// <summary>
        /// The deprecated checkbox is handed to the dialog host as an extra control rather than
        /// placed in this view.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnShowDeprecatedDataSource };

        public AddDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AddDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Without an explicit list, every data source type known to the kernel's service is
        /// offered.
        /// </summary>
        public AddDataSourceViewController() : base("AddDataSourceView", NSBundle.MainBundle)
        {
            _dataSourceTypes = Kernel.DataSourceTypeService.DataSourceTypes;
        }

        public AddDataSourceViewController(BaseConnectionDataSource[] dataSources) : base("AddDataSourceView", NSBundle.MainBundle)
        {
            _dataSourceTypes = dataSources;
        }

        private readonly BaseConnectionDataSource[] _dataSourceTypes;

        [Export("categoriesModel")]
        public SimpleTreeModel CategoriesModel => _categoriesModel;

        private readonly SimpleTreeModel _categoriesModel = new SimpleTreeModel();

        private readonly NSButton _btnShowDeprecatedDataSource = new NSButton();

        /// <summary>
        /// Key-value coded property that the deprecated checkbox is bound to; the option itself
        /// lives in the shared options, not in this controller.
        /// </summary>
        [Export("showDeprecatedDataSources")]
        bool ShowDeprecatedDataSources
        {
            get
            {
                return OptionManager.Options.ShowDeprecatedDataSource;
            }
            set
            {
                // The will/did change notifications keep the bound checkbox in step, because the
                // value is stored outside this object.
                WillChangeValue("showDeprecatedDataSources");
                OptionManager.Options.ShowDeprecatedDataSource = value;
                DidChangeValue("showDeprecatedDataSources");

                OptionManager.SaveOptions(false);

                // Re-arranging re-runs FindObject, which reads the option just saved, so
                // deprecated entries appear or disappear at once.
                acDataSources.RearrangeObjects();
            }
        }

        /// <summary>
        /// Needs at least one selected entry: indexing an empty SelectedObjects array throws. The
        /// OK button's binding to the selection count keeps OK disabled while nothing is selected.
        /// </summary>
        public BaseConnectionDataSource CurrentDataSourceType => ((BaseConnectionDataSourceModel)acDataSources.SelectedObjects[0]).DataSource;

        private readonly ImageList _imageList = new ImageList();

        public AddDataSourceView View => (AddDataSourceView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            _btnShowDeprecatedDataSource.SetButtonType(NSButtonType.Switch);
            _btnShowDeprecatedDataSource.Title = UIResources.lblShowDeprecatedDataSource;
            _btnShowDeprecatedDataSource.Bind("value", this, "showDeprecatedDataSources", null);

            // The order of these images matters: their indexes 0, 1 and 2 are the ImageIndex
            // values of the All, Individual and Team nodes below.
            _imageList.Images.Add(ImageResources.NavAllSmall);
            _imageList.Images.Add(ImageResources.NavDocumentSmall);
            _imageList.Images.Add(ImageResources.NavDataSourcesSmall);

            ovCategories.Delegate = new AddDataSourceValueTemplatedOutlineViewDelegate(_imageList);

            // The categories, as the nib binds them: the tree controller holds the model's nodes and its selection,
            // and the outline view shows the controller's nodes and selection.
            tcCategories.ChildrenKeyPath = "children";
            tcCategories.LeafKeyPath = "isLeaf";
            tcCategories.Bind("contentArray", this, "categoriesModel.content", ObjectHelper.NSDictionaryEmpty);
            tcCategories.Bind("selectionIndexPaths", this, "categoriesModel.selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);
            ovCategories.Bind("content", tcCategories, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            ovCategories.Bind("selectionIndexPaths", tcCategories, "selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);


            // ImageIndex doubles as the category key read by FindObject: 0 shows every category, 1
            // shows Individual, and any other value shows Team.
            var allItemGroup = new TreeNode(UIResources.lblAll) { ImageIndex = 0 };
            allItemGroup.Children.Add(new TreeNode(UIResources.lblIndividual) { ImageIndex = 1 });
            allItemGroup.Children.Add(new TreeNode(UIResources.lblTeam) { ImageIndex = 2 });



            var indexSet = _categoriesModel.InsertObject(allItemGroup);

            if (DialogHost != null)
            {
                // A selection count of zero disables OK, and any positive count enables it.
                DialogHost.OKButton.Bind(new NSString("Enabled"), acDataSources, "selectedObjects.@count", new NSDictionary());
            }


            cvDataSources.AutoBindItem = false;
            // Double-clicking an item acts like pressing OK.
            cvDataSources.OnDoubleClick += (s,e) => HandleOKClick();

            // WORKAROUND: NSArrayController DataSources doesn't work through bindings
            acDataSources.Container = this;

            // Container must be set before any objects are added or arranged, because FindObject
            // reads the selected category through it.
            foreach (var dataSource in _dataSourceTypes)
            {
                acDataSources.AddObject(new BaseConnectionDataSourceModel(dataSource));
            }

            // Sorts by Name, ascending; base.ArrangeObjects applies this order after the filtering
            // in ArrangeObjects.
            acDataSources.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
            acDataSources.RearrangeObjects();

            // The Initial option runs the handler once right away, so the first filter and
            // selection are applied without waiting for the user to change the category.
            ObservingHandler.StartObserving(CategoriesModel, "selectedObject", NSKeyValueObservingOptions.Initial, OnCategoryModelPropertyChanged);

            // A zero delay queues expandAll on the run loop, so it runs after this method returns
            // and the bindings have filled the outline view.
            PerformSelector(new Selector("expandAll"), null, 0);
        }

        [Export("expandAll")]
        public void ExpandAll()
        {
            ovCategories.ExpandAll();
        }
        void OnCategoryModelPropertyChanged()
        {
            acDataSources.RearrangeObjects();
            // Each category change selects the first item of the newly filtered list.
            acDataSources.SelectionIndex = 0;
        }

        void HandleOKClick()
        {
            // Clicking through the host's OK button sends a double-click through the same path as
            // a normal OK.
            if(DialogHost != null)
                DialogHost.OKButton.PerformClick(this);
        }

        /// <summary>
        /// Array controller that filters the data source models against the current category and
        /// the deprecated option before the base class sorts them.
        /// </summary>
        [Register("DataSourcesArrayController")]
        class DataSourcesArrayController : NSArrayController
        {
            internal AddDataSourceViewController Container { get; set; }

            public DataSourcesArrayController(IntPtr p) : base(p)
            {
            }

            public override NSObject[] ArrangeObjects(NSObject[] objects)
            {
                var filteredArray = new List<BaseConnectionDataSourceModel>();

                // Every arranged object is expected to be a BaseConnectionDataSourceModel; any
                // other type throws on the cast.
                foreach (BaseConnectionDataSourceModel item in objects)
                {
                    if (FindObject(item.DataSource))
                    {
                        filteredArray.Add(item);
                    }
                }

                var final = filteredArray.ToArray();

                return base.ArrangeObjects(final);
            }

            /// <summary>
            /// Decides whether one type is listed. Internal types are never listed, and deprecated
            /// ones only when the option is on. Otherwise the category node decides; for example,
            /// with Team selected (ImageIndex 2) only types whose category is Team pass.
            /// </summary>
            bool FindObject(BaseConnectionDataSource ds)
            {
                if(ds.IsInternal)
                    return false;

                if (ds.IsDeprecated)
                {
                    if (!OptionManager.Options.ShowDeprecatedDataSource)
                        return false;
                }


                // Requires a selected category node; the tree starts with the All node and its two
                // children.
                int value = ((TreeNode)Container.CategoriesModel.SelectedObject).ImageIndex;

                if (value == 0)
                    return true;
                if (value == 1)
                    return ds.DataSourceCategory == DataSourceCategory.Individual;

                return ds.DataSourceCategory == DataSourceCategory.Team;
            }
        }

        private class AddDataSourceValueTemplatedOutlineViewDelegate : NSOutlineViewDelegate
        {
            readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;

            public AddDataSourceValueTemplatedOutlineViewDelegate(ImageList imageList) : base()
            {
                _imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            /// <summary>
            /// Each row reuses the "titleImageCell" view. Its text binds to the node's value, and
            /// its image binds to ImageIndex through a transformer that turns the index into an
            /// image from the shared list.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var result = (NSTableCellView)outlineView.MakeView("titleImageCell", this);
                result.TextField.Bind(new NSString("value"), item, "value", ObjectHelper.NSDictionaryEmpty);

                result.ImageView.Bind(new NSString("value"), item, "ImageIndex", NSDictionary.FromObjectAndKey(_imageListIndexToImageTransformer, Client.AppkitConstants.NSValueTransformerBindingOption));
                return result;
            }
        }
    }
}
