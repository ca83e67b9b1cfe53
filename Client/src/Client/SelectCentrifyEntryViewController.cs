/*
 * Shows a dialog that lists Centrify credentials as a tree, lets the user narrow them with a text
 * filter, and returns the chosen credential. The constructor that takes an accounts dictionary
 * turns its result rows into CentrifyCredential objects before the nib loads. AwakeFromNib then
 * builds a RootNode over that same list and binds it to the tree controller. The root node builds
 * its children on a background task the first time they are read. Notifications on "loading" and
 * "children" make the tree controller read them again. Selection changes switch the host dialog's
 * OK button, and a double-click closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("SelectCentrifyEntryViewController")]
    public class SelectCentrifyEntryViewController : BaseViewController
    {
        private string filter;
        /// <summary>
        /// The RootNode is handed this same list instance, so rows added by
        /// GenerateCentrifyCredentials before AwakeFromNib are the ones the tree shows;
        /// constructors without accounts leave it empty.
        /// </summary>
        private readonly List<CentrifyCredential> centrifyCredentials = new List<CentrifyCredential>();
        private RootNode rootNode;

        private readonly NSImage credentialImage = ImageResources.CredentialDefaultSmall.ToNSImage();
        private readonly NSImage folderImage = ImageResources.GroupFolderSmall.ToNSImage();

        #region Constructors

        public SelectCentrifyEntryViewController(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectCentrifyEntryViewController(NSCoder coder) : base(coder) { }

        public SelectCentrifyEntryViewController(ConnectionEngine engine) : base(engine, "SelectCentrifyEntryView", NSBundle.MainBundle) { }

        public SelectCentrifyEntryViewController(ConnectionEngine engine, Dictionary<string, object> accounts) : base(engine, "SelectCentrifyEntryView", NSBundle.MainBundle)
        {
            GenerateCentrifyCredentials(accounts);
        }

        #endregion

        #region Properties

        [Export("filter")]
        public string Filter
        {
            get => filter;
            // The field change is wrapped in change notifications so bound controls see it, then
            // Reload makes the tree re-run the filter; rootNode exists only after AwakeFromNib, so
            // the setter needs the nib to be loaded.
            set
            {
                WillChangeValue("filter");
                filter = value;
                DidChangeValue("filter");
                rootNode.Reload();
            }
        }

        public new SelectCentrifyEntryView View => (SelectCentrifyEntryView)base.View;

        /// <summary>
        /// Gives null when nothing is selected and also when the root folder row is selected, since
        /// only a CredentialNode carries a credential.
        /// </summary>
        public CentrifyCredential SelectedCredential => SelectedNode is CredentialNode node ? node.Credential : null;

        /// <summary>
        /// With several selected objects only the first is used.
        /// </summary>
        private BaseNode SelectedNode => tcCentrify.SelectedObjects.Length > 0 ? tcCentrify.SelectedObjects[0] as BaseNode : null;

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvCentrify.Image = ImageResources.DashboardCentrifyLarge;
            hvCentrify.Title = UIResources.gbSelectCentrifyEntry;

            // The Initial option runs OnSelectionChanged once right away, so the OK button state
            // is set before any selection change happens.
            ObservingHandler.StartObserving(tcCentrify, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, OnSelectionChanged);

            // The tree controller content is an array holding only the root; all credential rows
            // come from the root's "children" key.
            rootNode = new RootNode( UIResources.gbCentrifyAccounts, folderImage, credentialImage, this, centrifyCredentials);
            tcCentrify.Content = NSArray.FromNSObjects(rootNode);

            // ExpandAll ignores its arguments; expanding here opens the root so credential rows
            // show without a click.
            ExpandAll(null, new EventArgs());
        }

        public override bool Release()
        {
            // Cleanup runs only when the base release succeeds; Clear drops the controller
            // reference held by the root and by every loaded child.
            if (!base.Release()) return false;

            rootNode.Clear();

            return true;
        }

        private void ExpandAll(object sender, EventArgs e)
        {
            ovCentrify.ExpandAll();
        }

        /// <summary>
        /// Reads "Count" as the number of rows and "Results"[i]["Row"] for ID, User and Name; a
        /// null Results, entry or Row skips that index instead of stopping, so Count 3 with
        /// Results[1] null yields two credentials.
        /// </summary>
        private void GenerateCentrifyCredentials(Dictionary<string, dynamic> centrifyAccounts)
        {
            for (var i = 0; i < centrifyAccounts["Count"]; i++)
            {
                if (centrifyAccounts["Results"] == null || centrifyAccounts["Results"][i] == null || centrifyAccounts["Results"][i]["Row"] == null) continue;

                string id = centrifyAccounts["Results"][i]["Row"]["ID"];
                string user = centrifyAccounts["Results"][i]["Row"]["User"];
                string name = centrifyAccounts["Results"][i]["Row"]["Name"];

                var credential = new CentrifyCredential(id, user, name);
                centrifyCredentials.Add(credential);
            }
        }

        private void OnSelectionChanged()
        {
            if (DialogHost != null)
            {
                // OK is enabled only while a credential row is selected; without a DialogHost the
                // selection change does nothing.
                DialogHost.OKButton.Enabled = SelectedCredential != null;
            }
        }

        #endregion

        #region Properties

        [Outlet] HeaderView hvCentrify { get; set; }
        [Outlet] NSOutlineView ovCentrify { get; set; }
        [Outlet] NSTreeController tcCentrify { get; set; }

        #endregion

        #region Events

        [Action("CredentialListDoubleClick:")]
        void CredentialListDoubleClick(NSObject sender)
        {
            // ClickedRow is -1 for a click outside any row, and row 0 is the expanded root folder,
            // so only clicks on credential rows close the dialog.
            if (ovCentrify.ClickedRow < 1 || ovCentrify == null) return;
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        #endregion

        /// <summary>
        /// Disposes each outlet that is set and nulls it so it cannot be disposed twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tcCentrify != null)
            {
                tcCentrify.Dispose();
                tcCentrify = null;
            }

            if (ovCentrify != null)
            {
                ovCentrify.Dispose();
                ovCentrify = null;
            }

            if (hvCentrify != null)
            {
                hvCentrify.Dispose();
                hvCentrify = null;
            }
        }

        #region Node

        /// <summary>
        /// Tree node base class; the Export names are the key paths the bindings read, and
        /// Children, Count and Leaf are filled in by the two subclasses.
        /// </summary>
        private abstract class BaseNode : NSObject
		{
            public BaseNode(string name, string username, NSImage image, SelectCentrifyEntryViewController container)
            {
                Name = name;
                Username = username;
                Image = image;
                Container = container;
            }

            private bool loading;

            [Export("children")]
            public abstract CredentialNode[] Children { get; }

            [Export("count")]
            public abstract int Count { get; }

            [Export("image")]
            public NSImage Image { get; }

            [Export("leaf")]
            public abstract bool Leaf { get; }

            [Export("loading")]
            public bool Loading
            {
                get => loading;
                // Only subclasses set Loading, and the setter sends change notifications so
                // observers of "loading" and of keys that depend on it are told.
                protected set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("name")]
            public string Name { get; }

            [Export("username")]
            public string Username { get; }


            protected SelectCentrifyEntryViewController Container { get; private set; }

            /// <summary>
            /// Clearing the back-reference keeps nodes from reaching the controller after release;
            /// the filter then counts as empty because Container is null.
            /// </summary>
            public virtual void Clear()
            {
                Container = null;
            }
        }

        private class CredentialNode : BaseNode
        {
            /// <summary>
            /// A null credential gives the node a null name and username.
            /// </summary>
            public CredentialNode(CentrifyCredential credential, NSImage image, SelectCentrifyEntryViewController container) : base(credential?.Name, credential?.Username, image, container)
            {
                Credential = credential;
            }

            public override CredentialNode[] Children => new CredentialNode[0];

            public override int Count => 0;

            public CentrifyCredential Credential { get; }

            public override bool Leaf => true;
        }

        private class RootNode : BaseNode
        {

            private readonly NSImage childrenImage;

            private CredentialNode[] children = new CredentialNode[0];

            private bool loaded;

            public RootNode(string vaultName, NSImage image, NSImage childrenImage, SelectCentrifyEntryViewController container, List<CentrifyCredential> centrifyCredentials) : base(vaultName, string.Empty, image, container)
            {
                this.childrenImage = childrenImage;
                CentrifyCredentials = centrifyCredentials;
            }

            public List<CentrifyCredential> CentrifyCredentials { get; private set; }

            /// <summary>
            /// Marks "children" as depending on "loading", so each change of Loading also tells
            /// observers to re-read Children; this is how the tree picks up nodes after
            /// LoadChildren ends.
            /// </summary>
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathForValuesAffectingChildren() => new NSSet("loading");

            public override CredentialNode[] Children
            {
                get
                {
                    if (CentrifyCredentials != null)
                    {
                        // A load starts only when no load has finished yet and none is running, so
                        // repeated reads while loading do not queue more tasks.
                        if (!loaded && !Loading)
                        {
                            // Loading is set before the task starts, so a second read in between
                            // sees it and does not start another load.
                            Loading = true;
                            Task.Run(LoadChildren);
                        }
                    }
                    // filter children according to the search
                    return children.Where(child =>
                    {
                        // if there's no filter, always return true
                        if (string.IsNullOrEmpty(Container?.Filter)) return true;

                        // otherwise return the result of comparing names with the filter
                        return child.Name.ToUpper().Contains(Container.Filter.ToUpper()) || child.Username.ToUpper().Contains(Container.Filter.ToUpper());
                    }).ToArray();
                }
            }

            /// <summary>
            /// Reports 1 when there is no credential list; otherwise it is the filtered child
            /// count, and reading Children here may also start the first load.
            /// </summary>
            public override int Count
            {
                get
                {
                    if (CentrifyCredentials == null)
                    {
                        return 1;
                    }

                    return Children.Length;
                }
            }

            public override bool Leaf => false;

            public override void Clear()
            {
                base.Clear();

                // Before the first load the array is empty, so only root's own reference is
                // cleared.
                children.ForEach(child => child.Clear());
            }

            /// <summary>
            /// An empty will/did change pair for "children" changes no stored data but makes
            /// observers re-read the filtered array.
            /// </summary>
            public void Reload()
            {
                WillChangeValue("children");
                DidChangeValue("children");
            }

            /// <summary>
            /// Runs on a worker thread; on failure loaded stays false, so a later read of Children
            /// starts a new attempt, and the error is logged and shown through
            /// ThreadManager.Invoke.
            /// </summary>
            private void LoadChildren()
            {
                try
                {
                    // The whole array is replaced in one assignment, sorted by name, so readers
                    // see either the old or the new set.
                    children = CentrifyCredentials.Select(credential => new CredentialNode(credential, childrenImage, Container))
                        .OrderBy(cred => cred.Name).ToArray();
                    loaded = true;
                }
                catch (Exception ex)
                {
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                        UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                    });
                }
                finally
                {
                    // Resetting Loading in finally, also on failure, lets a later read load again
                    // and, through the dependent key, refreshes "children".
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }

		#endregion
	}
}
