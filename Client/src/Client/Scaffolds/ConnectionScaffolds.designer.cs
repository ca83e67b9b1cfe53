using System;

using Daldevel.RemoteDesktopManager;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Virtuals = Daldevel.RemoteDesktopManager.Business;


namespace Client.Scaffolds
{
	// Ignore Spelling: var lbl regex func impl


	[Scaffold(true)]
	[MetadataType(typeof(ITermConnection.ScaffoldModel))]
	public class ITermConnection : Virtuals.ITermConnection
	{
		internal sealed class ScaffoldModel
		{
			[Layout(Width = 150)]
			[Display(AutoGenerateField = true, GroupName = "General|Connection", Name = "lblConnectionType", Order = 0, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			public ITermProtocolType ProtocolType { get; set; }

			[Display(AutoGenerateField = true, GroupName = "General|Connection", Name = "lblHost", Order = 1, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(EnabledBinding = "NeedsUrl", Width = 300)]
			public string Host { get; set; }

			[Layout(EnabledBinding = "NeedsUrl")]
			[Display(AutoGenerateField = true, GroupName = "General|Connection", Name = "lblPort", Order = 1, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			public int Port { get; set; }

			[Display(AutoGenerateField = true, GroupName = "General|Connection", Name = "lblUserName", Order = 2, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(EnabledBinding = "NeedsUrl")]
			public string UserName { get; set; }

			[Display(AutoGenerateField = true, GroupName = "General|Connection", Name = "lblPassword", Order = 3, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(Password = true, EnabledBinding = "NeedsUrl")]
			public string Password { get; set; }

			[Display(AutoGenerateField = true, GroupName = "General|SSH", Name = "lblPrivateKey", Order = 4, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			public bool UsePrivateKey { get; set; }

			[Display(AutoGenerateField = true, GroupName = "General|SSH", Name = "lblFileName", Order = 5, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(Accessory = "ChooseFile", Width = 400, EnabledBinding = "UsePrivateKey")]
			public string PrivateKeyFileName { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Command", Name = "Custom commands", Order = 0)]
			[Layout(Lines = 8, Width = 400)]
			public string CustomCommand { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Serial", Name = "Port name", Order = 1)]
			[Layout(BindAsCombo = true)]
			public string PortName { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Serial", Name = "Baud rate", Order = 2)]
			public bool SetBaudRate { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Serial", Name = "", Order = 2)]
			[Layout(EnabledBinding = "SetBaudRate")]
			public int BaudRate { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Serial", Name = "Bits per byte", Order = 3)]
			public bool SetDataBits { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Command|Serial", Name = "", Order = 3)]
			[Layout(EnabledBinding = "SetDataBits")]
			public BitsPerByte DataBits { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Display", Name = "Cursor type", Order = 0)]
			[Layout(Width = 100)]
			public ITermCursorType CursorType { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Display", Name = "Blink cursor", Order = 0)]
			public bool BlinkCursor { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Font", Name = "Regular font", Order = 1)]
			public NSFont RegularFont { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Font", Name = "Anti aliased", Order = 2)]
			public bool FontAntiAliased { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Font", Name = "Non-ascii font", Order = 3)]
			public NSFont NonAsciiFont { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Display|Font", Name = "Anti aliased", Order = 4)]
			public bool NonAsciiFontAntiAliased { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Terminal", Name = "lblTerminalType", Order = 0, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(BindAsCombo = true)]
			public string TerminalName { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Terminal", Name = "Scrollback lines", Order = 1)]
			public int ScrollbackLines { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Terminal", Name = "Unlimited scrollback", Order = 1)]
			public bool UnlimitedScrollback { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Terminal", Name = "lblEncoding", Order = 2, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			[Layout(BindAsEnum = true, Width = 250)]
			public uint CharEncoding { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Terminal", Name = "Silence bell", Order = 3)]
			public bool SilenceBell { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Session", Name = "Set locale variables automatically", Order = 0)]
			public bool AutoSetLocaleVariables { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Session", Name = "Disconnect when a session ends", Order = 1)]
			public bool CloseWindowOnDisconnect { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Session", Name = "lblKeepAlive", Order = 2, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			public bool SendIdleCode { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Session", Name = "Idle key code", Order = 2)]
			[Layout(EnabledBinding = "SendIdleCode")]
			public int IdleCode { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Logging", Name = "Log sessions", Order = 3)]
			public bool LogSessions { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Advanced|Logging", Name = "Log directory", Order = 4)]
			[Layout(Accessory = "ChooseDirectory", EnabledBinding = "LogSessions", Width = 400)]
			public string LogDirectory { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|Keyboard", Name = "Left option acts as", Order = 0)]
			public ITermOptionKeyType OptionLeft { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|Keyboard", Name = "Right option acts as", Order = 1)]
			public ITermOptionKeyType OptionRight { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|Keyboard", Name = "Delete key sends ^H", Order = 2)]
			public bool DeleteSendsControlH { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|SSH", Name = "chkAgentForwarding", Order = 3, ResourceType = typeof(Daldevel.RemoteDesktopManager.Properties.UIResources))]
			public bool SshAgentForwarding { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|SSH", Name = "Enable X11 forwarding", Order = 4)]
			public bool SshX11Forwarding { get; set; }

			[Display(AutoGenerateField = true, GroupName = "Input|Other", Name = "Enable xterm mouse reporting", Order = 5)]
			public bool EnableXTermMouseReporting { get; set; }
		}

		public ITermConnection() : base() { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class LayoutAttribute : System.Attribute
	{
		public string Accessory { get; set; }
		public bool BindAsCombo { get; set; }
		public bool BindAsEnum { get; set; }
		public string EnabledBinding { get; set; }
		public int Lines { get; set; }
		public bool Password { get; set; }
		public float Width { get; set; }

		public LayoutAttribute() : base()
		{
			EnabledBinding = string.Empty;
			Lines = 1;
			Password = false;
		}


	}


	[Scaffold]
	public class IntelConnection : Virtuals.IntelConnection
	{
		public IntelConnection() : base() { }
	}


	[Scaffold]
	internal class LanguageInfo : Daldevel.RemoteDesktopManager.Managers.LocalizationManager.LanguageInfo
	{
		public LanguageInfo(string text, string cultureName, string version) : base(text, cultureName, version) { }

		internal static Daldevel.RemoteDesktopManager.Managers.LocalizationManager.LanguageInfo CreateEmpty()
		{
			return new Daldevel.RemoteDesktopManager.Managers.LocalizationManager.LanguageInfo(string.Empty, string.Empty, string.Empty);
		}
	}


	[Scaffold]
	public class WaykConnection : Virtuals.WaykConnection
	{
		public WaykConnection() : base() { }
	}


	[Scaffold]
	public class UserAccountEntity : Virtuals.Entities.UserAccountEntity
	{
		public UserAccountEntity() : base() { }

	}


	[Scaffold]
	public class ILOConnection : Virtuals.ILOConnection
	{
		public ILOConnection() : base() { }

	}


	[Scaffold]
	public class RootConnection : Virtuals.RootConnection
	{
		public RootConnection() : base() { }
	}


	[Scaffold]
	public class S3Connection : Virtuals.S3Connection
	{
		public S3Connection() : base() { }
	}


	[Scaffold]
	public class CreateDatabaseSettings : Virtuals.CreateDatabaseSettings { public CreateDatabaseSettings() : base() { } }


}
