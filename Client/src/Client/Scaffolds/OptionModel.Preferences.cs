using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The RDP, terminal and proxy preference pages' settings: the mapped shortcuts as editable models, the legacy RDP
	/// engine choice, the terminal copy mode and the default proxy's port, over the wrapped options.
	/// </summary>
	public partial class OptionModel
	{
		private NSArray terminalCopyModeValues;

		/// <summary>The RDP mapped shortcuts, one model per shortcut; setting it stores the models' shortcuts.</summary>
		public MappedShortcutModel[] MappedShortcutModels
		{
			get => options.RDPMappedShortcutsArray?.Select(s => new MappedShortcutModel(s)).ToArray();
			set => options.RDPMappedShortcutsArray = value?.Where(m => m != null).Select(m => m.MappedShortcut).ToArray();
		}

		/// <summary>Sets the legacy RDP engine option, telling the bindings that observe it.</summary>
		public void SetUseLegacyRDPEngine(DefaultBoolean value)
		{
			WillChangeValue("UseLegacyRDPEngine");
			options.UseLegacyRDPEngine = value;
			DidChangeValue("UseLegacyRDPEngine");
			OnPropertyChanged("UseLegacyRDPEngine");
		}

		/// <summary>The terminal copy mode as a choice of the TerminalCopyMode values.</summary>
		[Export("terminalCopyModeValue")]
		public EnumValueModel TerminalCopyModeValue
		{
			get => (terminalCopyModeValues ??= UIHelper.GetEnumValues<TerminalCopyMode>()).ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)options.TerminalCopyMode);
			set
			{
				WillChangeValue("terminalCopyModeValue");
				options.TerminalCopyMode = value == null ? default : (TerminalCopyMode)value.Value;
				DidChangeValue("terminalCopyModeValue");
				OnPropertyChanged("TerminalCopyModeValue");
			}
		}

		/// <summary>The default proxy's port (the default proxy is created on the first write when the options have none).</summary>
		[Export("DefaultProxyPort")]
		public int DefaultProxyPort
		{
			get => options.DefaultProxy?.Port ?? 0;
			set
			{
				WillChangeValue("DefaultProxyPort");
				(options.DefaultProxy ??= new Daldevel.RemoteDesktopManager.Business.ProxySettings()).Port = value;
				DidChangeValue("DefaultProxyPort");
				OnPropertyChanged("DefaultProxyPort");
			}
		}
	}
}
