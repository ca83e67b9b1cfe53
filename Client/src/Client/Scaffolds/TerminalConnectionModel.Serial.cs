using System.Linq;
using Foundation;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// The serial page's pop-ups (024 NativeSerialConnectionSettingsViewController): each setting's choices as
	/// &lt;key&gt;List, and the choice of that list that holds the stored value as &lt;key&gt;, over the TerminalConnection
	/// member of the same setting. A null choice leaves the stored value as it is.
	/// </summary>
	public partial class TerminalConnectionModel
	{
		private NSArray encodingList;

		[Export("encodingList")]
		public NSArray EncodingList => encodingList ??= UIHelper.GetEnumValues<TerminalEncoding>();

		[Export("encoding")]
		public EnumValueModel EncodingValue
		{
			get => EncodingList.ToManagedArray<EnumValueModel>().FirstOrDefault(EncodingPredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("encoding");
				TerminalConnection.Encoding = (TerminalEncoding)value.Value;
				DidChangeValue("encoding");
				OnPropertyChanged("Encoding");
			}
		}

		private NSArray autoWrapModeList;

		[Export("autoWrapModeList")]
		public NSArray AutoWrapModeList => autoWrapModeList ??= UIHelper.GetEnumValues<TerminalAutoWrap>();

		[Export("autoWrapMode")]
		public EnumValueModel AutoWrapModeValue
		{
			get => AutoWrapModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(AutoWrapPredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("autoWrapMode");
				TerminalConnection.AutoWrap = (TerminalAutoWrap)value.Value;
				DidChangeValue("autoWrapMode");
				OnPropertyChanged("AutoWrap");
			}
		}

		private NSArray localEchoList;

		[Export("localEchoList")]
		public NSArray LocalEchoList => localEchoList ??= UIHelper.GetEnumValues<TerminalLocalEcho>();

		[Export("localEcho")]
		public EnumValueModel LocalEchoValue
		{
			get => LocalEchoList.ToManagedArray<EnumValueModel>().FirstOrDefault(LocalEchoPredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("localEcho");
				TerminalConnection.LocalEcho = (TerminalLocalEcho)value.Value;
				DidChangeValue("localEcho");
				OnPropertyChanged("LocalEcho");
			}
		}

		private NSArray applicationKeypadModeList;

		[Export("applicationKeypadModeList")]
		public NSArray ApplicationKeypadModeList => applicationKeypadModeList ??= UIHelper.GetEnumValues<TerminalKeypadMode>();

		[Export("applicationKeypadMode")]
		public EnumValueModel ApplicationKeypadModeValue
		{
			get => ApplicationKeypadModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(KeypadModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("applicationKeypadMode");
				TerminalConnection.KeypadMode = (TerminalKeypadMode)value.Value;
				DidChangeValue("applicationKeypadMode");
				OnPropertyChanged("KeypadMode");
			}
		}

		private NSArray fontModeList;

		[Export("fontModeList")]
		public NSArray FontModeList => fontModeList ??= UIHelper.GetEnumValues<TerminalFontMode>();

		[Export("fontMode")]
		public EnumValueModel FontModeValue
		{
			get => FontModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(FontModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("fontMode");
				TerminalConnection.FontMode = (TerminalFontMode)value.Value;
				DidChangeValue("fontMode");
				OnPropertyChanged("FontMode");
			}
		}

		private NSArray bellBehaviorList;

		[Export("bellBehaviorList")]
		public NSArray BellBehaviorList => bellBehaviorList ??= UIHelper.GetEnumValues<TerminalBellMode>();

		[Export("bellBehavior")]
		public EnumValueModel BellBehaviorValue
		{
			get => BellBehaviorList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.BellMode);
			set
			{
				if (value == null)
					return;
				WillChangeValue("bellBehavior");
				TerminalConnection.BellMode = (TerminalBellMode)value.Value;
				DidChangeValue("bellBehavior");
				OnPropertyChanged("BellMode");
			}
		}

		private NSArray parityList;

		[Export("parityList")]
		public NSArray ParityList => parityList ??= UIHelper.GetEnumValues<SerialParityMode>();

		[Export("parity")]
		public EnumValueModel ParityValue
		{
			get => ParityList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.SerialParity);
			set
			{
				if (value == null)
					return;
				WillChangeValue("parity");
				TerminalConnection.SerialParity = (SerialParityMode)value.Value;
				DidChangeValue("parity");
				OnPropertyChanged("SerialParity");
			}
		}

		private NSArray flowControlList;

		[Export("flowControlList")]
		public NSArray FlowControlList => flowControlList ??= UIHelper.GetEnumValues<SerialFlowControlMode>();

		[Export("flowControl")]
		public EnumValueModel FlowControlValue
		{
			get => FlowControlList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.SerialFlowControl);
			set
			{
				if (value == null)
					return;
				WillChangeValue("flowControl");
				TerminalConnection.SerialFlowControl = (SerialFlowControlMode)value.Value;
				DidChangeValue("flowControl");
				OnPropertyChanged("SerialFlowControl");
			}
		}

		private NSArray cursorKeyModeList;

		[Export("cursorKeyModeList")]
		public NSArray CursorKeyModeList => cursorKeyModeList ??= UIHelper.GetEnumValues<TerminalCursorKeyMode>();

		[Export("cursorKeyMode")]
		public EnumValueModel CursorKeyModeValue
		{
			get => CursorKeyModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(CursorKeyModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("cursorKeyMode");
				TerminalConnection.CursorKeyMode = (TerminalCursorKeyMode)value.Value;
				DidChangeValue("cursorKeyMode");
				OnPropertyChanged("CursorKeyMode");
			}
		}

		private NSArray backspaceKeyModeList;

		[Export("backspaceKeyModeList")]
		public NSArray BackspaceKeyModeList => backspaceKeyModeList ??= UIHelper.GetEnumValues<TerminalBackspaceKeyMode>();

		[Export("backspaceKeyMode")]
		public EnumValueModel BackspaceKeyModeValue
		{
			get => BackspaceKeyModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(BackspaceKeyModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("backspaceKeyMode");
				TerminalConnection.BackspaceKeyMode = (TerminalBackspaceKeyMode)value.Value;
				DidChangeValue("backspaceKeyMode");
				OnPropertyChanged("BackspaceKeyMode");
			}
		}

		private NSArray homeEndKeyModeList;

		[Export("homeEndKeyModeList")]
		public NSArray HomeEndKeyModeList => homeEndKeyModeList ??= UIHelper.GetEnumValues<TerminalHomeEndKeyMode>();

		[Export("homeEndKeyMode")]
		public EnumValueModel HomeEndKeyModeValue
		{
			get => HomeEndKeyModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(HomeEndKeyModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("homeEndKeyMode");
				TerminalConnection.HomeEndKeyMode = (TerminalHomeEndKeyMode)value.Value;
				DidChangeValue("homeEndKeyMode");
				OnPropertyChanged("HomeEndKeyMode");
			}
		}

		private NSArray functionKeysModeList;

		[Export("functionKeysModeList")]
		public NSArray FunctionKeysModeList => functionKeysModeList ??= UIHelper.GetEnumValues<TerminalFunctionKeysMode>();

		[Export("functionKeysMode")]
		public EnumValueModel FunctionKeysModeValue
		{
			get => FunctionKeysModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(FunctionKeysModePredicate);
			set
			{
				if (value == null)
					return;
				WillChangeValue("functionKeysMode");
				TerminalConnection.FunctionKeysMode = (TerminalFunctionKeysMode)value.Value;
				DidChangeValue("functionKeysMode");
				OnPropertyChanged("FunctionKeysMode");
			}
		}

		private NSArray logPathTypeList;

		[Export("logPathTypeList")]
		public NSArray LogPathTypeList => logPathTypeList ??= UIHelper.GetEnumValues<TerminalLogPathType>();

		[Export("logPathType")]
		public EnumValueModel LogPathTypeValue
		{
			get => LogPathTypeList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.LogPathType);
			set
			{
				if (value == null)
					return;
				WillChangeValue("logPathType");
				TerminalConnection.LogPathType = (TerminalLogPathType)value.Value;
				DidChangeValue("logPathType");
				OnPropertyChanged("LogPathType");
			}
		}

		private NSArray logModeList;

		[Export("logModeList")]
		public NSArray LogModeList => logModeList ??= UIHelper.GetEnumValues<TerminalLogMode>();

		[Export("logMode")]
		public EnumValueModel LogModeValue
		{
			get => LogModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.LogMode);
			set
			{
				if (value == null)
					return;
				WillChangeValue("logMode");
				TerminalConnection.LogMode = (TerminalLogMode)value.Value;
				DidChangeValue("logMode");
				OnPropertyChanged("LogMode");
			}
		}

		private NSArray logOverwriteModeList;

		[Export("logOverwriteModeList")]
		public NSArray LogOverwriteModeList => logOverwriteModeList ??= UIHelper.GetEnumValues<TerminalLogOverwriteMode>();

		[Export("logOverwriteMode")]
		public EnumValueModel LogOverwriteModeValue
		{
			get => LogOverwriteModeList.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)TerminalConnection.LogOverwriteMode);
			set
			{
				if (value == null)
					return;
				WillChangeValue("logOverwriteMode");
				TerminalConnection.LogOverwriteMode = (TerminalLogOverwriteMode)value.Value;
				DidChangeValue("logOverwriteMode");
				OnPropertyChanged("LogOverwriteMode");
			}
		}

	}
}
