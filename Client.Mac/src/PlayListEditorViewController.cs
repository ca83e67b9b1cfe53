/*
 * Lets the user build or edit a connection playlist: a name, an image, a set of sessions chosen in
 * an embedded session picker, and their order. The constructors decide between add mode and edit
 * mode and seed the selected IDs. AwakeFromNib builds the picker from a filtered, cloned copy of
 * the connection tree and places it inside cvSessions. It also seeds _data with the stored
 * selection. OnBeforeOKClick validates the input, rebuilds the playlist items from _data, and when
 * _saving is set persists the playlist and handles a rename. UpdateSelectedDatas keeps _data in
 * step with the picker before it is read.
 */
using System;
using Foundation;
using AppKit;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListEditorViewController")]
    public class PlayListEditorViewController : BaseViewController
    {
        private readonly ConnectionTreeViewModel _connectionsTreeViewController =
            new ConnectionTreeViewModel(ConnectionTreeMode.SingleSelect, null);

        private bool _isAdd;
        private bool _loading;
        /// <summary>
        /// When false, OK only fills the model's playlist items and leaves persistence to the
        /// caller.
        /// </summary>
        private readonly bool _saving;
        private ConnectionPlayListModel _connectionPlayListModel;
        private string _name;
        private SelectSessionViewController _selectSessionViewController;
        private NSArray _selectionIndexPaths;


        private Guid[] _selectedSessionIDs;

        /// <summary>
        /// Selected connections in playlist order; UpdateSelectedDatas reconciles it with the
        /// picker so the existing order survives new selections.
        /// </summary>
        List<Connection> _data = new List<Connection>();

        #region Constructors

        // Called when created from unmanaged code

        public PlayListEditorViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PlayListEditorViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Add mode with no preselected sessions, saving on OK.
        /// </summary>
        public PlayListEditorViewController() : this(new Guid[] { }, true)
        {
        }
      
        public PlayListEditorViewController(Guid[] selectedSessionIDs, bool saving = true) : base(
            "PlayListEditorViewController", NSBundle.MainBundle)
        {
            SelectedSessionIDs = selectedSessionIDs;
            IsAdd = true;
            _saving = saving;
        }

        /// <summary>
        /// Edit mode: the picker starts with the IDs already stored in the model's playlist.
        /// </summary>
        public PlayListEditorViewController(ConnectionPlayListModel model, bool saving = true) : base(
            "PlayListEditorViewController", NSBundle.MainBundle)
        {
            ConnectionPlayListModel = model;
            SelectedSessionIDs = ConnectionPlayListModel.ConnectionPlayList.ConnectionIDs;
            IsAdd = false;
            _saving = saving;
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSView cvSessions { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMImagePicker ipImage { get; set; }

        /// <summary>
        /// Disposes each non-null outlet and nulls it so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (cvSessions != null)
            {
                cvSessions.Dispose();
                cvSessions = null;
            }

            if (ipImage != null)
            {
                ipImage.Dispose();
                ipImage = null;
            }
        }

        #endregion

        //strongly typed view accessor
        public new PlayListEditorView View => (PlayListEditorView) base.View;

        /// <summary>
        /// Exposed through KVC so bindings can read the tree view of the connection tree model.
        /// </summary>
        [Export("arrangedObjects")]
        public TreeList ArrangedObjects => (TreeList) _connectionsTreeViewController.TreeView;

        [Export("model")]
        public ConnectionPlayListModel ConnectionPlayListModel
        {
            get => _connectionPlayListModel;
            set
            {
                // The change notifications let bindings observe a replaced model; AwakeFromNib may
                // swap in a new one before ipImage is bound.
                WillChangeValue("model");
                _connectionPlayListModel = value;
                DidChangeValue("model");
            }
        }

        public bool Loading
        {
            get => _loading;
            private set => _loading = value;
        }

        [Export("selectionIndexPaths")]
        public NSArray SelectionIndexPaths
        {
            get => _selectionIndexPaths;
            set => _selectionIndexPaths = value;
        }

        private bool IsAdd
        {
            get => _isAdd;
            set => _isAdd = value;
        }

        private Guid[] SelectedSessionIDs
        {
            get => _selectedSessionIDs;
            set => _selectedSessionIDs = value;
        }

        #region Override Methods

        public override void AwakeFromNib()
        {
            headerView.Title = UIResources.FrmPlayListEditor_WizardTitle;
            headerView.Image = ImageResources.RibbonPlayListLarge;
            // The picker gets cloned, filtered connections, so changes made in it do not reach
            // ConnectionManager's objects.
            _selectSessionViewController = new SelectSessionViewController(GetVisibleConnections(), false);
            if (ConnectionPlayListModel == null)
            {
                ConnectionPlayListModel = new ConnectionPlayListModel(new ConnectionPlayList());
                // A new playlist starts with a wait time of 1000.
                ConnectionPlayListModel.WaitTime = 1000;
            }
            else
            {
                // Keeps the name as it was when editing began; OnBeforeOKClick compares it with
                // the edited name to detect a rename.
                _name = ConnectionPlayListModel.Name;
            }

            if(ipImage != null)
            {
                ipImage.Mode = RDMImagePickerMode.Playlist;
                // Binds both image and imageUri to the model, which the model setter may have
                // replaced just above.
                ipImage.Bind(new NSString("image"), ConnectionPlayListModel, "image",
                    ObjectHelper.NSDictionaryEmpty);
                ipImage.Bind(new NSString("imageUri"), ConnectionPlayListModel, "imageUri",
                    ObjectHelper.NSDictionaryEmpty);

                ipImage.AddDefaultImageList(GetImages);
            }
         
            _selectSessionViewController.SelectedConnectionGuids = this.SelectedSessionIDs;

            // Sizes the picker's view to fill the cvSessions container.
            _selectSessionViewController.View.Frame = new CoreGraphics.CGRect(0, 0, this.cvSessions.Frame.Width, 
                this.cvSessions.Frame.Height);

            this.cvSessions.AddSubview(_selectSessionViewController.View);

            // Seeds _data in the stored ID order, so an edited playlist keeps its existing
            // sequence.
            foreach (var id in _selectSessionViewController.SelectedConnectionGuids)
            {
                _data.Add(EngineCurrencyManager.DataSourceEngine.FindConnection(id));
            }

            base.AwakeFromNib();
        }

        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(ConnectionPlayListModel.Name))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            // Checks the picker directly, because _data has not yet been reconciled at this point.
            if (_selectSessionViewController.SelectedConnections.Length == 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.NoSessionSelected);
                return false;
            }

            // The items are rebuilt from scratch on every OK, so removed sessions disappear and
            // the order follows _data.
            ConnectionPlayListModel.ConnectionPlayList.ClearItemList();

            UpdateSelectedDatas();

            foreach (var c in _data)
            {
                ConnectionPlayListModel.ConnectionPlayList.AddItem(
                    new ConnectionPlayListItem(
                        c.DataSourceID,
                        c.ID,
                        c.GroupMain));
            }

            if (_saving)
            {
                if (IsAdd)
                {
                    Kernel.PlayList.SavePlayList(ConnectionPlayListModel.ConnectionPlayList, false);
                }
                else
                {
                    // The second argument is true only when the name is unchanged, ignoring case;
                    // a name that differs only in case counts as unchanged.
                    if (Kernel.PlayList.SavePlayList(ConnectionPlayListModel.ConnectionPlayList,
                        _connectionPlayListModel.Name.ToUpper() == _name.ToUpper()))
                    {
                        // After a successful rename, the playlist under the old name is deleted,
                        // and the default playlist setting moves to the new name if it pointed at
                        // the old one.
                        if (ConnectionPlayListModel.Name.ToUpper() != _name.ToUpper())
                        {
                            PlayListManager.DeletePlayList(_name);

                            if (OptionManager.Options.DefaultPlayList.ToUpper() == _name.ToUpper())
                            {
                                PlayListManager.SetPlayListToDefault(ConnectionPlayListModel.Name);
                            }
                        }

                        // Runs after every successful save in edit mode, renamed or not.
                        OptionManager.Options.LastOpenedPlayList = ConnectionPlayListModel.Name;
                        OptionManager.SaveOptions(false);
                    }
                }
            }
            return base.OnBeforeOKClick();
        }

        protected override void Initialize()
        {
            // Ensures the exported selection starts as an empty array rather than null.
            SelectionIndexPaths = new NSArray();
            base.Initialize();
        }

        #endregion


        #region Events

        [Action("butCollapseAll_Click:")]
        void CollapseAll(NSObject sender)
        {
            _selectSessionViewController.CollapseAll();
        }

        [Action("butExpandAll_Click:")]
        void ExpandAll(NSObject sender)
        {
            _selectSessionViewController.ExpandAll();
        }

        [Action("butOrder_Click:")]
        void Order_Click(NSObject sender)
        {
            // Brings _data up to date first, so the order editor sees the current selection.
            UpdateSelectedDatas();

            using (var ctrl = new PlayListOrderEditorViewController(_data))
            {
                if (DialogHelper.RunSheetForController(ctrl, View.Window) == System.Windows.Forms.DialogResult.OK)
                {
                    var list = new List<Guid>();

                    foreach (var con in ctrl.Connections)
                    {
                        list.Add(con.ID);
                    }

                    // On OK, the picker gets the IDs in the new order, then has its checks cleared
                    // and its tree rebuilt from that ID list.
                    _selectSessionViewController.SelectedConnectionGuids = list.ToArray();
                    _selectSessionViewController.UnselectAll();
                    _selectSessionViewController.InitializeTree();
                }
            }
        }

        [Action("butSelectAll_Click:")]
        void SelectAll(NSObject sender)
        {
            _selectSessionViewController.SelectAll();
        }

        [Action("butUnselectAll_Click:")]
        void UnselectAll(NSObject sender)
        {
            _selectSessionViewController.UnselectAll();
        }

        #endregion

        #region Utility

        /// <summary>
        /// Returns clones of only the direct children that are session types; deeper levels are not
        /// visited.
        /// </summary>
        private static Connection[] GetVisibleConnections(Connection connection)
        {
            List<Connection> data = new List<Connection>();

            foreach (var con in connection.Children)
            {
                if (ConnectionDefinitionManager.IsSessionType(con))
                {
                    data.Add(con.Clone(true, false));
                }
            }

            return data.ToArray();
        }


        /// <summary>
        /// Keeps top-level connections that are not SqlServer, not application tools, not groups
        /// and not session-script tools. Each kept connection is cloned and its children are
        /// replaced by the filtered session children from the overload above.
        /// </summary>
        private static Connection[] GetVisibleConnections()
        {
            List<Connection> list = new List<Connection>();

            foreach (Connection con in ConnectionManager.Connections)
            {
                if (con.ConnectionType != ConnectionType.SqlServer
                    && !ConnectionDefinitionManager.IsApplicationTool(con))
                    {
                    if (!ConnectionDefinitionManager.IsGroupType(con)
                          && !ConnectionDefinitionManager.IsSessionScriptToolType(con) 
                        )
                    {
                        var clone = con.Clone(true, false);
                        clone.Children = GetVisibleConnections(con);
                        list.Add(clone);
                    }
                }
            }

            return list.ToArray();
        }
        #endregion

        #region ImageList

        /// <summary>
        /// Supplies the image picker's default list, which holds only the large playlist ribbon
        /// image.
        /// </summary>
        RDMImage[] GetImages()
        {
            return new RDMImage[]
            {
                new RDMImage(ImageResources.RibbonPlayListLarge)
            };
        }

        #endregion
        #region Selection Management

        void UpdateSelectedDatas()
        {
            var selectedConnections = _selectSessionViewController.SelectedConnections;

            // Keeps only the members of _data that are still selected, in their current order;
            // Except also drops duplicates. Example: _data [A,B,C] with selection [C,D,A]:
            // _data.Except(selection) is [B], and removing it leaves [A,C].
            _data = _data.Except(_data.Except(selectedConnections)).ToList();

            // Appends newly selected connections at the end; continuing the example, D is added to
            // give [A,C,D].
            _data.AddRange(selectedConnections.Except(_data));
        }

        #endregion
    }
}
