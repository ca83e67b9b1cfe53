/*
 * Shows a dialog tree of IT Glue entries for picking either one password credential of a given
 * organization or one organization. The controller puts a single RootNode into the outline's tree
 * controller. When the tree first reads the root's children, the root fetches the entries through
 * ITGlueManager on a background task, wraps each in a CredentialNode and sorts them by name.
 * Resetting the Loading flag on the UI thread makes the tree re-read those children, and Filter
 * narrows them by name. Selection changes on the tree controller enable the host's OK button only
 * for a leaf of the mode's kind, and Release detaches handlers and clears the nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client
{
    [Register("SelectITGlueEntryViewController")]
    public class SelectITGlueEntryViewController : BaseViewController
    {
        readonly string apiKey;
        /// <summary>
        /// True when the dialog lists organizations; false when it lists the credentials of
        /// organizationID.
        /// </summary>
        readonly bool browseOrganisation;
        private string filter;
        readonly string organizationID;
        readonly string organizationName;
        readonly ITGlueRegion region;
        /// <summary>
        /// Created in AwakeFromNib, so Filter and Release expect the nib to have loaded first.
        /// </summary>
        RootNode rootNode;

        readonly NSImage credentialImage = (NSImage)ImageResources.CredentialDefaultSmall;
        readonly NSImage folderImage = (NSImage)ImageResources.GroupFolderSmall;
        readonly NSImage organizationImage = (NSImage)ImageResources.RibbonCompanySmall;

        readonly NSButton collapseAllButton = new NSButton();
        readonly NSButton expandAllButton = new NSButton();

        public SelectITGlueEntryViewController(NativeHandle handle): base(handle) {}

        [Export("initWithCoder:")]
        public SelectITGlueEntryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Credential mode: lists the passwords of one organization, whose name also labels the
        /// root node.
        /// </summary>
        public SelectITGlueEntryViewController(ConnectionEngine engine, string apiKey, ITGlueRegion region, string organizationID, string organizationName) : base(engine, "SelectITGlueEntryView", NSBundle.MainBundle)
        {
            this.apiKey = apiKey;
            this.organizationID = organizationID;
            this.organizationName = organizationName;
            this.region = region;
            browseOrganisation = false;
        }

        /// <summary>
        /// Organization mode: organizationID and organizationName stay null, because the root
        /// fetches every organization for the key and region.
        /// </summary>
        public SelectITGlueEntryViewController(ConnectionEngine engine, string apiKey, ITGlueRegion region) : base(engine, "SelectITGlueEntryView", NSBundle.MainBundle)
        {
            this.apiKey = apiKey;
            this.region = region;
            browseOrganisation = true;
        }

        /// <summary>
        /// Builds a new array on each read, but always around the same two button instances.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[]{expandAllButton, collapseAllButton};

        [Export("filter")]
        public string Filter
        {
            get
            {
                return filter;
            }

            set
            {
                // The change notifications let bindings on the filter key see the new value, and
                // Reload then makes the tree re-read the root's children, which applies the
                // filter.
                WillChangeValue("filter");
                filter = value;
                DidChangeValue("filter");
                rootNode.Reload();
            }
        }

        public ITGlueCredential SelectedCredential
        {
            get
            {
                // Only a credential leaf carries a credential, so the root or an organization leaf
                // gives null here.
                if (SelectedNode is CredentialNode node)
                {
                    return node.Credential;
                }
                
                return null;
            }
        }

        public ITGlueOrganization SelectedOrganization
        {
            get
            {
                // Organization leaves are CredentialNode instances with Organization set, so
                // credential leaves and the root give null.
                if (SelectedNode is CredentialNode node)
                {
                    return node.Organization;
                }
    
                return null;
            }
        }

        public new SelectITGlueEntryView View => (SelectITGlueEntryView)base.View;

        BaseNode SelectedNode
        {
            get
            {
                // Only the first selected object counts, and an object that is not a BaseNode also
                // gives null through the as cast.
                if (tcITGlue.SelectedObjects.Length > 0)
                {
                    return tcITGlue.SelectedObjects[0] as BaseNode;
                }
                
                return null;
            }
        }

        [Outlet]
        HeaderView hvITGlue { get; set; }

        [Outlet]
        NSOutlineView ovITGlue { get; set; }

        [Outlet]
        NSTreeController tcITGlue { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvITGlue.Image = ImageResources.DashboardITGlueLarge;
            hvITGlue.Title = browseOrganisation ? UIResources.gbSelectITGlueOrganization : UIResources.gbSelectITGlueEntry;

            expandAllButton.Title = UIResources.lblExpandAll;
            // Both toggles are built in code, styled as switch buttons and handed to the dialog
            // host through AdditionalDialogControls.
            expandAllButton.SetButtonType(NSButtonType.Switch);
            expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            expandAllButton.Activated += ExpandAll;

            collapseAllButton.Title = UIResources.lblCollapseAll;
            collapseAllButton.SetButtonType(NSButtonType.Switch);
            collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            collapseAllButton.Activated += CollapseAll;

            // Keeps the OK button in step with the tree selection; see SelectionChanged.
            ObservingHandler.StartObserving(tcITGlue, "selectionIndexPaths", NSKeyValueObservingOptions.New, SelectionChanged);

            // The root's title and child icon follow the mode: the organization name with
            // credential icons, or a generic heading with organization icons.
            if (!browseOrganisation)
            {
                rootNode = new RootNode(organizationName, folderImage, credentialImage, this, apiKey, organizationID, region);
            } 
            else
            {
                rootNode = new RootNode(UIResources.gbOrganizations, folderImage, organizationImage, this, apiKey, region);
            }
            
            // The tree holds exactly one top-level object, the root, and the fetched entries
            // appear one level below it.
            tcITGlue.Content = NSArray.FromNSObjects(rootNode);
            // Expanding at once makes the outline read the root's children, which starts the
            // fetch.
            ExpandAll(null, new EventArgs());
        }

        public override bool Release()
        {
            // When the base declines to release, nothing is detached and false is passed on.
            if (!base.Release())
            {
                return false;
            }
            
            collapseAllButton.Activated -= CollapseAll;
            expandAllButton.Activated -= ExpandAll;

            // Clearing drops each node's reference back to this controller.
            rootNode.Clear();
            
            return true;
        }

        void CollapseAll(object sender, EventArgs e)
        {
            ovITGlue.CollapseAll();
        }

        void ExpandAll(object sender, EventArgs e)
        {
            ovITGlue.ExpandAll();
        }

        void SelectionChanged()
        {
            // Without a dialog host there is no OK button to update.
            if (DialogHost != null)
            {
                // Selecting the root or nothing gives null, so OK stays disabled until a leaf of
                // the mode's kind is chosen.
                if (browseOrganisation)
                {
                    DialogHost.OKButton.Enabled =(SelectedOrganization != null);
                } else
                {
                    DialogHost.OKButton.Enabled = (SelectedCredential != null);
                }
                
            }
        }

        [Action("CredentialListDoubleClick:")]
        void CredentialListDoubleClick(NSObject sender)
        {
            // Row 0 holds the root and -1 means no row was clicked, so only a double-click on a
            // leaf closes the dialog with OK.
            if ((ovITGlue.ClickedRow < 1) || (ovITGlue == null))
            {
                return;
            }

            DialogHost.Close(DialogResult.OK);
        }

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then set to null, so a repeated call finds nothing left
            // to dispose.
            if (hvITGlue != null)
            {
                hvITGlue.Dispose();
                hvITGlue = null;
            }

            if (tcITGlue != null)
            {
                tcITGlue.Dispose();
                tcITGlue = null;
            }

            if (ovITGlue != null)
            {
                ovITGlue.Dispose();
                ovITGlue = null;
            }
        }

        /// <summary>
        /// Base for tree items; its exported properties are the keys that the tree controller and
        /// bindings read through key-value coding.
        /// </summary>
        abstract class BaseNode : NSObject
        {
            bool loading;

            public BaseNode(string name, NSImage image, SelectITGlueEntryViewController container)
            {
                Name = name;
                Image = image;
                this.Container = container;
            }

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
                get{ return loading; }
                // Set only by subclasses; the will/did calls notify observers of loading, and,
                // through RootNode's affecting-keys method, of children too.
                protected set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("name")]
            public string Name { get; }

            /// <summary>
            /// Gives nodes access to the controller's Filter; Clear sets it to null.
            /// </summary>
            protected SelectITGlueEntryViewController Container { get; private set; }

            public virtual void Clear()
            {
                Container = null;
            }
        }

        /// <summary>
        /// Leaf holding either a credential or an organization: each constructor sets one and
        /// leaves the other null, and a null argument gives a null Name.
        /// </summary>
        class CredentialNode : BaseNode
        {
            public CredentialNode(ITGlueCredential credential, NSImage image, SelectITGlueEntryViewController container) : base(credential?.Name, image, container)
            {
                Credential = credential;
            }
            
            public CredentialNode(ITGlueOrganization organization, NSImage image, SelectITGlueEntryViewController container) : base(organization?.Name, image, container)
            {
                Organization = organization;
            }

            /// <summary>
            /// A fresh empty array on each read, so a leaf never shows children.
            /// </summary>
            public override CredentialNode[] Children => new CredentialNode[0];

            public override int Count => 0;

            public ITGlueCredential Credential { get; }

            public override bool Leaf => true;

            public ITGlueOrganization Organization { get; }
        }

        class RootNode : BaseNode
        {
            readonly NSImage childrenImage;
            readonly string apiKey;
            /// <summary>
            /// True in organization mode, where organizationID stays unset.
            /// </summary>
            readonly bool containsOrganization;
            readonly ITGlueRegion itGlueRegion;
            readonly string organizationID;
            CredentialNode[] children = new CredentialNode[0];
            /// <summary>
            /// Stays true after the first load, so a failed fetch, which leaves both lists null and
            /// children empty, is not retried on later reads.
            /// </summary>
            bool loadStarted;

            List<ITGlueCredential> itGlueCredentials;
            List<ITGlueOrganization> itGlueOrganizations;

            public RootNode(string vaultName, NSImage image, NSImage childrenImage, SelectITGlueEntryViewController container, string apiKey, string organizationID, ITGlueRegion itGlueRegion) : base(vaultName, image, container)
            {
                this.childrenImage = childrenImage;
                this.apiKey = apiKey;
                this.organizationID = organizationID;
                this.itGlueRegion = itGlueRegion;
                containsOrganization = false;
            }

            public RootNode(string vaultName, NSImage image, NSImage childrenImage, SelectITGlueEntryViewController container, string apiKey, ITGlueRegion itGlueRegion) : base(vaultName, image, container)
            {
                this.childrenImage = childrenImage;
                this.apiKey = apiKey;
                this.itGlueRegion = itGlueRegion;
                containsOrganization = true;
            }

            public override CredentialNode[] Children
            {
                get
                {
                    // Until a fetch has filled one of the lists, the first read of the children
                    // starts a single background load; the Loading flag stops a second load while
                    // the first is still running.
                    if (itGlueCredentials == null && itGlueOrganizations == null)
                    {
                        if (children.Length == 0 && !Loading && !loadStarted)
                        {
                            loadStarted = true;
                            Loading = true;
                            // LoadChildren runs on a thread-pool thread, so this read still
                            // returns the current, empty array.
                            Task.Run(LoadChildren);
                        }
                    }
                    // A case-insensitive substring test made by upper-casing both sides: filter
                    // "adm" keeps "Admin Login" but drops "Root". With a null or empty filter, or
                    // once Clear has removed the container, every child is returned.
                    return children.Where(child => (string.IsNullOrEmpty(Container?.Filter) || child.Name.ToUpper().Contains(Container.Filter.ToUpper()))).ToArray();
                }
            }

            public override int Count
            {
                get
                {
                    // Until the fetch fills a list, the root reports one child without touching
                    // Children; afterwards it counts the filtered children.
                    if (itGlueCredentials == null && itGlueOrganizations == null)
                    {
                        return 1;
                    }
                    return Children.Length;
                }
            }
            
            public List<ITGlueCredential> ItGlueCredentials => itGlueCredentials;

            public List<ITGlueOrganization> ItGlueOrganizations => itGlueOrganizations;

            public override bool Leaf => false;

            /// <summary>
            /// Follows Cocoa's keyPathsForValuesAffecting&lt;Key&gt; convention: any change to
            /// loading is also reported as a change to children, so the tree re-reads them when
            /// loading ends.
            /// </summary>
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathForValuesAffectingChildren()
            {
                return new NSSet(new string[] { "loading" });
            }

            public override void Clear()
            {
                base.Clear();
                // Also clears every child, so no leaf keeps a reference to the controller.
                children.ForEach(child => child.Clear());
            }

            public void Reload()
            {
                // An empty will/did pair is enough to make observers re-read children, and with
                // them the current filter.
                WillChangeValue("children");
                DidChangeValue("children");
            }

            void LoadChildren()
            {
                try
                {
                    if (!containsOrganization)
                    {
                        // The fetch runs on the background thread, and children is replaced in one
                        // assignment, sorted by name, with each leaf given the root's container.
                        itGlueCredentials = ITGlueManager.GetPasswords(apiKey, organizationID, itGlueRegion);
                        children = itGlueCredentials.Select(credential => new CredentialNode(credential, childrenImage, Container)).OrderBy(cred => cred.Name).ToArray();
                    } 
                    else
                    {
                        itGlueOrganizations = ITGlueManager.GetOrganizations(apiKey, itGlueRegion);
                        children = itGlueOrganizations.Select(organization => new CredentialNode(organization, childrenImage, Container)).OrderBy(org => org.Name).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    // Logging and the error message are sent to the UI thread, while children
                    // keeps its earlier value.
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                        UIManager.ShowErrorMessage(MsgResources.EntryNotFound, null, null);
                    });
                }
                finally
                {
                    // Clearing Loading on the UI thread, after success or failure, is what prompts
                    // the tree, through the loading key, to re-read the children.
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }
    }
}
