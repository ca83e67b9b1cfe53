/*
 * Shows a dialog page where the user picks one playlist from up to three tabs: local playlists
 * from Kernel.PlayList, shared ones from Kernel.ConnectionService, and private vault ones from
 * Kernel.PrivateConnectionService when that service is supported. AwakeFromNib fills one
 * SimpleArrayModel per tab with name-sorted BindingNodes, each holding an index into a per-tab
 * ImageList. It then observes the three array controllers' selectedObjects and its own
 * selectedTab. Every such notification recomputes HasSelection for the current tab, which drives
 * the host dialog's OK button through a binding. SelectedPlayList and PlayListLocation read the
 * choice back through the same tab index, and Release removes the observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Core.Graphics;
using Client.Framework.Drivers.FilterDriver;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListMultiSourceSelectionViewController")]
    public class PlayListMultiSourceSelectionViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Tab positions in tvPlayList; the private vault tab is last, so removing it in
        /// AwakeFromNib leaves indices 0 and 1 valid.
        /// </summary>
        private const int LocalTabIndex = 0;
        private const int SharedTabIndex = 1;
        private const int PrivateVaultTabIndex = 2;

        /// <summary>
        /// Backing fields for the KVO-exported HasSelection and SelectedTab; selectedTab starts at
        /// 0, the local tab.
        /// </summary>
        private bool hasSelection;
        private int selectedTab;

        #endregion

        #region Properties

        [Outlet]
        private NSArrayController acLocalPlayLists { get; set; }

        [Outlet]
        private NSArrayController acSharedPlayLists { get; set; }

        [Outlet]
        private NSArrayController acPrivateVaultPlayLists { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private SimpleCollectionView scvLocalPlayLists { get; set; }

        [Outlet]
        private SimpleCollectionView scvSharedPlayLists { get; set; }

        [Outlet]
        private SimpleCollectionView scvPrivateVaultPlayLists { get; set; }

        [Outlet]
        private NSTabView tvPlayList { get; set; }
        
        public ImageList LocalPlayListImages { get; private set; }

        [Export("localPlayListsModel")]
        public SimpleArrayModel LocalPlayListsModel { get; } = new SimpleArrayModel();


        /// <summary>
        /// Maps the current tab index to a location; any index outside 0 to 2 gives Invalid.
        /// </summary>
        public PlayListLocation PlayListLocation
        {
            get
            {
                switch (selectedTab)
                {
                    case LocalTabIndex:
                        return PlayListLocation.Local;
                    case SharedTabIndex:
                        return PlayListLocation.Shared;
                    case PrivateVaultTabIndex:
                        return PlayListLocation.PrivateVault;
                }

                return PlayListLocation.Invalid;
            }
        }

        public ImageList PrivateVaultPlayListImages { get; private set; }

        [Export("privateVaultPlayListsModel")]
        public SimpleArrayModel PrivateVaultPlayListsModel { get; } = new SimpleArrayModel();

        /// <summary>
        /// Content of the first selected node in the local array controller, or null with no
        /// selection; the cast expects a BindingNode wrapping a ConnectionPlayListModel, as
        /// InitLocalPlayLists builds them.
        /// </summary>
        private ConnectionPlayListModel SelectedLocalPlaylist
        {
            get
            {
                if (!acLocalPlayLists.SelectedObjects.Any())
                {
                    return null;
                }

                return ((BindingNode) acLocalPlayLists.SelectedObjects[0]).GetContentObject<ConnectionPlayListModel>();
            }
        }

        /// <summary>
        /// Looks only at the current tab, so a selection left on another tab is ignored; null comes
        /// back when the current tab has nothing selected or the index is unknown. Local entries
        /// expose ConnectionPlayList directly, while shared and private entries reach it through
        /// PlayList.
        /// </summary>
        public ConnectionPlayList SelectedPlayList
        {
            get
            {
                switch (selectedTab)
                {
                    case LocalTabIndex:
                        if (SelectedLocalPlaylist != null)
                        {
                            return SelectedLocalPlaylist.ConnectionPlayList;
                        }

                        break;
                    case SharedTabIndex:
                        if (SelectedSharedPlaylist != null)
                        {
                            return SelectedSharedPlaylist.PlayList.ConnectionPlayList;
                        }

                        break;
                    case PrivateVaultTabIndex:
                        if (SelectedPersonalPlaylist != null)
                        {
                            return SelectedPersonalPlaylist.PlayList.ConnectionPlayList;
                        }

                        break;
                }

                return null;
            }
        }

        public ImageList SharedPlayListImages { get; private set; }

        [Export("sharedPlayListsModel")]
        public SimpleArrayModel SharedPlayListsModel { get; } = new SimpleArrayModel();

        private ConnectionModel SelectedPersonalPlaylist
        {
            get
            {
                // FirstOrDefault with as yields null both for an empty selection and for an object
                // that is not a BindingNode.
                var selectedPlaylist = acPrivateVaultPlayLists.SelectedObjects.FirstOrDefault() as BindingNode;
                if (selectedPlaylist == null)
                {
                    return null;
                }

                return selectedPlaylist.GetContentObject<ConnectionModel>();
            }
        }

        private ConnectionModel SelectedSharedPlaylist
        {
            get
            {
                if (!acSharedPlayLists.SelectedObjects.Any())
                {
                    return null;
                }

                return ((BindingNode) acSharedPlayLists.SelectedObjects[0]).GetContentObject<ConnectionModel>();
            }
        }

        public PlayListMultiSourceSelectionView View => (PlayListMultiSourceSelectionView) base.View;

        [Export("hasSelection")]
        private bool HasSelection
        {
            get { return hasSelection; }
            // WillChangeValue and DidChangeValue raise the KVO notifications that the OK button
            // binding depends on; writing the field directly would leave the button state stale.
            set
            {
                this.WillChangeValue("hasSelection");
                hasSelection = value;
                this.DidChangeValue("hasSelection");
            }
        }

        [Export("selectedTab")]
        private int SelectedTab
        {
            get { return selectedTab; }
            // Notifying here triggers ObserveValue on this controller, which recomputes
            // HasSelection for the newly chosen tab.
            set
            {
                this.WillChangeValue("selectedTab");
                selectedTab = value;
                this.DidChangeValue("selectedTab");
            }
        }

        #endregion

        #region Constructors

        public PlayListMultiSourceSelectionViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListMultiSourceSelectionViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the FrmPlayListMultiSourceSelection interface name and the main bundle to the
        /// base constructor, so the outlets used in AwakeFromNib come from that interface.
        /// </summary>
        public PlayListMultiSourceSelectionViewController() : base(
            "FrmPlayListMultiSourceSelection", NSBundle.MainBundle)
        {
        }

        #endregion

        #region NSViewController Overrides

        public override void AwakeFromNib()
        {
            // The models are filled before any observer is added, so populating them triggers no
            // selection recomputation.
            InitLocalPlayLists();
            InitSharedPlayLists();
            InitPrivateVaultPlayLists();

            headerView.Title = UIResources.FrmPlayListMultiSourceSelection_WizardTitle;
            headerView.Image = ImageResources.RibbonPlayListLarge;

            //Remove the Private Vault tab if it's not supported
            if (!Kernel.PrivateConnectionService.IsSupported())
            {
                // Items[2] is the private vault tab; InitPrivateVaultPlayLists returned early for
                // the same condition, so that tab would only have shown an empty list.
                tvPlayList.Remove(tvPlayList.Items[PrivateVaultTabIndex]);
            }

            // Observing selectedObjects on every controller and selectedTab on itself routes both
            // kinds of change into ObserveValue; Release removes these same four registrations.
            acLocalPlayLists.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            acSharedPlayLists.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            acPrivateVaultPlayLists.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            AddObserver(this, "selectedTab".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            if (DialogHost != null)
            {
                // The OK button is enabled only while HasSelection is true; without a dialog host
                // nothing is bound.
                DialogHost.OKButton.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            }

            //Set the has selection flag for the initially selected Tab
            switch (selectedTab)
            {
                // Observers fire only on later changes, so the starting value is computed here; an
                // index outside 0 to 2 leaves HasSelection at false.
                case LocalTabIndex:
                    HasSelection = acLocalPlayLists.SelectedObjects.Length > 0;
                    break;
                case SharedTabIndex:
                    HasSelection = acSharedPlayLists.SelectedObjects.Length > 0;
                    break;
                case PrivateVaultTabIndex:
                    HasSelection = acPrivateVaultPlayLists.SelectedObjects.Length > 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles only selectedObjects from the three array controllers and selectedTab from this
        /// controller, recomputing HasSelection from the current tab's controller. For example,
        /// switching to the shared tab with nothing selected there sets it false even while a local
        /// playlist is selected. Any other notification goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            var selectedObjectsName = "selectedObjects".ToNSString();
            var selectedTabName = "selectedTab".ToNSString();
            if ((keyPath == selectedObjectsName && (
                    ofObject == acLocalPlayLists || ofObject == acSharedPlayLists ||
                    ofObject == acPrivateVaultPlayLists)) ||
                (keyPath == selectedTabName && ofObject == this))
            {
                switch (selectedTab)
                {
                    case LocalTabIndex:
                        HasSelection = acLocalPlayLists.SelectedObjects.Length > 0;
                        break;
                    case SharedTabIndex:
                        HasSelection = acSharedPlayLists.SelectedObjects.Length > 0;
                        break;
                    case PrivateVaultTabIndex:
                        HasSelection = acPrivateVaultPlayLists.SelectedObjects.Length > 0;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                base.ObserveValue(keyPath, ofObject, change, context);
            }
        }

        public override bool Release()
        {
            // If the base release reports failure, the observers stay registered and false is
            // returned.
            if (!base.Release())
            {
                return false;
            }

            // Key paths match the ones registered in AwakeFromNib, and each registration is
            // removed once.
            acLocalPlayLists.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            acSharedPlayLists.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            acPrivateVaultPlayLists.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            RemoveObserver(this, "selectedTab", IntPtr.Zero);

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes each outlet that is still set and clears it, so a second call skips them.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acLocalPlayLists != null)
            {
                acLocalPlayLists.Dispose();
                acLocalPlayLists = null;
            }

            if (acPrivateVaultPlayLists != null)
            {
                acPrivateVaultPlayLists.Dispose();
                acPrivateVaultPlayLists = null;
            }

            if (acSharedPlayLists != null)
            {
                acSharedPlayLists.Dispose();
                acSharedPlayLists = null;
            }

            if (scvLocalPlayLists != null)
            {
                scvLocalPlayLists.Dispose();
                scvLocalPlayLists = null;
            }

            if (scvPrivateVaultPlayLists != null)
            {
                scvPrivateVaultPlayLists.Dispose();
                scvPrivateVaultPlayLists = null;
            }

            if (scvSharedPlayLists != null)
            {
                scvSharedPlayLists.Dispose();
                scvSharedPlayLists = null;
            }

            if (tvPlayList != null)
            {
                tvPlayList.Dispose();
                tvPlayList = null;
            }
        }

        /// <summary>
        /// Rebuilds the local tab: clears the model and starts a fresh ImageList before adding one
        /// node and one image per playlist.
        /// </summary>
        private void InitLocalPlayLists()
        {
            LocalPlayListsModel.RemoveAllObjects();
            LocalPlayListImages = new ImageList();

            var localPlayLists = Kernel.PlayList.GetPlayLists();

            var playlistNodes = new List<BindingNode>();
            foreach(var connection in localPlayLists)
            {
                var playListModel = new ConnectionPlayListModel(connection);
                var playListNode = new BindingNode(playListModel.Name) {ContentObject = playListModel};

                if (connection.Image == null)
                {
                    // Playlists without their own image fall back to the large ribbon icon, so
                    // every playlist adds exactly one image.
                    LocalPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                }
                else
                {
                    LocalPlayListImages.Images.Add(playListModel.Image.ToIImage());
                }

                // The index of the image just added is stored on the node, so it stays correct
                // after sorting: playlists B, A, C get indices 0, 1, 2 and sort to A(1), B(0),
                // C(2).
                playListNode.ImageIndex = LocalPlayListImages.Images.Count - 1;
                playlistNodes.Add(playListNode);
            }

            scvLocalPlayLists.Images = LocalPlayListImages;

            var playListArray = playlistNodes.ToArray();
            // Sorts by node text, the playlist name, then inserts the whole array into the bound
            // model in one call.
            Array.Sort(playListArray, (x, y) => (int)string.Compare(x.Text, y.Text));
            LocalPlayListsModel.InsertObjects(playListArray);
        }

        private void InitPrivateVaultPlayLists()
        {
            // When the service is unsupported, the model stays unfilled and
            // PrivateVaultPlayListImages stays null; AwakeFromNib removes the tab in that case.
            if (!Kernel.PrivateConnectionService.IsSupported())
            {
                return;
            }
            // Refresh is called before Connections is read, the same order LoadPersonalConnections
            // uses in NavigationSearchResultViewController.
            Kernel.PrivateConnectionService.Refresh();
            PrivateVaultPlayListsModel.RemoveAllObjects();
            PrivateVaultPlayListImages = new ImageList();

            var privatePlayListNodes = new List<BindingNode>();
            foreach (var connection in Kernel.PrivateConnectionService.Connections)
            {
                // Only entries whose type is PlayList are listed; every other connection is
                // skipped.
                if (connection.ConnectionType != ConnectionType.PlayList)
                {
                    continue;
                }

                var privatePlayListModel = new ConnectionModel(connection);
                var privatePlayListNode = new BindingNode(privatePlayListModel.Name) {ContentObject = privatePlayListModel};

                if (connection.LargeImage == null)
                {
                    PrivateVaultPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                }
                else
                {
                    PrivateVaultPlayListImages.Images.Add(connection.LargeImage);
                }

                privatePlayListNode.ImageIndex = PrivateVaultPlayListImages.Images.Count - 1;
                privatePlayListNodes.Add(privatePlayListNode);
            }

            scvPrivateVaultPlayLists.Images = PrivateVaultPlayListImages;

            var privatePlayListArray = privatePlayListNodes.ToArray();
            Array.Sort(privatePlayListArray, (x, y) => (int)string.Compare(x.Text, y.Text));
            PrivateVaultPlayListsModel.InsertObjects(privatePlayListArray);
        }

        private void InitSharedPlayLists()
        {
            // Same steps as the private vault tab, but reading Kernel.ConnectionService with no
            // support check and no Refresh call.
            SharedPlayListsModel.RemoveAllObjects();
            SharedPlayListImages = new ImageList();

            var sharedPlayListNodes = new List<BindingNode>();
            foreach (var connection in Kernel.ConnectionService.Connections)
            {
                if (connection.ConnectionType != ConnectionType.PlayList)
                {
                    continue;
                }

                var sharedPlayListModel = new ConnectionModel(connection);
                var sharedPlayListNode = new BindingNode(sharedPlayListModel.Name) {ContentObject = sharedPlayListModel};

                if (connection.LargeImage == null)
                {
                    SharedPlayListImages.Images.Add(ImageResources.RibbonPlayListLarge);
                }
                else
                {
                    SharedPlayListImages.Images.Add(connection.LargeImage);
                }

                sharedPlayListNode.ImageIndex = SharedPlayListImages.Images.Count - 1;
                sharedPlayListNodes.Add(sharedPlayListNode);
            }

            scvSharedPlayLists.Images = SharedPlayListImages;

            var sharedPlayListArray = sharedPlayListNodes.ToArray();
            Array.Sort(sharedPlayListArray, (x, y) => (int)string.Compare(x.Text, y.Text));
            this.SharedPlayListsModel.InsertObjects(sharedPlayListArray);
        }

        #endregion
    }
}
