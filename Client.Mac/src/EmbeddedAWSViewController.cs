/*
 * Hosts an AWS console inside an embedded connection view. A tree of nodes picks one of four child
 * view controllers (instances, images, key pairs, security groups), whose view is swapped into a
 * container and whose data is fetched through AwsManager using the selected region and the
 * connection's credentials. ViewDidLoad must create the child controllers before the tree nodes
 * that reference them, then the region list, then the tree, and finally a 30-second timer that
 * re-fetches the visible page on the main thread. The last fetched instance list is kept so that
 * the text filter can re-filter it without a new API call. Button enablement is exposed as
 * observable properties, which SetControlStatesDeep sets from an AwsActionState.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Classes.BusinessClasses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using SelbeMex.FreeCode;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedAwsViewController")]
    public class EmbeddedAwsViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Plain flag set describing what the current selection allows. SetControlStatesDeep turns
        /// it into the enable properties; a null instance disables every action.
        /// </summary>
        public class AwsActionState
        {
            public bool InstanceCanBeUsedToConnect { get; set; }
            public bool InstanceCanLaunch { get; set; }
            public bool InstanceCanReboot { get; set; }
            public bool InstanceCanStart { get; set; }
            public bool InstanceCanStop { get; set; }
            public bool InstanceCanTerminate { get; set; }
            public bool SecurityGroupCanCreate { get; set; }
            public bool SecurityKeyPairCanCreate { get; set; }
        }

        /// <summary>
        /// Node model for the navigation tree. Group nodes carry only children, and leaf nodes
        /// carry the child controller to show; the exported keys "children", "count", "isLeaf" and
        /// "title" are the names bindings read through key-value coding.
        /// </summary>
        [Register("awsTreeItem")]
        public class AwsTreeItem : NSObject
        {
            private AwsTreeItem[] _children;
            private string _title;
            /// <summary>
            /// Only leaf nodes get a controller. GetSelectedController treats a node without one,
            /// such as a group header, as no selection.
            /// </summary>
            private NSViewController _controller;

            public AwsTreeItem()
            {
            }

            public AwsTreeItem(string title)
            {
                Title = title;
            }

            #region Export Methods

            [Export("children")]
            public AwsTreeItem[] Children
            {
                get => _children;
                // The count and isLeaf values are computed from _children, so their change
                // notifications are raised here too; otherwise observers of those keys would keep
                // stale values. The Did calls run in reverse order of the Will calls so the
                // notifications nest.
                set
                {
                    WillChangeValue("count");
                    WillChangeValue("isLeaf");
                    WillChangeValue("children");
                    _children = value;
                    DidChangeValue("children");
                    DidChangeValue("isLeaf");
                    DidChangeValue("count");
                }
            }

            public NSViewController Controller
            {
                get => _controller;
                set => _controller = value;
            }

            [Export("count")]
            public int Count
            {
                // A null array is reported as zero children, so a node built without Children can
                // be counted without a null check.
                get
                {
                    if (_children == null)
                        return 0;

                    return Children.Length;
                }
            }

            [Export("isLeaf")]
            public bool IsLeaf
            {
                // Both a null and an empty child array count as a leaf, so a group assigned an
                // empty array is drawn as a leaf.
                get
                {
                    if (_children == null)
                        return true;

                    return Children.Length == 0;
                }
            }

            [Export("title")]
            public string Title
            {
                get => _title;
                set
                {
                    WillChangeValue("title");
                    _title = value;
                    DidChangeValue("title");
                }
            }

            #endregion Export Methods
        }

        /// <summary>
        /// Wraps an SDK region endpoint so it can be placed in the bindable Regions array; its
        /// exported title is the endpoint's display name.
        /// </summary>
        private class AwsTreeItemRegion : NSObject
        {
            public AwsTreeItemRegion(Amazon.RegionEndpoint endpoint)
            {
                Endpoint = endpoint;
            }

            public Amazon.RegionEndpoint Endpoint { get; private set; }

            [Export("title")]
            public string Title => Endpoint.DisplayName;
        }

        private AwsImagesViewController _imageViewController;
        private AwsInstancesViewController _awsInstanceViewController;
        private AwsKeyPairsViewController _keyPairViewController;
        private AwsSecurityGroupsViewController _securityGroupViewController;
        /// <summary>
        /// Last unfiltered instance list fetched for the current region. It stays null until the
        /// instances page has loaded once, and FilterList does nothing while it is null.
        /// </summary>
        private List<AwsInstance> _instances;
        private bool _enableAwsNewConnection;
        private bool _enableAwsQuickConnect;
        private bool _enableCreateKeyPair;
        private bool _enableCreateSecurityGroup;
        private bool _enableLaunch;
        private bool _enableReboot;
        private bool _enableStart;
        private bool _enableStop;
        private bool _enableTerminate;
        /// <summary>
        /// Raw filter text from the binding; it may be null until FilterList replaces null with an
        /// empty string.
        /// </summary>
        private string _filter;
        private AwsTreeItem[] _nodes;
        private AwsTreeItemRegion[] _regions;
        /// <summary>
        /// Backing field for both SelectedRegion (bound) and CurrentRegion; it is null when the
        /// connection's default region matches no entry in Regions.
        /// </summary>
        private AwsTreeItemRegion selectedRegion;
        /// <summary>
        /// 30000 ms, so the visible page is re-fetched every 30 seconds while auto-refresh is on.
        /// ViewDidLoad attaches the Elapsed handler, and the AutoRefresh setter toggles Enabled.
        /// </summary>
        private readonly Timer _timerAutoRefresh = new Timer { Interval = 30000 };

        public EmbeddedAwsViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedAwsViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, Strings.AmazonWebServices)
        {
        }

        [Outlet]
        private NSOutlineView ovNodes { get; set; }

        [Outlet]
        private NSTreeController tcNodes { get; set; }

        [Outlet]
        private NSView viewContainer { get; set; }

        [Action("butAwsNewConnectionClick:")]
        private void butAwsNewConnectionClick(NSObject sender)
        {
            // Both connect actions use whatever instance the instances controller reports as
            // current; SetControlStatesDeep only enables them while that controller is the one on
            // screen.
            AwsManager.CreateConnection(_awsInstanceViewController.CurrentInstance);
        }

        [Action("butAwsQuickConnectClick:")]
        private void butAwsQuickConnectClick(NSObject sender)
        {
            AwsManager.QuickConnect(_awsInstanceViewController.CurrentInstance);
        }

        [Action("butCreateKeyPairClick:")]
        private void butCreateKeyPairClick(NSObject sender)
        {
        }

        [Action("butCreateSecurityGroupClick:")]
        private void butCreateSecurityGroupClick(NSObject sender)
        {
        }

        [Action("butFilterClick:")]
        private void butFilterClick(NSObject sender)
        {
            FilterList();
        }

        [Action("butLaunchClick:")]
        private void butLaunchClick(NSObject sender)
        {
        }

        [Action("butReboot:")]
        private void butRebootClick(NSObject sender)
        {
            _awsInstanceViewController.RebootCurrentInstance();
        }

        /// <summary>
        /// UpdateViewController re-fetches the page that is shown. FilterList then re-applies the
        /// filter to the cached instances, which matters when the instances page is not the one
        /// that was re-fetched.
        /// </summary>
        [Action("butRefreshClick:")]
        private void butRefreshClick(NSObject sender)
        {
            UpdateViewController();
            FilterList();
        }

        [Action("butStartClick:")]
        private void butStartClick(NSObject sender)
        {
            _awsInstanceViewController.StartCurrentInstance();
        }

        [Action("butStopClick:")]
        private void butStopClick(NSObject sender)
        {
            _awsInstanceViewController.StopCurrentInstance();
        }

        [Action("butTerminateClick:")]
        private void butTerminateClick(NSObject sender)
        {
            _awsInstanceViewController.TerminateCurrentInstance();
        }

        /// <summary>
        /// Disposes each outlet that is still set and clears it, so a repeated call skips outlets
        /// already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ovNodes != null)
            {
                ovNodes.Dispose();
                ovNodes = null;
            }

            if (tcNodes != null)
            {
                tcNodes.Dispose();
                tcNodes = null;
            }

            if (viewContainer != null)
            {
                viewContainer.Dispose();
                viewContainer = null;
            }
        }

        /// <summary>
        /// Builds a new call-info object on every read, so a region change made through
        /// SelectedRegion takes effect on the next API call without further bookkeeping.
        /// </summary>
        public AwsManager.AwsApiCallInfo AwsApiCallInfo => new AwsManager.AwsApiCallInfo
        {
            Endpoint = CurrentRegion,
            AccessKeyId = Connection.Aws.AccessKeyId,
            SecretAccessKey = Connection.Aws.SecretAccessKey
        };

        public Amazon.RegionEndpoint CurrentRegion
        {
            // Falls back to USEast1 when no region is selected, for example when FirstOrDefault in
            // ViewDidLoad found no match.
            get
            {
                if (selectedRegion == null)
                    return Amazon.RegionEndpoint.USEast1;

                return selectedRegion.Endpoint;
            }
        }

        [Export("enableLaunch")]
        public bool EnableLaunch
        {
            get => _enableLaunch;
            set
            {
                WillChangeValue("enableLaunch");
                _enableLaunch = value;
                DidChangeValue("enableLaunch");
            }
        }

        [Export("enableStart")]
        public bool EnableStart
        {
            get => _enableStart;
            set
            {
                WillChangeValue("enableStart");
                _enableStart = value;
                DidChangeValue("enableStart");
            }
        }

        /// <summary>
        /// Hides the base View with a typed version; the cast throws if the loaded view is not an
        /// EmbeddedAwsView.
        /// </summary>
        public new EmbeddedAwsView View => (EmbeddedAwsView)base.View;

        #region Autobinding ExportedProperties

        [Export("autoRefresh")]
        private bool AutoRefresh
        {
            get => OptionManager.Options.AutoRefreshAwsVirtualMachines;
            set
            {
                WillChangeValue("autoRefresh");
                OptionManager.Options.AutoRefreshAwsVirtualMachines = value;
                _timerAutoRefresh.Enabled = value;
                DidChangeValue("autoRefresh");
            }
        }

        [Export("enableAwsNewConnection")]
        private bool EnableAwsNewConnection
        {
            get => _enableAwsNewConnection;
            set
            {
                WillChangeValue("enableAwsNewConnection");
                _enableAwsNewConnection = value;
                DidChangeValue("enableAwsNewConnection");
            }
        }

        [Export("enableAwsQuickConnect")]
        private bool EnableAwsQuickConnect
        {
            get => _enableAwsQuickConnect;
            set
            {
                WillChangeValue("enableAwsQuickConnect");
                _enableAwsQuickConnect = value;
                DidChangeValue("enableAwsQuickConnect");
            }
        }

        [Export("enableCreateKeyPair")]
        private bool EnableCreateKeyPair
        {
            get => _enableCreateKeyPair;
            set
            {
                WillChangeValue("enableCreateKeyPair");
                _enableCreateKeyPair = value;
                DidChangeValue("enableCreateKeyPair");
            }
        }

        [Export("enableCreateSecurityGroup")]
        private bool EnableCreateSecurityGroup
        {
            get => _enableCreateSecurityGroup;
            set
            {
                WillChangeValue("enableCreateSecurityGroup");
                _enableCreateSecurityGroup = value;
                DidChangeValue("enableCreateSecurityGroup");
            }
        }

        [Export("enableReboot")]
        private bool EnableReboot
        {
            get => _enableReboot;
            set
            {
                WillChangeValue("enableReboot");
                _enableReboot = value;
                DidChangeValue("enableReboot");
            }
        }

        [Export("enableStop")]
        private bool EnableStop
        {
            get => _enableStop;
            set
            {
                WillChangeValue("enableStop");
                _enableStop = value;
                DidChangeValue("enableStop");
            }
        }

        [Export("enableTerminate")]
        private bool EnableTerminate
        {
            get => _enableTerminate;
            set
            {
                WillChangeValue("enableTerminate");
                _enableTerminate = value;
                DidChangeValue("enableTerminate");
            }
        }

        [Export("filter")]
        private string Filter
        {
            get => _filter;
            set
            {
                WillChangeValue("filter");
                _filter = value;
                FilterList();
                DidChangeValue("filter");
            }
        }

        [Export("nodes")]
        private AwsTreeItem[] Node
        {
            get => _nodes;
            set
            {
                WillChangeValue("nodes");
                _nodes = value;
                DidChangeValue("nodes");
            }
        }

        [Export("regions")]
        private AwsTreeItemRegion[] Regions
        {
            get => _regions;
            set
            {
                WillChangeValue("regions");
                _regions = value;
                DidChangeValue("regions");
            }
        }

        [Export("selectedRegion")]
        private AwsTreeItemRegion SelectedRegion
        {
            get => selectedRegion;
            set
            {
                WillChangeValue("selectedRegion");
                selectedRegion = value;
                DidChangeValue("selectedRegion");
            }
        }

        #endregion Autobinding ExportedProperties

        #region Autobinding

        /// <summary>
        /// Recomputes every enable flag. Instance actions (start, stop, reboot, terminate, connect)
        /// are enabled only when the state allows them and the instances controller is the selected
        /// one. Launch, create key pair and create security group are set to false on both paths.
        /// </summary>
        public void SetControlStatesDeep(AwsActionState awsActionState)
        {
            bool isActiveController = false;

            // If no leaf node is selected, isActiveController stays false, so every instance
            // action is disabled even when the state allows it.
            var visibleController = GetSelectedController();
            if (visibleController != null)
            {
                isActiveController = visibleController == _awsInstanceViewController;
            }

            // A null state disables all nine flags and skips the isActiveController checks.
            if (awsActionState == null)
            {
                EnableLaunch = false;
                EnableStart = false;
                EnableStop = false;
                EnableReboot = false;
                EnableTerminate = false;

                EnableAwsNewConnection = false;
                EnableAwsQuickConnect = false;

                EnableCreateKeyPair = false;
                EnableCreateSecurityGroup = false;
                return;
            }

            EnableLaunch = false;
            // Example: InstanceCanStop true while the AMI page is shown gives EnableStop = true &&
            // false = false.
            EnableStart = awsActionState.InstanceCanStart && isActiveController;
            EnableStop = awsActionState.InstanceCanStop && isActiveController;
            EnableReboot = awsActionState.InstanceCanReboot && isActiveController;
            EnableTerminate = awsActionState.InstanceCanTerminate && isActiveController;

            // New connection and quick connect share the same condition, so they are always
            // enabled or disabled together.
            EnableAwsNewConnection = awsActionState.InstanceCanBeUsedToConnect && isActiveController;
            EnableAwsQuickConnect = awsActionState.InstanceCanBeUsedToConnect && isActiveController;

            EnableCreateKeyPair = false;
            EnableCreateSecurityGroup = false;
        }

        #endregion Autobinding

        public override void ViewDidLoad()
        {
            // Must run before CreateTreeNodes, which stores these controller instances in the leaf
            // nodes; GetSelectedController compares against the same references.
            InitViewControllers();

            // One wrapper per SDK region, in the order the SDK enumerates them.
            Regions = Amazon.RegionEndpoint.EnumerableAllRegions.Select(endpoint => new AwsTreeItemRegion(endpoint)).ToArray();
            var defaultRegion = GetAwsDefaultRegion(Connection.Aws.DefaultRegionEndpoint);
            // Matched by endpoint equality; if no wrapper matches, SelectedRegion stays null and
            // CurrentRegion falls back to USEast1.
            SelectedRegion = Regions.FirstOrDefault(region => region.Endpoint == defaultRegion);

            CreateTreeNodes();

            // Assigning through the setter enables or disables the timer to match the stored
            // option (and writes the same value back).
            AutoRefresh = OptionManager.Options.AutoRefreshAwsVirtualMachines;
            // System.Timers.Timer raises Elapsed on a worker thread, and UpdateViewController
            // changes views and shows dialogs, so the call is sent to the main thread.
            _timerAutoRefresh.Elapsed += (sender, e) => { BeginInvokeOnMainThread(UpdateViewController); };
        }

        /// <summary>
        /// When the base refuses to release, the timer is left running and false is passed on.
        /// Otherwise the timer is disposed before Terminate runs, so no further refresh is queued.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _timerAutoRefresh.Dispose();
            Terminate();
            return true;
        }

        /// <summary>
        /// Replaces the container's content with the given view, pinned to all four edges. A null
        /// view just leaves the container empty.
        /// </summary>
        private void AssignControllerView(NSView view)
        {
            foreach (var vw in viewContainer.Subviews)
                vw.RemoveFromSuperview();

            if (view == null)
                return;

            // Turned off so that autoresizing-mask constraints do not conflict with the edge
            // constraints added below.
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            viewContainer.AddSubview(view);

            // Top edge equal to the container's top (multiplier 1, constant 0), the same as the
            // anchor form used for the other three edges.
            viewContainer.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Top, 1, 0));
            viewContainer.AddConstraint(view.LeadingAnchor.ConstraintEqualTo(viewContainer.LeadingAnchor));
            viewContainer.AddConstraint(view.TrailingAnchor.ConstraintEqualTo(viewContainer.TrailingAnchor));
            viewContainer.AddConstraint(view.BottomAnchor.ConstraintEqualTo(viewContainer.BottomAnchor));
        }

        /// <summary>
        /// Pushes either the whole cached list or the matching subset into the instances
        /// controller, even when another page is being shown.
        /// </summary>
        private void FilterList()
        {
            if (_instances == null)
                return;

            if (_filter == null)
                _filter = string.Empty;

            // Both the filter and each field are lowercased, so the match ignores case. Example:
            // filter "Run" becomes "run" and matches a StateName of "running".
            var filter = _filter.ToLower();

            var displayInstances = new List<AwsInstance>();

            // A blank or whitespace-only filter shows the cached list itself, not a copy.
            if (string.IsNullOrWhiteSpace(filter))
            {
                displayInstances = _instances;
            }
            else
            {
                foreach (var item in _instances)
                {
                    // In C#, && binds tighter than ||, so each pair reads as "field is not blank
                    // and contains the filter". An instance is kept if any one field matches, and
                    // null or blank fields are skipped without throwing.
                    if (!string.IsNullOrWhiteSpace(item.Name)
                        && item.Name.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.InstanceId)
                        && item.InstanceId.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.Platform)
                        && item.Platform.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.InstanceType)
                        && item.InstanceType.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.StateName)
                        && item.StateName.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.GroupId)
                        && item.GroupId.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.KeyName)
                        && item.KeyName.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.NameOrDnsName)
                        && item.NameOrDnsName.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.PrivateDnsName)
                        && item.PrivateDnsName.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.IpAddress)
                        && item.IpAddress.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.PrivateIpAddress)
                        && item.PrivateIpAddress.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.Tags)
                        && item.Tags.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.PublicDnsName)
                        && item.PublicDnsName.ToLower().Contains(filter)
                        || !string.IsNullOrWhiteSpace(item.KeyName)
                        && item.KeyName.ToLower().Contains(filter))
                    {
                        displayInstances.Add(item);
                    }
                }
            }

            _awsInstanceViewController.LoadDataInControls(displayInstances);
        }

        /// <summary>
        /// Maps the application's region enum to the SDK endpoint. None is first replaced by the
        /// DefaultAWSConsoleRegion option; any value with no case here, including None coming from
        /// that option too, ends at USEast1. Example: USWest2 gives RegionEndpoint.USWest2, and
        /// None with the option set to EUWest1 gives EUWest1.
        /// </summary>
        private Amazon.RegionEndpoint GetAwsDefaultRegion(AmazonRegionEndpoint amazonRegionEndpoint)
        {
            if (amazonRegionEndpoint == AmazonRegionEndpoint.None)
            {
                amazonRegionEndpoint = OptionManager.Options.DefaultAWSConsoleRegion;
            }

            switch (amazonRegionEndpoint)
            {
                case AmazonRegionEndpoint.APNortheast3:
                    {
                        return Amazon.RegionEndpoint.APNortheast3;
                    }
                case AmazonRegionEndpoint.APNortheast1:
                    {
                        return Amazon.RegionEndpoint.APNortheast1;
                    }
                case AmazonRegionEndpoint.APNortheast2:
                    {
                        return Amazon.RegionEndpoint.APNortheast2;
                    }
                case AmazonRegionEndpoint.APSouth1:
                    {
                        return Amazon.RegionEndpoint.APSouth1;
                    }
                case AmazonRegionEndpoint.APSoutheast1:
                    {
                        return Amazon.RegionEndpoint.APSoutheast1;
                    }
                case AmazonRegionEndpoint.APSoutheast2:
                    {
                        return Amazon.RegionEndpoint.APSoutheast2;
                    }
                case AmazonRegionEndpoint.CACentral1:
                    {
                        return Amazon.RegionEndpoint.CACentral1;
                    }
                case AmazonRegionEndpoint.CNNorth1:
                    {
                        return Amazon.RegionEndpoint.CNNorth1;
                    }
                case AmazonRegionEndpoint.CNNorthWest1:
                    {
                        return Amazon.RegionEndpoint.CNNorthWest1;
                    }
                case AmazonRegionEndpoint.EUCentral1:
                    {
                        return Amazon.RegionEndpoint.EUCentral1;
                    }
                case AmazonRegionEndpoint.EUWest1:
                    {
                        return Amazon.RegionEndpoint.EUWest1;
                    }
                case AmazonRegionEndpoint.EUWest2:
                    {
                        return Amazon.RegionEndpoint.EUWest2;
                    }
                case AmazonRegionEndpoint.EUWest3:
                    {
                        return Amazon.RegionEndpoint.EUWest3;
                    }
                case AmazonRegionEndpoint.EUNorth1:
                    {
                        return Amazon.RegionEndpoint.EUNorth1;
                    }
                case AmazonRegionEndpoint.SAEast1:
                    {
                        return Amazon.RegionEndpoint.SAEast1;
                    }
                case AmazonRegionEndpoint.USEast1:
                    {
                        return Amazon.RegionEndpoint.USEast1;
                    }
                case AmazonRegionEndpoint.USEast2:
                    {
                        return Amazon.RegionEndpoint.USEast2;
                    }
                case AmazonRegionEndpoint.USWest1:
                    {
                        return Amazon.RegionEndpoint.USWest1;
                    }
                case AmazonRegionEndpoint.USWest2:
                    {
                        return Amazon.RegionEndpoint.USWest2;
                    }
                case AmazonRegionEndpoint.USGovCloudWest1:
                    {
                        return Amazon.RegionEndpoint.USGovCloudWest1;
                    }
            }

            return Amazon.RegionEndpoint.USEast1;
        }

        /// <summary>
        /// Each child controller gets this controller as its constructor argument. They are created
        /// once per ViewDidLoad, and the tree nodes and page checks rely on these exact references.
        /// </summary>
        private void InitViewControllers()
        {
            _imageViewController = new AwsImagesViewController(this);
            _awsInstanceViewController = new AwsInstancesViewController(this);
            _keyPairViewController = new AwsKeyPairsViewController(this);
            _securityGroupViewController = new AwsSecurityGroupsViewController(this);
        }

        /// <summary>
        /// Only the first selected node is considered. The result is null when nothing is selected,
        /// when the node is not an AwsTreeItem, or when it is a group with no controller.
        /// </summary>
        private NSViewController GetSelectedController()
        {
            if (tcNodes.SelectedNodes == null)
                return null;

            if (tcNodes.SelectedNodes.Length == 0)
                return null;

            if (!(tcNodes.SelectedNodes[0].RepresentedObject is AwsTreeItem selectedObject))
                return null;

            if (selectedObject.Controller == null)
                return null;

            return selectedObject.Controller;
        }

        /// <summary>
        /// Builds three groups (Instances, Images, Networking and Security), each holding leaves
        /// bound to a child controller. Security groups are listed before key pairs.
        /// </summary>
        private void CreateTreeNodes()
        {
            AwsTreeItem awsInstancesItem = new AwsTreeItem(Strings.Instances);
            AwsTreeItem awsInstanceNode = new AwsTreeItem(Strings.Instances) { Controller = _awsInstanceViewController };
            awsInstancesItem.Children = new AwsTreeItem[] { awsInstanceNode };

            AwsTreeItem awsImageItem = new AwsTreeItem(Strings.Images);
            AwsTreeItem amiNode = new AwsTreeItem(Strings.AMI) { Controller = _imageViewController };
            awsImageItem.Children = new AwsTreeItem[] { amiNode };

            AwsTreeItem awsNetworkingItem = new AwsTreeItem(Strings.NetworkingAndSecurity);
            AwsTreeItem awsKeyPairsNode = new AwsTreeItem(Strings.KeyPairs) { Controller = _keyPairViewController };
            AwsTreeItem awsSecurityGroupsNode = new AwsTreeItem(Strings.SecurityGroups) { Controller = _securityGroupViewController };
            awsNetworkingItem.Children = new AwsTreeItem[] { awsSecurityGroupsNode, awsKeyPairsNode };

            // Assigning through the Node setter raises the "nodes" notification that the tree
            // controller's content is bound to.
            Node = new AwsTreeItem[] { awsInstancesItem, awsImageItem, awsNetworkingItem };

            // Every change to the tree controller's selection re-runs UpdateViewController, which
            // swaps the page and fetches its data. This is registered before the initial row
            // selection below.
            base.ObservingHandler.StartObserving(tcNodes, "selectedNodes", NSKeyValueObservingOptions.New, (c, o, a) => UpdateViewController());

            ovNodes.ExpandAll();
            // With every group expanded, row 0 is the Instances group and row 1 is its single
            // leaf, so the instances page is selected first.
            ovNodes.SelectRow(1, false);
        }

        /// <summary>
        /// Swaps in the selected page's view, then fetches that page's data for the current region.
        /// A selected group or an empty selection leaves the container unchanged and makes no API
        /// call.
        /// </summary>
        private void UpdateViewController()
        {
            var controller = GetSelectedController();
            if (controller == null)
                return;

            AssignControllerView(controller.View);

            AwsManager.AwsErrorInfo awsErrorInfo = null;

            // Each branch compares controller references and returns after handling its page, so
            // exactly one fetch runs per call.
            if (controller == _awsInstanceViewController)
            {
                // The full list is cached, and FilterList then shows the part that matches the
                // current filter, so later filter edits need no new request.
                _instances = AwsManager.GetRunningInstancesWrapped(AwsApiCallInfo, out awsErrorInfo);
                FilterList();

                // A dialog appears only when the error info carries a non-empty ErrorCode; error
                // info without a code is ignored silently, and the same pattern repeats for each
                // page.
                if (awsErrorInfo != null)
                {
                    if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                        Prompt.ShowDialog(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                }
                return;
            }

            if (controller == _imageViewController)
            {
                // Images are requested with the owner list { "self" }; whatever comes back is
                // loaded, even when an error is also reported.
                _imageViewController.LoadDataInControls(AwsManager.GetAmi(AwsApiCallInfo, new List<string> { "self" }, out awsErrorInfo));

                if (awsErrorInfo != null)
                {
                    if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                        Prompt.ShowDialog(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                }
                return;
            }

            if (controller == _securityGroupViewController)
            {
                // This call uses a ref parameter instead of out, so awsErrorInfo starts as null
                // here.
                _securityGroupViewController.LoadDataInControls(AwsManager.GetSecurityGroups(AwsApiCallInfo, new List<string> { "self" }, ref awsErrorInfo));

                if (awsErrorInfo != null)
                {
                    if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                        Prompt.ShowDialog(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                }
                return;
            }

            if (controller == _keyPairViewController)
            {
                // Key pairs take no owner list; this is the last branch, so it falls through to
                // the end of the method instead of returning.
                _keyPairViewController.LoadDataInControls(AwsManager.GetKeyPairs(AwsApiCallInfo, ref awsErrorInfo));

                if (awsErrorInfo != null)
                {
                    if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                        Prompt.ShowDialog(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                }
            }
        }
    }
}
