/*
 * Shows a sheet that lists TeamPass folders and their entries as a two-level tree under a root
 * named after the user, so that one entry can be picked. LoadData points the shared static
 * TeamPassHelper at the stored host and API key and fetches the folders for the username. It then
 * fetches the items of each folder, blocking on each Task result. Folders with at least one entry
 * go under the root, the tree controller receives the root, and the outline view expands
 * everything. The outline delegate and data source unwrap each NSTreeNode to a CredentialNode to
 * pick icons and expandability, and callers read SelectedCredential after the sheet closes.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeamPassManagement;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectTeamPassEntryViewController")]
    public class SelectTeamPassEntryViewController : BaseViewController
    {

        #region Inner Classes

        #region CredentialNode

        /// <summary>
        /// Tree node built on FtpNode; ID is set only for entry leaves and holds the TeamPass item
        /// ID, while folders and the root leave it unset.
        /// </summary>
        public class CredentialNode : FtpNode
        {
            public CredentialNode(string name, string path, NSImage icon, EventHandler e) : base(name, path, icon, e)
            {
            }

            public string ID { get; set; }
        }

        #endregion

        #endregion

        #region Outlets

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSOutlineView ovList { get; set; }

        [Outlet]
        NSTreeController tcList { get; set; }
        #endregion

        #region Actions

        [Action("butRefresh_Click:")]
        void Click(NSObject sender)
        {
            LoadData();
        }

        #endregion

        #region Properties

        public CredentialNode SelectedCredential
        {
            // Assumes a selection exists and casts the first object selected in the tree
            // controller, which holds the CredentialNode objects that LoadData inserted.
            get { return (CredentialNode)tcList.SelectedObjects[0]; }
        }

        #endregion

        public SelectTeamPassEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectTeamPassEntryViewController(NSCoder coder) : base(coder)
        {
        }

        #region Members
        /// <summary>
        /// Connection values captured at construction; LoadData applies them to TeamPassHelper
        /// again on every load and refresh.
        /// </summary>
        private readonly string _apikey;
        private readonly string _host;
        private readonly string _username;
        /// <summary>
        /// Folders from the most recent LoadData; each refresh replaces the list.
        /// </summary>
        private List<TeamPassFolder> _folders;
        #endregion

        #region Constructors

        /// <summary>
        /// Loads the nib of the same name from the main bundle; the stored values are used when
        /// AwakeFromNib triggers the first load.
        /// </summary>
        public SelectTeamPassEntryViewController(string host, string apikey, string username) : base(nameof(SelectTeamPassEntryViewController), NSBundle.MainBundle)
        {
            _host = host;
            _apikey = apikey;
            _username = username;
        }

        #endregion

        public SelectTeamPassEntryView View => (SelectTeamPassEntryView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Delegate and data source are assigned before LoadData so that the inserted root is
            // drawn with these classes' cell views and expandability.
            ovList.Delegate = new OutlineDelegate();
            ovList.DataSource = new OutlineDataSource();

            hvHeader.NSImage = ImageResources.SessionTeampassLarge;
            hvHeader.Title = UIResources.DialogSelectTeamPassEntryHeader;
            LoadData();
        }

        /// <summary>
        /// Items passed in are NSTreeNode wrappers created by the tree controller, so the
        /// CredentialNode is reached through RepresentedObject.
        /// </summary>
        private class OutlineDataSource : NSOutlineViewDataSource
        {
            public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
            {
                // Reports folder nodes, not entries, as expandable.
                var node = (CredentialNode)((NSTreeNode)item).RepresentedObject;
                if (!node.Leaf)
                {
                    return true;
                }
                return false;
            }
        }

        private class OutlineDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var credentialNode = (CredentialNode)((NSTreeNode)item).RepresentedObject;
                // Reuses or creates the cell with the identifier TextCellView, which must exist in
                // the nib.
                NSTableCellView view = (NSTableCellView)outlineView.MakeView("TextCellView", this);

                if (!credentialNode.Leaf)
                {
                    view.ImageView.Image = ImageResources.GroupFolderSmall;
                }
                else
                {
                    view.ImageView.Image = ImageResources.CredentialTeampassSmall;
                }

                view.TextField.StringValue = credentialNode.Name;
                return view;
            }
        }

        public TeamPassItem SelectedCredentialItem(string id)
        {
            // Blocks the caller until GetItemInformation finishes, using whatever Uri and ApiKey
            // TeamPassHelper holds at that moment, and returns the first item of the list; errors
            // come out of Result wrapped in an AggregateException.
            Task<List<TeamPassItem>> resultTask = Task.Run(() => TeamPassHelper.GetItemInformation(id));
            return resultTask.Result[0];
        }

        public void SetupTeamPass(string host, string apikey)
        {
            // These settings are static, so they apply to every later TeamPassHelper call until
            // LoadData sets them again.
            TeamPassHelper.Uri = host;
            TeamPassHelper.ApiKey = apikey;
        }

        /// <summary>
        /// Builds a one-column Name table with one row per folder title, in list order; an empty
        /// list gives the column and no rows.
        /// </summary>
        private Core.DataTable GetData(List<TeamPassFolder> folders)
        {
            var tab = new Core.DataTable();
            tab.Columns.Add("Name");

            foreach (var folder in folders)
            {
                string tmp = folder.Title;
                tab.Rows.Add(tmp);
            }

            return tab;
        }

        private void LoadData()
        {
            // Content is replaced first so that a refresh starts from an empty tree instead of
            // adding a second root.
            tcList.Content = new NSMutableArray();

            // TeamPassHelper's connection settings are shared, so they are set again before every
            // fetch.
            TeamPassHelper.Uri = _host;
            TeamPassHelper.ApiKey = _apikey;

            // Task.Run followed by Result blocks the calling thread until the folder request
            // finishes; failures surface as an AggregateException.
            Task<List<TeamPassFolder>> resultTask = Task.Run(() => TeamPassHelper.GetFolders(_username));
            _folders = resultTask.Result;
            var root = new CredentialNode(_username, _username, ImageResources.GroupFolderSmall, null);
            var rootChildren = new List<CredentialNode>();
            // The same list is reused for every folder and cleared after each pass; ToArray hands
            // the parent its own array before the clear.
            var tmpChildren = new List<CredentialNode>();

            foreach (var folder in _folders)
            {
                var item = folder;
                // One blocking request per folder, each finished before the next starts, so load
                // time grows with the number of folders.
                List<TeamPassItem> parentFolder = Task.Run(() => TeamPassHelper.GetItemsInFolder(item.ID)).Result;
                var parent = new CredentialNode(folder.Title, folder.Title, ImageResources.GroupFolderSmall, null)
                {
                    Leaf = false
                };
                foreach (var credEntry in parentFolder)
                {
                    var child = new CredentialNode(credEntry.Label, credEntry.Label, ImageResources.CredentialTeampassSmall, null)
                    {
                        Leaf = true
                    };
                    child.ID = credEntry.ID;
                    tmpChildren.Add(child);
                }
                // Empty folders are left out; for example, folder A with 2 items and folder B with
                // 0 items give a root with only A under it.
                if (tmpChildren.Count > 0)
                {
                    parent.RefreshChildren(tmpChildren.ToArray());
                    rootChildren.Add(parent);
                }
                tmpChildren.Clear();
            }

            root.RefreshChildren(rootChildren.ToArray());

            // Because the content was emptied above, the root inserted at index 0 is the only
            // top-level node.
            tcList.InsertObject(root, NSIndexPath.FromIndex(0));
            ovList.ExpandAll();
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovList != null)
            {
                ovList.Dispose();
                ovList = null;
            }

            if (tcList != null)
            {
                tcList.Dispose();
                tcList = null;
            }
        }
    }
}
