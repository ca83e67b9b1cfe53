/*
 * Lets the user pick one entry from a DPS credential tree fetched from the connection data source
 * for a profile id. The tree is wrapped in nested view-model objects that expose children, count,
 * leaf, image and name to an NSTreeController, which feeds an outline view. Setting SearchString
 * rebuilds the view-model tree from the cached root, while LoadTree and the Refresh button fetch
 * the tree again. A selection observer turns the OK button on for any non-group entry. OK or a
 * double click then run ValidateSelection, which checks the entry's type and stores it in
 * SelectedEntry on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectDPSEntryViewController")]
    public class SelectDPSEntryViewController : BaseViewController
    {
        /// <summary>
        /// Backlink to connection to which w're assigning the credentials.
        /// </summary>
        private readonly RDMSConnectionDataSource _connectionDataSource;

        /// <summary>
        /// DPS profile Id
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// Filter text for BindControls; null or empty means the whole tree is shown.
        /// </summary>
        private string _searchString;

        public SelectDPSEntryViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public SelectDPSEntryViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// dataSource must be an RDMSConnectionDataSource; for any other implementation the cast
        /// yields null and LoadTree throws on its first call.
        /// </summary>
        public SelectDPSEntryViewController (IRDMSConnectionDataSource dataSource, Guid id) : base (
            Constants.SelectDPSEntryViewControllerNibName, NSBundle.MainBundle)
        {
            _connectionDataSource = dataSource as RDMSConnectionDataSource;
            _id = id;
        }

        #region Properties

        /// <summary>
        /// Set only by ValidateSelection when it succeeds; a failed validation leaves the earlier
        /// value in place.
        /// </summary>
        public EntrySummary SelectedEntry { get; private set; }

        /// <summary>
        /// Each change rebuilds the displayed tree from the cached _rootEntry without asking the
        /// data source again.
        /// </summary>
        [Export ("searchString")]
        private string SearchString
        {
            get { return _searchString; }
            set
            {
                WillChangeValue ("searchString");
                _searchString = value;
                DidChangeValue ("searchString");
                BindControls ();
            }
        }

        /// <summary>
        /// EntrySummary for top level entry hierarchy (virtual)
        /// </summary>
        private EntrySummary _rootEntry;

        public new SelectDPSEntryView View
        {
            get { return (SelectDPSEntryView)base.View; }
        }

        #endregion

        #region BaseViewController

        /// <summary>
        /// The tree is loaded before the selection observer and double-click handler are attached,
        /// and OK is disabled last, so it stays off until the observer sees a selectable entry.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            hvHeader.Image = ImageResources.CredentialDPSLarge;
            hvHeader.Title = BusinessResources.CredentialResolverConnectionType_DPS;

            LoadTree ();

            // Enabling OK here only excludes groups; an enabled OK can still fail
            // ValidateSelection on the entry's subtype.
            ObservingHandler.StartObserving (tcCredsTree, Constants.Bind_SelectionIndex, NSKeyValueObservingOptions.New,
                (s, o, c) =>
                {
                    if (tcCredsTree.SelectedObjects.Length > 0)
                    {
                        var selected =
                            tcCredsTree.SelectedObjects[0] as
                            SelectDPSEntryViewController_VM;

                        // Group entries keep OK disabled; the full type check happens in
                        // ValidateSelection.
                        if (DialogHost != null)
                            DialogHost.OKButton.Enabled = selected.Entry.ConnectionType != ConnectionType.Group;
                    }
                    else
                    {
                        DialogHost.OKButton.Enabled = false;
                    }
                });

            // Validation runs here directly, so SelectedEntry is already set when the dialog
            // closes with OK.
            ovCredTree.DoubleClick += (sender, e) =>
            {
                if (ValidateSelection ())
                    DialogHost.Close (System.Windows.Forms.DialogResult.OK);
            };

            DialogHost.OKButton.Enabled = false;
        }

        /// <summary>
        /// ValidateSelection runs only after the base check passes, and either failing returns
        /// false.
        /// </summary>
        public override bool OnBeforeOKClick ()
        {
            if (!base.OnBeforeOKClick ())
                return false;
            return ValidateSelection ();
        }

        #endregion

        /// <summary>
        /// Replaces the content with a fresh array holding one root view-model, filtered or not,
        /// and then expands row 0, the root, so its top-level children are visible.
        /// </summary>
        private void BindControls ()
        {
            tcCredsTree.Content = new NSMutableArray ();

            if (string.IsNullOrEmpty (SearchString))
            {
                var rootForTable = new SelectDPSEntryViewController_VM (_rootEntry);
                tcCredsTree.AddObject (rootForTable);
            }
            else
            {
                var rootForTable = new SelectDPSEntryViewController_VM (_rootEntry, SearchString);
                tcCredsTree.AddObject (rootForTable);
            }

            ovCredTree.ExpandItem (ovCredTree.ItemAtRow (0));
        }

        /// <summary>
        /// Fetches the tree again for the same profile id and rebuilds it with the current search
        /// string still applied.
        /// </summary>
        private void LoadTree ()
        {
            _rootEntry = _connectionDataSource.GetCredentialTree (_id);
            BindControls ();
        }

        [Action ("butRefresh_Click:")]
        private void butRefresh_Click (Foundation.NSObject sender)
        {
            LoadTree ();
        }

        /// <summary>
        /// Validates selected entry. 
        /// Returns false, if the entry was not selected, or if it's not valid (and warning to client is shown);
        /// SelectedEntry will contain selected entry
        /// </summary>
        private bool ValidateSelection ()
        {
            // No selection fails quietly, without a warning.
            if (tcCredsTree.SelectedObjects.Length < 1)
                return false;

            var data = (tcCredsTree.SelectedObjects[0] as SelectDPSEntryViewController_VM).Entry;

            if (data == null)
                return false;

            var isSupported = false;

            // Types other than Credential and Data, such as Group, leave isSupported false, so
            // they fail without a warning.
            switch (data.ConnectionType)
            {
                case ConnectionType.Credential:
                {
                    // A blank MasterSubType is treated as a plain entry and accepted.
                    if (string.IsNullOrWhiteSpace (data.MasterSubType))
                    {
                        isSupported = true;
                        break;
                    }

                    CredentialResolverConnectionType type;

                    // Enum.TryParse is case-sensitive here, so a subtype that does not name an
                    // enum member exactly leaves isSupported false; for example a credential whose
                    // subtype parses to a resolver type other than Credential reaches the warning
                    // below.
                    if (Enum.TryParse (data.MasterSubType, out type))
                        isSupported = type == CredentialResolverConnectionType.Credential;

                    if (isSupported)
                        break;

                    UIManager.ShowWarningMessage (MsgResources.ThisCredentialTypeIsNotSupported);
                    break;
                }

                case ConnectionType.Data:
                {
                    if (string.IsNullOrWhiteSpace (data.MasterSubType))
                    {
                        isSupported = true;
                        break;
                    }

                    DataEntryConnectionType type;

                    // Data entries pass only for the None or Credential subtypes; any other or
                    // unparsable subtype is refused without a warning, unlike the credential case.
                    if (Enum.TryParse (data.MasterSubType, out type))
                        isSupported = type == DataEntryConnectionType.None || type == DataEntryConnectionType.Credential;
                    break;
                }
            }

            if (!isSupported)
                return false;
            SelectedEntry = data;
            return true;
        }

        [Outlet]
        private HeaderView hvHeader
        {
            get;
            set;
        }

        [Outlet]
        private NSOutlineView ovCredTree
        {
            get;
            set;
        }

        [Outlet]
        private NSTreeController tcCredsTree
        {
            get;
            set;
        }

        /// <summary>
        /// Disposes the header, tree controller and outline view outlets and nulls them, so a
        /// second call does nothing.
        /// </summary>
        private void ClearControls ()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose ();
                hvHeader = null;
            }

            if (tcCredsTree != null)
            {
                tcCredsTree.Dispose ();
                tcCredsTree = null;
            }

            if (ovCredTree != null)
            {
                ovCredTree.Dispose ();
                ovCredTree = null;
            }
        }

        /// <summary>
        /// This class represents an entry within hierarchy.
        /// </summary>
        private class SelectDPSEntryViewController_VM : NSObject
        {
            /// <summary>
            /// Computed once in the constructor from the entry's type; it may be null when no type
            /// descriptor is found.
            /// </summary>
            private readonly NSImage _image;

            /// <summary>
            /// Wraps the entry and its whole subtree recursively with no filtering, so a group
            /// without children shows as a leaf.
            /// </summary>
            public SelectDPSEntryViewController_VM (EntrySummary entry)
            {
                Entry = entry;
                _image = PrepareEntryImage ();

                foreach (var child in entry.Children)
                {
                    _children.Add (new SelectDPSEntryViewController_VM (child));
                }
            }

            /// <summary>
            /// The root itself is never filtered out; with no match it is shown with no children.
            /// </summary>
            public SelectDPSEntryViewController_VM (EntrySummary entry, string searchString)
            {
                Entry = entry;
                _image = PrepareEntryImage ();

                foreach (var child in entry.Children)
                {
                    // Groups are always kept so their contents can be searched, while other
                    // entries stay only if their name contains the search text, ignoring case. For
                    // example, "sql" keeps "SQL Admin" and drops "Web".
                    if (child.ConnectionType == ConnectionType.Group ||
                        child.Name.ToLower ().Contains (searchString.ToLower ()))
                        _children.Add (new SelectDPSEntryViewController_VM (child, searchString));
                }

                // Groups left with no children are removed. Each child's constructor has already
                // pruned its own subgroups, so pruning works bottom-up; a group holding only an
                // empty group ends up empty and is removed too. The loop runs over the Children
                // copy, so removing from _children while looping is allowed.
                foreach (var model in Children)
                {
                    if (model.Entry.ConnectionType != ConnectionType.Group)
                        continue;

                    if (model.isLeaf)
                        _children.Remove (model);
                }
            }

            /// <summary>
            /// Field initializers run before the constructor bodies, so the list exists when the
            /// constructors add to it.
            /// </summary>
            private List<SelectDPSEntryViewController_VM> _children =
                new List<SelectDPSEntryViewController_VM> ();
                
            private NSImage PrepareEntryImage ()
            {
                BaseConnectionTypeDescriptor connectionTypeDescriptor = null;
                // In each case a failed TryParse leaves the enum at its default value, which is
                // then used for the lookup.
                switch (Entry.ConnectionType)
                {
                    case ConnectionType.Credential:
                        {
                            CredentialResolverConnectionType credentialResolverConnectionType;
                            Enum.TryParse<CredentialResolverConnectionType> (Entry.MasterSubType,
                                out credentialResolverConnectionType);
                            // When the parsed type's name equals ConnectionSubType, the subtype
                            // repeats the master type and the lookup passes an empty subtype;
                            // otherwise the subtype is passed on. For example, "X" and "X" give
                            // Find(X, "").
                            if (credentialResolverConnectionType.ToString () == Entry.ConnectionSubType)
                                connectionTypeDescriptor =
                                    CredentialTypeManager.Find (credentialResolverConnectionType, string.Empty);
                            else
                                connectionTypeDescriptor =
                                    CredentialTypeManager.Find (credentialResolverConnectionType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.Group:
                        {
                            GroupConnectionType groupConnectionType;
                            Enum.TryParse<GroupConnectionType> (Entry.MasterSubType, out groupConnectionType);
                            if (groupConnectionType.ToString () == Entry.ConnectionSubType)
                                connectionTypeDescriptor =
                                    GroupConnectionTypeManager.Find (groupConnectionType, string.Empty);
                            else
                                connectionTypeDescriptor =
                                    GroupConnectionTypeManager.Find (groupConnectionType, Entry.ConnectionSubType);
                        }
                        break;
                    case ConnectionType.Data:
                        {
                            DataEntryConnectionType dataEntryConnectionType;
                            Enum.TryParse<DataEntryConnectionType> (Entry.MasterSubType, out dataEntryConnectionType);
                            if (dataEntryConnectionType.ToString () == Entry.ConnectionSubType)
                                connectionTypeDescriptor =
                                    DataEntryConnectionTypeManager.Find (dataEntryConnectionType, string.Empty);
                            else
                                connectionTypeDescriptor =
                                    DataEntryConnectionTypeManager.Find (dataEntryConnectionType, Entry.ConnectionSubType);
                        }
                        break;
                }

                // Entry types outside the three cases, or lookups that found nothing, fall back to
                // a lookup by connection type and subtype.
                if (connectionTypeDescriptor == null)
                    connectionTypeDescriptor = ConnectionTypeManager.Find (Entry.ConnectionType,
                        Entry.ConnectionSubType);

                return connectionTypeDescriptor == null ? null : (NSImage)connectionTypeDescriptor.DefaultSmallImage;
            }

            #region Props

            /// <summary>
            /// Returns a new array on each read, so Cocoa bindings reading the exported key cannot
            /// change _children.
            /// </summary>
            [Export ("children")]
            public SelectDPSEntryViewController_VM[] Children
            {
                get { return _children.ToArray (); }
            }

            [Export ("count")]
            public int CountV
            {
                get { return _children.Count; }
            }

            public EntrySummary Entry { get; private set; }

            [Export ("image")]
            public NSImage ImageV
            {
                get { return _image; }
            }

            /// <summary>
            /// True whenever there are no children, whatever the entry's type.
            /// </summary>
            [Export ("leaf")]
            public bool isLeaf
            {
                get { return _children.Count == 0; }
            }

            [Export ("name")]
            public string NameV
            {
                get { return Entry.Name; }
            }

            #endregion
        }
    }
}
