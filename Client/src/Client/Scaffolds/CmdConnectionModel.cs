using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's command line settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class CmdConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.CmdConnection _cmdConnection;

		public CmdConnectionModel(IntPtr handle) : base(handle)
		{
			_cmdConnection = new Daldevel.RemoteDesktopManager.Business.CmdConnection();
		}

		public CmdConnectionModel(Daldevel.RemoteDesktopManager.Business.CmdConnection cmdConnection)
		{
			_cmdConnection = cmdConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("host")]
		public string Host
		{
			get => _cmdConnection == null ? null : _cmdConnection.Host ?? string.Empty;
			set
			{
				if (_cmdConnection.Host != value)
				{
					WillChangeValue("host");
					_cmdConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get => _cmdConnection == null ? null : _cmdConnection.Password ?? string.Empty;
			set
			{
				if (_cmdConnection.Password != value)
				{
					WillChangeValue("password");
					_cmdConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("processName")]
		public string ProcessName
		{
			get => _cmdConnection == null ? null : _cmdConnection.ProcessName ?? string.Empty;
			set
			{
				if (_cmdConnection.ProcessName != value)
				{
					WillChangeValue("processName");
					_cmdConnection.ProcessName = value;
					DidChangeValue("processName");
					OnPropertyChanged("ProcessName");
				}
			}
		}

		[Export("useDefaultWorkingDirectory")]
		public bool UseDefaultWorkingDirectory
		{
			get => _cmdConnection == null ? default(bool) : _cmdConnection.UseDefaultWorkingDirectory;
			set
			{
				if (_cmdConnection.UseDefaultWorkingDirectory != value)
				{
					WillChangeValue("useDefaultWorkingDirectory");
					_cmdConnection.UseDefaultWorkingDirectory = value;
					DidChangeValue("useDefaultWorkingDirectory");
					OnPropertyChanged("UseDefaultWorkingDirectory");
				}
			}
		}

		private NSArray _availableParameterDataTypes;

		[Export("availableParameterDataTypes")]
		public NSArray AvailableParameterDataTypes => _availableParameterDataTypes ??= UIHelper.GetEnumValues<CmdParamDataType>();

		/// <summary>The choice of AvailableParameterDataTypes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("parameter1DataType")]
		public EnumValueModel Parameter1DataType
		{
			get => _cmdConnection == null ? null : AvailableParameterDataTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_cmdConnection.Parameter1DataType);
			set
			{
				WillChangeValue("parameter1DataType");
				_cmdConnection.Parameter1DataType = value == null || !Enum.IsDefined(typeof(CmdParamDataType), value.Value) ? default : (CmdParamDataType)value.Value;
				DidChangeValue("parameter1DataType");
				OnPropertyChanged("Parameter1DataType");
			}
		}


		[Export("parameter1DefaultValue")]
		public string Parameter1DefaultValue
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter1DefaultValue ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter1DefaultValue != value)
				{
					WillChangeValue("parameter1DefaultValue");
					_cmdConnection.Parameter1DefaultValue = value;
					DidChangeValue("parameter1DefaultValue");
					OnPropertyChanged("Parameter1DefaultValue");
				}
			}
		}

		[Export("parameter1Label")]
		public string Parameter1Label
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter1Label ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter1Label != value)
				{
					WillChangeValue("parameter1Label");
					_cmdConnection.Parameter1Label = value;
					DidChangeValue("parameter1Label");
					OnPropertyChanged("Parameter1Label");
				}
			}
		}

		/// <summary>The choice of AvailableParameterDataTypes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("parameter2DataType")]
		public EnumValueModel Parameter2DataType
		{
			get => _cmdConnection == null ? null : AvailableParameterDataTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_cmdConnection.Parameter2DataType);
			set
			{
				WillChangeValue("parameter2DataType");
				_cmdConnection.Parameter2DataType = value == null || !Enum.IsDefined(typeof(CmdParamDataType), value.Value) ? default : (CmdParamDataType)value.Value;
				DidChangeValue("parameter2DataType");
				OnPropertyChanged("Parameter2DataType");
			}
		}


		[Export("parameter2DefaultValue")]
		public string Parameter2DefaultValue
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter2DefaultValue ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter2DefaultValue != value)
				{
					WillChangeValue("parameter2DefaultValue");
					_cmdConnection.Parameter2DefaultValue = value;
					DidChangeValue("parameter2DefaultValue");
					OnPropertyChanged("Parameter2DefaultValue");
				}
			}
		}

		[Export("parameter2Label")]
		public string Parameter2Label
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter2Label ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter2Label != value)
				{
					WillChangeValue("parameter2Label");
					_cmdConnection.Parameter2Label = value;
					DidChangeValue("parameter2Label");
					OnPropertyChanged("Parameter2Label");
				}
			}
		}

		/// <summary>The choice of AvailableParameterDataTypes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("parameter3DataType")]
		public EnumValueModel Parameter3DataType
		{
			get => _cmdConnection == null ? null : AvailableParameterDataTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_cmdConnection.Parameter3DataType);
			set
			{
				WillChangeValue("parameter3DataType");
				_cmdConnection.Parameter3DataType = value == null || !Enum.IsDefined(typeof(CmdParamDataType), value.Value) ? default : (CmdParamDataType)value.Value;
				DidChangeValue("parameter3DataType");
				OnPropertyChanged("Parameter3DataType");
			}
		}


		[Export("parameter3DefaultValue")]
		public string Parameter3DefaultValue
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter3DefaultValue ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter3DefaultValue != value)
				{
					WillChangeValue("parameter3DefaultValue");
					_cmdConnection.Parameter3DefaultValue = value;
					DidChangeValue("parameter3DefaultValue");
					OnPropertyChanged("Parameter3DefaultValue");
				}
			}
		}

		[Export("parameter3Label")]
		public string Parameter3Label
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter3Label ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter3Label != value)
				{
					WillChangeValue("parameter3Label");
					_cmdConnection.Parameter3Label = value;
					DidChangeValue("parameter3Label");
					OnPropertyChanged("Parameter3Label");
				}
			}
		}

		/// <summary>The choice of AvailableParameterDataTypes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("parameter4DataType")]
		public EnumValueModel Parameter4DataType
		{
			get => _cmdConnection == null ? null : AvailableParameterDataTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_cmdConnection.Parameter4DataType);
			set
			{
				WillChangeValue("parameter4DataType");
				_cmdConnection.Parameter4DataType = value == null || !Enum.IsDefined(typeof(CmdParamDataType), value.Value) ? default : (CmdParamDataType)value.Value;
				DidChangeValue("parameter4DataType");
				OnPropertyChanged("Parameter4DataType");
			}
		}


		[Export("parameter4DefaultValue")]
		public string Parameter4DefaultValue
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter4DefaultValue ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter4DefaultValue != value)
				{
					WillChangeValue("parameter4DefaultValue");
					_cmdConnection.Parameter4DefaultValue = value;
					DidChangeValue("parameter4DefaultValue");
					OnPropertyChanged("Parameter4DefaultValue");
				}
			}
		}

		[Export("parameter4Label")]
		public string Parameter4Label
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter4Label ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter4Label != value)
				{
					WillChangeValue("parameter4Label");
					_cmdConnection.Parameter4Label = value;
					DidChangeValue("parameter4Label");
					OnPropertyChanged("Parameter4Label");
				}
			}
		}

		/// <summary>The choice of AvailableParameterDataTypes that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("parameter5DataType")]
		public EnumValueModel Parameter5DataType
		{
			get => _cmdConnection == null ? null : AvailableParameterDataTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_cmdConnection.Parameter5DataType);
			set
			{
				WillChangeValue("parameter5DataType");
				_cmdConnection.Parameter5DataType = value == null || !Enum.IsDefined(typeof(CmdParamDataType), value.Value) ? default : (CmdParamDataType)value.Value;
				DidChangeValue("parameter5DataType");
				OnPropertyChanged("Parameter5DataType");
			}
		}


		[Export("parameter5DefaultValue")]
		public string Parameter5DefaultValue
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter5DefaultValue ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter5DefaultValue != value)
				{
					WillChangeValue("parameter5DefaultValue");
					_cmdConnection.Parameter5DefaultValue = value;
					DidChangeValue("parameter5DefaultValue");
					OnPropertyChanged("Parameter5DefaultValue");
				}
			}
		}

		[Export("parameter5Label")]
		public string Parameter5Label
		{
			get => _cmdConnection == null ? null : _cmdConnection.Parameter5Label ?? string.Empty;
			set
			{
				if (_cmdConnection.Parameter5Label != value)
				{
					WillChangeValue("parameter5Label");
					_cmdConnection.Parameter5Label = value;
					DidChangeValue("parameter5Label");
					OnPropertyChanged("Parameter5Label");
				}
			}
		}
	}
}
