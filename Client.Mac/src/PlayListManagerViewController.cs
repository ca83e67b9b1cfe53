/*
 * Shows playlists in three tabs and lets the user add, edit, delete, copy or open them. The tabs
 * hold local playlists from Kernel.PlayList, playlist-type connections from the current data
 * source, and playlist connections in the private vault. Each tab's list is rebuilt by its own
 * Load method into a SimpleArrayModel that is exported for bindings, together with a fresh
 * ImageList for its collection view. Action-bar handlers branch on selectedTab to the per-tab
 * routines. Every vault change serializes the whole vault connection list, encrypts it with the
 * user ID and saves it. Key-value observing of its own properties and of the three array
 * controllers saves the startup options and keeps hasSelection current, and that value shows or
 * hides the selection-dependent buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.ChangesManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so a nib or storyboard can
    /// create it and connect the outlets declared below.
    /// </summary>
    [Register("PlayListManagerViewController")]
    public class PlayListManagerViewController : BaseViewController
    {
        #region Members
        private const string LocalPlayListsModelKey = "localPlayListsModel";
        private const string PrivateVaultPlayListsModelKey = "privateVaultPlayListsModel";
        private const string SharedPlayListsModelKey = "sharedPlayListsModel";
        /// <summary>
        /// Tab indexes used by the segmented control labels and by every switch on selectedTab; the
        /// shared tab is 1 and the vault tab is 2, so the segments run local, shared, vault.
        /// </summary>
        private const int TabConnections = 0;
        /// <summary>
        /// Also the index of the tab view page removed in AwakeFromNib when the private vault is
        /// unsupported.
        /// </summary>
        private const int TabPrivatevaultConnections = 2;
        private const int TabSharedConnections = 1;
        /// <summary>
        /// The three models are exposed read-only through exported properties, so bindings reach
        /// them by key; the Load methods empty and refill them in place instead of replacing them.
        /// </summary>
        private readonly SimpleArrayModel localPlayListsModel = new SimpleArrayModel();
        private readonly SimpleArrayModel privateVaultPlayListsModel = new SimpleArrayModel();
        private readonly SimpleArrayModel sharedPlayListsModel = new SimpleArrayModel();
        /// <summary>
        /// These buttons are created in code, not loaded from the nib; Initialize styles them and
        /// attaches their handlers, AdditionalDialogControls hands them to the base class, and
        /// AwakeFromNib binds their visibility to hasSelection.
        /// </summary>
        private readonly NSButton btnOpenEmbedded = new NSButton();
        private readonly NSButton btnSelectInNavigationPane = new NSButton();
        private readonly NSButton btnOpen = new NSButton();
        /// <summary>
        /// Holds 0, 1 or 2 for local, shared or vault; it is changed only through the exported
        /// SelectedTab setter, whose notifications make ObserveValue recompute HasSelection.
        /// </summary>
        private int selectedTab;
        /// <summary>
        /// Contents of the startup combo: two fixed labels followed by the local playlist names in
        /// the order of LocalPlayListsModel.
        /// </summary>
        private NSMutableArray defaultAtStartUpList;
        private bool confirmationAtStartup;
        /// <summary>
        /// Index into defaultAtStartUpList; a change observed on this key is written to the options
        /// as a playlist name or one of two fixed values.
        /// </summary>
        private nuint defaultStartupIndex;
        private bool hasSelection;
        /// <summary>
        /// Set only by the three open-button handlers just before the dialog closes.
        /// </summary>
        private PlayListActionType currentPlayListActionType;
        /// <summary>
        /// Each image list is replaced whenever its tab's list reloads, so the image indexes stored
        /// in the nodes always refer to the current list.
        /// </summary>
        private ImageList localPlayListImages;
        private ImageList sharedPlayListImages;
        private ImageList privateVaultPlayListImages;
        #endregion

        #region Outlets
        /// <summary>
        /// Outlets are filled from the nib before AwakeFromNib runs, and CleanupOutlets disposes
        /// all of them.
        /// </summary>
        [Outlet]
        private NSArrayController acLocalPlayLists { get; set; }

        [Outlet]
        private NSArrayController acPrivateVaultPlayLists { get; set; }

        [Outlet]
        private NSArrayController acSharedPlayLists { get; set; }

        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSPopUpButton cbDefaultAtStartUp { get; set; }

        [Outlet]
        private NSButton chkConfirmationAtStartup { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// The collection views get their image lists in code during every load, because each load
        /// builds a new ImageList.
        /// </summary>
        [Outlet]
        private SimpleCollectionView scvLocalPlayLists { get; set; }

        [Outlet]
        private SimpleCollectionView scvPrivateVaultPlayLists { get; set; }

        [Outlet]
        private SimpleCollectionView scvSharedPlayLists { get; set; }

        /// <summary>
        /// Segment labels are set in AwakeFromNib by tab index, and the vault segment is disabled
        /// there when the vault is unsupported.
        /// </summary>
        [Outlet]
        private NSSegmentedControl tabControls { get; set; }

        [Outlet]
        private NSTabView tvPlayList { get; set; }
        #endregion

        #region Propoerties
        /// <summary>
        /// Builds a new array on each call that holds the same three button instances in a fixed
        /// order.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {btnSelectInNavigationPane, btnOpenEmbedded, btnOpen};

        /// <summary>
        /// The C# setter raises no change notification itself, so LoadConfirmationAtStartupValue
        /// wraps its direct assignment in WillChangeValue and DidChangeValue.
        /// </summary>
        [Export("confirmationAtStartup")]
        public bool ConfirmationAtStartup
        {
            get => confirmationAtStartup;
            set => confirmationAtStartup = value;
        }

        /// <summary>
        /// As with ConfirmationAtStartup, direct assignments in LoadDefaultAtStartUpValue are
        /// wrapped in manual change notifications.
        /// </summary>
        [Export("defaultStartupIndex")]
        public nuint DefaultStartupIndex
        {
            get => defaultStartupIndex;
            set => defaultStartupIndex = value;
        }

        public ImageList LocalPlayListImages
        {
            get => localPlayListImages;
            private set => localPlayListImages = value;
        }

        /// <summary>
        /// Exported under the key localPlayListsModel, which is how bindings reach this model.
        /// </summary>
        [Export("localPlayListsModel")]
        public SimpleArrayModel LocalPlayListsModel => localPlayListsModel;

        public ImageList PrivateVaultPlayListImages
        {
            get => privateVaultPlayListImages;
            private set => privateVaultPlayListImages = value;
        }

        [Export("privateVaultPlayListsModel")]
        public SimpleArrayModel PrivateVaultPlayListsModel => privateVaultPlayListsModel;

		/// <summary>
		/// Read by the caller after the dialog closes, together with SelectedPlayList, to learn
		/// which open action was picked.
		/// </summary>
		public PlayListActionType SelectedActionType
        {
            get => currentPlayListActionType;
            set => currentPlayListActionType = value;
        }

		/// <summary>
		/// Returns the playlist selected in the current tab, or null when that tab has no
		/// selection; local entries hold the playlist directly while shared and vault entries wrap
		/// it in a connection.
		/// </summary>
		public ConnectionPlayList SelectedPlayList
        {
            get
            {
                // The case labels are the literal values of TabConnections, TabSharedConnections
                // and TabPrivatevaultConnections; any other value falls through to null.
                switch (selectedTab)
                {
                    case 0:
                        var pl1 = ctrlPlayListLocal;
                        if (pl1 != null)
                        {
                            return pl1.ConnectionPlayList;
                        }
                        break;
                    case 1:
                        var pl2 = ctrlPlayListShared;
                        if (pl2 != null)
                        {
                            // Shared and vault entries hold a ConnectionModel, so the playlist is
                            // reached through the connection's PlayList part.
                            return pl2.PlayList.ConnectionPlayList;
                        }
                        break;
                    case 2:
                        var pl3 = ctrlPlayListPrivateVault;
                        if (pl3 != null)
                        {
                            return pl3.PlayList.ConnectionPlayList;
                        }
                        break;
                }

                return null;
            }
        }

        public ImageList SharedPlayListImages
        {
            get => sharedPlayListImages;
            private set => sharedPlayListImages = value;
        }

        [Export("sharedPlayListsModel")]
        public SimpleArrayModel SharedPlayListsModel => sharedPlayListsModel;

		/// <summary>
		/// The cast throws InvalidCastException if the loaded view is not a PlayListManagerView.
		/// </summary>
		public new PlayListManagerView View => (PlayListManagerView) base.View;

		/// <summary>
		/// Private but exported, so bindings can read the combo contents;
		/// LoadDefaultActionListForCombo replaces the array and then fills it inside
		/// WillChangeValue and DidChangeValue.
		/// </summary>
		[Export("defaultAtStartUpList")]
		private NSMutableArray DefaultAtStartUpList
        {
            get => defaultAtStartUpList;
            set => defaultAtStartUpList = value;
        }

		/// <summary>
		/// Raises change notifications so the action bar and dialog buttons bound to hasSelection
		/// update.
		/// </summary>
		[Export("hasSelection")]
		private bool HasSelection
        {
            get => hasSelection;
            set
            {
                WillChangeValue("hasSelection");
                hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

		/// <summary>
		/// True only while the first tab is selected; its dependency on selectedTab is declared by
		/// the keyPathsForValuesAffectingLocalTabSelected method below.
		/// </summary>
		[Export("localTabSelected")]
		private bool LocalTabSelected => selectedTab == TabConnections;

		/// <summary>
		/// Each of these returns the content of the first selected node in its array controller, or
		/// null when nothing is selected.
		/// </summary>
		private ConnectionPlayListModel ctrlPlayListLocal => acLocalPlayLists.SelectedObjects.Any() 
			? ((BindingNode) acLocalPlayLists.SelectedObjects[0]).GetContentObject<ConnectionPlayListModel>()
            : null;

		/// <summary>
		/// Written with FirstOrDefault and a null-conditional call, but it gives the same result as
		/// the other two accessors: the first selected content, or null.
		/// </summary>
		private ConnectionModel ctrlPlayListPrivateVault => ((BindingNode) acPrivateVaultPlayLists.SelectedObjects.FirstOrDefault())?.GetContentObject<ConnectionModel>();

        private ConnectionModel ctrlPlayListShared => acSharedPlayLists.SelectedObjects.Any()
			                                              ? ((BindingNode) acSharedPlayLists.SelectedObjects[0]).GetContentObject<ConnectionModel>()
			                                              : null;

		/// <summary>
		/// Every assignment here notifies observers of selectedTab, and through the declared
		/// dependency, observers of localTabSelected too.
		/// </summary>
		[Export("selectedTab")]
		private int SelectedTab
        {
            get => selectedTab;
            set
            {
                WillChangeValue("selectedTab");
                selectedTab = value;
                DidChangeValue("selectedTab");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Used by the runtime when it wraps a native instance that already exists.
        /// </summary>
        public PlayListManagerViewController (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Called when the controller is decoded from an archived nib.
        /// </summary>
        [Export("initWithCoder:")]
        public PlayListManagerViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Passes GeneratedClassNames.PlayListManagerViewController and the main bundle to the base
        /// constructor.
        /// </summary>
        public PlayListManagerViewController () : base (GeneratedClassNames.PlayListManagerViewController, NSBundle.MainBundle)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Disposes all twelve outlets and sets each to null, so methods that use outlets, Release
        /// included, cannot run after it.
        /// </summary>
        private void CleanupOutlets ()
        {
            if (actionBar != null) {
                actionBar.Dispose ();
                actionBar = null;
            }
            
            if (acLocalPlayLists != null) {
                acLocalPlayLists.Dispose ();
                acLocalPlayLists = null;
            }
            
            if (acPrivateVaultPlayLists != null) {
                acPrivateVaultPlayLists.Dispose ();
                acPrivateVaultPlayLists = null;
            }
            
            if (acSharedPlayLists != null) {
                acSharedPlayLists.Dispose ();
                acSharedPlayLists = null;
            }
            
            if (cbDefaultAtStartUp != null) {
                cbDefaultAtStartUp.Dispose ();
                cbDefaultAtStartUp = null;
            }
            
            if (chkConfirmationAtStartup != null) {
                chkConfirmationAtStartup.Dispose ();
                chkConfirmationAtStartup = null;
            }
            
            if (scvLocalPlayLists != null) {
                scvLocalPlayLists.Dispose ();
                scvLocalPlayLists = null;
            }
            
            if (scvPrivateVaultPlayLists != null) {
                scvPrivateVaultPlayLists.Dispose ();
                scvPrivateVaultPlayLists = null;
            }
            
            if (scvSharedPlayLists != null) {
                scvSharedPlayLists.Dispose ();
                scvSharedPlayLists = null;
            }
            
            if (tvPlayList != null) {
                tvPlayList.Dispose ();
                tvPlayList = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

			if (tabControls  !=null)
			{
				tabControls.Dispose ();
                tabControls = null;
            }
        }

        /// <summary>
        /// Builds a new options dictionary with the negate-boolean transformer, so binding "hidden"
        /// to hasSelection hides a control when hasSelection is false and shows it when true.
        /// </summary>
        private static NSDictionary NegateBindingOptions ()
        {
            return NSDictionary.FromObjectAndKey (NSValueTransformer.NegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption);
        }

        /// <summary>
        /// The exported selector ties localTabSelected to selectedTab, so bindings on
        /// localTabSelected refresh whenever the tab changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingLocalTabSelected")]
        public static NSSet GetKeyValuePathsForValuesAffectingSharedTabSelected ()
        {
            return new NSSet(new [] { "selectedTab" });
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // The header shows the wizard title and the large playlist ribbon image, which is also
            // the fallback image for playlists without their own.
            headerView.Title = UIResources.FrmPlayListManager_WizardTitle;
            headerView.Image = ImageResources.RibbonPlayListLarge;

            // Labels are assigned by tab constant, not by position in these calls, so segment 1
            // reads Shared and segment 2 reads Private Vault.
            this.tabControls.SetLabel (UIResources.gbLocal, TabConnections);
            this.tabControls.SetLabel (UIResources.gbShared, TabSharedConnections);
            this.tabControls.SetLabel (UIResources.gbPrivateVault, TabPrivatevaultConnections);

            // Add stays visible with no selection, because adding does not depend on the selected
            // item.
            actionBar.AddActionButton (CmdAddClick, NSImage.ImageNamed (NSImageName.AddTemplate), UIResources.butAdd);
            // Remove, edit and copy are bound to hasSelection through the "hidden" binding, so
            // they change visibility with the selection in the current tab.
            actionBar.AddActionButton (CmdRemoveClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove).Bind("hidden", this, "hasSelection", NegateBindingOptions ());
            actionBar.AddActionButton (CmdEditClick, NSImage.ImageNamed (NSImageName.ActionTemplate), UIResources.butEdit).Bind ("hidden", this, "hasSelection", NegateBindingOptions ());
            actionBar.AddActionButton (CmdCopyToClick, Resources.CopyTemplate, UIResources.butCopyTo).Bind("hidden", this, "hasSelection", NegateBindingOptions ());
            // Refresh, like Add, has no hidden binding, so it is always shown.
            var refreshButton = actionBar.AddActionButton (CmdRefreshClick, NSImage.ImageNamed (NSImageName.RefreshTemplate), UIResources.butRefresh);

            // The load order matters: the startup combo is built from the local model, and the
            // startup index is looked up in that combo list, so both must come after
            // LoadPlayListForUser.
            LoadPlayListForUser ();
            LoadPlayListForPrivateVault ();
            LoadPlayListForDatasource ();
            LoadDefaultActionListForCombo ();
            LoadDefaultAtStartUpValue ();
            LoadConfirmationAtStartupValue ();

            // When the private vault is unsupported its tab page is removed and its segment
            // disabled; LoadPlayListForPrivateVault also returns early, so that model stays empty.
            if (!PrivateConnectionManager.IsSupported (null))
            {
                // Items[2] is the vault page; this relies on the tab view pages being in the same
                // order as the segment constants.
                this.tvPlayList.Remove(this.tvPlayList.Items[2]);
                this.tabControls.SetEnabled (false, TabPrivatevaultConnections);
            }
            
            // Observers are added only after the initial values are loaded, so loading does not
            // write the options back or reset the default playlist.
            AddObserver(this, "confirmationAtStartup".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            AddObserver(this, "defaultStartupIndex".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            acLocalPlayLists.AddObserver(this, "selectionIndexes".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            acSharedPlayLists.AddObserver(this, "selectionIndexes".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            acPrivateVaultPlayLists.AddObserver(this, "selectionIndexes".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            AddObserver(this, "selectedTab".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            
            // The dialog only closes, so OK is shown as Close and Cancel is hidden.
            DialogHost.OKButton.Title = UIResources.butClose;
            // Cancel is hidden because the dialog's outcome is carried by SelectedActionType, not
            // by OK or Cancel.
            DialogHost.CancelButton.Hidden = true;

            // These bindings make the three open buttons appear only when the current tab has a
            // selected playlist.
            this.btnSelectInNavigationPane.Bind("hidden", this, "hasSelection", NegateBindingOptions ());
            this.btnOpenEmbedded.Bind("hidden", this, "hasSelection", NegateBindingOptions ());
            this.btnOpen.Bind("hidden", this, "hasSelection", NegateBindingOptions ());

            // The selection state is computed once here because the observers registered above
            // only fire on later changes.
            switch (selectedTab)
            {
                case 0 :
                    HasSelection = acLocalPlayLists.SelectedObjects.Length != 0;
                    break;
                case 1 :
                    HasSelection = acSharedPlayLists.SelectedObjects.Length != 0;
                    break;
                case 2 :
                    HasSelection = acPrivateVaultPlayLists.SelectedObjects.Length != 0;
                    break;
            }
        }

        /// <summary>
        /// The startup combo always lists "no default" at index 0 and "last opened connections" at
        /// index 1, so those two indexes map to fixed stored values; any other index stores the
        /// selected playlist's title. Example: selecting the third entry stores the name of the
        /// first local playlist, since local names start at index 2.
        /// </summary>
        public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "defaultStartupIndex") {
                // The stored value is derived from the combo's current selection, not from the new
                // value in the change dictionary.
                if (cbDefaultAtStartUp.IndexOfSelectedItem == 1) {
                    // Index 1 stores an empty string; LoadDefaultAtStartUpValue reads an empty
                    // value back as index 1, so the choice survives a reopen.
                    PlayListManager.SetPlayListToDefault (string.Empty);
                    return;
                } else if (cbDefaultAtStartUp.IndexOfSelectedItem == 0) {
                    // Index 0 stores the no-default label text, which the StartsWith check in
                    // LoadDefaultAtStartUpValue turns back into index 0.
                    PlayListManager.SetPlayListToDefault (UIResources.lblNoDefault);
                    return;
                }

                // Any other entry stores its title; on reload it is found by exact equality in the
                // combo list, so renaming or deleting that playlist leaves it unmatched.
                PlayListManager.SetPlayListToDefault (cbDefaultAtStartUp.TitleOfSelectedItem);
                return;
            } else if (keyPath == "confirmationAtStartup".ToNSString ()) {
                // The saved value comes from the checkbox state, not from the
                // confirmationAtStartup field, and the options are saved right away with false as
                // the argument.
                OptionManager.Options.PlayListConfirmationAtStartup = chkConfirmationAtStartup.State == NSCellStateValue.On;
                OptionManager.SaveOptions (false);
                return;
            } else if ((keyPath == "selectionIndexes".ToNSString () && (ofObject == acLocalPlayLists || ofObject == acSharedPlayLists || ofObject == acPrivateVaultPlayLists)) || (keyPath == "selectedTab".ToNSString () && ofObject == this)) {
                // A selectedTab outside 0 to 2 leaves HasSelection as it was.
                switch (selectedTab) {
                    case 0 :
                        HasSelection = acLocalPlayLists.SelectedObjects.Length != 0;
                        break;
                    case 1 :
                        HasSelection = acSharedPlayLists.SelectedObjects.Length != 0;
                        break;
                    case 2 :
                        HasSelection = acPrivateVaultPlayLists.SelectedObjects.Length != 0;
                        break;
                }
                return;
            }
            // Key paths not handled above are passed to the base class.
            base.ObserveValue (keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Observers are removed only when the base release succeeds; every observer added in
        /// AwakeFromNib must have a matching removal here.
        /// </summary>
        public override bool Release ()
        {
            if (!base.Release ()) {
                return false;
            }
            
            // These six removals mirror the six AddObserver calls in AwakeFromNib, with the same
            // observers and key paths.
            RemoveObserver (this, "confirmationAtStartup", IntPtr.Zero);
            RemoveObserver (this, "defaultStartupIndex", IntPtr.Zero);
            acLocalPlayLists.RemoveObserver (this, "selectionIndexes", IntPtr.Zero);
            acSharedPlayLists.RemoveObserver (this, "selectionIndexes", IntPtr.Zero);
            acPrivateVaultPlayLists.RemoveObserver (this, "selectionIndexes", IntPtr.Zero);
            RemoveObserver (this, "selectedTab", IntPtr.Zero);
            
            return true;
        }

        protected override void Initialize ()
        {
            base.Initialize ();

            // The three buttons share one style: rounded bezel, bordered, 13-point system font and
            // momentary push-in; only title and handler differ.
            btnOpenEmbedded.Title = UIResources.butOpenEmbedded;
            btnOpenEmbedded.BezelStyle = NSBezelStyle.Rounded;
            btnOpenEmbedded.Bordered = true;
            btnOpenEmbedded.Font = NSFont.SystemFontOfSize(13);
            btnOpenEmbedded.SetButtonType (NSButtonType.MomentaryPushIn);
            // The handlers are attached here once and never detached in the shown code.
            btnOpenEmbedded.Activated += BtnOpenEmbeddedClick;

            btnSelectInNavigationPane.Title = UIResources.butSelectInNavigationPane;
            btnSelectInNavigationPane.BezelStyle = NSBezelStyle.Rounded;
            btnSelectInNavigationPane.Bordered = true;
            btnSelectInNavigationPane.Font = NSFont.SystemFontOfSize(13);
            btnSelectInNavigationPane.SetButtonType (NSButtonType.MomentaryPushIn);
            btnSelectInNavigationPane.Activated += BtnSelectInNavigationPaneClick;
            

            btnOpen.Title = UIResources.butOpen;
            btnOpen.BezelStyle = NSBezelStyle.Rounded;
            btnOpen.Bordered = true;
            btnOpen.Font = NSFont.SystemFontOfSize(13);
            btnOpen.SetButtonType (NSButtonType.MomentaryPushIn);
            btnOpen.Activated += BtnOpenClick;
        }

        #region Local
        /// <summary>
        /// Runs for Add on the local tab: it opens an empty playlist editor and reloads the local
        /// list for any result except Cancel.
        /// </summary>
        private void HandleEditLocalClick ()
        {
            if (DialogHelper.RunSheetForController (new PlayListEditorViewController (), View.Window) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            LoadPlayListForUser ();
        }

		/// <summary>
		/// Although named local, this creates a playlist in the private vault: the whole vault list
		/// is serialized with the new connection added, encrypted with the user ID as key and salt,
		/// and saved back.
		/// </summary>
		private void HandleNewLocalClick()
        {
            var result = new ConnectionPlayList();
            // The editor receives a model wrapping result with false as the second argument; the
            // local edit path passes true instead.
            if (DialogHelper.RunSheetForController (new PlayListEditorViewController (new ConnectionPlayListModel(result), false), View.Window) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // The new connection is given the edited playlist, so the connection editor below
            // starts from it.
            var connection = ConnectionManager.CreateConnectionInstance (ConnectionType.PlayList);
            connection.PlayList.ConnectionPlayList = result;
            var items = new List<Connection> ();
            // The current vault contents are copied first, because the whole list is written back
            // together with the new entry.
            items.AddRange (Kernel.PrivateConnectionService.Connections);
            // If the connection editor returns anything but OK, the edited playlist is discarded
            // and nothing is saved.
            var connectionToSessionDialogResult = ActionManager.ShowConnectionEditor (new ConnectionEditorParameters { Connection = connection, IsNew = false });
            if (connectionToSessionDialogResult != System.Windows.Forms.DialogResult.OK) {
                return;
            }
            // The name comes from the playlist after the connection editor closes, so it replaces
            // any name entered in that editor.
            connection.Name= result.Name;
            items.Add(connection);
            var content = SerializationManager.SaveObjectToString (items.ToArray ());
            if (!string.IsNullOrEmpty (content)) {
                // Without a user ID, nothing is saved and the new connection is dropped.
                if (SecurityManager.UserInfoID != null) {
                    content = Kernel.EncryptionService.EncryptWithSalt (content, SecurityManager.UserInfoID.Value.ToString (), SecurityManager.UserInfoID.Value.ToString ());
                    Kernel.PrivateConnectionService.SaveConnectionContent (content);
                    LoadPlayListForPrivateVault ();
                }
            };
        }

        /// <summary>
        /// Creates a new playlist connection and passes it to AddConnection with true, true; the
        /// shared list reloads whatever the outcome.
        /// </summary>
        private void HandleAddServerSession ()
        {
            var result = ActionManager.AddConnection (ConnectionManager.CreateConnectionInstance (ConnectionType.PlayList), true, true);
            LoadPlayListForDatasource ();
        }

        private void CmdAddClick (object sender, EventArgs e)
        {
            // Add means a new local playlist on tab 0, a new data source connection on tab 1 and a
            // new vault entry on tab 2.
            switch (selectedTab) {
                case 0 :
                    this.HandleEditLocalClick ();
                    break;
                case 1 :
                    this.HandleAddServerSession ();
                    break;
                case 2 :
                    this.HandleNewLocalClick ();
                    break;
            }
        }

        /// <summary>
        /// Each copy clones the selected playlist and opens it in the editor; a null result from
        /// the editor ends the copy without saving.
        /// </summary>
        private void HandleCopyToLocalPlayList ()
        {
            // The Copy button is hidden when the current tab has no selection, so the selection
            // accessors below are read with an item expected.
            ConnectionPlayList pl = null;
            if (this.selectedTab == TabConnections)
            {
                // The clone is edited, not the original, so cancelling the editor leaves the
                // source playlist unchanged.
                pl = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(ctrlPlayListLocal.ConnectionPlayList));
            }

            if (this.selectedTab == TabSharedConnections)
            {
                pl = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(ctrlPlayListShared.Connection.PlayList.ConnectionPlayList));
            }

            if (this.selectedTab == TabPrivatevaultConnections)
            {
                pl = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(ctrlPlayListPrivateVault.Connection.PlayList.ConnectionPlayList));
            }

            if (pl == null) {
                return;
	        }

			var ret = PlayListManager.SavePlayList (pl);
			// Only the local list reloads, since the copy goes only to local storage.
			LoadPlayListForUser ();
        }

        /// <summary>
        /// The vault is saved as one serialized list, so the existing connections are read first
        /// and the copy is appended to them.
        /// </summary>
        private void HandleCopyToPrivateVaultPlayList ()
        {
            Connection con = null;
            var items = new List<Connection> ();
            // The existing vault connections are collected before any editor opens, so the list
            // written back is the one read here plus the copy.
            items.AddRange (Kernel.PrivateConnectionService.Connections);
            if (selectedTab == TabConnections) {
                // A local source goes through the playlist editor first; a null result ends the
                // copy before any connection is made.
                var pl = PlayListManager.EditPlayList(PlayListManager.ClonePlayList(ctrlPlayListLocal.ConnectionPlayList));
                if (pl == null) {
                    return;
                }
                con = ConnectionManager.CreateConnectionInstance (ConnectionType.PlayList);
                con.PlayList.ConnectionPlayList = pl;
                // The vault entry takes its name from the edited playlist.
                con.Name = con.PlayList.ConnectionPlayList.Name;
            }

            if (selectedTab == TabSharedConnections) {
                // Shared and vault sources are cloned as whole connections with Clone(false,
                // false) and then go to the connection editor below.
                con = ctrlPlayListShared.Connection.Clone (false, false);
            }

            if (selectedTab == TabPrivatevaultConnections) {
                con = ctrlPlayListPrivateVault.Connection.Clone (false, false);
            }

            if (con == null) {
                return;
            }

            // Connections cloned from the shared or vault lists are shown in the editor, and the
            // copy is added only when the editor returns OK.
            if (selectedTab == TabSharedConnections || selectedTab == TabPrivatevaultConnections) {
                var connectionToSessionDialogResult = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() {Connection = con});
                if (connectionToSessionDialogResult != DialogResult.OK) {
                    return;
                }
            }

            items.Add(con);
            var content = SerializationManager.SaveObjectToString (items.ToArray());
            // Writing follows the same path as HandleNewLocalClick: serialize, encrypt with the
            // user ID as key and salt, save and reload the vault tab.
            if (!string.IsNullOrEmpty(content))
            {
                if (SecurityManager.UserInfoID != null)
                {
                    content = Kernel.EncryptionService.EncryptWithSalt(content, SecurityManager.UserInfoID.Value.ToString(), SecurityManager.UserInfoID.Value.ToString());
                    Kernel.PrivateConnectionService.SaveConnectionContent(content);
                    LoadPlayListForPrivateVault();
                }
            }
        }

        /// <summary>
        /// The copy is saved to the data source only when the connection editor returns OK.
        /// </summary>
        private void HandleCopyToDataSource ()
        {
            Connection con = null;
            if (selectedTab == TabConnections) {
                con = ConnectionManager.CreateConnectionInstance (ConnectionType.PlayList);
                // A local source is cloned into a new playlist connection and goes straight to the
                // connection editor, without the playlist editor used by the other copy targets.
                con.PlayList.ConnectionPlayList = PlayListManager.ClonePlayList(ctrlPlayListLocal.ConnectionPlayList);
                con.Name = con.PlayList.ConnectionPlayList.Name;
            }

            if (selectedTab == TabSharedConnections) {
                con = ctrlPlayListShared.Connection.Clone (false, false);
            }

            if (selectedTab == TabPrivatevaultConnections) {
                con = ctrlPlayListPrivateVault.Connection.Clone (false, false);
            }

            var connectionToSessionDialogResult = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() { Connection = con });
            if (connectionToSessionDialogResult != DialogResult.OK) {
                return;
            }
            // The copy is saved to the metadata of Kernel.ConnectionService.DataSource with true
            // as the last argument, then the data source view refreshes before the shared list is
            // rebuilt.
            Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, con, null, ConnectionDataSourceDestination.MetaData,  true);
            (Kernel.DataSourceService.DataSource as IConnectionSource).RefreshView (false);
            LoadPlayListForDatasource ();
        }

        private void HandleDeleteLocalClick ()
        {
            var pl = this.ctrlPlayListLocal;
            if (pl == null) {
                return;
            }
            
            // The user must confirm with the Delete button; any other choice returns without
            // changes.
            if (DialogHelper.RunAlertForWindow (this.View.Window, NSAlertStyle.Warning, string.Format (MsgResources.DeleteXPlayList, pl.Name), UIResources.butDelete, UIResources.butCancel) != DialogResult.OK) {
                return;
            }

            // Local playlists are deleted by name, so the name shown in the list is the key.
            Kernel.PlayList.DeletePlayList (pl.Name);
            this.LoadPlayListForUser ();
        }

		/// <summary>
		/// The vault is rewritten without the entry whose ID matches the selected connection, so
		/// deleting removes every entry with that ID.
		/// </summary>
		private void HandleDeleteVaultClick()
        {
            var pl = this.ctrlPlayListPrivateVault;
            if (pl == null) {
                return;
            }
            
            var con = pl.Connection;
            if (!this.HandleDeletePlayListConfirmation (string.Format (MsgResources.DeleteXPlayList, con.Name))){
                return;
            }
            // The filter reads the full vault list, so non-playlist vault connections are kept in
            // the rewritten content.
            var connections = Kernel.PrivateConnectionService.Connections;
            var newconnections = new List<Connection>();
            foreach (var connection in connections) {
                if (connection.ID != con.ID) {
                    newconnections.Add (connection);
                }
            }
            // If serialization gives an empty string, or no user ID is set, the vault is not
            // rewritten and the entry stays.
            var content = SerializationManager.SaveObjectToString (newconnections.ToArray ());
            if (!string.IsNullOrEmpty (content)) {
                if (SecurityManager.UserInfoID != null) {
                    content = Kernel.EncryptionService.EncryptWithSalt (content, SecurityManager.UserInfoID.Value.ToString (), SecurityManager.UserInfoID.Value.ToString ());
                    Kernel.PrivateConnectionService.SaveConnectionContent (content);
                    LoadPlayListForPrivateVault ();
                }
            };
        }

		private void HandleDeleteServerClick()
        {
			var pl = this.ctrlPlayListShared;
			if (pl == null)
			{
				return;
			}

			// The alert is built the same way as the local delete prompt and the
			// HandleDeletePlayListConfirmation helper.
			if (DialogHelper.RunAlertForWindow(this.View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DeleteXPlayList, pl.Name), UIResources.butDelete, UIResources.butCancel) != DialogResult.OK)
			{
				return;
			}

			// The connection is deleted from the metadata of ConnectionManager.DataSource; the
			// view refreshes through Kernel.UIService, then the shared list reloads.
			var res = ConnectionManager.DeleteConnection(ConnectionManager.DataSource, pl.Connection, ConnectionDataSourceDestination.MetaData);
			Kernel.UIService.RefreshView (false);
			LoadPlayListForDatasource ();
        }

		private void CmdRemoveClick(object sender, EventArgs e)
        {
            switch (selectedTab) {
                case 0 :
                    this.HandleDeleteLocalClick ();
                    break;
                case 1 :
                    this.HandleDeleteServerClick ();
                    break;
                case 2 :
                    this.HandleDeleteVaultClick ();
                    break;

            }
        }

		/// <summary>
		/// True only when the user picks the Delete button; it is called from the vault delete
		/// path, while the local and shared paths show the same alert inline.
		/// </summary>
		private bool HandleDeletePlayListConfirmation (string desc)
        {
            return DialogHelper.RunAlertForWindow (this.View.Window, NSAlertStyle.Warning, desc, UIResources.butDelete, UIResources.butCancel) == DialogResult.OK;
        }

        private void HandleEditLocalSession ()
        {
            var pl = this.ctrlPlayListLocal;
            if (pl == null) {
                return;
            }
            // The selected model is handed to the editor with true as the second argument, unlike
            // the empty editor used for Add.
            if (DialogHelper.RunSheetForController (new PlayListEditorViewController (pl, true), View.Window) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            this.LoadPlayListForUser ();
        }

		private void HandleEditVaultSession()
        {
            var pl = this.ctrlPlayListPrivateVault;
            if (pl == null) {
                return;
            }
            // The edited connection is found in the data source engine by ID, and afterwards the
            // whole vault connection list is saved again.
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection (pl.ID);
            var connectionToSessionDialogResult = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() { Connection = connection });
            if (connectionToSessionDialogResult != DialogResult.OK) {
                return;
            }
            // Unlike the shared edit, no before-and-after comparison is made; every OK result
            // rewrites the vault.
            var connections = new List<Connection>();
            connections.AddRange (Kernel.PrivateConnectionService.Connections);
            var content = SerializationManager.SaveObjectToString (connections.ToArray ());
            if (!string.IsNullOrEmpty (content)) {
                if (SecurityManager.UserInfoID != null) {
                    content = Kernel.EncryptionService.EncryptWithSalt (content, SecurityManager.UserInfoID.Value.ToString (), SecurityManager.UserInfoID.Value.ToString ());
                    Kernel.PrivateConnectionService.SaveConnectionContent (content);
                    LoadPlayListForPrivateVault ();
                }
            };
        }

        private void HandleEditServerSession ()
        {
            var pl = this.ctrlPlayListShared;
            if (pl == null) {
                return;
            }
            var con = pl.Connection;
            if (con == null) {
                return;
            }
            // EnableEdit and CanEdit are checked in turn; only CanEdit reports its reason to the
            // user through ShowCanSaveResult.
            if (!SecurityManager.EnableEdit (con)) {
                return;
            }
            var canEdit = SecurityManager.CanEdit (con);
            if (!canEdit.Result) {
                UIInteraction.ShowCanSaveResult (canEdit);
                return;
            }
            // The connection is serialized before editing so it is saved only when the edited
            // clone serializes differently.
            var oldValue = SerializationManager.SaveObjectToString(con);

            // Editing works on a clone so that cancelling leaves the original connection
            // unchanged.
            var connection = con.Clone (true, true);
            var connectionToSessionDialogResult = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters() { Connection = connection });
            if (connectionToSessionDialogResult != DialogResult.OK) {
                (Kernel.DataSourceService.DataSource as IConnectionSource).RefreshView (false);
                return;
            }
            var newValue = SerializationManager.SaveObjectToString (connection);
            // Comparing the two serialized strings skips the save when the editor returned OK with
            // no real change.
            if (oldValue != newValue) {
                ConnectionManager.SaveConnection (ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.MetaData, true);
            }
            (Kernel.DataSourceService.DataSource as IConnectionSource).RefreshView (false);
            (Kernel.DataSourceService.DataSource as IConnectionSource).NotifyCurrentConnectionListChanged ();
            LoadPlayListForDatasource ();
        }

		private void CmdEditClick(object sender, EventArgs e)
        {
            // Edit opens the playlist editor on tab 0 and the connection editor on tabs 1 and 2.
            switch (selectedTab) {
                case 0 :
                    this.HandleEditLocalSession ();
                    break;
                case 1 :
                    this.HandleEditServerSession ();
                    break;
                case 2 :
                    this.HandleEditVaultSession ();
                    break;
            }
        }

        /// <summary>
        /// The save location chosen in the sheet selects the copy target; the current tab selects
        /// the source.
        /// </summary>
        private void CmdCopyToClick(object sender, EventArgs e)
        {
            var result = new PlayListSaveLocationViewController();
            // This sheet is run without a window argument, unlike the other sheets in this class.
            if (DialogHelper.RunSheetForController (result) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            // Any location outside the three handled values does nothing.
            switch (result.Location) {
                case PlayListSaveLocation.Local:
                    this.HandleCopyToLocalPlayList ();
                    break;
                case PlayListSaveLocation.PrivateVault:
                    this.HandleCopyToPrivateVaultPlayList ();
                    break;
                case PlayListSaveLocation.Shared:
                    this.HandleCopyToDataSource ();
                    break;
            }
        }

        #endregion

        private void LoadDefaultActionListForCombo ()
        {
            // The list is rebuilt from LocalPlayListsModel, so LoadPlayListForUser must run before
            // this; only local playlists can be startup defaults.
            this.DefaultAtStartUpList = new NSMutableArray ();
            this.WillChangeValue ("defaultAtStartUpList");
			this.DefaultAtStartUpList.Add (UIResources.lblNoDefault.ToNSString ());
			this.DefaultAtStartUpList.Add (UIResources.lblLastOpenedConnections.ToNSString ());
            // The names follow the sorted order of LocalPlayListsModel, so combo indexes from 2 up
            // match the local tab's order.
            for (nuint i = 0; i < LocalPlayListsModel.ContentArray.Count; i++)
            {
                this.DefaultAtStartUpList.Add(LocalPlayListsModel.ContentArray.GetItem<BindingNode>(i).Text.ToNSString());
            }
            this.DidChangeValue ("defaultAtStartUpList");
        }

        /// <summary>
        /// The list is cleared and the image list recreated on each load so each node's ImageIndex
        /// matches the image added for it; nodes are sorted by name after the indexes are set,
        /// which keeps each node's image.
        /// </summary>
        private void LoadPlayListForUser ()
        {
            this.LocalPlayListsModel.RemoveAllObjects ();
            this.LocalPlayListImages = new ImageList ();
            // Every playlist returned is listed; unlike the other two tabs, no type filter
            // applies.
            var plays = Kernel.PlayList.GetPlayLists ();
            var nodes = new List <BindingNode> ();
            foreach (var connection in plays) {
                var viewModel = new ConnectionPlayListModel (connection);
                var node = new BindingNode (viewModel.Name);
                node.ContentObject = viewModel;
                // Playlists without an image get the ribbon image, so each node always gets one
                // image of its own.
                if (viewModel.Image == null) {
                    LocalPlayListImages.Images.Add (ImageResources.RibbonPlayListLarge);
                }
                else {
                    LocalPlayListImages.Images.Add (viewModel.Image.ToIImage());
                }
                // The index is the position of the image just added. Example: three playlists get
                // indexes 0, 1 and 2, in load order.
                node.ImageIndex = LocalPlayListImages.Images.Count - 1;
                nodes.Add (node);
            }
            // The image list is assigned before the nodes are inserted, so the view has the images
            // when the items arrive.
            scvLocalPlayLists.Images = LocalPlayListImages;
            var items = nodes.ToArray ();
            // The order is by display text.
            Array.Sort (items, (BindingNode x, BindingNode y) => string.Compare (x.Text, y.Text, StringComparison.Ordinal));

            // Ordinal order puts upper case before lower case, so "Zeta" is listed before "alpha".
            this.LocalPlayListsModel.InsertObjects (items);
        }

        private void LoadPlayListForPrivateVault ()
        {
            // Refreshes the private connection service before reading, so the vault tab shows the
            // stored state.
            if (!PrivateConnectionManager.IsSupported (null)) return;
            Kernel.PrivateConnectionService.Refresh(null);
            this.PrivateVaultPlayListsModel.RemoveAllObjects ();
            this.PrivateVaultPlayListImages = new ImageList ();
            var nodes = new List <BindingNode> ();
            foreach (var connection in Kernel.PrivateConnectionService.Connections) {
                // Only playlist connections are shown, but the service keeps the other vault
                // connections; this is why the save paths serialize the service's full list and
                // not this model.
                if (connection.ConnectionType== ConnectionType.PlayList) {
                    var viewModel = new ConnectionModel (connection);
                    var node = new BindingNode (viewModel.Name);
                    node.ContentObject = viewModel;
                    if (connection.LargeImage == null) {
                        PrivateVaultPlayListImages.Images.Add (ImageResources.RibbonPlayListLarge);
                    }
                    else {
                        // Vault images are added as LargeImage directly, while local images are
                        // converted with ToIImage.
                        PrivateVaultPlayListImages.Images.Add (connection.LargeImage);
                    }
                    node.ImageIndex = PrivateVaultPlayListImages.Images.Count - 1;
                    nodes.Add (node);
                }
            }
            scvPrivateVaultPlayLists.Images = PrivateVaultPlayListImages;
            var items = nodes.ToArray ();
            Array.Sort (items, (BindingNode x, BindingNode y) => string.Compare (x.Text, y.Text, StringComparison.Ordinal));

            this.PrivateVaultPlayListsModel.InsertObjects (items);
        }

        private void LoadPlayListForDatasource ()
        {
            this.SharedPlayListsModel.RemoveAllObjects ();
            this.SharedPlayListImages = new ImageList ();
            var nodes = new List <BindingNode> ();
            // Only connections of the PlayList type in the current data source are shown.
            foreach (var connection in Kernel.ConnectionService.Connections) {
                // The shared tab reads the connection service's current list without refreshing it
                // first, unlike the vault tab.
                if (connection.ConnectionType== ConnectionType.PlayList) {
                    var viewModel = new ConnectionModel (connection);
                    var node = new BindingNode (viewModel.Name);
                    node.ContentObject = viewModel;
                    if (connection.LargeImage == null) {
                        SharedPlayListImages.Images.Add (ImageResources.RibbonPlayListLarge);
                    }
                    else {
                        SharedPlayListImages.Images.Add (connection.LargeImage);
                    }
                    node.ImageIndex = SharedPlayListImages.Images.Count - 1;
                    nodes.Add (node);
                }
            }
            scvSharedPlayLists.Images = SharedPlayListImages;
            var items = nodes.ToArray ();
            Array.Sort (items, (BindingNode x, BindingNode y) => string.Compare (x.Text, y.Text, StringComparison.Ordinal));

            this.SharedPlayListsModel.InsertObjects (items);
        }

        private void LoadConfirmationAtStartupValue ()
        {
            // The notifications are needed here because the ConfirmationAtStartup setter does not
            // raise them when called from C#.
            this.WillChangeValue("confirmationAtStartup");
            this.ConfirmationAtStartup = OptionManager.Options.PlayListConfirmationAtStartup;
            this.DidChangeValue("confirmationAtStartup");
        }

        private void LoadDefaultAtStartUpValue ()
        {
            // WillChangeValue and DidChangeValue bracket the whole lookup so bindings see one
            // change even when DefaultStartupIndex is set twice, first to 0 for the no-default
            // prefix and then to an exact match from the list.
            this.WillChangeValue("defaultStartupIndex");

            // A stored value starting with the "no default" label selects index 0 even when the
            // label and the stored text do not match exactly, so the loop below may still override
            // it with an exact match.
            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultPlayList)) {
                if (OptionManager.Options.DefaultPlayList.StartsWith(UIResources.lblNoDefault)) {
                    this.DefaultStartupIndex = 0;
                }
            }

            if (!string.IsNullOrEmpty (OptionManager.Options.DefaultPlayList)) {
				// This relies on LoadDefaultActionListForCombo having run first; an empty or unset
				// stored value selects index 1, "last opened connections", and a stored name with
				// no match leaves the index unchanged.
				for (nuint i = 0; i < DefaultAtStartUpList.Count; i++)
                {
					// The match is exact NSString equality. Example: a stored "B" against [no
					// default, last opened, A, B] selects index 3.
					if (DefaultAtStartUpList.GetItem<NSString>(i).Equals(OptionManager.Options.DefaultPlayList.ToNSString()))
                    {
                        this.DefaultStartupIndex = i;
                        break;
                    }
                }
            } else {
                this.DefaultStartupIndex = 1;
            }

            this.DidChangeValue("defaultStartupIndex");
        }

        /// <summary>
        /// The open buttons only record the chosen action and close the dialog; the caller reads
        /// SelectedActionType and SelectedPlayList afterwards.
        /// </summary>
        private void BtnOpenEmbeddedClick (object sender, EventArgs e)
        {
            // Closing without setting a result relies on the caller reading SelectedActionType;
            // the Close button leaves it at its previous value.
            SelectedActionType = PlayListActionType.OpenEmbedded;
            DialogHost.Close ();
        }

        private void BtnSelectInNavigationPaneClick (object sender, EventArgs e)
        {
            SelectedActionType = PlayListActionType.SelectInNavigationPane;
            DialogHost.Close ();
        }

        private void BtnOpenClick (object sender, EventArgs e)
        {
            SelectedActionType = PlayListActionType.Open;
            DialogHost.Close ();
        }

        /// <summary>
        /// Refresh reloads only the list of the current tab.
        /// </summary>
        private void CmdRefreshClick(object sender, EventArgs e)
        {
            // Reloading the shared tab rebuilds it from Kernel.ConnectionService.Connections
            // without refreshing the data source view.
            switch (selectedTab) {
                case 0:
                    LoadPlayListForUser ();
                    break;
                case 1:
                    LoadPlayListForDatasource ();
                    break;
                case 2:
                    LoadPlayListForPrivateVault();
                    break;
            }
        }
        #endregion
    }
}
