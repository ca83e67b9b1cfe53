using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The terminal's internet protocol and private key kind as the SSH tunnel page chooses them, over
	/// TerminalConnection.InternetProtocol and TerminalConnection.PrivateKeyType.
	/// </summary>
	public partial class TerminalConnectionModel
	{
		private NSArray availableInternetProtocols;

		private NSArray availablePrivateKeyTypes;

		[Export("availableInternetProtocols")]
		public NSArray AvailableInternetProtocols => availableInternetProtocols ??= UIHelper.GetEnumValues<InternetProtocol>();

		[Export("availablePrivateKeyTypes")]
		public NSArray AvailablePrivateKeyTypes => availablePrivateKeyTypes ??= UIHelper.GetEnumValues<PrivateKeyType>(PrivateKeyManager.GetExludedKeyTypes(IsPrivate));

		/// <summary>
		/// The choice of AvailableInternetProtocols that holds the stored protocol; a null or unknown choice stores Default.
		/// </summary>
		[Export("internetProtocol")]
		public EnumValueModel InternetProtocolValue
		{
			get => AvailableInternetProtocols.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.InternetProtocol);
			set
			{
				WillChangeValue("internetProtocol");
				TerminalConnection.InternetProtocol = value == null || !Enum.IsDefined(typeof(InternetProtocol), (int)value.Value) ? InternetProtocol.Default : (InternetProtocol)value.Value;
				DidChangeValue("internetProtocol");
				OnPropertyChanged(nameof(InternetProtocolValue));
			}
		}

		/// <summary>
		/// The choice of AvailablePrivateKeyTypes that holds the stored kind; a null or unknown choice stores NoKey.
		/// </summary>
		[Export("privateKeyType")]
		public EnumValueModel PrivateKeyTypeValue
		{
			get => AvailablePrivateKeyTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.PrivateKeyType);
			set
			{
				WillChangeValue("privateKeyType");
				TerminalConnection.PrivateKeyType = value == null || !Enum.IsDefined(typeof(PrivateKeyType), (int)value.Value) ? PrivateKeyType.NoKey : (PrivateKeyType)value.Value;
				DidChangeValue("privateKeyType");
				OnPropertyChanged(nameof(PrivateKeyTypeValue));
			}
		}
	}
}
