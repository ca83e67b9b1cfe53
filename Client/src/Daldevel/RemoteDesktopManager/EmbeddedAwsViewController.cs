/*
 * Shows an AWS console inside the app by building two navigation trees, one for EC2 and one for
 * Route 53, whose leaf items each hold a child view controller. When the tree selection changes,
 * or the 30-second timer fires, ReloadView puts the selected child's view into the container and
 * loads its data using the connection's credentials and the selected region. For the instances
 * panel, the fetched list is cached and narrowed by the Filter text before display. The exported
 * properties raise key-value change notifications so bound controls update. ViewDidLoad must
 * create the child controllers before building the trees, because each tree item captures a
 * controller reference when it is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedAwsViewController")]
    public class EmbeddedAwsViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Cached list of AwsService values, built on the first read of AvailableAwsServices and
        /// reused afterwards.
        /// </summary>
        private NSArray _availableAwsServices;
        /// <summary>
        /// Chooses which tree OnAwsServiceSelected exposes; set only through the SelectedAwsService
        /// setter, which falls back to EC2 for null or undefined input.
        /// </summary>
        private AwsService _awsService;
        private AwsHostedZonesViewController _awsHostedZonesViewController;
        private AwsImagesViewController _awsImagesViewController;
        private AwsInboundEndpointsViewController _awsInboundEndpointsViewController;
        private AwsInstancesViewController _awsInstancesViewController;
        private AwsKeyPairsViewController _awsKeyPairsViewController;
        /// <summary>
        /// Uses the same type as the inbound panel; the two differ only by the title string passed
        /// to the constructor in InstantiateServicesVcs.
        /// </summary>
        private AwsInboundEndpointsViewController _awsOutboundEndpointsViewController;
        private AwsPendingRequestViewController _awsPendingRequestViewController;
        private AwsRegisteredDomainsViewController _awsRegisteredDomainsViewController;
        private AwsResourceRecordsSetViewController _awsRecordSetViewController;
        private AwsRulesViewController _awsRulesViewController;
        private AwsSecurityGroupsViewController _awsSecurityGroupsViewController;
        private AwsSnapshotsViewController _awsSnapshotsViewController;
        private AwsTrafficPoliciesViewController _awsTrafficPoliciesViewController;
        private AwsPolicyRecordsViewController _awsPolicyRecordsViewController;
        private AwsElasticIPsViewController _awsElasticIPsViewController;
        private AwsVolumesViewController _awsVolumesViewController;
        /// <summary>
        /// Full, unfiltered result of the last instance fetch; stays null until the instances panel
        /// has been loaded once, and ReloadVirtualMachines does nothing while it is null.
        /// </summary>
        private List<AwsInstance> _awsVirtualMachines;
        private bool _enableAwsNewConnection;
        private bool _enableAwsQuickConnect;
        private bool _enableCreateKeyPair;
        private bool _enableCreateSecurityGroup;
        private bool _enableLaunch;
        private bool _enableReboot;
        private bool _enableStart;
        private bool _enableStop;
        private bool _enableTerminate;
        private string _filter;
        /// <summary>
        /// Bound tree content; holds either _ec2Nodes or _route53Nodes, which are each built once
        /// and then swapped in.
        /// </summary>
        private AwsTreeItem[] _nodes;
        private AwsTreeItem[] _ec2Nodes;
        private AwsTreeItem[] _route53Nodes;
        private RegionItem[] _regions;
        /// <summary>
        /// When null, CurrentRegion falls back to USEast1.
        /// </summary>
        private RegionItem _selectedRegionItem;
        /// <summary>
        /// Interval is in milliseconds, so 30000 gives one tick every 30 seconds; the AutoRefresh
        /// setter enables or disables it.
        /// </summary>
        private readonly Timer _refreshTimer = new Timer {Interval = 30000d};

        /// <summary>
        /// Used when the native runtime creates the managed wrapper for an existing Objective-C
        /// object.
        /// </summary>
        public EmbeddedAwsViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedAwsViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "Aws")
        {
        }

        /// <summary>
        /// Builds a new object on every read, so each API call uses the region selected at that
        /// moment together with the connection's access key pair.
        /// </summary>
        public AwsManager.AwsApiCallInfo AwsApiCallInfo => new AwsManager.AwsApiCallInfo
        {
            Endpoint = CurrentRegion,
            AccessKeyId = Connection.Aws.AccessKeyId,
            SecretAccessKey = Connection.Aws.SecretAccessKey
        };

        /// <summary>
        /// Example: with no region selected, or with the default region missing from Regions, calls
        /// go to USEast1.
        /// </summary>
        public Amazon.RegionEndpoint CurrentRegion => _selectedRegionItem == null
            ? Amazon.RegionEndpoint.USEast1
            : _selectedRegionItem.Endpoint;

        [Export("enableLaunch")]
        public bool EnableLaunch
        {
            get => _enableLaunch;
            set
            {
                // The WillChangeValue/DidChangeValue pair around the assignment is what notifies
                // observers of the key; the key string must match the Export name exactly, or
                // bound controls never refresh.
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
        /// Casts the base view, so reading this throws InvalidCastException if the loaded view is
        /// not an EmbeddedAwsView.
        /// </summary>
        public new EmbeddedAwsView View => (EmbeddedAwsView) base.View;

        [Export("autoRefresh")]
        bool AutoRefresh
        {
            // Backed by the shared options store rather than a field, so the value persists there
            // and is shared with anything else reading that option.
            get => OptionManager.Options.AutoRefreshAwsVirtualMachines;
            set
            {
                WillChangeValue("autoRefresh");
                OptionManager.Options.AutoRefreshAwsVirtualMachines = value;
                // Starting or stopping the timer here keeps it in step with the stored option.
                _refreshTimer.Enabled = value;
                DidChangeValue("autoRefresh");
            }
        }

        [Export("availableAwsServices")]
        NSArray AvailableAwsServices
        {
            get
            {
                // Lazy initialisation; later reads return the same NSArray instance.
                if (_availableAwsServices == null)
                    _availableAwsServices = UIHelper.GetEnumValues<AwsService>();
                return _availableAwsServices;
            }
        }

        [Export("enableAwsNewConnection")]
        bool EnableAwsNewConnection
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
        bool EnableAwsQuickConnect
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
        bool EnableCreateKeyPair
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
        bool EnableCreateSecurityGroup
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
        bool EnableReboot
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
        bool EnableStop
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
        bool EnableTerminate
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
        string Filter
        {
            // The filter must be stored before ReloadVirtualMachines runs, because that method
            // reads _filter; every change to the bound text therefore re-filters the cached list
            // at once.
            get => _filter;
            set
            {
                WillChangeValue("filter");
                _filter = value;
                ReloadVirtualMachines();
                DidChangeValue("filter");
            }
        }

        [Export("nodes")]
        AwsTreeItem[] Nodes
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
        RegionItem[] Regions
        {
            get => _regions;
            set
            {
                WillChangeValue("regions");
                _regions = value;
                DidChangeValue("regions");
            }
        }

        /// <summary>
        /// Write-only binding target; OnAwsServiceSelected observes this key to swap the tree.
        /// </summary>
        [Export("selectedAwsService")]
        Client.Scaffolds.EnumValueModel SelectedAwsService
        {
            set
            {
                WillChangeValue("selectedAwsService");
                // Example: a value of null, or an integer that is not a defined AwsService member,
                // selects EC2 instead of throwing on the cast.
                if (value == null || !Enum.IsDefined(typeof(AwsService), (int) value.Value))
                    _awsService = AwsService.EC2;
                else _awsService = (AwsService) value.Value;
                DidChangeValue("selectedAwsService");
            }
        }

        [Export("selectedRegion")]
        RegionItem SelectedRegion
        {
            get => _selectedRegionItem;
            set
            {
                WillChangeValue("selectedRegion");
                _selectedRegionItem = value;
                DidChangeValue("selectedRegion");
            }
        }

        // Public because accessible from children VC
        public void SetControlStatesDeep(AwsActionState awsActionState)
        {
            // Instance actions are allowed only while the instances panel is the selected child,
            // so a state reported while another panel is shown leaves them disabled.
            var isValid = false;
            var currentVc = GetSelectedChildView();
            if (currentVc != null)
            {
                isValid = currentVc == _awsInstancesViewController;
            }

            // A null state disables all nine buttons.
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
            }
            else
            {
                // Launch, key pair and security group creation stay disabled in both branches;
                // only the start, stop, reboot, terminate and connect buttons follow the state.
                EnableLaunch = false;
                EnableStart = awsActionState.InstanceCanStart && isValid;
                EnableStop = awsActionState.InstanceCanStop && isValid;
                EnableReboot = awsActionState.InstanceCanReboot && isValid;
                EnableTerminate = awsActionState.InstanceCanTerminate && isValid;
                // Both connection buttons depend on the same flag.
                EnableAwsNewConnection = awsActionState.InstanceCanBeUsedToConnect && isValid;
                EnableAwsQuickConnect = awsActionState.InstanceCanBeUsedToConnect && isValid;
                EnableCreateKeyPair = false;
                EnableCreateSecurityGroup = false;
            }
        }

        public override void ViewDidLoad()
        {
            // One RegionItem for each region the AWS SDK enumerates; the picker shows each
            // region's display name.
            Regions = Amazon.RegionEndpoint.EnumerableAllRegions.Select(x => new RegionItem(x)).ToArray();
            // The connection's stored region is mapped to an SDK endpoint, with Unknown replaced
            // by the application-wide default.
            var defaultRegion = RegionForIndex(Connection.Aws.DefaultRegionEndpoint);
            // If no item matches, SelectedRegion is null and CurrentRegion falls back to USEast1.
            SelectedRegion = Regions.FirstOrDefault(x => x.Endpoint == defaultRegion);
            // Writing the option back to itself goes through the setter, which enables the timer
            // to match the stored value and raises the change notification.
            AutoRefresh = OptionManager.Options.AutoRefreshAwsVirtualMachines;
            // The timer's Elapsed event is raised off the main thread, so ReloadView, which
            // touches views, is posted to the main thread.
            _refreshTimer.Elapsed += (sender, args) => { BeginInvokeOnMainThread(ReloadView); };

            // Must come before FillNodesController: the tree items copy the controller fields, and
            // building them first would leave every Controller null.
            InstantiateServicesVcs();
            FillNodesController();

            // Because of the Initial option, OnAwsServiceSelected runs immediately, so Nodes holds
            // a tree before it is expanded below.
            ObservingHandler.StartObserving(this, "selectedAwsService", NSKeyValueObservingOptions.Initial,
                OnAwsServiceSelected);
            ovNodes.ExpandAll();
            // After ExpandAll, row 0 is the first group and row 1 is its first leaf; in the EC2
            // tree that is the Instances item, so the instances panel is selected first.
            ovNodes.SelectRow(1, false);
        }

        public override bool Release()
        {
            // If the base refuses release, the timer and everything else are left untouched and
            // false is returned.
            if (!base.Release())
                return false;
            _refreshTimer.Dispose();
            Terminate();
            return true;
        }

        private void AddViewInContainer(NSView viewToAdd)
        {
            // Removing every existing subview first ensures only one panel is shown at a time;
            // passing null just leaves the container empty.
            foreach (var nsView in viewContainer.Subviews) nsView.RemoveFromSuperview();
            if (viewToAdd == null) return;
            // Autoresizing translation is turned off so the four constraints below alone define
            // the frame; each edge is pinned with multiplier 1 and constant 0, so the panel fills
            // the container.
            viewToAdd.TranslatesAutoresizingMaskIntoConstraints = false;
            viewContainer.AddSubview(viewToAdd);
            viewContainer.AddConstraint(NSLayoutConstraint.Create(viewToAdd, NSLayoutAttribute.Top,
                NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Top, 1, 0));
            viewContainer.AddConstraint(NSLayoutConstraint.Create(viewToAdd, NSLayoutAttribute.Left,
                NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0));
            viewContainer.AddConstraint(NSLayoutConstraint.Create(viewToAdd, NSLayoutAttribute.Right,
                NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0));
            viewContainer.AddConstraint(NSLayoutConstraint.Create(viewToAdd, NSLayoutAttribute.Bottom,
                NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Bottom, 1, 0));
        }

        private void ReloadVirtualMachines()
        {
            if (_awsVirtualMachines == null)
                return;

            // A null filter is normalised to empty so the ToLower call below cannot fail.
            if (_filter == null)
                _filter = string.Empty;
            // Matching is a case-insensitive substring test: both sides are lower-cased, and a VM
            // is kept if any non-blank field contains the text. Example: the filter "Run" becomes
            // "run" and matches a StateName of "running".
            var f = _filter.ToLower();
            var vmsToShow = new List<AwsInstance>();
            if (string.IsNullOrWhiteSpace(f))
            {
                // An empty or whitespace-only filter shows every VM and passes the cached list
                // itself rather than a copy.
                vmsToShow = _awsVirtualMachines;
            }
            else
            {
                foreach (var vm in _awsVirtualMachines)
                    if (!string.IsNullOrWhiteSpace(vm.Name) && vm.Name.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.InstanceId) && vm.InstanceId.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.Platform) && vm.Platform.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.InstanceType) && vm.InstanceType.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.StateName) && vm.StateName.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.GroupId) && vm.GroupId.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.KeyName) && vm.KeyName.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.NameOrDnsName) && vm.NameOrDnsName.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.PrivateDnsName) && vm.PrivateDnsName.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.IpAddress) && vm.IpAddress.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.PrivateIpAddress) && vm.PrivateIpAddress.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.Tags) && vm.Tags.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.PublicDnsName) && vm.PublicDnsName.ToLower().Contains(f) ||
                        !string.IsNullOrWhiteSpace(vm.KeyName) && vm.KeyName.ToLower().Contains(f))
                        vmsToShow.Add(vm);
            }

            // Results always go to the instances controller, whichever panel is currently
            // selected.
            _awsInstancesViewController.LoadDataInControls(vmsToShow);
        }

        private Amazon.RegionEndpoint RegionForIndex(AmazonRegionEndpoint amazonRegionEndpoint)
        {
            // Unknown is first replaced by the application-wide default region; any value without
            // a case below, including a default that is itself unmapped, ends up as USEast1.
            if (amazonRegionEndpoint == AmazonRegionEndpoint.Unknown)
                amazonRegionEndpoint = OptionManager.Options.DefaultAWSConsoleRegion;
            switch (amazonRegionEndpoint)
            {
                case AmazonRegionEndpoint.APNortheast3:
                    return Amazon.RegionEndpoint.APNortheast3;
                case AmazonRegionEndpoint.APNortheast1:
                    return Amazon.RegionEndpoint.APNortheast1;
                case AmazonRegionEndpoint.APNortheast2:
                    return Amazon.RegionEndpoint.APNortheast2;
                case AmazonRegionEndpoint.APSouth1:
                    return Amazon.RegionEndpoint.APSouth1;
                case AmazonRegionEndpoint.APSoutheast1:
                    return Amazon.RegionEndpoint.APSoutheast1;
                case AmazonRegionEndpoint.APSoutheast2:
                    return Amazon.RegionEndpoint.APSoutheast2;
                case AmazonRegionEndpoint.CACentral1:
                    return Amazon.RegionEndpoint.CACentral1;
                case AmazonRegionEndpoint.CNNorth1:
                    return Amazon.RegionEndpoint.CNNorth1;
                case AmazonRegionEndpoint.CNNorthWest1:
                    return Amazon.RegionEndpoint.CNNorthWest1;
                case AmazonRegionEndpoint.EUCentral1:
                    return Amazon.RegionEndpoint.EUCentral1;
                case AmazonRegionEndpoint.EUWest1:
                    return Amazon.RegionEndpoint.EUWest1;
                case AmazonRegionEndpoint.EUWest2:
                    return Amazon.RegionEndpoint.EUWest2;
                case AmazonRegionEndpoint.EUWest3:
                    return Amazon.RegionEndpoint.EUWest3;
                case AmazonRegionEndpoint.EUNorth1:
                    return Amazon.RegionEndpoint.EUNorth1;
                case AmazonRegionEndpoint.SAEast1:
                    return Amazon.RegionEndpoint.SAEast1;
                case AmazonRegionEndpoint.USEast1:
                    return Amazon.RegionEndpoint.USEast1;
                case AmazonRegionEndpoint.USEast2:
                    return Amazon.RegionEndpoint.USEast2;
                case AmazonRegionEndpoint.USWest1:
                    return Amazon.RegionEndpoint.USWest1;
                case AmazonRegionEndpoint.USWest2:
                    return Amazon.RegionEndpoint.USWest2;
                case AmazonRegionEndpoint.USGovCloudWest1:
                    return Amazon.RegionEndpoint.USGovCloudWest1;
                default:
                    return Amazon.RegionEndpoint.USEast1;
            }
        }

        /// <summary>
        /// Returns the controller of the first selected tree node. Group nodes carry no Controller,
        /// so selecting a group returns null and ReloadView does nothing.
        /// </summary>
        private NSViewController GetSelectedChildView()
        {
            if (tcNodes.SelectedNodes == null) return null;
            if (tcNodes.SelectedNodes.Length == 0) return null;
            var treeItem = tcNodes.SelectedNodes[0].RepresentedObject as AwsTreeItem;
            if (treeItem == null) return null;
            if (treeItem.Controller == null) return null;
            return treeItem.Controller;
        }

        /// <summary>
        /// The images, instances, key pairs and security groups panels receive this controller in
        /// their constructors; the rest are created without it.
        /// </summary>
        private void InstantiateServicesVcs()
        {
            _awsElasticIPsViewController = new AwsElasticIPsViewController();
            _awsHostedZonesViewController = new AwsHostedZonesViewController();
            _awsImagesViewController = new AwsImagesViewController(this);
            _awsInboundEndpointsViewController =
                new AwsInboundEndpointsViewController(Strings.AWSResolverInboundEndpoints);
            _awsOutboundEndpointsViewController =
                new AwsInboundEndpointsViewController(Strings.AWSResolverOutboundEndpoints);
            _awsInstancesViewController = new AwsInstancesViewController(this);
            _awsKeyPairsViewController = new AwsKeyPairsViewController(this);
            _awsPendingRequestViewController = new AwsPendingRequestViewController();
            _awsPolicyRecordsViewController = new AwsPolicyRecordsViewController();
            _awsRegisteredDomainsViewController = new AwsRegisteredDomainsViewController();
            _awsRecordSetViewController = new AwsResourceRecordsSetViewController();
            _awsRulesViewController = new AwsRulesViewController();
            _awsSecurityGroupsViewController = new AwsSecurityGroupsViewController(this);
            _awsSnapshotsViewController = new AwsSnapshotsViewController();
            _awsTrafficPoliciesViewController = new AwsTrafficPoliciesViewController();
            _awsVolumesViewController = new AwsVolumesViewController();
        }

        /// <summary>
        /// Builds the EC2 tree: four group nodes whose leaves each carry one child controller. The
        /// order of each Children array is the order shown.
        /// </summary>
        private void ComputerNetworkingAndStorageNodes()
        {
            var instancesNode = new AwsTreeItem(UIResources.gbInstances);
            var instancesItem = new AwsTreeItem(UIResources.gbInstances) {Controller = _awsInstancesViewController};
            instancesNode.Children = new[] {instancesItem};

            var imagesNode = new AwsTreeItem(UIResources.gbImages);
            var amisItem = new AwsTreeItem(UIResources.gbAMIs) {Controller = _awsImagesViewController};
            imagesNode.Children = new[] {amisItem};

            var networkNode = new AwsTreeItem(UIResources.gbNetworkAndSecurity);
            var keyPairsItem = new AwsTreeItem(UIResources.gbKeyPairs) {Controller = _awsKeyPairsViewController};
            var securityGroupsItem = new AwsTreeItem(UIResources.gbSecurityGroups)
                {Controller = _awsSecurityGroupsViewController};
            var elasticIPsItem = new AwsTreeItem(UIResources.gbElasticIPs) {Controller = _awsElasticIPsViewController};
            // Security groups are listed before key pairs, whatever order the items were created
            // in.
            networkNode.Children = new[] {securityGroupsItem, keyPairsItem, elasticIPsItem};

            var blockStoreNode = new AwsTreeItem(UIResources.gbElasticBlockStore);
            var volumesItem = new AwsTreeItem(UIResources.gbVolumes) {Controller = _awsVolumesViewController};
            var snapshotsItem = new AwsTreeItem(UIResources.gbSnapshots) {Controller = _awsSnapshotsViewController};
            blockStoreNode.Children = new[] {volumesItem, snapshotsItem};

            _ec2Nodes = new[] {instancesNode, imagesNode, networkNode, blockStoreNode};
        }

        /// <summary>
        /// Builds the Route 53 tree in the same way: four groups, each with leaves bound to the
        /// controllers created in InstantiateServicesVcs.
        /// </summary>
        private void RoutingDomainsAndDnsNodes()
        {
            var generalNode = new AwsTreeItem(UIResources.gbGeneral);
            var hostedZonesItem = new AwsTreeItem(UIResources.gbHostedZones)
                {Controller = _awsHostedZonesViewController};
            var recordSetItem = new AwsTreeItem(UIResources.gbRecordSet) {Controller = _awsRecordSetViewController};
            generalNode.Children = new[] {hostedZonesItem, recordSetItem};

            var trafficFlowNode = new AwsTreeItem(UIResources.gbTrafficFlow);
            var trafficPoliciesItem = new AwsTreeItem(UIResources.gbTrafficPolicies)
                {Controller = _awsTrafficPoliciesViewController};
            var policyRecordsItem = new AwsTreeItem(UIResources.gbPolicyRecords)
                {Controller = _awsPolicyRecordsViewController};
            trafficFlowNode.Children = new[] {trafficPoliciesItem, policyRecordsItem};

            var domainsNode = new AwsTreeItem(UIResources.gbDomains);
            var registeredDomainsItem = new AwsTreeItem(UIResources.gbRegisteredDomains)
                {Controller = _awsRegisteredDomainsViewController};
            var pendingRequestsItem = new AwsTreeItem(UIResources.gbPendingRequests)
                {Controller = _awsPendingRequestViewController};
            domainsNode.Children = new[] {registeredDomainsItem, pendingRequestsItem};

            var resolverNode = new AwsTreeItem(UIResources.gbResolver);
            var inboundEndpointsItem = new AwsTreeItem(UIResources.gbInboundEndpoints)
                {Controller = _awsInboundEndpointsViewController};
            var outboundEndpointsItem = new AwsTreeItem(UIResources.gbOutboundEndpoints)
                {Controller = _awsOutboundEndpointsViewController};
            var rulesItem = new AwsTreeItem(UIResources.gbRules) {Controller = _awsRulesViewController};
            resolverNode.Children = new[] {inboundEndpointsItem, outboundEndpointsItem, rulesItem};

            _route53Nodes = new[] {generalNode, trafficFlowNode, domainsNode, resolverNode};
        }

        /// <summary>
        /// Called by the selectedAwsService observer, both initially and on each change; the EC2
        /// tree is used only for AwsService.EC2, and every other service gets the Route 53 tree.
        /// </summary>
        private void OnAwsServiceSelected()
        {
            Nodes = _awsService == AwsService.EC2 ? _ec2Nodes : _route53Nodes;
        }

        private void FillNodesController()
        {
            ComputerNetworkingAndStorageNodes();
            RoutingDomainsAndDnsNodes();
            // With only the New option the callback fires on later selection changes, not at
            // registration.
            ObservingHandler.StartObserving(tcNodes, "selectionIndexPaths", NSKeyValueObservingOptions.New,
                TreeNodes_SelectionIndexPathsObserver);
        }

        private void TreeNodes_SelectionIndexPathsObserver(string keypath, NSObject sender, NSDictionary change)
        {
            ReloadView();
        }

        /// <summary>
        /// Shared by tree selection, the refresh timer and the refresh button: shows the selected
        /// child's view, then loads its data.
        /// </summary>
        private void ReloadView()
        {
            var childController = GetSelectedChildView();
            if (childController == null) return;
            AddViewInContainer(childController.View);

            if (childController == _awsInstancesViewController)
            {
                // A synchronous call on the main thread; the list is re-filtered even when an
                // error is returned, and the message is shown only when the error carries a
                // non-empty ErrorCode.
                _awsVirtualMachines =
                    AwsManager.GetRunningInstancesWrapped(AwsApiCallInfo, out var awsErrorInfo);
                ReloadVirtualMachines();
                if (awsErrorInfo != null)
                    if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                        UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
            }
            else if (childController is IEmbeddedAwsPanel panel)
            {
                // Other panels load themselves from the call info; a child that does not implement
                // IEmbeddedAwsPanel only has its view shown.
                panel.LoadDataInControls(AwsApiCallInfo);
            }
        }

        #region Outlets

        [Outlet]
        NSOutlineView ovNodes { get; set; }

        [Outlet]
        NSTreeController tcNodes { get; set; }

        [Outlet]
        NSView viewContainer { get; set; }

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then nulled, so a second call skips it.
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

        #endregion

        #region Actions

        [Action("butAwsNewConnectionClick:")]
        void ButAwsNewConnection_Click(NSObject sender)
        {
            // Acts on the instances panel's current instance whichever panel is shown;
            // SetControlStatesDeep keeps this button disabled unless the instances panel is
            // selected.
            AwsManager.CreateConnection(_awsInstancesViewController.CurrentInstance);
        }

        [Action("butAwsQuickConnectClick:")]
        void ButAwsQuickConnect_Click(NSObject sender)
        {
            AwsManager.QuickConnect(_awsInstancesViewController.CurrentInstance);
        }

        [Action("butCreateKeyPairClick:")]
        void ButCreateKeyPair_Click(NSObject sender)
        {
        }

        [Action("butCreateSecurityGroupClick:")]
        void ButCreateSecurityGroup_Click(NSObject sender)
        {
        }

        [Action("butFilterClick:")]
        void ButFilter_Click(NSObject sender)
        {
            // Re-applies the current filter to the cached list without fetching again.
            ReloadVirtualMachines();
        }

        [Action("butLaunchClick:")]
        void ButLaunch_Click(NSObject sender)
        {
        }

        [Action("butReboot:")]
        void ButReboot_Click(NSObject sender)
        {
            _awsInstancesViewController.RebootCurrentInstance();
        }

        [Action("butRefreshClick:")]
        void ButRefresh_Click(NSObject sender)
        {
            // ReloadView fetches again when the instances panel is selected; the next call then
            // re-filters the cached list, which covers the case where another panel is selected.
            ReloadView();
            ReloadVirtualMachines();
        }

        [Action("butStartClick:")]
        void ButStart_Click(NSObject sender)
        {
            _awsInstancesViewController.StartCurrentInstance();
        }

        [Action("butStopClick:")]
        void ButStop_Click(NSObject sender)
        {
            _awsInstancesViewController.StopCurrentInstance();
        }

        [Action("butTerminateClick:")]
        void ButTerminate_Click(NSObject sender)
        {
            _awsInstancesViewController.TerminateCurrentInstance();
        }

        #endregion

        #region Subclasses

        /// <summary>
        /// Capabilities of the current selection passed to SetControlStatesDeep; only the connect,
        /// reboot, start, stop and terminate flags are read there.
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
        /// Tree node exposed to Objective-C under the name awsTreeItem; the children, count, isLeaf
        /// and title keys are exported for key-value coding.
        /// </summary>
        [Register("awsTreeItem")]
        public class AwsTreeItem : NSObject
        {
            private AwsTreeItem[] _children;
            private string _title;

            public AwsTreeItem()
            {
            }

            public AwsTreeItem(string title)
            {
                Title = title;
            }

            [Export("children")]
            public AwsTreeItem[] Children
            {
                get => _children;
                set
                {
                    // Count and IsLeaf are derived from _children, so their notifications are
                    // raised with it; the Did calls close in reverse order of the Will calls.
                    WillChangeValue("children");
                    WillChangeValue("count");
                    WillChangeValue("isLeaf");
                    _children = value;
                    DidChangeValue("isLeaf");
                    DidChangeValue("count");
                    DidChangeValue("children");
                }
            }

            /// <summary>
            /// Not exported to key-value coding; null on group nodes, which GetSelectedChildView
            /// treats as nothing to show.
            /// </summary>
            public AppKit.NSViewController Controller { get; set; }

            [Export("count")]
            public int Count => _children == null ? 0 : Children.Length;

            [Export("isLeaf")]
            public bool IsLeaf => _children == null || _children.Length == 0;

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
        }

        /// <summary>
        /// Wraps an SDK region endpoint so it can be bound, with title returning the endpoint's
        /// DisplayName.
        /// </summary>
        private class RegionItem : NSObject
        {
            private Amazon.RegionEndpoint _endpoint;

            public RegionItem(Amazon.RegionEndpoint rgp)
            {
                Endpoint = rgp;
            }

            /// <summary>
            /// Set only by the constructor through the private setter.
            /// </summary>
            public Amazon.RegionEndpoint Endpoint {
                get => _endpoint;
                private set => _endpoint = value;
            }

            [Export("title")]
            public string Title => Endpoint.DisplayName;
        }

        #endregion
    }
}
