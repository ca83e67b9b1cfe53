/*
 * Runs the dialog that creates or edits a connection playlist. The user checks sessions in one of
 * two session trees, one for the local data source and one for the private vault, and a segmented
 * choice decides which tree is shown. The list can be loaded from a set of session IDs, from a
 * playlist model, or from a playlist connection. AwakeFromNib must run before the OK handler,
 * because it builds both trees and starts the observer that shows the first one. On OK, the
 * checked sessions from both trees are merged into an ordered list that replaces the playlist's
 * items, and the playlist is optionally saved.
 */
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Controller for playlist editor view.
    /// </summary>
    [Register("PlayListEditorViewController")]
    public class PlayListEditorViewController : BaseViewController
    {
        #region Constructors

        /// <summary>
        /// The constructor used when creating managed representations of unmanaged objects; Called by the runtime.
        /// </summary>
        public PlayListEditorViewController(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Called when created from unmanaged code.
        /// </summary>
        [Export("initWithCoder:")]
        public PlayListEditorViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListEditorViewController"/> class.
        /// </summary>
        public PlayListEditorViewController() : this(new Guid[] { }) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListEditorViewController"/> class.
        /// </summary>
        /// <param name="selectedSessionIDs">The selected session i ds.</param>
        /// <param name="saving">if set to <c>true</c> [saving].</param>
        public PlayListEditorViewController(Guid[] selectedSessionIDs, bool saving = true) : base("PlayListEditorView", NSBundle.MainBundle)
        {
            // The IDs become the checked boxes once AwakeFromNib builds the trees; with no model
            // supplied, AwakeFromNib creates an empty one.
            this.SelectedSessionIDs = selectedSessionIDs;
            this.IsAdd = true;
            this.saving = saving;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListEditorViewController"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="saving">if set to <c>true</c> [saving].</param>
        public PlayListEditorViewController(ConnectionPlayListModel model, bool saving = true) : base("PlayListEditorView", NSBundle.MainBundle)
        {
            // The playlist's current IDs are used as the initial checked set, and IsAdd false
            // routes OK through the rename-aware save path.
            this.ConnectionPlayListModel = model;
            this.SelectedSessionIDs = this.ConnectionPlayListModel.ConnectionPlayList.ConnectionIDs;
            this.IsAdd = false;
            this.saving = saving;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayListEditorViewController"/> class.
        /// </summary>
        /// <param name="connectionModel">The connection view model.</param>
        /// <param name="saving">if set to <c>true</c> [saving].</param>
        public PlayListEditorViewController(ConnectionModel connectionModel, bool saving = true) : base("PlayListEditorView", NSBundle.MainBundle)
        {
            this.connectionViewModel = connectionModel;
            // A fresh model wraps the connection's playlist, so the dialog edits that playlist
            // while connectionViewModel stays available for the exclusion checks and for the data
            // source write-back on OK.
            this.ConnectionPlayListModel = new ConnectionPlayListModel(this.connectionViewModel.PlayList.ConnectionPlayList);
            this.SelectedSessionIDs = this.ConnectionPlayListModel.ConnectionPlayList.ConnectionIDs;
            this.IsAdd = false;
            this.saving = saving;
        }

        #endregion

        /// <summary>
        /// Holds the playlist name as it was when the view loaded; OnBeforeOKClick compares it,
        /// ignoring case, with the edited name to detect a rename.
        /// </summary>
        private string name;

        /// <summary>
        /// When false, OK still rebuilds the playlist items but skips every save, delete and option
        /// update.
        /// </summary>
        private readonly bool saving;

        /// <summary>
        /// Set only by the ConnectionModel constructor; when it is null, Connection is null,
        /// isInPlayList excludes nothing and no data source is written back.
        /// </summary>
        private ConnectionModel connectionViewModel;

        #region Properties

        /// <summary>
        /// Container into which the currently selected session tree's view is placed.
        /// </summary>
        [Outlet]
        NSView cvSessions { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }


        [Outlet]
        RDMImagePicker ipImage { get; set; }

        #endregion

        public Connection Connection
        {
            get { return this.connectionViewModel?.Connection; }
        }

        /// <summary>
        /// Points at whichever of the two trees below is currently shown; the toolbar buttons act
        /// only on it.
        /// </summary>
        SelectSessionViewController sessionTreeViewController;
        SelectSessionViewController localSessionViewController;
        SelectSessionViewController privateSessionViewController;

        private ConnectionPlayListModel connectionPlayListModel;
        /// <summary>
        /// Raises key-value change notifications around the assignment so bindings on "model", such
        /// as the image picker's, see the replaced instance.
        /// </summary>
        [Export("model")]
        public ConnectionPlayListModel ConnectionPlayListModel
        {
            get
            {
                return connectionPlayListModel;
            }
            set
            {
                this.WillChangeValue("model");
                connectionPlayListModel = value;
                this.DidChangeValue("model");
            }
        }

        private bool loading;

        public bool Loading
        {
            get { return loading; }
            private set { loading = value; }
        }

        private NSArray availableDataSourceConnectionDataSources;

        [Export("availableDataSourceConnectionDataSources")]
        private NSArray AvailableDataSourceConnectionDataSources
        {
            get
            {
                if (this.availableDataSourceConnectionDataSources == null)
                {
                    // Built once on first access and cached for the lifetime of the controller.
                    this.availableDataSourceConnectionDataSources = UIHelper.GetEnumValues<DataSourceConnectionSource>(null);
                }

                return this.availableDataSourceConnectionDataSources;
            }
        }

        DataSourceConnectionSource selectedDataSourceConnectionDataSource;

        [Export("selectedDataSourceConnectionDataSource")]
        EnumValueModel SelectedDataSourceConnectionDataSource
        {
            set
            {
                this.WillChangeValue("selectedDataSourceConnectionDataSource");
                // A null or undefined enum value falls back to CurrentDataSource, so the field
                // always holds a defined member.
                if(value == null || !Enum.IsDefined(typeof(DataSourceConnectionSource), value.Value))
                {
                    this.selectedDataSourceConnectionDataSource = DataSourceConnectionSource.CurrentDataSource;
                }
                else
                {
                    this.selectedDataSourceConnectionDataSource = (DataSourceConnectionSource)value.Value;
                }
                // This notification triggers the observer registered in AwakeFromNib, which swaps
                // the displayed tree.
                this.DidChangeValue("selectedDataSourceConnectionDataSource");
            }
        }

        public new PlayListEditorView View
        {
            get { return (PlayListEditorView)base.View; }
        }

        private bool IsAdd { get; set; }

        private Guid[] SelectedSessionIDs { get; set; }

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmPlayListEditor_WizardTitle;
            this.headerView.Image = ImageResources.RibbonPlayListLarge;

            if (this.ConnectionPlayListModel == null)
            {
                this.ConnectionPlayListModel = new ConnectionPlayListModel(new ConnectionPlayList());
                // A newly created playlist starts with a wait time of 1000.
                this.ConnectionPlayListModel.WaitTime = 1000;
            }
            else
            {
                // Remembered only when an existing model was supplied; a new playlist has no
                // previous name to compare against.
                this.name = this.ConnectionPlayListModel.Name;
            }

            if (this.ipImage != null)
            {
                this.ipImage.Mode = RDMImagePickerMode.Playlist;

                // Image and ImageSource are bound to the model, so picking an image writes
                // straight into the playlist model.
                this.ipImage.Bind(new NSString("Image"), this.ConnectionPlayListModel, "Image", ObjectHelper.NSDictionaryEmpty);
                this.ipImage.Bind(new NSString("ImageSource"), this.ConnectionPlayListModel, "ImageSource", ObjectHelper.NSDictionaryEmpty);
                this.ipImage.AddDefaultImageList(() =>
                {
                    return new RDMImage[]{
                        new RDMImage(ImageResources.RibbonPlayListLarge, null, null)
                    };
                });
            }

            var privateConnections = this.getConnections(true);
            var connections = this.getConnections(false);

            this.privateSessionViewController = new SelectSessionViewController(privateConnections, allowUsers: false);
            this.localSessionViewController = new SelectSessionViewController(connections, allowUsers: false);

            // Each tree starts with the boxes checked for those of its connection IDs that are in
            // SelectedSessionIDs.
            this.privateSessionViewController.SelectedConnectionGuids = privateConnections.Select(connection => connection.ID).Where(guid => isCheckedCallback(guid)).ToArray();
            this.localSessionViewController.SelectedConnectionGuids = connections.Select(connection => connection.ID).Where(guid => isCheckedCallback(guid)).ToArray();

            // The Initial option makes the handler run at once, so a tree is placed in cvSessions
            // as soon as the view wakes.
            ObservingHandler.StartObserving(this, "selectedDataSourceConnectionDataSource", NSKeyValueObservingOptions.Initial, this.HandleDataSourceConnectionSourceSegmentControl);
        }

        bool isCheckedCallback(Guid guid)
        {
            // Reports whether the guid occurs in SelectedSessionIDs.
            return this.SelectedSessionIDs.FirstOrDefault(g => g == guid) == guid;
        }

        public override bool OnBeforeOKClick()
        {
            // Each validation failure shows a message and returns false before the playlist is
            // touched.
            if (string.IsNullOrEmpty(this.ConnectionPlayListModel.Name))
            {
                bool result = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheNameIsRequired);
                return false;
            }

            // Both the local and private trees are checked for selections, since the playlist is
            // built from both trees.
            if (this.localSessionViewController.SelectedConnections.Length == 0 && this.privateSessionViewController.SelectedConnections.Length == 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.NoSessionSelected);
                return false;
            }


            // The items are rebuilt from scratch, so unchecked sessions disappear and the order
            // follows selectedConnections.
            this.ConnectionPlayListModel.ConnectionPlayList.Clear();

            this.updateConnections();

            foreach (Connection connection in this.selectedConnections)
            {
                bool added = this.ConnectionPlayListModel.ConnectionPlayList.Add(new ConnectionPlayListItem(connection.DataSourceID, connection.ID, connection.GroupMain));
            }

            if (this.saving)
            {
                if (this.IsAdd)
                {
                    // A new playlist is saved with false as the second argument and does not
                    // update the last-opened option.
                    Kernel.PlayList.SavePlayList(this.ConnectionPlayListModel.ConnectionPlayList, false);
                }
                else if (Kernel.PlayList.SavePlayList(this.ConnectionPlayListModel.ConnectionPlayList, this.connectionPlayListModel.Name.ToUpper() == this.name.ToUpper()))
                {
                    // On a rename, for example from "Daily" to "Nightly", the save above was
                    // passed false; "Daily" is then deleted, and if the default playlist was
                    // "daily" in any casing, the default becomes "Nightly".
                    if (this.ConnectionPlayListModel.Name.ToUpper() != this.name.ToUpper())
                    {
                        PlayListManager.DeletePlayList(this.name);
                        if (OptionManager.Options.DefaultPlayList.ToUpper() == this.name.ToUpper())
                        {
                            PlayListManager.SetPlayListToDefault(this.ConnectionPlayListModel.Name);
                        }
                    }
                    // Reached only when editing an existing playlist and its save returned true.
                    OptionManager.Options.LastOpenedPlayList = this.ConnectionPlayListModel.Name;
                    OptionManager.SaveOptions(false);
                }
            }

            if(this.connectionViewModel != null)
            {
                // The chosen data source is copied onto the edited playlist connection whether or
                // not saving is enabled.
                this.connectionViewModel.Connection.PlayList.DataSourceConnectionSource = this.selectedDataSourceConnectionDataSource;
            }

            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Despite the name, this returns clones of the direct children that are session types; it
        /// does not descend into deeper levels.
        /// </summary>
        static Connection[] getFlattenedGuids(Connection connection)
        {
            var list = new List<Connection>();

            foreach (var child in connection.Children)
            {
                if(ConnectionDefinitionManager.IsSessionType(child))
                {
                    list.Add(child.Clone(true));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Builds a tree's top-level entries from the private or the regular connection manager. It
        /// skips playlists that would include the edited playlist, as well as application tools,
        /// groups and macro groups. Each kept entry is a clone whose Children are replaced by its
        /// session-type children.
        /// </summary>
        Connection[] getConnections(bool usePrivate)
        {
            var allCons = usePrivate == true ? PrivateConnectionManager.Connections : ConnectionManager.Connections;
            var resultCons = new List<Connection>();

            foreach (var con in allCons)
            {
                if (isInPlayList(con))
                {
                    continue;
                }

                if(ConnectionDefinitionManager.IsApplicationTool(con))
                {
                    continue;
                }

                if(ConnectionDefinitionManager.IsGroupType(con))
                {
                    continue;
                }

                if(con.ConnectionType == ConnectionType.MacroGroup)
                {
                    continue;
                }

                var cons = con.Clone(true);
                cons.Children = getFlattenedGuids(con);

                resultCons.Add(cons);
            }

            return resultCons.ToArray();
        }

        void SegmentedControlValueChanged()
        {
            // Any source other than PrivateVault shows the local tree.
            bool usePrivateVault = this.selectedDataSourceConnectionDataSource == DataSourceConnectionSource.PrivateVault;

            if (this.sessionTreeViewController != null)
            {
                // Only the view is detached; both controllers are kept, so the checks in the
                // hidden tree survive the switch.
                this.sessionTreeViewController.View.RemoveFromSuperview();
            }

            this.sessionTreeViewController = usePrivateVault ? privateSessionViewController : localSessionViewController;
            // Sized to fill the container from its origin.
            this.sessionTreeViewController.View.Frame = new CGRect(0, 0, this.cvSessions.Frame.Width, this.cvSessions.Frame.Height);
            this.cvSessions.AddSubview(this.sessionTreeViewController.View);
        }

        void HandleDataSourceConnectionSourceSegmentControl()
        {
            this.SegmentedControlValueChanged();
        }

        /// <summary>
        /// A candidate is excluded only when it is a playlist and is either the connection being
        /// edited or lists that connection directly among its IDs. Nested playlists are not
        /// followed.
        /// </summary>
        bool isInPlayList(Connection con)
        {
            if (con.ConnectionType != ConnectionType.PlayList)
            {
                return false;
            }

            if(this.connectionViewModel == null)
            {
                return false;
            }

            if(con.ID == this.Connection.ID)
            {
                return true;
            }

            foreach (var child in con.PlayList.ConnectionPlayList.ConnectionIDs)
            {
                if(child == this.Connection.ID)
                {
                    return true;
                }
            }

            return false;
        }

        void updateConnections()
        {
            //update existing connections
            var allChecked = new List<Connection>();

            allChecked.AddRange(localSessionViewController.SelectedConnections);
            allChecked.AddRange(privateSessionViewController.SelectedConnections);

            // Removing the unchecked entries from the list leaves the entries that are still
            // checked, in their previous order.
            this.selectedConnections = this.selectedConnections.Except(this.selectedConnections.Except(allChecked)).ToList();
            this.selectedConnections.AddRange(allChecked.Except(this.selectedConnections));
        }

        #endregion

        /// <summary>
        /// Ordered list of checked connections across both trees; OnBeforeOKClick and the order
        /// editor both read it after updateConnections refreshes it.
        /// </summary>
        private List<Connection> selectedConnections = new List<Connection>();

        [Action("butCollapseAll_Click:")]
        private void butCollapseAll_Click(NSObject obj)
        {
            this.sessionTreeViewController.CollapseAll();
        }

        [Action("butExpandAll_Click:")]
        private void butExpandAll_Click(NSObject obj)
        {
            this.sessionTreeViewController.ExpandAll();
        }

        [Action("butOrder_Click:")]
        private void butOrder_Click(NSObject obj)
        {
            // Refreshes the list first so the order editor sees the current checks from both
            // trees.
            this.updateConnections();

            using (var formOrder = new PlayListOrderEditorViewController(selectedConnections))
            {
                if(DialogHelper.RunSheetForController(formOrder, this.View.Window) == DialogResult.OK)
                {
                    var ids = new List<Guid>();

                    foreach (var con in formOrder.Connections)
                    {
                        ids.Add(con.ID);
                    }

                    // The reordered IDs are applied only to the tree that is currently shown; the
                    // tree then unchecks everything and is rebuilt from the new ID array.
                    this.sessionTreeViewController.SelectedConnectionGuids = ids.ToArray();
                    this.sessionTreeViewController.UnselectAll();
                    this.sessionTreeViewController.InitializeTree();
                }
            }
        }

        [Action("butSelectAll_Click:")]
        private void butSelectAll_Click(NSObject obj)
        {
            // Select All and Unselect All affect only the currently shown tree, leaving the hidden
            // tree's checks unchanged.
            this.sessionTreeViewController.SelectAll();
        }

        [Action("butUnselectAll_Click:")]
        private void butUnselectAll_Click(NSObject obj)
        {
            this.sessionTreeViewController.UnselectAll();
        }
    }
}
