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
					WillChangeValue(nameof(WebPasswordHtmlElementName));
					c7fefcbe7046d61dcd505bb725d953fbd.WebPasswordHtmlElementName = value; 
					DidChangeValue(nameof(WebPasswordHtmlElementName));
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
					WillChangeValue(nameof(WebRegularExpression));
					c7fefcbe7046d61dcd505bb725d953fbd.WebRegularExpression = value; 
					DidChangeValue(nameof(WebRegularExpression));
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
					WillChangeValue(nameof(WebSubmitHtmlElementName));
					c7fefcbe7046d61dcd505bb725d953fbd.WebSubmitHtmlElementName = value; 
					DidChangeValue(nameof(WebSubmitHtmlElementName));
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
					WillChangeValue(nameof(WebUrlUseRegularExpression));
					c7fefcbe7046d61dcd505bb725d953fbd.WebUrlUseRegularExpression = value; 
					DidChangeValue(nameof(WebUrlUseRegularExpression));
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
					WillChangeValue(nameof(WebUserName));
					c7fefcbe7046d61dcd505bb725d953fbd.WebUserName = value; 
					DidChangeValue(nameof(WebUserName));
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
					WillChangeValue(nameof(WebUsernameHtmlElementName));
					c7fefcbe7046d61dcd505bb725d953fbd.WebUsernameHtmlElementName = value; 
					DidChangeValue(nameof(WebUsernameHtmlElementName));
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
					WillChangeValue(nameof(WifiAirPortId));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiAirPortId = value; 
					DidChangeValue(nameof(WifiAirPortId));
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
					WillChangeValue(nameof(WifiAttachedStoragePassword));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiAttachedStoragePassword = value; 
					DidChangeValue(nameof(WifiAttachedStoragePassword));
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
					WillChangeValue(nameof(WifiBaseStationName));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationName = value; 
					DidChangeValue(nameof(WifiBaseStationName));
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
					WillChangeValue(nameof(WifiBaseStationPassword));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiBaseStationPassword = value; 
					DidChangeValue(nameof(WifiBaseStationPassword));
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
					WillChangeValue(nameof(WifiNetworkName));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiNetworkName = value; 
					DidChangeValue(nameof(WifiNetworkName));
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
					WillChangeValue(nameof(WifiServerIpAddress));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiServerIpAddress = value; 
					DidChangeValue(nameof(WifiServerIpAddress));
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
					WillChangeValue(nameof(WifiSupportPhoneNumber));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiSupportPhoneNumber = value; 
					DidChangeValue(nameof(WifiSupportPhoneNumber));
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
					WillChangeValue(nameof(WifiWirelessNetworkPassword));
					c7fefcbe7046d61dcd505bb725d953fbd.WifiWirelessNetworkPassword = value; 
					DidChangeValue(nameof(WifiWirelessNetworkPassword));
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
					WillChangeValue(nameof(ZoomFactor));
					c7fefcbe7046d61dcd505bb725d953fbd.ZoomFactor = value; 
					DidChangeValue(nameof(ZoomFactor));
					OnPropertyChanged(nameof(DataEntryConnection));
				}
			}
		}

    }
}
