/*
 * A macOS dialog controller that lets the user pick either a Hudu company or one credential of a
 * given company from an outline view bound to a tree controller. A single root node holds the
 * list: reading its Children starts a background fetch through HuduManager, and clearing its
 * Loading flag afterwards makes observers reread Children because "children" is declared to depend
 * on "loading". Setting Filter forces the same reread, and the root then returns only children
 * whose names contain the filter. Selection changes enable the host's OK button only when a leaf
 * of the needed kind is selected. AwakeFromNib creates the root node, so it must run before Filter
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.DotNet.Annotations;
using JetBrains.Annotations;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation.macOS.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client
{
    [Register("SelectHuduEntryViewController")]
    public partial class SelectHuduEntryViewController : BaseViewController
    {
        public SelectHuduEntryViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectHuduEntryViewController(NSCoder coder) : base(coder)
        {
        }

        private readonly string apiKey;
        /// <summary>
        /// True only for the constructor without a company; it picks the header title, the root
        /// node's kind and which selection enables OK.
        /// </summary>
        private readonly bool browseCompany;
        private readonly NSImage companyImage = ImageResources.RibbonCompanySmall;
        private readonly string companyID;
        private readonly string companyName;
        private readonly NSImage credentialImage = ImageResources.CredentialDefaultSmall;
        private readonly NSButton collapseAllButton = new NSButton();
        private readonly NSButton expandAllButton = new NSButton();
        private readonly NSImage folderImage = ImageResources.GroupFolderSmall;
        private readonly string server;
        /// <summary>
        /// Null or empty means no filtering.
        /// </summary>
        private string filter;

        private RootNode rootNode;

        /// <summary>
        /// Credential mode: the root is labelled with companyName and lists the credentials fetched
        /// for companyID.
        /// </summary>
        public SelectHuduEntryViewController(ConnectionEngine engine, string server, string apiKey, string companyId, string companyName) : base(engine, "SelectHuduEntryView", NSBundle.MainBundle)
        {
            this.server = server;
            this.apiKey = apiKey;
            companyID = companyId;
            this.companyName = companyName;
            browseCompany = false;
        }

        /// <summary>
        /// Company mode: the root lists companies, and companyID and companyName stay null.
        /// </summary>
        public SelectHuduEntryViewController(ConnectionEngine engine, string server, string apiKey) : base(engine, "SelectHuduEntryView", NSBundle.MainBundle)
        {
            this.server = server;
            this.apiKey = apiKey;
            browseCompany = true;
        }

        /// <summary>
        /// These buttons are created with the controller but get their titles and handlers only in
        /// AwakeFromNib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[]
        {
            expandAllButton, collapseAllButton
        };

        /// <summary>
        /// The Will/DidChangeValue pair notifies key-value observers of "filter", then Reload makes
        /// them reread the root's filtered children; rootNode is null until AwakeFromNib.
        /// </summary>
        [Export("filter")]
        public string Filter
        {
            get => filter;
            set
            {
                WillChangeValue("filter");
                filter = value;
                DidChangeValue("filter");

                rootNode.Reload();
            }
        }

        /// <summary>
        /// Non-null only for a company leaf, because a credential leaf never sets Company.
        /// </summary>
        public HuduCompany SelectedCompany => SelectedNode is CredentialNode node ? node.Company : null;

        /// <summary>
        /// Non-null only for a credential leaf; company leaves leave Credential unset.
        /// </summary>
        public HuduCredential SelectedCredential => SelectedNode is CredentialNode node ? node.Credential : null;

        public new SelectHuduEntryView View => (SelectHuduEntryView)base.View;

        /// <summary>
        /// Uses only the first selected object; the root is not a CredentialNode, so selecting it
        /// makes both Selected properties null.
        /// </summary>
        private BaseNode SelectedNode => tcHudu.SelectedObjects.Length > 0 ? tcHudu.SelectedObjects[0] as BaseNode : null;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Image = ImageResources.DashboardHuduLarge;
            headerView.Title = browseCompany ? UIResources.gbSelectHuduCompany : UIResources.gbSelectHuduEntry;

            expandAllButton.Title = UIResources.lblExpandAll;
            expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            expandAllButton.Activated += ExpandAll;

            collapseAllButton.Title = UIResources.lblCollapseAll;
            collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            collapseAllButton.Activated += CollapseAll;

            // The Initial option calls SelectionChanged at once, so the OK button starts in the
            // right state.
            ObservingHandler.StartObserving(tcHudu, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, SelectionChanged);

            // Credential mode labels the root with the company name and gives children credential
            // icons; company mode uses the company label and company icons.
            rootNode = !browseCompany ? new RootNode(companyName, folderImage, credentialImage, this, server, apiKey, companyID) : new RootNode(UIResources.lblCompany, folderImage, companyImage, this, server, apiKey);
            tcHudu.Content = NSArray.FromNSObjects(rootNode);

            // Expanding the root makes the outline ask it for children, which starts the first
            // fetch.
            ExpandAll(null, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches the handlers and clears the controller reference from the root and every loaded
        /// child, only when the base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            collapseAllButton.Activated -= CollapseAll;
            expandAllButton.Activated -= ExpandAll;

            rootNode.Clear();

            return true;
        }

        private void CollapseAll(object sender, EventArgs e)
        {
            ovHudu.CollapseAll();
        }

        private void ExpandAll(object sender, EventArgs e)
        {
            ovHudu.ExpandAll();
        }

        /// <summary>
        /// Does nothing while no DialogHost is attached.
        /// </summary>
        private void SelectionChanged()
        {
            if (DialogHost != null)
            {
                if (browseCompany)
                {
                    DialogHost.OKButton.Enabled = SelectedCompany != null;
                }
                else
                {
                    DialogHost.OKButton.Enabled = SelectedCredential != null;
                }
            }
        }

        [Action("CredentialListDoubleClick:")]
        private void CredentialListDoubleClick(NSObject sender)
        {
            // ClickedRow is -1 outside any row and 0 on the root, so only a double click on a
            // child row (row 1 onward) closes with OK.
            if (ovHudu.ClickedRow < 1 || ovHudu == null)
            {
                return;
            }
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        /// <summary>
        /// Properties are exported under key names so the tree controller and outline view can read
        /// them through key-value coding.
        /// </summary>
        private abstract class BaseNode : NSObject
        {
            private bool loading;

            protected BaseNode(string name, NSImage image, SelectHuduEntryViewController container)
            {
                Name = name;
                Image = image;
                Container = container;
            }

            public SelectHuduEntryViewController Container { get; private set; }

            [Export("children")]
            public abstract CredentialNode[] Children { get; }

            [Export("count")]
            public abstract int Count { get; }

            [Export("image")]
            public NSImage Image { get; }

            [Export("leaf")]
            public abstract bool Leaf { get; }

            /// <summary>
            /// Change notices for "loading" also count as changes to "children" through RootNode's
            /// keyPathsForValuesAffectingChildren.
            /// </summary>
            [Export("loading")]
            public bool Loading
            {
                get => loading;
                set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("name")]
            public string Name { get; }

            /// <summary>
            /// After this the root's filter check sees a null Container and returns all children.
            /// </summary>
            public virtual void Clear()
            {
                Container = null;
            }
        }

        /// <summary>
        /// A leaf that holds either a credential or a company, set by the constructor used; the
        /// other stays null, and Name is null when the item is null.
        /// </summary>
        private class CredentialNode : BaseNode
        {
            public CredentialNode(HuduCredential credential, NSImage image, SelectHuduEntryViewController container) : base(credential?.Name, image, container)
            {
                Credential = credential;
            }

            public CredentialNode(HuduCompany company, NSImage image, SelectHuduEntryViewController container) : base(company?.Name, image, container)
            {
                Company = company;
            }

            public override CredentialNode[] Children => Array.Empty<CredentialNode>();

            public HuduCompany Company { get; }

            public override int Count => 0;

            public HuduCredential Credential { get; }

            public override bool Leaf => true;
        }

        private class RootNode : BaseNode
        {
            private readonly string apiKey;
            private readonly NSImage childrenImage;
            private readonly string companyID;
            private readonly bool containsCompany;
            private readonly string server;
            private CredentialNode[] children = Array.Empty<CredentialNode>();


            public RootNode(string vaultName, NSImage image, NSImage childrenImage, SelectHuduEntryViewController container, string server, string apiKey, string companyID) : base(vaultName, image, container)
            {
                this.childrenImage = childrenImage;
                this.server = server;
                this.apiKey = apiKey;
                this.companyID = companyID;
                containsCompany = false;
            }

            public RootNode(string vaultName, NSImage image, NSImage childrenImage, SelectHuduEntryViewController container, string server, string apiKey) : base(vaultName, image, container)
            {
                this.childrenImage = childrenImage;
                this.server = server;
                this.apiKey = apiKey;
                containsCompany = true;
            }

            public override CredentialNode[] Children
            {
                get
                {
                    // Both lists stay null until a load ends; a failed load sets an empty list,
                    // so later reads do not start another fetch.
                    if (HuduCredentials == null && HuduCompanies == null)
                    {
                        // The Loading flag is set before Task.Run so that repeated reads during a
                        // fetch do not start another one.
                        if (children.Length == 0 && !Loading)
                        {
                            Loading = true;
                            System.Threading.Tasks.Task.Run(LoadChildren);
                        }
                    }

                    // Case is ignored by comparing upper-cased strings: filter "web" keeps
                    // "Webmail" because "WEBMAIL" contains "WEB".
                    return children.Where(child => string.IsNullOrEmpty(Container?.Filter) || child.Name.ToUpper().Contains(Container.Filter.ToUpper())).ToArray();
                }
            }

            /// <summary>
            /// Before a load ends this reports 1 without reading Children, so no fetch starts here;
            /// afterwards it is the filtered child count.
            /// </summary>
            public override int Count => HuduCredentials == null && HuduCompanies == null ? 1 : Children.Length;

            public override bool Leaf => false;

            private List<HuduCompany> HuduCompanies { get; set; }

            private List<HuduCredential> HuduCredentials { get; set; }

            /// <summary>
            /// Declares "children" as depending on "loading", so each Loading change makes
            /// observers reread Children.
            /// </summary>
            [UsedImplicitly]
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathForValuesAffectingChildren()
            {
                return new NSSet("loading");
            }

            public override void Clear()
            {
                base.Clear();

                children.ForEach(child => child.Clear());
            }

            /// <summary>
            /// An empty change pair for "children" makes observers read Children again, which
            /// applies the current filter.
            /// </summary>
            public void Reload()
            {
                WillChangeValue("children");
                DidChangeValue("children");
            }

            /// <summary>
            /// Runs on a pool thread; children is assigned, sorted by name, before the finally
            /// block clears Loading, so the reread it triggers sees the new list.
            /// </summary>
            private void LoadChildren()
            {
                try
                {
                    if (!containsCompany)
                    {
                        HuduCredentials = HuduManager.GetPasswords(server, apiKey, companyID, 1, null);
                        children = HuduCredentials.Select(credential => new CredentialNode(credential, childrenImage, Container)).OrderBy(cred => cred.Name).ToArray();
                    }
                    else
                    {
                        HuduCompanies = HuduManager.GetCompanies(server, apiKey, null, 1);
                        children = HuduCompanies.Select(company => new CredentialNode(company, childrenImage, Container)).OrderBy(org => org.Name).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    // Only the credential list is set to empty here, which also stops refetching
                    // in company mode since Children fetches only while both lists are null.
                    HuduCredentials = HuduCredentials ?? new List<HuduCredential>();
                    // Logging and the error message are sent through ThreadManager.Invoke rather
                    // than run on the pool thread.
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                        UIManager.ShowErrorMessage(MsgResources.EntryNotFound);
                    });
                }
                finally
                {
                    // Runs after success or failure; changing Loading through ThreadManager.Invoke
                    // triggers the children reread declared above.
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }
    }
}
