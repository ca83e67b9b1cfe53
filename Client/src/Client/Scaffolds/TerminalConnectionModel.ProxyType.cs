using System;
using System.Linq;
using Foundation;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The terminal's proxy type as the settings pages choose it, over TerminalConnection.ProxyType.
	/// </summary>
	public partial class TerminalConnectionModel
	{
		private NSArray availableProxyTypes;

		[Export("availableProxyTypes")]
		public NSArray AvailableProxyTypes => availableProxyTypes ??= UIHelper.GetEnumValues<TelnetTerminalProxyType>();

		/// <summary>
		/// The choice of AvailableProxyTypes that holds the stored type; a null or unknown choice stores None.
		/// </summary>
		[Export("proxyType")]
		public EnumValueModel ProxyType
		{
			get => AvailableProxyTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.ProxyType);
			set
			{
				WillChangeValue("proxyType");
				TerminalConnection.ProxyType = value == null || !Enum.IsDefined(typeof(TelnetTerminalProxyType), value.Value) ? TelnetTerminalProxyType.None : (TelnetTerminalProxyType)value.Value;
				DidChangeValue("proxyType");
				OnPropertyChanged(nameof(ProxyType));
			}
		}
	}
}
