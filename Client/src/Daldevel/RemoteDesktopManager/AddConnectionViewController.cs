/*
 * Runs the macOS dialog where the user picks one or more connection or data entry types, grouped
 * by category, and turns that choice into new Connection objects. AwakeFromNib loads the view
 * model, fills a category tree model and an alphabetically sorted types model, and binds them
 * through a tree controller and an array controller to the outline and collection views. Changing
 * the category, a Tools menu option or the search text rearranges the types controller, whose
 * ArrangeObjects filters the types against the selected category and the options. GetList reads
 * the current selection, and the options are saved when the dialog closes by OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AddConnectionViewController")]
    public class AddConnectionViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Export key of CategoriesModel; the tree controller's binding key paths in AwakeFromNib
        /// start with this same string.
        /// </summary>
        private const string CategoriesModelKey = "categoriesModel";

        /// <summary>
        /// Export key of TypesModel, used as the first part of the types controller's contentArray
        /// key path.
        /// </summary>
        private const string TypesModelKey = "typesModel";

        #endregion

        [Outlet]
        NSOutlineView ovCategories { get; set; }

        [Outlet]
        NSTreeController tcCategories { get; set; }

        [Outlet]
        NSSearchField sfType { get; set; }

        [Outlet]
        TypesArrayController acTypes { get; set; }

        [Outlet]
        SimpleCollectionView cvTypes { get; set; }

        /// <summary>
        /// Each outlet is disposed and cleared on its own, so outlets that were never connected are
        /// skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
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

            if (sfType != null)
            {
                sfType.Dispose();
                sfType = null;
            }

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
        }

        public int AddBatch
        {
            get { return 1; }
        }

        /// <summary>
        /// The Tools pull-down is the only extra control handed to the dialog host.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {ToolsPopupButton};

        private readonly SimpleTreeModel categoriesModel = new SimpleTreeModel();
        /// <summary>
        /// Set only by the constructor that takes it; the handle and coder constructors leave it
        /// null, yet AwakeFromNib and the types filter both read it.
        /// </summary>
        private readonly ConnectionItemListViewModel m_connectionItemListViewModel;

        public AddConnectionViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AddConnectionViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the AddEntryView nib in the main bundle.
        /// </summary>
        public AddConnectionViewController(ConnectionItemListViewModel connectionItemListViewModel) : base("AddEntryView", NSBundle.MainBundle)
        {
            m_connectionItemListViewModel = connectionItemListViewModel;
        }

        [Export(CategoriesModelKey)]
        public SimpleTreeModel CategoriesModel => categoriesModel;

        private readonly NSPopUpButton ToolsPopupButton = new NSPopUpButton();
        
        private readonly BaseArrayModel typesModel = new SimpleArrayModel();

        /// <summary>
        /// Builds one connection per selected item that has a Connection. If the item has a default
        /// template id, the template service creates a new one, and the item's own Connection is
        /// used if that returns null. Without a template id, the item's Connection is used
        /// directly. Items without a Connection are skipped, and no selection gives an empty array.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                if (!acTypes.SelectedObjects.Any())
                {
                    return new Connection[] {};
                }

                List<Connection> connections = new List<Connection>();

                foreach (var o in acTypes.SelectedObjects)
                {
                    var content = ((BindingNode)o).GetContentObject<ConnectionItemView>();
                    if (content != null && content.Connection != null)
                    {
                        Connection c;
                        if (string.IsNullOrEmpty(content.DefaultTemplateId))
                        {
                            c = content.Connection;
                        }
                        else
                        {
                            c = Kernel.TemplateService.CreateDefaultTypeTemplate(content.DefaultTemplateId, content.SubTemplateId, true, string.Empty, true);
                            if (c == null)
                            {
                                c = content.Connection;
                            }
                        }

                        if (c != null)
                        {
                            connections.Add(c);
                            if (!string.IsNullOrEmpty(content.SubTemplateId))
                            {
                                // When the item's own Connection was used, the sub-template is
                                // applied to that object, which the item keeps.
                                content.SubTemplateDescriptor.Apply(c);
                            }
                        }
                    }
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// An item holding both a Connection and a DataEntryTemplate shows up here and in
        /// CurrentConnections.
        /// </summary>
        public DataEntryTemplate[] CurrentDataEntryTemplates
        {
            get
            {
                if (!acTypes.SelectedObjects.Any())
                {
                    return new DataEntryTemplate[] { };
                }

                List<DataEntryTemplate> dets = new List<DataEntryTemplate>();

                foreach (var o in acTypes.SelectedObjects)
                {
                    var content = ((BindingNode)o).GetContentObject<ConnectionItemView>();
                    if (content != null && content.DataEntryTemplate != null)
                    {
                        dets.Add(content.DataEntryTemplate);
                    }
                }

                return dets.ToArray();
            }
        }

        [Export(TypesModelKey)]
        public BaseArrayModel TypesModel => typesModel;

        public new AddConnectionView View => (AddConnectionView) base.View;

        /// <summary>
        /// Exported so the Tools menu item can bind to it. The setter sends will/did-change notices
        /// so the bound item shows the new state, then filters the types again.
        /// </summary>
        [Export("showDeprecatedEntry")]
        bool ShowDeprecatedEntry
        {
            get { return OptionManager.Options.ShowDeprecatedEntry; }
            set
            {
                WillChangeValue("showDeprecatedEntry");
                OptionManager.Options.ShowDeprecatedEntry = value;
                DidChangeValue("showDeprecatedEntry");
                OnUpdateFilterByOptions();
            }
        }

        /// <summary>
        /// Same pattern as ShowDeprecatedEntry, stored in the ShowSubTemplateInAddEntry option.
        /// </summary>
        [Export("showSubTemplateInDataEntry")]
        bool ShowSubTemplateInDataEntry
        {
            get { return OptionManager.Options.ShowSubTemplateInAddEntry; }
            set
            {
                WillChangeValue("showSubTemplateInDataEntry");
                OptionManager.Options.ShowSubTemplateInAddEntry = value;
                DidChangeValue("showSubTemplateInDataEntry");
                OnUpdateFilterByOptions();
            }
        }

        /// <summary>
        /// The view model is loaded first because the images, categories and types below all come
        /// from it. acTypes.Container is set before the types content is bound, because
        /// ArrangeObjects reads Container.
        /// </summary>
        public override void AwakeFromNib()
        {
            m_connectionItemListViewModel.Load();


            ToolsPopupButton.PullsDown = true;
            ((NSButton)ToolsPopupButton).BezelStyle = NSBezelStyle.Rounded;
            ((NSButton)ToolsPopupButton).SetButtonType(NSButtonType.MomentaryPushIn);
            ((NSButton)ToolsPopupButton).Alignment = NSTextAlignment.Center;
            var ToolsPopupMenu = new NSMenu();
            
            // A pull-down menu shows its first item as the button title, so this item labels the
            // button and is not an option.
            ToolsPopupMenu.AddItem(new NSMenuItem { Title = UIResources.butSettings });
            
            // A click toggles the property, and the value binding shows the option's current state
            // on the item.
            var mnuShowDeprecatedEntry = new NSMenuItem(UIResources.mnuShowDeprecatedEntry, mnuShowDeprecatedEntryClick);
            mnuShowDeprecatedEntry.Bind("value", this, "showDeprecatedEntry", null);
            ToolsPopupMenu.AddItem(mnuShowDeprecatedEntry);

            var mnuShowSubTypes = new NSMenuItem(UIResources.mnuShowSubTypes, mnuShowSubTypesClick);

            mnuShowSubTypes.Bind("value", this, "showSubTemplateInDataEntry", null);
            ToolsPopupMenu.AddItem(mnuShowSubTypes);

            ToolsPopupButton.Menu = ToolsPopupMenu;

            acTypes.Container = this;

            cvTypes.Images = m_connectionItemListViewModel.TypeImages;
            
            ovCategories.Delegate = new ImageListOutlineViewDelegate(m_connectionItemListViewModel.CategoryImages);

            // The categories and types, as the nib binds them: the tree controller holds the categories model's nodes
            // and its selection, the outline view shows the controller's nodes and selection, and the types controller
            // holds the types model's content.
            tcCategories.ChildrenKeyPath = "children";
            tcCategories.LeafKeyPath = "isLeaf";
            tcCategories.Bind("contentArray", this, "categoriesModel.content", ObjectHelper.NSDictionaryEmpty);
            tcCategories.Bind("selectionIndexPaths", this, "categoriesModel.selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);
            ovCategories.Bind("content", tcCategories, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            ovCategories.Bind("selectionIndexPaths", tcCategories, "selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);
            acTypes.Bind("contentArray", this, "typesModel.content", ObjectHelper.NSDictionaryEmpty);


            // A double-click presses OK, so OnBeforeOKClick runs just as for a normal click.
            cvTypes.OnDoubleClick += (sender, e) => { AcceptDialog(); };
            // OK is enabled or disabled by the types controller's canAdd key.
            DialogHost.OKButton.Bind(new NSString("enabled"), acTypes, "canAdd", new NSDictionary());

            sfType.PlaceholderString = UIResources.txtFilterCueBanner;
            sfType.Delegate = new RDMSearchFieldDelegate(this);

            categoriesModel.InsertObjects(m_connectionItemListViewModel.Categories.ToArray());
            var types = m_connectionItemListViewModel.Types.ToArray();
            // Sorts by display text, ignoring case.
            Array.Sort(types, (left, right) => string.Compare(left.Text, right.Text, StringComparison.OrdinalIgnoreCase));
            typesModel.InsertObjects(types);

            // On each category change, the types are filtered again. If the outline has no
            // selected row, the first row is selected. Then the first visible type is selected.
            ObservingHandler.StartObserving(CategoriesModel, "selectedObject", NSKeyValueObservingOptions.New, (key, o, dictionary) =>
            {
                acTypes.RearrangeObjects();

                if (ovCategories.SelectedRow == -1)
                {
                    ovCategories.SelectRow(0, false);
                }
                acTypes.SelectionIndex = 0;
            });

            base.AwakeFromNib();
            // Delayed with zero delay, so InitializeTree runs on a later run-loop pass, after this
            // nib-loading pass has finished.
            PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0.0d);
        }

        /// <summary>
        /// Cloned connections from CurrentConnections come first, then one connection per selected
        /// data entry template. Both getters rebuild their result on each call, so the template
        /// service is called again each time.
        /// </summary>
        public Connection[] GetList()
        {
            List<Connection> lstConnections = new List<Connection>();
            foreach (Connection c in CurrentConnections)
            {
                Connection server = c.Clone(false, true);
                lstConnections.Add(server);
            }

            foreach (DataEntryTemplate det in CurrentDataEntryTemplates)
            {
                var server = DataEntryConnectionTypeManager.CreateConnection(det);
                lstConnections.Add(server);
            }

            return lstConnections.ToArray();
        }

        [Export("initializeTree")]
        public void InitializeTree()
        {
            ovCategories.ExpandAll();
            // The check avoids selecting a row in an empty tree.
            if (ovCategories.RowCount > 0)
            {
                ovCategories.SelectRow((nint)0, false);
            }
        }

        /// <summary>
        /// A false from the base check keeps the dialog open and skips the save. Otherwise, options
        /// toggled through the Tools menu are saved.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            OptionManager.SaveOptions(false);

            return true;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Options are saved on Cancel too, so filter choices persist even when nothing is added.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            OptionManager.SaveOptions(false);

            return true;
        }

        void mnuShowDeprecatedEntryClick(object sender, EventArgs e)
        {
            ShowDeprecatedEntry = !ShowDeprecatedEntry;
        }

        void mnuShowSubTypesClick(object sender, EventArgs e)
        {
            ShowSubTemplateInDataEntry = !ShowSubTemplateInDataEntry;
        }

        void AcceptDialog()
        {
            if (DialogHost != null)
            {
                DialogHost.OKButton.PerformClick(this);
            }
        }

        void OnUpdateFilterByOptions()
        {
            // Guards calls made before the types controller outlet is connected.
            if (acTypes == null)
            {
                return;
            }

            acTypes.RearrangeObjects();
        }

        /// <summary>
        /// There is no early return, and each match replaces the selection, so the last matching
        /// arranged item ends up selected.
        /// </summary>
        void SetSelectedConnectionType(ConnectionType connectionType)
        {
            foreach (var o in acTypes.ArrangedObjects())
            {
                var content = ((BindingNode)o).GetContentObject<ConnectionItemView>();
                if (content != null)
                {
                    if (content.Connection != null)
                    {
                        if (content.Connection.ConnectionType == connectionType)
                        {
                            acTypes.SelectedObjects = new NSObject[]
                            {
                                o
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first arranged item with this Id and stops. If none matches, it falls back
        /// to a default connection type chosen by ApplicationManager.IsRemoteDesktopManager.
        /// </summary>
        void SetSelectedTypeId(string id)
        {
            foreach (var o in acTypes.ArrangedObjects())
            {
                var content = ((BindingNode)o).GetContentObject<ConnectionItemView>();
                if (content != null && content.Id == id)
                {
                    acTypes.SelectedObjects = new NSObject[]
                    {
                        o
                    };
                    return;
                }
            }

            if (ApplicationManager.IsRemoteDesktopManager)
            {
                SetSelectedConnectionType(ConnectionType.RemoteDesktopConnection);
            }
            else
            {
                SetSelectedConnectionType(ConnectionType.FromFileBase64FileSystemConnection);
            }
        }

        /// <summary>
        /// Moves the selection forward and wraps around. With 4 items, index 3 goes to 0 and index
        /// 1 goes to 2; with no selection it starts at 0. It then scrolls the first selected item
        /// of the collection view into view.
        /// </summary>
        void SelectNext()
        {
            var arrangedObjects = acTypes.ArrangedObjects();
            if (arrangedObjects == null || arrangedObjects.Length == 0)
            {
                return;
            }

            if ((long)acTypes.SelectionIndex == arrangedObjects.Length - 1L || acTypes.SelectedObjects == null || acTypes.SelectedObjects.Length == 0)
            {
                acTypes.SelectionIndex = 0;
            }
            else
            {
                acTypes.SelectionIndex = acTypes.SelectionIndex + 1;
            }
            CoreGraphics.CGRect rect = cvTypes.FrameForItemAtIndex((int)cvTypes.SelectionIndexes.First());
            bool tmp = cvTypes.ScrollRectToVisible(rect);
        }

        /// <summary>
        /// Moves the selection back and wraps around. With 4 items, index 0, or no selection, goes
        /// to index 3; index 2 goes to 1.
        /// </summary>
        void SelectPrevious()
        {
            var arrangedObjects = acTypes.ArrangedObjects();
            if (arrangedObjects == null || arrangedObjects.Length == 0)
            {
                return;
            }

            if (acTypes.SelectionIndex == 0 || acTypes.SelectedObjects == null || acTypes.SelectedObjects.Length == 0)
            {
                acTypes.SelectionIndex = (nuint)arrangedObjects.Length - 1;
            }
            else
            {
                acTypes.SelectionIndex = acTypes.SelectionIndex - 1;
            }

            CoreGraphics.CGRect rect = cvTypes.FrameForItemAtIndex((int)cvTypes.SelectionIndexes.First());
            bool tmp = cvTypes.ScrollRectToVisible(rect);
        }

        /// <summary>
        /// Builds each category row from the nib's DataTemplateView cell. The text is bound to the
        /// node's Text, and the image to its ImageIndex, passed through a transformer that looks
        /// the index up in the category image list.
        /// </summary>
        class ImageListOutlineViewDelegate : NSOutlineViewDelegate
        {
            readonly ImageListIndexToImageTransformer IndexToImageTransformer;

            public ImageListOutlineViewDelegate(Core.Graphics.ImageList imageList)
            {
                IndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var cell = (NSTableCellView)outlineView.MakeView("DataTemplateView", this);
                cell.TextField.Bind("value", item, "Text", null);
                cell.ImageView.Bind(new NSString("value"), item, "ImageIndex", NSDictionary.FromObjectAndKey(IndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
                return cell;
            }
        }

        /// <summary>
        /// Turns the Down and Up arrow commands in the search field into SelectNext and
        /// SelectPrevious, so types can be browsed while typing. Returning true stops the field's
        /// own handling; other commands return false so normal editing goes on.
        /// </summary>
        class RDMSearchFieldDelegate : NSSearchFieldDelegate
        {
            readonly AddConnectionViewController Container;

            public RDMSearchFieldDelegate(AddConnectionViewController container)
            {
                Container = container;
            }

            public override bool DoCommandBySelector(NSControl control, NSTextView textView, ObjCRuntime.Selector commandSelector)
            {
                if (commandSelector.Name == "moveDown:")
                {
                    Container.SelectNext();
                    return true;
                }
                if (commandSelector.Name == "moveUp:")
                {
                    Container.SelectPrevious();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Registered so the nib can create it. Container must be set before any arrangement runs.
        /// </summary>
        [Register("TypesArrayController")]
        class TypesArrayController : NSArrayController
        {
            AddConnectionViewController container;
            internal AddConnectionViewController Container
            {
                get { return container; }
                set { container = value; }
            }

            public TypesArrayController(IntPtr handle) : base(handle) { }

            /// <summary>
            /// An item is hidden when it is deprecated and deprecated entries are off, when it is a
            /// sub-template and sub-templates are off, or when it is excluded from the free edition
            /// and the free edition is running.
            /// </summary>
            bool HiddenByDefinition(ConnectionItemView element)
            {
                if (element.IsDeprecated)
                {
                    if (!Container.ShowDeprecatedEntry)
                    {
                        return true;
                    }
                }

                if (element.IsSubTemplate)
                {
                    if (!Container.ShowSubTemplateInDataEntry)
                    {
                        return true;
                    }
                }

                if (element.IsExcludedFromFree)
                {
                    if (Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsFreeEdition)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// With no selected category, the result is empty. Otherwise it keeps each item that is
            /// not hidden and that CanDisplay allows for the selected category. base.ArrangeObjects
            /// then applies the controller's own filter predicate and sort descriptors.
            /// </summary>
            public override NSObject[] ArrangeObjects(NSObject[] objects)
            {
                List<BindingNode> sortedArray = new List<BindingNode>();

                var itemView = (TreeNode)Container.CategoriesModel.SelectedObject;

                if (itemView == null)
                {
                    NSObject[] returnValue = sortedArray.ToArray();
                    return base.ArrangeObjects(returnValue);
                }

                var parent = itemView.GetContentObject<ConnectionItemView>();

                foreach (BindingNode o in objects)
                {
                    var col = o.GetContentObject<ConnectionItemView>();
                    if (HiddenByDefinition(col))
                    {
                        continue;
                    }

                    if (Container.m_connectionItemListViewModel.CanDisplay(col, parent))
                    {
                        // For a Type1 category with blank search text, only general items remain;
                        // once any non-blank text is typed, every displayable item in that
                        // category is shown.
                        if (parent.ItemType == ItemTypeEnum.Type1)
                        {
                            if (string.IsNullOrWhiteSpace(Container.sfType.StringValue))
                            {
                                if (!col.IsGeneral)
                                {
                                    continue;
                                }
                            }
                        }

                        sortedArray.Add(o);
                    }
                }

                NSObject[] returnValue2 = sortedArray.ToArray();
                return base.ArrangeObjects(returnValue2);
            }
        }
    }
}
