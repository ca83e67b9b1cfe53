using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The Jump Desktop protocols as the settings page lists them, each with its text; the page tells VNC from the
	/// others by comparing the entry's protocol text with VncValue's.
	/// </summary>
	public static class JumpDesktopProtocolValue
	{
		private static NSArray values;

		public static NSArray Values => values ??= UIHelper.GetEnumValues<JumpDesktopProtocol>();

		public static EnumValueModel VncValue => Values.ToManagedArray<EnumValueModel>().First(v => v.Value == (int)JumpDesktopProtocol.VNC);
	}

	public partial class JumpDesktopConnectionModel
	{
		/// <summary>
		/// The entry's protocol, as one of JumpDesktopProtocolValue.Values; setting it stores that protocol.
		/// </summary>
		[Export("JumpDesktopProtocolValue")]
		public EnumValueModel JumpDesktopProtocolValue
		{
			get => _jumpDesktopConnection == null ? null : Client.Scaffolds.JumpDesktopProtocolValue.Values.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_jumpDesktopConnection.Protocol);
			set
			{
				WillChangeValue("JumpDesktopProtocolValue");
				_jumpDesktopConnection.Protocol = value == null ? JumpDesktopProtocol.RDP : (JumpDesktopProtocol)value.Value;
				DidChangeValue("JumpDesktopProtocolValue");
				OnPropertyChanged("JumpDesktopProtocolValue");
			}
		}
	}
}
