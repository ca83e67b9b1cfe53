using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's Remote Desktop settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class RDPConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.RDPConnection _rDPConnection;

		public RDPConnectionModel(IntPtr handle) : base(handle)
		{
			_rDPConnection = new Daldevel.RemoteDesktopManager.Business.RDPConnection();
		}

		public RDPConnectionModel(Daldevel.RemoteDesktopManager.Business.RDPConnection rDPConnection)
		{
			_rDPConnection = rDPConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		/// <summary>Sets the entry's legacy engine choice, telling the bindings that observe it.</summary>
		public void SetUseLegacyRDPEngine(DefaultBoolean value)
		{
			WillChangeValue("UseLegacyRDPEngineMac");
			_rDPConnection.UseLegacyRDPEngineMac = value;
			DidChangeValue("UseLegacyRDPEngineMac");
			OnPropertyChanged("UseLegacyRDPEngineMac");
		}

		[Export("afterLoginProgram")]
		public string AfterLoginProgram
		{
			get => _rDPConnection == null ? null : _rDPConnection.AfterLoginProgram ?? string.Empty;
			set
			{
				if (_rDPConnection.AfterLoginProgram != value)
				{
					WillChangeValue("afterLoginProgram");
					_rDPConnection.AfterLoginProgram = value;
					DidChangeValue("afterLoginProgram");
					OnPropertyChanged("AfterLoginProgram");
				}
			}
		}

		[Export("azureInstanceID")]
		public int AzureInstanceID
		{
			get => _rDPConnection == null ? default(int) : _rDPConnection.AzureInstanceID;
			set
			{
				if (_rDPConnection.AzureInstanceID != value)
				{
					WillChangeValue("azureInstanceID");
					_rDPConnection.AzureInstanceID = value;
					DidChangeValue("azureInstanceID");
					OnPropertyChanged("AzureInstanceID");
				}
			}
		}

		[Export("azureRoleName")]
		public string AzureRoleName
		{
			get => _rDPConnection == null ? null : _rDPConnection.AzureRoleName ?? string.Empty;
			set
			{
				if (_rDPConnection.AzureRoleName != value)
				{
					WillChangeValue("azureRoleName");
					_rDPConnection.AzureRoleName = value;
					DidChangeValue("azureRoleName");
					OnPropertyChanged("AzureRoleName");
				}
			}
		}

		[Export("customHeight")]
		public int CustomHeight
		{
			get => _rDPConnection == null ? default(int) : _rDPConnection.CustomHeight;
			set
			{
				if (_rDPConnection.CustomHeight != value)
				{
					WillChangeValue("customHeight");
					_rDPConnection.CustomHeight = value;
					DidChangeValue("customHeight");
					OnPropertyChanged("CustomHeight");
				}
			}
		}

		[Export("customWidth")]
		public int CustomWidth
		{
			get => _rDPConnection == null ? default(int) : _rDPConnection.CustomWidth;
			set
			{
				if (_rDPConnection.CustomWidth != value)
				{
					WillChangeValue("customWidth");
					_rDPConnection.CustomWidth = value;
					DidChangeValue("customWidth");
					OnPropertyChanged("CustomWidth");
				}
			}
		}

		[Export("desktopScalingLevel")]
		public int DesktopScalingLevel
		{
			get => _rDPConnection == null ? default(int) : _rDPConnection.DesktopScalingLevel;
			set
			{
				if (_rDPConnection.DesktopScalingLevel != value)
				{
					WillChangeValue("desktopScalingLevel");
					_rDPConnection.DesktopScalingLevel = value;
					DidChangeValue("desktopScalingLevel");
					OnPropertyChanged("DesktopScalingLevel");
				}
			}
		}

		[Export("gatewayHostname")]
		public string GatewayHostname
		{
			get => _rDPConnection == null ? null : _rDPConnection.GatewayHostname ?? string.Empty;
			set
			{
				if (_rDPConnection.GatewayHostname != value)
				{
					WillChangeValue("gatewayHostname");
					_rDPConnection.GatewayHostname = value;
					DidChangeValue("gatewayHostname");
					OnPropertyChanged("GatewayHostname");
				}
			}
		}

		[Export("hyperVInstanceID")]
		public string HyperVInstanceID
		{
			get => _rDPConnection == null ? null : _rDPConnection.HyperVInstanceID ?? string.Empty;
			set
			{
				if (_rDPConnection.HyperVInstanceID != value)
				{
					WillChangeValue("hyperVInstanceID");
					_rDPConnection.HyperVInstanceID = value;
					DidChangeValue("hyperVInstanceID");
					OnPropertyChanged("HyperVInstanceID");
				}
			}
		}

		[Export("kDCProxyName")]
		public string KDCProxyName
		{
			get => _rDPConnection == null ? null : _rDPConnection.KDCProxyName ?? string.Empty;
			set
			{
				if (_rDPConnection.KDCProxyName != value)
				{
					WillChangeValue("kDCProxyName");
					_rDPConnection.KDCProxyName = value;
					DidChangeValue("kDCProxyName");
					OnPropertyChanged("KDCProxyName");
				}
			}
		}

		[Export("keyboardLayoutStr")]
		public string KeyboardLayoutStr
		{
			get => _rDPConnection == null ? null : _rDPConnection.KeyboardLayoutStr ?? string.Empty;
			set
			{
				if (_rDPConnection.KeyboardLayoutStr != value)
				{
					WillChangeValue("keyboardLayoutStr");
					_rDPConnection.KeyboardLayoutStr = value;
					DidChangeValue("keyboardLayoutStr");
					OnPropertyChanged("KeyboardLayoutStr");
				}
			}
		}

		/// <summary>
		/// The redirected folders as the drives sheet's array controller edits them (a mutable array of paths); the
		/// settings keep them as a string array.
		/// </summary>
		[Export("redirectedDrivesMac")]
		public NSMutableArray RedirectedDrivesMac
		{
			get
			{
				if (_rDPConnection == null)
					return null;
				var drives = new NSMutableArray();
				foreach (var drive in _rDPConnection.RedirectedDrivesMac ?? Array.Empty<string>())
					drives.Add(new NSString(drive));
				return drives;
			}
			set
			{
				var drives = value == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(NSArray.FromArray<NSString>(value), d => d.ToString()));
				if (_rDPConnection.RedirectedDrivesMac != drives)
				{
					WillChangeValue("redirectedDrivesMac");
					_rDPConnection.RedirectedDrivesMac = drives;
					DidChangeValue("redirectedDrivesMac");
					OnPropertyChanged("RedirectedDrivesMac");
				}
			}
		}

		[Export("useWinposstr")]
		public bool UseWinposstr
		{
			get => _rDPConnection == null ? default(bool) : _rDPConnection.UseWinposstr;
			set
			{
				if (_rDPConnection.UseWinposstr != value)
				{
					WillChangeValue("useWinposstr");
					_rDPConnection.UseWinposstr = value;
					DidChangeValue("useWinposstr");
					OnPropertyChanged("UseWinposstr");
				}
			}
		}

		[Export("gatewayCredentialConnectionID")]
		public string GatewayCredentialConnectionID
		{
			get => _rDPConnection == null ? null : _rDPConnection.GatewayCredentialConnectionID ?? string.Empty;
			set
			{
				if (_rDPConnection.GatewayCredentialConnectionID != value)
				{
					WillChangeValue("gatewayCredentialConnectionID");
					_rDPConnection.GatewayCredentialConnectionID = value;
					DidChangeValue("gatewayCredentialConnectionID");
					OnPropertyChanged("GatewayCredentialConnectionID");
				}
			}
		}

		[Export("gatewayPassword")]
		public string GatewayPassword
		{
			get => _rDPConnection == null ? null : _rDPConnection.GatewayPassword ?? string.Empty;
			set
			{
				if (_rDPConnection.GatewayPassword != value)
				{
					WillChangeValue("gatewayPassword");
					_rDPConnection.GatewayPassword = value;
					DidChangeValue("gatewayPassword");
					OnPropertyChanged("GatewayPassword");
				}
			}
		}

		[Export("gatewayUserName")]
		public string GatewayUserName
		{
			get => _rDPConnection == null ? null : _rDPConnection.GatewayUserName ?? string.Empty;
			set
			{
				if (_rDPConnection.GatewayUserName != value)
				{
					WillChangeValue("gatewayUserName");
					_rDPConnection.GatewayUserName = value;
					DidChangeValue("gatewayUserName");
					OnPropertyChanged("GatewayUserName");
				}
			}
		}

		[Export("Password")]
		public string Password
		{
			get => _rDPConnection == null ? null : _rDPConnection.Password ?? string.Empty;
			set
			{
				if (_rDPConnection.Password != value)
				{
					WillChangeValue("Password");
					_rDPConnection.Password = value;
					DidChangeValue("Password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("gatewayUserNameFull")]
		public string GatewayUserNameFull => _rDPConnection == null ? null : _rDPConnection.GatewayUserNameFull ?? string.Empty;
	}
}
