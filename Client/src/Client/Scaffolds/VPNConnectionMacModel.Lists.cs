using System.Linq;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// The caches, limits and category members the list piece (VPNConnectionMacModel.ChoicesAndLimits) and the selection piece
    /// (VPNConnectionMacModel.Selection) read: the VPN kinds split into the existing-session kinds and those configured here.
    /// </summary>
    public partial class VPNConnectionMacModel
    {
        private global::RemoteDesktopManager.AddOn.AddOnInfo[] _addOnInfos;
        private NSArray _availableAppleVPNMethods;
        private NSArray _availableAppleVPNs;
        private NSArray _availableApplications;
        private NSArray _availableBooleans;
        private NSArray _availableCredentialModes;
        private NSArray _availableCredentials;
        private EnumValueModel _currentCategoryVPNType;
        private NSArray _currentCategoryVPNTypes;
        private NSArray _vPNCloseModes;
        private NSArray _vPNOpenModes;
        private bool _isAdapter;
        private bool _isTime;
        private bool _isDefault;

        // The spin limits of the close-after, wait-interval and wait-time fields: no bound but the field's own.
        private readonly int _closeConnectionAfterTimeMax = int.MaxValue;
        private readonly int _WaitIntervalMax = int.MaxValue;
        private readonly int _waitTimeMax = int.MaxValue;

        // Waiting on a network adapter: nothing in this front end watches adapters, so it is not offered.
        private readonly bool _supportAdapter = false;

        /// <summary>
        /// The category of the entry's VPN kind (existing session or configured here).
        /// </summary>
        [Export("currentCategory")]
        public EnumValueModel CurrentCategory => UIHelper.GetEnumValues<VPNCategory>().ToManagedArray<EnumValueModel>().FirstOrDefault(_selectInternalVPNType);

        /// <summary>
        /// The category of a VPN kind: its descriptor's Existing flag.
        /// </summary>
        private VPNCategory c1faa96bec2dcc4f11fc608d454322b2a(AddOnValueModel application)
        {
            var descriptor = application == null ? null : Kernel.VPNService.Descriptors.FirstOrDefault(d => (int)d.Application == application.Value && d.ApplicationSubType == (application.Id ?? string.Empty));
            return descriptor != null && descriptor.Existing ? VPNCategory.Existing : VPNCategory.Configure;
        }

        /// <summary>
        /// The VPN kinds of one category, as the kind list shows them.
        /// </summary>
        private NSArray GetVPNType(VPNCategory category)
        {
            return NSArray.FromNSObjects(BuildApplications().Where(a => c1faa96bec2dcc4f11fc608d454322b2a(a) == category).ToArray());
        }
    }
}
