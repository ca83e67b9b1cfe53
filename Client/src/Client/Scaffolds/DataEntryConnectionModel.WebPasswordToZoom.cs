using Foundation;
using Daldevel.RemoteDesktopManager.Business;


namespace Client.Scaffolds
{
    public partial class DataEntryConnectionModel : NSObject
    {
		[Export("webPasswordHtmlElementName")]
		public string WebPasswordHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WebPasswordHtmlElementName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebPasswordHtmlElementName != value)
				{
					WillChangeValue("webPasswordHtmlElementName");
					c7fefcbe7046d61dcd505bb725d953fbd.WebPasswordHtmlElementName = value; 
					DidChangeValue("webPasswordHtmlElementName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("webRegularExpression")]
		public string WebRegularExpression
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WebRegularExpression ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebRegularExpression != value)
				{
					WillChangeValue("webRegularExpression");
					c7fefcbe7046d61dcd505bb725d953fbd.WebRegularExpression = value; 
					DidChangeValue("webRegularExpression");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("webSubmitHtmlElementName")]
		public string WebSubmitHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WebSubmitHtmlElementName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebSubmitHtmlElementName != value)
				{
					WillChangeValue("webSubmitHtmlElementName");
					c7fefcbe7046d61dcd505bb725d953fbd.WebSubmitHtmlElementName = value; 
					DidChangeValue("webSubmitHtmlElementName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("webUrlUseRegularExpression")]
		public bool WebUrlUseRegularExpression
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.WebUrlUseRegularExpression ?? false; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebUrlUseRegularExpression != value)
				{
					WillChangeValue("webUrlUseRegularExpression");
					c7fefcbe7046d61dcd505bb725d953fbd.WebUrlUseRegularExpression = value; 
					DidChangeValue("webUrlUseRegularExpression");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("webUserName")]
		public string WebUserName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WebUserName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebUserName != value)
				{
					WillChangeValue("webUserName");
					c7fefcbe7046d61dcd505bb725d953fbd.WebUserName = value; 
					DidChangeValue("webUserName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("webUsernameHtmlElementName")]
		public string WebUsernameHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WebUsernameHtmlElementName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WebUsernameHtmlElementName != value)
				{
					WillChangeValue("webUsernameHtmlElementName");
					c7fefcbe7046d61dcd505bb725d953fbd.WebUsernameHtmlElementName = value; 
					DidChangeValue("webUsernameHtmlElementName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiAirPortId")]
		public string WifiAirPortId
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiAirPortId ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiAirPortId != value)
				{
					WillChangeValue("wifiAirPortId");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiAirPortId = value; 
					DidChangeValue("wifiAirPortId");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiAttachedStoragePassword")]
		public string WifiAttachedStoragePassword
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiAttachedStoragePassword ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiAttachedStoragePassword != value)
				{
					WillChangeValue("wifiAttachedStoragePassword");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiAttachedStoragePassword = value; 
					DidChangeValue("wifiAttachedStoragePassword");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiBaseStationName")]
		public string WifiBaseStationName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationName != value)
				{
					WillChangeValue("wifiBaseStationName");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationName = value; 
					DidChangeValue("wifiBaseStationName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiBaseStationPassword")]
		public string WifiBaseStationPassword
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationPassword ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationPassword != value)
				{
					WillChangeValue("wifiBaseStationPassword");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationPassword = value; 
					DidChangeValue("wifiBaseStationPassword");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiNetworkName")]
		public string WifiNetworkName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiNetworkName ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiNetworkName != value)
				{
					WillChangeValue("wifiNetworkName");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiNetworkName = value; 
					DidChangeValue("wifiNetworkName");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiServerIpAddress")]
		public string WifiServerIpAddress
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiServerIpAddress ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiServerIpAddress != value)
				{
					WillChangeValue("wifiServerIpAddress");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiServerIpAddress = value; 
					DidChangeValue("wifiServerIpAddress");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiSupportPhoneNumber")]
		public string WifiSupportPhoneNumber
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiSupportPhoneNumber ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiSupportPhoneNumber != value)
				{
					WillChangeValue("wifiSupportPhoneNumber");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiSupportPhoneNumber = value; 
					DidChangeValue("wifiSupportPhoneNumber");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("wifiWirelessNetworkPassword")]
		public string WifiWirelessNetworkPassword
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : c7fefcbe7046d61dcd505bb725d953fbd.WifiWirelessNetworkPassword ?? string.Empty; }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.WifiWirelessNetworkPassword != value)
				{
					WillChangeValue("wifiWirelessNetworkPassword");
					c7fefcbe7046d61dcd505bb725d953fbd.WifiWirelessNetworkPassword = value; 
					DidChangeValue("wifiWirelessNetworkPassword");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

		[Export("zoomFactor")]
		public int ZoomFactor
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.ZoomFactor ?? default(int); }
			set 
			{ 
				if(c7fefcbe7046d61dcd505bb725d953fbd.ZoomFactor != value)
				{
					WillChangeValue("zoomFactor");
					c7fefcbe7046d61dcd505bb725d953fbd.ZoomFactor = value; 
					DidChangeValue("zoomFactor");
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

    }
}
