/*
 * Lets the user manage playlists from three sources, each on its own tab: local playlists, shared
 * connections of type PlayList, and private vault connections of type PlayList. Each tab pairs an
 * array controller with a SimpleArrayModel that a Refresh method rebuilds as sorted BindingNode
 * wrappers, plus an image list that the nodes index into. Action-bar handlers switch on
 * SelectedTab to add, remove, edit, copy or refresh the current tab's entries. AwakeFromNib loads
 * the data and then registers key-value observers, which ObserveValue serves and Release removes.
 * ObserveValue keeps HasSelection in step with the current selection, and HasSelection enables the
 * selection-dependent buttons. The three extra dialog buttons store a PlayListActionType in
 * SelectedActionType and close the dialog, and SelectedPlayList resolves what is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Client.Controls;
using Core.Graphics;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Scaffolds;
using MacImage = Daldevel.Drawing.Image;
using MacImageList = Core.Graphics.ImageList;
using DialogResult = System.Windows.Forms.DialogResult;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListManagerViewController")]
    public class PlayListManagerViewController : BaseViewController
    {
        /// <summary>
        /// Each model holds the sorted BindingNode list for one tab. The models are readonly and
        /// only emptied and refilled by the Refresh methods, so anything bound to them keeps the
        /// same object.
        /// </summary>
        private readonly SimpleArrayModel localPlayListsModel = new SimpleArrayModel();
        private readonly SimpleArrayModel privateVaultPlayListsModel = new SimpleArrayModel();
        private readonly SimpleArrayModel sharedPlayListsModel = new SimpleArrayModel();
        /// <summary>
        /// These buttons are built in code rather than loaded from the nib. Initialize styles them
        /// and attaches their click handlers, AwakeFromNib binds their enabled state to
        /// hasSelection, and AdditionalDialogControls exposes them.
        /// </summary>
        private readonly NSButton btnSelectInNavigationPane = new NSButton();
        private readonly NSButton btnOpenEmbedded = new NSButton();
        private readonly NSButton btnOpen = new NSButton();

        /// <summary>
        /// These are the segment indexes of tabControls. SelectedTab holds one of them, and every
        /// tab switch in this class matches against them, so any other value makes those switches
        /// do nothing.
        /// </summary>
        private const int tabLocal = 0;
        private const int tabShared = 1;
        private const int tabPrivateVault = 2;
        /// <summary>
        /// This is the backing field of HasSelection. It drives the enabled binding of Remove,
        /// Edit, Copy and the three code-built dialog buttons.
        /// </summary>
        private bool hasSelection;
        private int selectedTab;
        private bool confirmationAtStartup;
        /// <summary>
        /// This is an index into DefaultAtStartUpList: 0 is the no-default entry, 1 is last opened
        /// connections, and 2 onward are local playlist names in sorted order.
        /// </summary>
        private nuint defaultStartupIndex;
        /// <summary>
        /// Each image list is replaced on every refresh of its tab, and BindingNode.ImageIndex
        /// points into the list that was current when the node was built.
        /// </summary>
        private MacImageList localPlayListImages;
        private MacImageList privateVaultPlayListImages;
        /// <summary>
        /// This field is never initialised, so it starts at 0, which is SelectInNavigationPane,
        /// until one of the three dialog buttons sets it.
        /// </summary>
        private PlayListActionType selectedActionType;
        private MacImageList sharedPlayListImages;
        private const string identifierLocal = "localPlayListsModel";
        private const string identifierPrivateVault = "privateVaultPlayListsModel";
        private const string identifierShared = "sharedPlayListsModel";
        /// <summary>
        /// Only PopulateDefaultAtStartUpList assigns this field, building the list from the local
        /// playlists as they stand at that moment.
        /// </summary>
        private NSMutableArray defaultAtStartUpList;

        /// <summary>
        /// The runtime calls this constructor when it wraps an existing native instance.
        /// </summary>
        public PlayListManagerViewController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// This constructor is used when the controller is decoded from an archived nib.
        /// </summary>
        [Export("initWithCoder:")]
        public PlayListManagerViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named PlayListManagerViewController from the main bundle.
        /// </summary>
        public PlayListManagerViewController()
            : base("PlayListManagerViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The nib connects the outlets, so they stay null until it has loaded. Any code that uses
        /// them must therefore run from AwakeFromNib onward.
        /// </summary>
        [Outlet]
        NSArrayController acLocalPlayLists { get; set; }

        [Outlet]
        NSArrayController acPrivateVaultPlayLists { get; set; }

        [Outlet]
        NSArrayController acSharedPlayLists { get; set; }

        [Outlet]
        ActionBar actionBar { get; set; }

        [Outlet]
        NSPopUpButton cbDefaultAtStartUp { get; set; }

        [Outlet]
        NSButton chkConfirmationAtStartup { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        SimpleCollectionView scvLocalPlayLists { get; set; }

        [Outlet]
        SimpleCollectionView scvPrivateVaultPlayLists { get; set; }

        [Outlet]
        SimpleCollectionView scvSharedPlayLists { get; set; }

        [Outlet]
        NSSegmentedControl tabControls { get; set; }

        [Outlet]
        NSTabView tvPlayList { get; set; }

        /// <summary>
        /// Disposes and nulls each of the twelve outlets that is still set. Because each field is
        /// nulled, a second call skips it. The code-built buttons and the image lists are not
        /// touched here.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.acLocalPlayLists != null)
            {
                this.acLocalPlayLists.Dispose();
                this.acLocalPlayLists = null;
            }

            if (this.acPrivateVaultPlayLists != null)
            {
                this.acPrivateVaultPlayLists.Dispose();
                this.acPrivateVaultPlayLists = null;
            }

            if (this.acSharedPlayLists != null)
            {
                this.acSharedPlayLists.Dispose();
                this.acSharedPlayLists = null;
            }

            if (this.cbDefaultAtStartUp != null)
            {
                this.cbDefaultAtStartUp.Dispose();
                this.cbDefaultAtStartUp = null;
            }

            if (this.chkConfirmationAtStartup != null)
            {
                this.chkConfirmationAtStartup.Dispose();
                this.chkConfirmationAtStartup = null;
            }

            if (this.scvLocalPlayLists != null)
            {
                this.scvLocalPlayLists.Dispose();
                this.scvLocalPlayLists = null;
            }

            if (this.scvPrivateVaultPlayLists != null)
            {
                this.scvPrivateVaultPlayLists.Dispose();
                this.scvPrivateVaultPlayLists = null;
            }

            if (this.scvSharedPlayLists != null)
            {
                this.scvSharedPlayLists.Dispose();
                this.scvSharedPlayLists = null;
            }

            if (this.tvPlayList != null)
            {
                this.tvPlayList.Dispose();
                this.tvPlayList = null;
            }

            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.tabControls != null)
            {
                this.tabControls.Dispose();
                this.tabControls = null;
            }
        }

        /// <summary>
        /// Unwraps the first selected node of the local controller into its
        /// ConnectionPlayListModel, or returns null when nothing is selected. Only index 0 is read,
        /// so with a multiple selection the other items are ignored.
        /// </summary>
        Client.Scaffolds.ConnectionPlayListModel SelectedLocalConnectionPlayListModel
        {
            get
            {
                if (!this.acLocalPlayLists.SelectedObjects.Any())
                {
                    return null;
                }

                return ((BindingNode)this.acLocalPlayLists.SelectedObjects[0]).GetContentObject<Client.Scaffolds.ConnectionPlayListModel>();
            }
        }

        /// <summary>
        /// Gets the same result as the local getter, but uses FirstOrDefault with a null check
        /// instead of Any. Its content object is a ConnectionModel, which reaches the playlist
        /// through its PlayList property.
        /// </summary>
        Client.Scaffolds.ConnectionModel SelectedPrivateVaultConnectionModel
        {
            get
            {
                var bindingNode = (BindingNode)this.acPrivateVaultPlayLists.SelectedObjects.FirstOrDefault();
                if (bindingNode == null)
                {
                    return null;
                }

                return bindingNode.GetContentObject<Client.Scaffolds.ConnectionModel>();
            }
        }

        /// <summary>
        /// Handles the shared tab's controller the same way; it returns null without a selection,
        /// otherwise the ConnectionModel of the first selected node.
        /// </summary>
        Client.Scaffolds.ConnectionModel SelectedSharedConnectionModel
        {
            get
            {
                if (!this.acSharedPlayLists.SelectedObjects.Any())
                {
                    return null;
                }

                return ((BindingNode)this.acSharedPlayLists.SelectedObjects[0]).GetContentObject<Client.Scaffolds.ConnectionModel>();
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // The buttons are returned in a fixed order: select in navigation pane, open embedded,
            // then open.
            get { return new[] { this.btnSelectInNavigationPane, this.btnOpenEmbedded, this.btnOpen }; }
        }

        /// <summary>
        /// This property is exported so the nib's checkbox can bind to it. ObserveValue reacts to
        /// changes of this key, but it reads the checkbox state rather than this value.
        /// </summary>
        [Export("confirmationAtStartup")]
        public bool ConfirmationAtStartup
        {
            get { return this.confirmationAtStartup; }
            set { this.confirmationAtStartup = value; }
        }

        /// <summary>
        /// This property is exported so the startup popup can bind to it; the meaning of each index
        /// is described at the backing field.
        /// </summary>
        [Export("defaultStartupIndex")]
        public nuint DefaultStartupIndex { get { return this.defaultStartupIndex; } set { this.defaultStartupIndex = value; } }

        /// <summary>
        /// This property is exported under a key name so the popup's content can bind to the list
        /// of startup choices.
        /// </summary>
        [Export("defaultAtStartUpList")]
        NSMutableArray DefaultAtStartUpList { get { return this.defaultAtStartUpList; } set { this.defaultAtStartUpList = value; } }

        public MacImageList LocalPlayListImages { get { return localPlayListImages; } private set { localPlayListImages = value; } }

        [Export("localPlayListsModel")]
        public SimpleArrayModel LocalPlayListsModel
        {
            get { return this.localPlayListsModel; }
        }

        public MacImageList PrivateVaultPlayListImages { get { return privateVaultPlayListImages; } private set { privateVaultPlayListImages = value; } }

        [Export("privateVaultPlayListsModel")]
        public SimpleArrayModel PrivateVaultPlayListsModel
        {
            get { return this.privateVaultPlayListsModel; }
        }

        /// <summary>
        /// One of the three dialog buttons writes this property just before closing. If the dialog
        /// closes through Close, it keeps whatever value it already had.
        /// </summary>
        public PlayListActionType SelectedActionType { get { return this.selectedActionType; } set { this.selectedActionType = value; } }

        /// <summary>
        /// Resolves the current tab's selection into a ConnectionPlayList. A local item holds the
        /// playlist directly, while shared and private items reach it through
        /// ConnectionModel.PlayList. The result is null when there is no selection or the tab
        /// matches none of the three. Each getter runs twice per call, once for the null check and
        /// once for the value.
        /// </summary>
        public ConnectionPlayList SelectedPlayList
        {
            get
            {
                switch (SelectedTab)
                {
                    case tabLocal:
                        return SelectedLocalConnectionPlayListModel != null ? SelectedLocalConnectionPlayListModel.ConnectionPlayList : null;

                    case tabShared:
                        return SelectedSharedConnectionModel != null ? SelectedSharedConnectionModel.PlayList.ConnectionPlayList : null;

                    case tabPrivateVault:
                        return SelectedPrivateVaultConnectionModel != null ? SelectedPrivateVaultConnectionModel.PlayList.ConnectionPlayList : null;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The manual will/did-change notifications around the write make the enabled bindings made
        /// in AwakeFromNib re-read this value.
        /// </summary>
        [Export("hasSelection")]
        bool HasSelection
        {
            get { return this.hasSelection; }
            set
            {
                this.WillChangeValue("hasSelection");
                this.hasSelection = value;
                this.DidChangeValue("hasSelection");
            }
        }

        /// <summary>
        /// This is true only for tab 0. The dependency method below makes observers of
        /// localTabSelected re-read it whenever selectedTab changes.
        /// </summary>
        [Export("localTabSelected")]
        bool LocalTabSelected
        {
            get { return this.selectedTab == tabLocal; }
        }

        public MacImageList SharedPlayListImages { get { return sharedPlayListImages; } private set { sharedPlayListImages = value; } }

        [Export("sharedPlayListsModel")]
        public SimpleArrayModel SharedPlayListsModel
        {
            get { return this.sharedPlayListsModel; }
        }

        /// <summary>
        /// The manual notifications let ObserveValue, which observes selectedTab on this object,
        /// recompute HasSelection for the tab that is now showing.
        /// </summary>
        [Export("selectedTab")]
        int SelectedTab
        {
            get { return this.selectedTab; }
            set
            {
                this.WillChangeValue("selectedTab");
                this.selectedTab = value;
                this.DidChangeValue("selectedTab");
            }
        }

        /// <summary>
        /// The exported selector follows the key-value convention keyPathsForValuesAffecting plus
        /// the key, so the runtime treats localTabSelected as depending on selectedTab. The runtime
        /// never sees the C# method name.
        /// </summary>
        [Export("keyPathsForValuesAffectingLocalTabSelected")]
        public static NSSet GetKeyValuePathsForValuesAffectingSharedTabSelected()
        {
            return new NSSet(new[] { "selectedTab" });
        }

        public PlayListManagerView View
        {
            // The cast throws InvalidCastException if the nib's view is not a PlayListManagerView.
            get { return (PlayListManagerView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmPlayListManager_WizardTitle;
            this.headerView.Image = ImageResources.RibbonPlayListLarge;
            this.tabControls.SetLabel(UIResources.gbLocal, tabLocal);
            this.tabControls.SetLabel(UIResources.gbShared, tabShared);
            this.tabControls.SetLabel(UIResources.gbPrivateVault, tabPrivateVault);

            // Add and Refresh stay enabled at all times, while Remove, Edit and Copy bind their
            // enabled state to hasSelection.
            this.actionBar.AddActionButton(this.btnAddAction_Activated, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);

            this.actionBar.AddActionButton(this.btnRemoveAction_Activated, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove).Bind("enabled", this, "hasSelection", null);
            this.actionBar.AddActionButton(this.btnEditAction_Activated, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind("enabled", this, "hasSelection", null);
            this.actionBar.AddActionButton(this.btnCopyAction_Activated, (NSImage)Properties.Resources.CopyTemplate, UIResources.butCopyTo).Bind("enabled", this, "hasSelection", null);

            this.actionBar.AddActionButton(this.btnRefreshAction_Activated, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // The order of these calls matters. PopulateDefaultAtStartUpList copies names out of
            // LocalPlayListsModel, so the local list must load first, and ReloadDefaultAtStartUp
            // searches the list that populate has just built.
            this.RefreshLocalPlayLists();
            this.RefreshPrivateVaultPlayList();
            this.RefreshSharedPlayList();
            this.PopulateDefaultAtStartUpList();
            this.ReloadDefaultAtStartUp();
            this.ReloadConfirmationAtStartup();
            // Without private vault support, the third tab item is removed and its segment is
            // disabled. RefreshPrivateVaultPlayList also returns early in that case, so the
            // private model stays empty. The item index 2 matches tabPrivateVault.
            if (!PrivateConnectionManager.IsSupported(null))
            {
                this.tvPlayList.Remove(this.tvPlayList.Items[2]);
                this.tabControls.SetEnabled(false, tabPrivateVault);
            }
            // The observers are registered only after the initial loads, so the values set by
            // ReloadDefaultAtStartUp and ReloadConfirmationAtStartup do not reach ObserveValue and
            // are not written back to the options.
            this.AddObserver(this, "confirmationAtStartup".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.AddObserver(this, "defaultStartupIndex".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Observing selectedIndex on all three controllers lets a selection change on any tab
            // update HasSelection. ObserveValue still reads only the controller of the current
            // tab.
            this.acLocalPlayLists.AddObserver(this, "selectedIndex".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.acSharedPlayLists.AddObserver(this, "selectedIndex".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.acPrivateVaultPlayLists.AddObserver(this, "selectedIndex".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.AddObserver(this, "selectedTab".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // The OK button becomes Close and Cancel is hidden, so the dialog closes either
            // through Close or through one of the three action buttons.
            this.DialogHost.OKButton.Title = UIResources.butClose;
            this.DialogHost.CancelButton.Hidden = true;

            this.btnSelectInNavigationPane.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            this.btnOpenEmbedded.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            this.btnOpen.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            // HasSelection is seeded for the starting tab here, because no selectedIndex or
            // selectedTab change has fired yet.
            switch (this.SelectedTab)
            {
                case tabLocal:
                    this.HasSelection = this.acLocalPlayLists.SelectedObjects.Length > 0;
                    break;

                case tabShared:
                    this.HasSelection = this.acSharedPlayLists.SelectedObjects.Length > 0;
                    break;

                case tabPrivateVault:
                    this.HasSelection = this.acPrivateVaultPlayLists.SelectedObjects.Length > 0;
                    break;
            }
        }

        /// <summary>
        /// This is the single key-value callback for every observation registered in AwakeFromNib.
        /// It dispatches on the key path and, for selection changes, on which controller sent the
        /// notice.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // The popup's current item is read instead of the change dictionary. Index 1 stores an
            // empty string, index 0 stores the NoDefault resource text, and any other index stores
            // the item's title; for example, picking the third entry "Work" stores "Work".
            // ReloadDefaultAtStartUp maps these stored values back to indexes.
            if (keyPath == "defaultStartupIndex")
            {
                if (this.cbDefaultAtStartUp.IndexOfSelectedItem == 1)
                {
                    PlayListManager.SetPlayListToDefault(string.Empty);
                    return;
                }
                else if (this.cbDefaultAtStartUp.IndexOfSelectedItem == 0)
                {
                    PlayListManager.SetPlayListToDefault(Core.Resources.UIResources.NoDefault);
                }
                else
                {
                    PlayListManager.SetPlayListToDefault(cbDefaultAtStartUp.TitleOfSelectedItem);
                }
            }
            else if (keyPath == "confirmationAtStartup")
            {
                // The option is taken from the checkbox state, not from the ConfirmationAtStartup
                // property, and is saved straight away.
                OptionManager.Options.PlayListConfirmationAtStartup = this.chkConfirmationAtStartup.State == NSCellStateValue.On;
                OptionManager.SaveOptions(false);
            }
            else if (keyPath == "selectedIndex" && (ofObject == this.acLocalPlayLists || ofObject == this.acSharedPlayLists || ofObject == this.acPrivateVaultPlayLists)
                || keyPath == "selectedTab" && ofObject == this)
            {
                // This repeats the seeding switch from AwakeFromNib. Only the current tab's
                // controller counts, so switching to an empty tab disables the selection buttons
                // even if another tab has a selection.
                switch (this.SelectedTab)
                {
                    case tabLocal:
                        this.HasSelection = this.acLocalPlayLists.SelectedObjects.Length > 0;
                        break;

                    case tabShared:
                        this.HasSelection = this.acSharedPlayLists.SelectedObjects.Length > 0;
                        break;

                    case tabPrivateVault:
                        this.HasSelection = this.acPrivateVaultPlayLists.SelectedObjects.Length > 0;
                        break;
                }
            }
            else
            {
                // Key paths that this controller did not register fall through to the base
                // implementation.
                base.ObserveValue(keyPath, ofObject, change, context);
            }
        }

        /// <summary>
        /// Removes the same six observations that AwakeFromNib added, and does so only when
        /// base.Release reports success; otherwise it returns false and leaves the observers
        /// registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.RemoveObserver(this, "confirmationAtStartup", IntPtr.Zero);
            this.RemoveObserver(this, "defaultStartupIndex", IntPtr.Zero);
            this.acLocalPlayLists.RemoveObserver(this, "selectedIndex", IntPtr.Zero);
            this.acSharedPlayLists.RemoveObserver(this, "selectedIndex", IntPtr.Zero);
            this.acPrivateVaultPlayLists.RemoveObserver(this, "selectedIndex", IntPtr.Zero);
            this.RemoveObserver(this, "selectedTab", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Gives each code-built button the same setup: a title, a rounded bordered momentary
        /// push-in style, a 13-point system font and a click handler.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.btnOpenEmbedded.Title = UIResources.butOpenEmbedded;
            this.btnOpenEmbedded.BezelStyle = NSBezelStyle.Rounded;
            this.btnOpenEmbedded.Bordered = true;
            this.btnOpenEmbedded.Font = NSFont.SystemFontOfSize(13);
            this.btnOpenEmbedded.SetButtonType(NSButtonType.MomentaryPushIn);
            this.btnOpenEmbedded.Activated += this.btnOpenEmbedded_Activated;
            this.btnSelectInNavigationPane.Title = UIResources.butSelectInNavigationPane;
            this.btnSelectInNavigationPane.BezelStyle = NSBezelStyle.Rounded;
            this.btnSelectInNavigationPane.Bordered = true;
            this.btnSelectInNavigationPane.Font = NSFont.SystemFontOfSize(13);
            this.btnSelectInNavigationPane.SetButtonType(NSButtonType.MomentaryPushIn);
            this.btnSelectInNavigationPane.Activated += this.btnSelectInNavigationPane_Activated;
            this.btnOpen.Title = UIResources.butOpen;
            this.btnOpen.BezelStyle = NSBezelStyle.Rounded;
            this.btnOpen.Bordered = true;
            this.btnOpen.Font = NSFont.SystemFontOfSize(13);
            this.btnOpen.SetButtonType(NSButtonType.MomentaryPushIn);
            this.btnOpen.Activated += this.btnOpen_Activated;
        }

        /// <summary>
        /// Runs the playlist editor as a sheet on this window. This method saves nothing itself; it
        /// only reloads the local list when the sheet returns anything other than Cancel.
        /// </summary>
        void AddPlayListLocalAction()
        {
            if (DialogHelper.RunSheetForController(new PlayListEditorViewController(), this.View.Window) == DialogResult.Cancel)
            {
                return;
            }

            this.RefreshLocalPlayLists();
        }

        /// <summary>
        /// Creates a playlist connection marked private and edits it in a
        /// ConnectionHostViewController sheet. The connection is saved to the private vault data
        /// source only when the sheet returns OK.
        /// </summary>
        void AddPlayListPrivateAction()
        {
            Connection newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.PlayList, false);
            newConnection.IsPrivate = true;

            BaseConnectionViewController controller = ViewControllerFactories.ConnectionView.CreateController(newConnection);
            ConnectionHostViewController wrapper = new ConnectionHostViewController(controller, newConnection, ConnectionOverrideMode.None, ConnectionEditMode.Normal, true);
            // The finally block releases both controllers on every path, including the early
            // return when the sheet is not confirmed.
            try
            {
                wrapper.ShowSidebar = true;
                if (DialogHelper.RunSheetForController(wrapper) != DialogResult.OK)
                    return;
            }
            finally
            {
                wrapper.Release();
                controller.Release();
            }

            ConnectionManager.SaveConnection(PrivateConnectionManager.PrivateDataSource, newConnection, null, ConnectionDataSourceDestination.PrivateVault, true, false);
            this.RefreshPrivateVaultPlayList();
        }

        /// <summary>
        /// Follows the same flow as the private add, but the connection is not marked private and
        /// is saved to the shared data source with the Shared destination.
        /// </summary>
        void AddPlayListSharedAction()
        {
            Connection newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.PlayList, false);
            BaseConnectionViewController controller = ViewControllerFactories.ConnectionView.CreateController(newConnection);
            ConnectionHostViewController wrapper = new ConnectionHostViewController(controller, newConnection, ConnectionOverrideMode.None, ConnectionEditMode.Normal, true);
            try
            {
                wrapper.ShowSidebar = true;
                if (DialogHelper.RunSheetForController(wrapper) != DialogResult.OK)
                {
                    return;
                }
            }
            finally
            {
                wrapper.Release();
                controller.Release();
            }

            ConnectionManager.SaveConnection(ConnectionManager.DataSource, newConnection, null, ConnectionDataSourceDestination.Shared, true, false);
            this.RefreshSharedPlayList();
        }

        /// <summary>
        /// Each action-bar handler below switches on SelectedTab, so it acts only on the tab that
        /// is showing.
        /// </summary>
        void btnAddAction_Activated(object sender, EventArgs e)
        {
            switch (this.SelectedTab)
            {
                case tabLocal:
                    this.AddPlayListLocalAction();
                    break;

                case tabShared:
                    this.AddPlayListSharedAction();
                    break;

                case tabPrivateVault:
                    this.AddPlayListPrivateAction();
                    break;
            }
        }

        /// <summary>
        /// Asks for the destination first, and anything other than OK on that sheet copies nothing.
        /// The source is always the selection on the current tab, so copying to the same location
        /// it came from is possible.
        /// </summary>
        void btnCopyAction_Activated(object sender, EventArgs e)
        {
            PlayListSaveLocationViewController playListSaveLocationViewController = new PlayListSaveLocationViewController();
            if (DialogHelper.RunSheetForController(playListSaveLocationViewController) != DialogResult.OK)
            {
                return;
            }

            switch (playListSaveLocationViewController.Location)
            {
                case PlayListSaveLocation.Private:
                    this.CopyToPrivateVaultAction();
                    break;

                case PlayListSaveLocation.Shared:
                    this.CopyToSharedAction();
                    break;

                case PlayListSaveLocation.Local:
                    this.CopyToLocalAction();
                    break;
            }
        }

        /// <summary>
        /// The per-tab remove actions each return early when their tab has no selection.
        /// </summary>
        void btnRemoveAction_Activated(object sender, EventArgs e)
        {
            switch (this.SelectedTab)
            {
                case tabLocal:
                    this.RemovePlayListLocalAction();
                    break;

                case tabShared:
                    this.RemovePlayListSharedAction();
                    break;

                case tabPrivateVault:
                    this.RemovePlayListPrivateAction();
                    break;
            }
        }

        void btnEditAction_Activated(object sender, EventArgs e)
        {
            switch (this.SelectedTab)
            {
                case tabLocal:
                    this.EditPlayListLocalAction();
                    break;

                case tabShared:
                    this.EditPlayListSharedAction();
                    break;

                case tabPrivateVault:
                    this.EditPlayListPrivateAction();
                    break;
            }
        }

        /// <summary>
        /// Reloads only the current tab's list; the other tabs keep their models until their own
        /// refresh runs.
        /// </summary>
        void btnRefreshAction_Activated(object sender, EventArgs e)
        {
            switch (this.SelectedTab)
            {
                case tabLocal:
                    this.RefreshLocalPlayLists();
                    break;

                case tabShared:
                    this.RefreshSharedPlayList();
                    break;

                case tabPrivateVault:
                    this.RefreshPrivateVaultPlayList();
                    break;
            }
        }

        /// <summary>
        /// Clones the selected playlist, passes the clone through the playlist editor, and saves
        /// the result as a new local playlist. This assumes the current tab has a selection: the
        /// model getters return null otherwise, and Copy is enabled only while hasSelection is
        /// true.
        /// </summary>
        void CopyToLocalAction()
        {
            ConnectionPlayList playListToCopy = null;

            // The three checks are separate ifs, but SelectedTab can match only one of them.
            if (this.SelectedTab == tabLocal)
            {
                playListToCopy = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(this.SelectedLocalConnectionPlayListModel.ConnectionPlayList, false));
            }

            if (this.SelectedTab == tabShared)
            {
                playListToCopy = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(this.SelectedSharedConnectionModel.Connection.PlayList.ConnectionPlayList, false));
            }

            if (this.SelectedTab == tabPrivateVault)
            {
                playListToCopy = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(this.SelectedPrivateVaultConnectionModel.Connection.PlayList.ConnectionPlayList, false));
            }

            // A null from EditPlayList ends the copy without saving anything.
            if (playListToCopy == null)
            {
                return;
            }

            PlayListManager.SavePlayList(playListToCopy, true);
            this.RefreshLocalPlayLists();
        }

        /// <summary>
        /// From the local tab, cancelling the playlist editor aborts the copy. From shared or
        /// private vault, the connection is cloned and saved only when the connection editor
        /// returns OK.
        /// </summary>
        void CopyToPrivateVaultAction()
        {
            Connection newConnection = null;
            // From the local tab, the edited clone is wrapped in a new playlist connection.
            if (this.SelectedTab == tabLocal)
            {
                ConnectionPlayList playListToCopy = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(this.SelectedLocalConnectionPlayListModel.ConnectionPlayList, false));
                if (playListToCopy == null)
                {
                    return;
                }

                newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.PlayList, false);
                newConnection.PlayList.ConnectionPlayList = playListToCopy;
                // The new connection takes the playlist's own name.
                newConnection.Name = newConnection.PlayList.ConnectionPlayList.Name;
            }

            if (this.SelectedTab == tabShared)
            {
                // Shared and private sources clone the whole connection instead, so its name and
                // settings come from the selected connection.
                newConnection = this.SelectedSharedConnectionModel.Connection.Clone(false, false);
            }

            if (this.SelectedTab == tabPrivateVault)
            {
                newConnection = this.SelectedPrivateVaultConnectionModel.Connection.Clone(false, false);
            }

            // A null here means the tab matched none of the three, or the local playlist editor
            // was already handled above.
            if (newConnection == null)
            {
                return;
            }

            if (this.SelectedTab == tabShared || this.SelectedTab == tabPrivateVault)
            {
                DialogResult result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
                {
                    Connection = newConnection
                });

                if (result != DialogResult.OK)
                {
                    return;
                }
            }

            // The copy is always saved to the private vault, even when it came from the private
            // vault itself.
            ConnectionManager.SaveConnection(PrivateConnectionManager.PrivateDataSource, newConnection, null, ConnectionDataSourceDestination.PrivateVault, true, false);
            this.RefreshPrivateVaultPlayList();
        }

        /// <summary>
        /// Every source goes through the connection editor, and the copy is saved only when it
        /// returns OK. Afterwards it refreshes the main window as well as this list.
        /// </summary>
        void CopyToSharedAction()
        {
            Connection newConnection = null;
            // Unlike the private-vault copy, the local playlist is cloned here without opening the
            // playlist editor; the connection editor below is the only editing step.
            if (this.SelectedTab == tabLocal)
            {
                newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.PlayList, false);
                newConnection.PlayList.ConnectionPlayList = PlayListManager.ClonePlayList(this.SelectedLocalConnectionPlayListModel.ConnectionPlayList, false);
                newConnection.Name = newConnection.PlayList.ConnectionPlayList.Name;
            }

            if (this.SelectedTab == tabShared)
            {
                newConnection = this.SelectedSharedConnectionModel.Connection.Clone(false, false);
            }

            if (this.SelectedTab == tabPrivateVault)
            {
                newConnection = this.SelectedPrivateVaultConnectionModel.Connection.Clone(false, false);
            }

            DialogResult result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = newConnection
            });

            if (result != DialogResult.OK)
            {
                return;
            }

            // The save goes through Kernel.ConnectionService with the Active destination, not
            // through ConnectionManager with Shared as in AddPlayListSharedAction. Afterwards both
            // the main window and the shared list are refreshed.
            Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, newConnection, null, ConnectionDataSourceDestination.Active, true, false);
            UIManager.FrmMain.RefreshView(false);
            this.RefreshSharedPlayList();
        }

        /// <summary>
        /// Confirms with a warning alert attached to this window, then deletes the playlist by its
        /// Name, so the name is what identifies a local playlist.
        /// </summary>
        void RemovePlayListLocalAction()
        {
            Client.Scaffolds.ConnectionPlayListModel model = this.SelectedLocalConnectionPlayListModel;
            if (model == null)
            {
                return;
            }

            if (DialogHelper.RunAlertForWindow(this.View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DeleteXPlayList, model.Name), UIResources.butDelete, UIResources.butCancel) != DialogResult.OK)
            {
                return;
            }

            PlayList.DeletePlayList(model.Name);
            this.RefreshLocalPlayLists();
        }

        /// <summary>
        /// Confirms through UIManager.ShowConfirmationMessage instead of a sheet alert, then
        /// deletes from the private data source. The list is refreshed after the delete call.
        /// </summary>
        void RemovePlayListPrivateAction()
        {
            Client.Scaffolds.ConnectionModel model = this.SelectedPrivateVaultConnectionModel;
            if (model == null)
            {
                return;
            }

            Connection connectionToDelete = model.Connection;
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DeleteXPlayList, connectionToDelete.Name)))
            {
                return;
            }

            bool success = ConnectionManager.DeleteConnection(PrivateConnectionManager.PrivateDataSource, connectionToDelete);
            this.RefreshPrivateVaultPlayList();
        }

        /// <summary>
        /// Deletes the selected connection from the shared data source, then refreshes the main
        /// view through UIService as well as this list.
        /// </summary>
        void RemovePlayListSharedAction()
        {
            Client.Scaffolds.ConnectionModel model = this.SelectedSharedConnectionModel;
            if (model == null)
            {
                return;
            }

            if (DialogHelper.RunAlertForWindow(this.View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DeleteXPlayList, model.Name), UIResources.butDelete, UIResources.butCancel) != DialogResult.OK)
            {
                return;
            }

            ConnectionManager.DeleteConnection(ConnectionManager.DataSource, model.Connection);
            UIService.RefreshView(false);
            this.RefreshSharedPlayList();
        }

        /// <summary>
        /// Opens the playlist editor on the selected model, and reloads the local list unless the
        /// editor returns Cancel.
        /// </summary>
        void EditPlayListLocalAction()
        {
            Client.Scaffolds.ConnectionPlayListModel model = this.SelectedLocalConnectionPlayListModel;
            if (model == null)
            {
                return;
            }

            if (DialogHelper.RunSheetForController(new PlayListEditorViewController(model, true), this.View.Window) == DialogResult.Cancel)
            {
                return;
            }

            this.RefreshLocalPlayLists();
        }

        /// <summary>
        /// Looks the connection up again in the private vault engine by the model's ID instead of
        /// using model.Connection. It then edits that instance in the connection editor and saves
        /// it to the private vault on OK.
        /// </summary>
        void EditPlayListPrivateAction()
        {
            Client.Scaffolds.ConnectionModel model = this.SelectedPrivateVaultConnectionModel;
            if (model == null)
            {
                return;
            }

            Connection connectionToEdit = EngineCurrencyManager.PrivateVaultEngine.FindConnection(model.ID);
            DialogResult result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = connectionToEdit
            });

            if (result != DialogResult.OK)
            {
                return;
            }

            ConnectionManager.SaveConnection(PrivateConnectionManager.PrivateDataSource, connectionToEdit, null, ConnectionDataSourceDestination.PrivateVault, true, false);
            this.RefreshPrivateVaultPlayList();
        }

        void EditPlayListSharedAction()
        {
            Client.Scaffolds.ConnectionModel model = this.SelectedSharedConnectionModel;
            if (model == null)
            {
                return;
            }

            Connection connectionToEdit = model.Connection;
            if (connectionToEdit == null)
            {
                return;
            }

            // If EnableEdit returns false, the edit stops without a message; if CanEdit fails, the
            // access-denied message is shown instead.
            if (!SecurityManager.EnableEdit(connectionToEdit))
            {
                return;
            }

            CanSaveResult access = SecurityManager.CanEdit(connectionToEdit);
            if (!access.Result)
            {
                UIManager.ShowAccessDenied(access);
                return;
            }

            // The original is serialized before cloning, and the editor works on the clone. After
            // OK the two serializations are compared, so pressing OK without changes saves
            // nothing.
            string originalSerialize = SerializationManager.SaveObjectToString(connectionToEdit);

            connectionToEdit = connectionToEdit.Clone(true, true);

            DialogResult result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = connectionToEdit
            });

            // The main view is refreshed even when the editor is cancelled.
            if (result != DialogResult.OK)
            {
                UIManager.FrmMain.RefreshView(false);
                return;
            }

            string modifySerialize = SerializationManager.SaveObjectToString(connectionToEdit);

            if (originalSerialize != modifySerialize)
            {
                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connectionToEdit, null, ConnectionDataSourceDestination.Active, true, false);
            }

            // After a successful edit, the main view, its current connection list and this tab are
            // all updated, whether or not a save took place.
            UIManager.FrmMain.RefreshView(false);
            UIManager.FrmMain.NotifyCurrentConnectionListChanged();
            this.RefreshSharedPlayList();
        }

        /// <summary>
        /// Empties the model, builds a fresh image list and one BindingNode per local playlist,
        /// then sorts the nodes by Text and inserts them.
        /// </summary>
        void RefreshLocalPlayLists()
        {
            this.LocalPlayListsModel.RemoveAllObjects();

            this.LocalPlayListImages = new MacImageList();
            var playLists = PlayList.GetPlayLists();

            var bindingNodes = new List<BindingNode>();
            foreach (ConnectionPlayList item in playLists)
            {
                var viewModel = new ConnectionPlayListModel(item);

                BindingNode bindingModel = new BindingNode(viewModel.Name);
                bindingModel.ContentObject = viewModel;
                // A playlist without an image falls back to the large ribbon playlist image, so
                // every node gets an entry in the image list.
                if (viewModel.Image == null)
                {
                    this.LocalPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                }
                else
                {
                    this.LocalPlayListImages.Images.Add((MacImage)viewModel.Image);
                }

                // The image index is recorded before sorting, so each node keeps its own picture.
                // For example, playlists B and A get images 0 and 1, and after sorting the order
                // is A(1), B(0).
                bindingModel.ImageIndex = this.LocalPlayListImages.Images.Count - 1;
                bindingNodes.Add(bindingModel);
            }

            // The image list is assigned before the nodes are inserted, so their indexes resolve
            // as soon as the items appear.
            this.scvLocalPlayLists.Images = this.LocalPlayListImages;

            var refreshNode = bindingNodes.ToArray();
            // The comparison result is cast to int for Array.Sort, so the order is whatever
            // Compare defines for the node texts.
            Array.Sort(refreshNode, (c1, c2) => { return (int)c1.Text.Compare(c2.Text); });

            this.LocalPlayListsModel.InsertObjects(refreshNode);
        }

        /// <summary>
        /// Returns without touching the model when the private vault is unsupported. Otherwise it
        /// refreshes the vault, keeps only connections of type PlayList, and ends with a global
        /// UIManager.RefreshView.
        /// </summary>
        void RefreshPrivateVaultPlayList()
        {
            if (!PrivateConnectionManager.IsSupported(null))
            {
                return;
            }

            PrivateConnectionManager.Refresh(null);
            this.PrivateVaultPlayListsModel.RemoveAllObjects();

            this.PrivateVaultPlayListImages = new MacImageList();

            List<BindingNode> bindingNodes = new List<BindingNode>();
            foreach (Connection current in PrivateConnectionService.Connections)
            {
                if (current.ConnectionType == ConnectionType.PlayList)
                {
                    var viewModel = new Client.Scaffolds.ConnectionModel(current);

                    BindingNode bindingModel = new BindingNode(viewModel.Name);
                    bindingModel.ContentObject = viewModel;
                    if (current.LargeImage == null)
                    {
                        this.PrivateVaultPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                    }
                    else
                    {
                        this.PrivateVaultPlayListImages.Images.Add(current.LargeImage);
                    }

                    bindingModel.ImageIndex = this.PrivateVaultPlayListImages.Images.Count - 1;
                    bindingNodes.Add(bindingModel);
                }
            }

            this.scvPrivateVaultPlayLists.Images = this.PrivateVaultPlayListImages;

            var refreshNode = bindingNodes.ToArray();
            Array.Sort(refreshNode, (c1, c2) => { return (int)c1.Text.Compare(c2.Text); });

            this.PrivateVaultPlayListsModel.InsertObjects(refreshNode);
            UIManager.RefreshView();
        }

        /// <summary>
        /// Reloads connections from the data source, then keeps only the playlist connections from
        /// Kernel.ConnectionService.Connections. It uses the same image-index scheme as the local
        /// refresh and ends with a global view refresh.
        /// </summary>
        void RefreshSharedPlayList()
        {
            bool ret = ConnectionManager.RefreshConnections(null);

            this.SharedPlayListsModel.RemoveAllObjects();

            this.SharedPlayListImages = new MacImageList();

            List<BindingNode> bindingNodes = new List<BindingNode>();
            foreach (Connection current in Kernel.ConnectionService.Connections)
            {
                if (current.ConnectionType == ConnectionType.PlayList)
                {
                    var viewModel = new Client.Scaffolds.ConnectionModel(current);

                    BindingNode bindingModel = new BindingNode(viewModel.Name);
                    bindingModel.ContentObject = viewModel;
                    if (current.LargeImage == null)
                    {
                        this.SharedPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                    }
                    else
                    {
                        this.SharedPlayListImages.Images.Add(current.LargeImage);
                    }

                    bindingModel.ImageIndex = this.SharedPlayListImages.Images.Count - 1;
                    bindingNodes.Add(bindingModel);
                }
            }

            this.scvSharedPlayLists.Images = this.SharedPlayListImages;

            var refreshNode = bindingNodes.ToArray();
            Array.Sort(refreshNode, (c1, c2) => { return (int)c1.Text.Compare(c2.Text); });

            this.SharedPlayListsModel.InsertObjects(refreshNode);
            UIManager.RefreshView();
        }

        /// <summary>
        /// The manual notifications around the setter make the bound checkbox pick up the stored
        /// option.
        /// </summary>
        void ReloadConfirmationAtStartup()
        {
            this.WillChangeValue("confirmationAtStartup");
            this.ConfirmationAtStartup = OptionManager.Options.PlayListConfirmationAtStartup;
            this.DidChangeValue("confirmationAtStartup");
        }

        /// <summary>
        /// Maps the stored DefaultPlayList to a popup index. An empty or null value gives 1, text
        /// starting with NoDefault gives 0, and text equal to a list entry gives that entry's
        /// index. For example, "Work" stored at position 3 gives 3. The search also runs after a
        /// NoDefault match, and when nothing matches the index keeps its previous value.
        /// </summary>
        void ReloadDefaultAtStartUp()
        {
            this.WillChangeValue("defaultStartupIndex");
            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultPlayList))
            {
                if (OptionManager.Options.DefaultPlayList.StartsWith(Core.Resources.UIResources.NoDefault))
                {
                    this.DefaultStartupIndex = 0x00;
                }
            }

            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultPlayList))
            {
                for (nuint i = 0; i < this.DefaultAtStartUpList.Count; i++)
                {
                    if (DefaultAtStartUpList.GetItem<NSString>(i).Equals(OptionManager.Options.DefaultPlayList.ToNSString()))
                    {
                        this.DefaultStartupIndex = i;
                        break;
                    }
                }
            }
            else
            {
                this.DefaultStartupIndex = 1;
            }
            this.DidChangeValue("defaultStartupIndex");
        }

        /// <summary>
        /// Entries 0 and 1 are fixed, matching the indexes that ObserveValue and
        /// ReloadDefaultAtStartUp treat specially. The local playlist names follow in the model's
        /// sorted order, so this must run after RefreshLocalPlayLists.
        /// </summary>
        private void PopulateDefaultAtStartUpList()
        {
            this.DefaultAtStartUpList = new NSMutableArray();

            this.WillChangeValue("defaultAtStartUpList");
            this.DefaultAtStartUpList.Add(UIResources.lblNoDefault.ToNSString());
            this.DefaultAtStartUpList.Add(UIResources.lblLastOpenedConnections.ToNSString());

            for (nuint i = 0; i < this.LocalPlayListsModel.ContentArray.Count; i++)
            {
                DefaultAtStartUpList.Add(this.LocalPlayListsModel.ContentArray.GetItem<BindingNode>(i).Text);
            }

            this.DidChangeValue("defaultAtStartUpList");
        }

        /// <summary>
        /// Records which action was chosen and then closes the dialog host. The value stays in
        /// SelectedActionType after the dialog closes, alongside the selection read by
        /// SelectedPlayList.
        /// </summary>
        void btnOpenEmbedded_Activated(object sender, EventArgs e)
        {
            this.SelectedActionType = PlayListActionType.OpenEmbedded;
            this.DialogHost.Close();
        }

        /// <summary>
        /// Records the choice to select the playlist in the navigation pane, then closes the dialog
        /// host.
        /// </summary>
        void btnSelectInNavigationPane_Activated(object sender, EventArgs e)
        {
            this.SelectedActionType = PlayListActionType.SelectInNavigationPane;
            this.DialogHost.Close();
        }

        /// <summary>
        /// Records the choice to open the playlist, then closes the dialog host.
        /// </summary>
        void btnOpen_Activated(object sender, EventArgs e)
        {
            this.SelectedActionType = PlayListActionType.Open;
            this.DialogHost.Close();
        }
    }
}
