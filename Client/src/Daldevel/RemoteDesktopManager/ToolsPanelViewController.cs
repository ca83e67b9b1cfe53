/*
 * Shows menu actions as buttons in a collection view split into five fixed sections. Add wraps
 * each menu item in a DashboardButton, watches its hidden key, and rebuilds the sections.
 * RefreshVisibleActions refills each section's ButtonList from the master list, filtered by
 * visibility, section index and an optional ShouldDisplay predicate, then reloads the view. The
 * data source and the layout delegate read the same dictionary and map on-screen section numbers
 * to entries through GetVisibleSection. When the view is narrower than 65 points it switches to
 * small icons without headers. Layout passes restart a 100 ms one-shot timer that refreshes once
 * they settle.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ToolsPanelViewController")]
    public class ToolsPanelViewController : BaseViewController
    {
        /// <summary>
        /// Master list of every added button, hidden ones included; the section lists in data are
        /// filtered copies rebuilt from it.
        /// </summary>
        private readonly List<DashboardButton> dashboardButtons = new List<DashboardButton>();

        /// <summary>
        /// Keys 0 to 4 are added in Initialize. Every loop reads data[i] for i from 0 to Count - 1,
        /// so the keys must stay contiguous from zero.
        /// </summary>
        private readonly Dictionary<int, SectionModel> data = new Dictionary<int, SectionModel>();

        /// <summary>
        /// Maps a collection section index to its dictionary entry, skipping entries with no
        /// displayable button, as GetNumberOfSections counts them.
        /// </summary>
        private static SectionModel GetVisibleSection(Dictionary<int, SectionModel> data, int section)
        {
            // visibleIndex counts entries that have a displayable button. For example, if entries
            // 0 and 2 have one and entry 1 is empty, section 1 maps to data[2].
            int visibleIndex = -1;
            for (int i = 0; i < data.Count; i++)
            {
                // This filter matches the one in GetNumberOfSections, so both agree on which
                // entries are on screen; ShouldDisplay is invoked again on each call.
                if (data[i].ButtonList.Any(b => b.Item.Visible && b.SectionIndex == i && (b.ShouldDisplay == null || b.ShouldDisplay())))
                {
                    visibleIndex++;
                    if (visibleIndex == section)
                    {
                        return data[i];
                    }
                }
            }

            // Falls back to the raw key when fewer entries are visible than the index asked for; a
            // key missing from data throws KeyNotFoundException.
            return data[section];
        }

        /// <summary>
        /// Holds the key-value observations on each added item's hidden key. Clear removes them,
        /// and Release disposes the handler.
        /// </summary>
        private readonly ObservingHandler observingHandler = new ObservingHandler();

        /// <summary>
        /// 100 ms interval; AwakeFromNib makes it one-shot so that it debounces the refreshes
        /// triggered by layout.
        /// </summary>
        private readonly Timer refreshTimer = new Timer(100);

        public ToolsPanelViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ToolsPanelViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the ActionPanelView nib from the main bundle, which supplies the cvActions outlet.
        /// </summary>
        public ToolsPanelViewController(ConnectionEngine engine)
            : base(engine, "ActionPanelView", NSBundle.MainBundle)
        {
        }

        public ActionPanelView View
        {
            get
            {
                // The cast throws InvalidCastException if the nib's root view is not an
                // ActionPanelView.
                return (ActionPanelView)base.View;
            }
        }

        [Outlet]
        private NSCollectionView cvActions { get; set; }

        public DashboardButton Add(IToolStripMenuItem action, Func<bool> shouldDisplay = null, int sectionIndex = 0)
        {
            ToolStripMenuItem item = (action as ToolStripMenuItem);

            // Showing or hiding the menu item later triggers a full panel refresh through
            // ItemVisibilityChanged.
            this.observingHandler.StartObserving((NSObject)item, "hidden", NSKeyValueObservingOptions.New, this.ItemVisibilityChanged);

            DashboardButton domain = new DashboardButton(item, sectionIndex, shouldDisplay);
            dashboardButtons.Add(domain);
            // Each Add rebuilds every section and reloads the collection view at once.
            this.RefreshVisibleActions();

            return domain;
        }

        /// <summary>
        /// A header title plus the buttons currently displayable in that section;
        /// RefreshVisibleActions replaces ButtonList on every refresh.
        /// </summary>
        public class SectionModel
        {
            public SectionModel(string name, List<DashboardButton> buttonList)
            {
                this.SectionName = name;
                this.ButtonList = buttonList;
            }

            public List<DashboardButton> ButtonList { get; set; }

            public string SectionName { get; set; }
        }

        /// <summary>
        /// An NSObject, so that item and sectionIndex can be exported for key-value observing and
        /// Cocoa bindings from the item views.
        /// </summary>
        public class DashboardButton : NSObject
        {
            private ToolStripMenuItem item;

            private int sectionIndex;

            public DashboardButton(ToolStripMenuItem item, int sectionIndex, Func<bool> shouldDisplay = null)
            {
                this.Item = item;
                this.ShouldDisplay = shouldDisplay;
                this.SectionIndex = sectionIndex;
            }

            [Export("item")]
            public ToolStripMenuItem Item
            {
                get
                {
                    return this.item;
                }

                set
                {
                    // The Will/DidChangeValue pair notifies observers of the item key around the
                    // assignment.
                    this.WillChangeValue("item");
                    this.item = value;
                    this.DidChangeValue("item");
                }
            }

            [Export("sectionIndex")]
            public int SectionIndex
            {
                get
                {
                    return this.sectionIndex;
                }

                set
                {
                    this.WillChangeValue("sectionIndex");
                    this.sectionIndex = value;
                    this.DidChangeValue("sectionIndex");
                }
            }

            /// <summary>
            /// Optional predicate; null means the button depends only on the item's Visible flag.
            /// It is re-invoked by every refresh, count and item request.
            /// </summary>
            public Func<bool> ShouldDisplay
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Reads the controller's own dictionary rather than a copy, so ButtonList changes made by
        /// RefreshVisibleActions show up at the next ReloadData.
        /// </summary>
        public class CollectionViewDataSource: NSCollectionViewDataSource
        {
            /// <summary>
            /// Below this width the panel switches to compact icons without section headers.
            /// </summary>
            private const int MIN_WIDTH = 65;

            private readonly Dictionary<int, SectionModel> data;
            private readonly NSFont font;
            private readonly NSColor sectionTitleColor; 
            private readonly NSColor backgroundColor;

            public CollectionViewDataSource(Dictionary<int, SectionModel> data, NSColor sectionTitleColor = null, NSColor backgroundColor = null, NSFont font = null)
            {
                this.data = data;
                this.sectionTitleColor = sectionTitleColor; 
                this.backgroundColor = backgroundColor;
                this.font = font;
            }

            public override NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath)
            {
                // Each collection section index is mapped to the matching non-empty dictionary
                // entry, skipping entries that have no displayable buttons.
                SectionModel currentSection = GetVisibleSection(data, (int)indexPath.Section);

                // An index past the section's list yields no item.
                if (indexPath.Item >= currentSection.ButtonList.Count)
                {
                    return null;
                }
                // With the scroller shown, width + 15 < 65 means compact below 50 points; with it
                // hidden the limit is 65. A 55-point view is therefore full-size with the scroller
                // and compact without it.
                bool isShrunk = collectionView.EnclosingScrollView.VerticalScroller.Hidden == false && collectionView.Frame.Width + 15 < MIN_WIDTH || 
                                collectionView.EnclosingScrollView.VerticalScroller.Hidden == true && collectionView.Frame.Width < MIN_WIDTH;

                if (isShrunk)
                {
                    // The compact item uses a different view controller from the full-size one in
                    // the else branch.
                    ActionPanelShrunkItemViewController item = new ActionPanelShrunkItemViewController();
                    item.MenuItem = currentSection.ButtonList[(int)indexPath.Item].Item;

                    // Visibility is checked again here because the item or its predicate may have
                    // changed since the last refresh; in that case no item is returned.
                    if (!currentSection.ButtonList[(int)indexPath.Item].Item.Visible || (currentSection.ButtonList[(int)indexPath.Item].ShouldDisplay != null && !currentSection.ButtonList[(int)indexPath.Item].ShouldDisplay()))
                    {
                        return null;
                    }

                    return item;
                }
                else
                {
                    ActionPanelItemViewController item = new ActionPanelItemViewController();
                    item.MenuItem = currentSection.ButtonList[(int)indexPath.Item].Item;

                    if (!currentSection.ButtonList[(int)indexPath.Item].Item.Visible || (currentSection.ButtonList[(int)indexPath.Item].ShouldDisplay != null && !currentSection.ButtonList[(int)indexPath.Item].ShouldDisplay()))
                    {
                        return null;
                    }

                    return item;
                }
            }

            /// <summary>
            /// The list is filtered again rather than trusting Count, so the count stays in step
            /// with what GetItem will return.
            /// </summary>
            public override nint GetNumberofItems(NSCollectionView collectionView, nint section)
            {
                int itemCount = 0;

                SectionModel currentSection = GetVisibleSection(data, (int)section);

                for (int i = 0; i < currentSection.ButtonList.Count; i++)
                {
                    if (currentSection.ButtonList[i].Item.Visible == true && (currentSection.ButtonList[i].ShouldDisplay == null || currentSection.ButtonList[i].ShouldDisplay()))
                    {
                        itemCount += 1;
                    }
                }

                return itemCount;
            }

            /// <summary>
            /// Counts dictionary entries holding at least one displayable button whose SectionIndex
            /// equals the entry key, using the same test as GetVisibleSection.
            /// </summary>
            public override nint GetNumberOfSections(NSCollectionView collectionView)
            {
                int sectionCount = 0;

                List<DashboardButton> sectionItemsCount = new List<DashboardButton>();
                for (int i = 0; i < data.Count; i++)
                {
                    sectionItemsCount.Clear();
                    sectionItemsCount = data[i]
                        .ButtonList
                        .Where(b => b.Item.Visible && b.SectionIndex == i && (b.ShouldDisplay == null || b.ShouldDisplay()))
                        .ToList();

                    if (sectionItemsCount.Count > 0)
                    {
                        sectionCount++;
                    }
                }

                return sectionCount;
            }

            /// <summary>
            /// Headers exist only in full-size mode; in compact mode none is made.
            /// </summary>
            public override NSView GetView(NSCollectionView collectionView, NSString kind, NSIndexPath indexPath)
            {
                bool isShrunk = collectionView.EnclosingScrollView.VerticalScroller.Hidden == false && collectionView.Frame.Width + 15 < MIN_WIDTH ||
                                collectionView.EnclosingScrollView.VerticalScroller.Hidden == true && collectionView.Frame.Width < MIN_WIDTH;

                if (isShrunk)
                {
                    return null;
                }

                SectionModel currentSection = GetVisibleSection(data, (int)indexPath.Section);

                if (currentSection.ButtonList.Count == 0)
                {
                    return null;
                }

                // Relies on the HeaderView registration done in AwakeFromNib; a different view
                // class registered there would make the as cast yield null.
                CollectionViewHeaderView view = collectionView.MakeSupplementaryView(NSCollectionElementKind.SectionHeader, "HeaderView", indexPath) as CollectionViewHeaderView;
                // Null colors and a null font passed to the constructor fall back to ControlText,
                // the header's existing font and WindowBackground.
                view.TextColor = this.sectionTitleColor == null ? NSColor.ControlText : this.sectionTitleColor;
                view.Text = currentSection.ButtonList.Count == 0 ? string.Empty : currentSection.SectionName;
                view.Font = this.font == null ? view.Font : this.font;
                view.BackgroundColor = this.backgroundColor == null ? NSColor.WindowBackground : this.backgroundColor;

                return view;
            }
        }

        /// <summary>
        /// Supplies insets, spacing, header and item sizes, and reloads the view when the width
        /// crosses into or out of compact mode.
        /// </summary>
        public class CollectionViewDelegateFlowLayout : NSCollectionViewDelegateFlowLayout
        {
            private readonly Dictionary<int, ToolsPanelViewController.SectionModel> data;
            private const int MIN_WIDTH = 65;
            /// <summary>
            /// The mode SizeForItem last saw; it starts as full-size.
            /// </summary>
            private bool isShrunk = false;

            public CollectionViewDelegateFlowLayout(Dictionary<int, ToolsPanelViewController.SectionModel> data)
            {
                this.data = data;
            }

            public override NSEdgeInsets InsetForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section)
            {
                // This local shadows the field, so insets never change the remembered mode.
                bool isShrunk = collectionView.EnclosingScrollView.VerticalScroller.Hidden == false && collectionView.Frame.Width + 15 < MIN_WIDTH ||
                                collectionView.EnclosingScrollView.VerticalScroller.Hidden == true && collectionView.Frame.Width < MIN_WIDTH;

                if (isShrunk)
                {
                    // Compact mode pads on all sides; full-size mode pads only the right edge.
                    return new NSEdgeInsets(5, 5, 5, 5);
                }

                return new NSEdgeInsets(0, 0, 0, 5);
            }

            /// <summary>
            /// Zero spacing packs items edge to edge; their padding comes from the item sizes and
            /// the section insets.
            /// </summary>
            public override nfloat MinimumInteritemSpacingForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section)
            {
                return 0;
            }

            public override nfloat MinimumLineSpacing(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section)
            {
                return 0;
            }

            public override CGSize ReferenceSizeForHeader(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section)
            {
                bool isShrunk = collectionView.EnclosingScrollView.VerticalScroller.Hidden == false && collectionView.Frame.Width + 15 < MIN_WIDTH ||
                                collectionView.EnclosingScrollView.VerticalScroller.Hidden == true && collectionView.Frame.Width < MIN_WIDTH;

                if (isShrunk)
                {
                    return new CGSize(0, 0);
                }

                // Maps the section to a dictionary entry the same way the data source does,
                // skipping empty entries.
                SectionModel currentSection = GetVisibleSection(data, (int)section);

                if (currentSection.ButtonList.Count == 0)
                {
                    return new CGSize(0, 0);
                }

                // Full-size headers span the whole view width and are 20 points tall.
                return new CGSize(collectionView.Frame.Width, 20);
            }

            public override CGSize SizeForItem(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, NSIndexPath indexPath)
            {
                bool isShrunk = collectionView.EnclosingScrollView.VerticalScroller.Hidden == false && collectionView.Frame.Width + 15 < MIN_WIDTH ||
                                collectionView.EnclosingScrollView.VerticalScroller.Hidden == true && collectionView.Frame.Width < MIN_WIDTH;

                if (isShrunk)
                {
                    // Crossing into compact mode, for example a width going from 80 to 60 with the
                    // scroller hidden, reloads the data once so GetItem builds compact items; the
                    // field then stops repeat reloads.
                    if (!this.isShrunk)
                    {
                        collectionView.ReloadData();
                    }
                    this.isShrunk = true;
                    // Compact items are 28 points square, full items 100.
                    return new CGSize(28, 28);
                }
                else
                {
                    // Crossing back to full-size reloads once so the full item views and headers
                    // come back.
                    if (this.isShrunk)
                    {
                        collectionView.ReloadData();
                    }
                    this.isShrunk = false;

                    return new CGSize(100, 100);
                }
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The data source and the delegate both get this.data itself, so one refresh updates
            // both. Headers use an 18-point Heiti SC Light font and the default window background.
            this.cvActions.DataSource = new CollectionViewDataSource(this.data, NSColor.ControlText, null, FontHelper.GetFont("Heiti SC Light", 18));
            this.cvActions.Delegate = new CollectionViewDelegateFlowLayout(this.data);
            // Must be registered before the first header request, since GetView makes headers by
            // this identifier.
            this.cvActions.RegisterClassForSupplementaryView(typeof(CollectionViewHeaderView), NSCollectionElementKind.SectionHeader, "HeaderView");
            // AutoReset false makes each Start fire Elapsed only once.
            this.refreshTimer.AutoReset = false;
            this.refreshTimer.Elapsed += this.SearchTimer_Elapsed;
        }

        public void Clear()
        {
            // Stops observing every item before dropping the buttons. The section lists keep their
            // old contents until the next RefreshVisibleActions.
            this.observingHandler.Clear();
            this.dashboardButtons.Clear();
        }

        public void RefreshVisibleActions()
        {
            for (int i = 0; i < this.data.Count; i++)
            {
                // Rebuilds section i from the master list, skipping null items, hidden items,
                // items filed under another index, and items whose predicate returns false.
                this.data[i].ButtonList = dashboardButtons.Where(b => 
                    b.Item != null && b.Item.Visible && b.SectionIndex == i && (b.ShouldDisplay == null || b.ShouldDisplay())
                    )                    
                    .ToList();
            }

            this.cvActions.ReloadData();
        }

        public override bool Release()
        {
            // Cleanup runs only when the base release succeeds, and then the observing handler is
            // disposed after its observations are cleared.
            if (!base.Release())
            {
                return false;
            }

            this.Clear();
            this.observingHandler.Dispose();

            return true;
        }

        public override void ViewDidLayout()
        {
            base.ViewDidLayout();

            // Stop then Start restarts the 100 ms countdown, so a burst of layout passes gives one
            // refresh 100 ms after the last.
            refreshTimer.Stop();
            refreshTimer.Start();
        }

        protected override void Initialize()
        {
            // Five sections keyed 0 to 4. The sectionIndex passed to Add picks one of them; a
            // button filed under any other index never appears.
            List<DashboardButton> list = new List<DashboardButton>();
            SectionModel simpleSection = new SectionModel(UIResources.lblTools, list);

            List<DashboardButton> macroList = new List<DashboardButton>();
            SectionModel macroSection = new SectionModel(UIResources.gbMacroScripts, macroList);

            List<DashboardButton> userMacroList = new List<DashboardButton>();
            SectionModel userMacroSection = new SectionModel(UIResources.gbUserMacrosScriptsTools, userMacroList);

            List<DashboardButton> globalMacroList = new List<DashboardButton>();
            SectionModel globalMacroSection = new SectionModel(UIResources.gbGlobalMacrosScriptsTools, globalMacroList);

            List<DashboardButton> complexList = new List<DashboardButton>();
            SectionModel complexSection = new SectionModel(UIResources.lblRemoteTools, complexList);

            // The insertion order fixes both the keys and the on-screen order: tools, macros, user
            // macros, global macros, then remote tools.
            this.data.Add(0, simpleSection);
            this.data.Add(1, macroSection);
            this.data.Add(2, userMacroSection);
            this.data.Add(3, globalMacroSection);
            this.data.Add(4, complexSection);

        }

        private void ItemVisibilityChanged(string keyPath, NSObject observable, NSDictionary change)
        {
            // Any change of any item's hidden key rebuilds all sections; the change details are
            // not used.
            this.RefreshVisibleActions();
        }

        private void SearchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed of System.Timers.Timer runs on a thread-pool thread, so the refresh, which
            // reloads the collection view, is passed through ThreadManager.Invoke.
            ThreadManager.Invoke(() =>
            {
                this.RefreshVisibleActions();
            });
        }

        private void ReleaseDesignerOutlets()
        {
            // Disposes the nib outlet and clears the reference so it is not used afterwards.
            if (this.cvActions != null)
            {
                this.cvActions.Dispose();
                this.cvActions = null;
            }
        }
    }
}
