using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The Remote Desktop model's choices: the RDP type list the editor shows, matched to the entry's RDPType, and
	/// whether the entry's gateway uses the settings given here.
	/// </summary>
	public partial class RDPConnectionModel
	{
		private NSArray _availableRDPTypes;

		[Export("availableRDPTypes")]
		public NSArray AvailableRDPTypes => _availableRDPTypes ??= UIHelper.GetEnumValues<RDPType>();

		/// <summary>The choice of AvailableRDPTypes that holds the entry's RDPType; an unknown or null choice stores Normal.</summary>
		[Export("rdpTypeValue")]
		public EnumValueModel RDPTypeValue
		{
			get => _rDPConnection == null ? null : AvailableRDPTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)_rDPConnection.RDPType);
			set
			{
				WillChangeValue("rdpTypeValue");
				_rDPConnection.RDPType = value == null || !Enum.IsDefined(typeof(RDPType), value.Value) ? RDPType.Normal : (RDPType)value.Value;
				DidChangeValue("rdpTypeValue");
				OnPropertyChanged("RDPTypeValue");
			}
		}

		/// <summary>True when the gateway uses the settings defined on the entry rather than the profile's.</summary>
		[Export("gatewayUseThese")]
		public bool GatewayUseThese => _rDPConnection != null && _rDPConnection.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit;
	}
}
