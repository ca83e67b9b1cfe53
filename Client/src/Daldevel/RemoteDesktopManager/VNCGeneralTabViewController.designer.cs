namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Controls;
	using Core;
	using Foundation;
using Models;
	
	partial class VNCGeneralTabViewController
	{
		private NSArray _availableVNCTypes;
		private bool _vncApplicationSupported;
		private NSTabViewItem _customTab;
		private NSTabViewItem _filenameTab;
		private PortSelectorView _psPort;
		private NSTabView _vncConfigTabView;

		[Outlet]
		private NSTabViewItem customTab
		{
			get { return _customTab; }
			set { _customTab = value; }
		}

		[Outlet]
		private NSTabViewItem filenameTab
		{
			get { return _filenameTab; }
			set { _filenameTab = value; }
		}

		[Outlet]
		private PortSelectorView psPort
		{
			get { return _psPort; }
			set { _psPort = value; }
		}

		[Outlet]
		private NSTabView vncConfigTabView
		{
			get { return _vncConfigTabView; }
			set { _vncConfigTabView = value; }
		}

		private void ReleaseDesignerOutlets()
		{
			if (customTab != null)
			{
				customTab.Dispose();
				customTab = null;
			}

			if (filenameTab != null)
			{
				filenameTab.Dispose();
				filenameTab = null;
			}

			if (psPort != null)
			{
				psPort.Dispose();
				psPort = null;
			}

			if (vncConfigTabView != null)
			{
				vncConfigTabView.Dispose();
				vncConfigTabView = null;
			}
		}
	}
}
