/*
 * Lets the user pick one connection for each parameter value (shown as a host) that matched
 * several connections, and returns a map from each value to its chosen connection. The constructor
 * puts single-match values straight into ResultFromSelection and keeps the rest for two array
 * controllers. acHostData lists the hosts that still need a choice, and an observer on its
 * selection loads that host's candidates into acConnectionToSelect. Checking a candidate runs
 * through ConnectionData.ISSelected into HostData.SelectConnection, which keeps one pick per host.
 * OnBeforeOKClick copies those picks into the result and asks what to do about hosts that are
 * still unpicked.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using RemoteDesktopManager.DotNet.Services;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.UIGrid;
using Dropbox.Api.Common;
using Cytenia.SDK.Mac;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectConnectionWithViewViewController")]
	public class SelectConnectionWithViewViewController : BaseViewController
	{
		/// <summary>
		/// Holds every parameter value whose list does not have exactly one connection; these are
		/// the hosts listed for the user to choose from.
		/// </summary>
		private Dictionary<string, List<Connection>> connectionsDictToSelect { get; set; } = new Dictionary<string, List<Connection>>();

		/// <summary>
		/// Output keyed by parameter value. Single-match values are added at construction and picks
		/// are added on OK; a skipped host has no key.
		/// </summary>
		public Dictionary<string, Connection> ResultFromSelection { get; set;} = new Dictionary<string, Connection>();

		// Called when created from unmanaged code
		public SelectConnectionWithViewViewController (NativeHandle handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SelectConnectionWithViewViewController (NSCoder coder) : base (coder)
		{
		}

		public SelectConnectionWithViewViewController(ConnectionEngine engine, Dictionary<string, List<Connection>> dictParameterAndConnections) : base(engine, "SelectConnectionWithViewView", NSBundle.MainBundle)
		{
			foreach( (string paramValue, List<Connection> connections) in dictParameterAndConnections)
			{
				// A single match needs no question, so it never shows in the host list.
				if( connections.Count == 1 )
				{
					ResultFromSelection.Add(paramValue, connections.First());
				}
				else
				{
					connectionsDictToSelect.Add(paramValue, connections);
				}
			}
		}

		public new SelectConnectionWithViewView View => (SelectConnectionWithViewView)base.View;

		[Outlet]
		private NSArrayController acConnectionToSelect { get; set; }

		[Outlet]
		private NSArrayController acHostData { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The host list is filled before observing starts, because the Initial option runs
			// RefreshConnectionsToSelect at once and that call should see the filled list.
			RefreshHostData();
			ObservingHandler.StartObserving(acHostData, "selectedObjects", NSKeyValueObservingOptions.Initial, RefreshConnectionsToSelect);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;
			// Single-match values are never keys of connectionsDictToSelect, so their entries from
			// the constructor survive this removal.
			foreach (var key in connectionsDictToSelect.Keys)
				ResultFromSelection.Remove(key);
			var hostDataContent = acHostData?.Content as NSMutableArray;
			if (hostDataContent != null)
			{
				foreach (NSObject dataItem in hostDataContent)
				{
					if (dataItem is HostData hostData && hostData.SelectedConnection != null)
					{
						// Entries for the listed hosts were cleared above, so each OK records the
						// current picks.
						ResultFromSelection.TryAdd(hostData.Host, hostData.SelectedConnection.Connection);
					}
				}
			}
			// True when at least one host to choose for still has no pick after the copy above.
			if (!string.IsNullOrEmpty(connectionsDictToSelect.Keys.FirstOrDefault(key => !ResultFromSelection.ContainsKey(key))))
			{
				// Some hosts haven't been duplicate handled.
				(bool cancel, int selection) = Kernel.UIService.ShowXYZCancelMessage(ImageResources.DashboardIPListLarge, MsgResources.ThereAreStillSomeDuplicateHostsThatHaventBeenHandledWhatDoYouWantToDo, UIResources.lblCancel, UIResources.lblSelectTheFirstFoundHost, UIResources.lblSkipAllDuplicateHandling);
				// Cancel refuses the OK and keeps the dialog open. Selection 1 fills each gap with
				// the first candidate; any other answer accepts and leaves the unpicked hosts out
				// of ResultFromSelection.
				if (cancel)
					return false;
				if(selection == 1)
				{
					SelectFirstOfEach();
				}
			}
			return true;
		}

		private void SelectFirstOfEach()
		{
			foreach ((var paramVal, var connections) in connectionsDictToSelect)
			{
				// TryAdd keeps the picks the user made and fills only the missing hosts. For
				// example, with host A picked and host B not, A keeps its pick and B gets its
				// first connection.
				ResultFromSelection.TryAdd(paramVal, connections.First());
			}
		}

		private void RefreshConnectionsToSelect()
		{
			if (acHostData.SelectedObjects.FirstOrDefault() is HostData hostData)
			{
				acConnectionToSelect.Content = hostData.Connections.ToNSMutableArray();
			}
		}

		private void RefreshHostData()
		{
			var connectionList = new NSMutableArray();
			foreach ((var paramterValue, var connections) in connectionsDictToSelect)
			{
				// Each candidate holds a reference back to its HostData, so checking it can update
				// that host's single pick.
				var hostData = new HostData(paramterValue);
				var connectionDatas = new List<ConnectionData>();
				foreach (var connection in connections)
				{
					connectionDatas.Add(new ConnectionData(connection, hostData));
				}
				hostData.loadConnections(connectionDatas);
				connectionList.Add(hostData);
			}
			acHostData.Content = connectionList;
		}

		private void ReleaseDesignerOutlets()
		{
			if (acHostData != null)
			{
				acHostData.Dispose();
				acHostData = null;
			}

			if (acConnectionToSelect != null)
			{
				acConnectionToSelect.Dispose();
				acConnectionToSelect = null;
			}
		}

		/// <summary>
		/// Row object for the host table. Host and SelectedImage raise key-value notifications so
		/// bound cells refresh, while Connections and SelectedConnection are plain fields read from
		/// code.
		/// </summary>
		private class HostData : NSObject
		{
			public List<ConnectionData> Connections;
			public ConnectionData SelectedConnection;

			[Export("host")]
			public string Host
			{
				get {
					return host;
				}
				set {
					WillChangeValue("host");
					host = value;
					DidChangeValue("host");
				}
			}
			private string host;

			[Export("selectedImage")]
			public NSImage SelectedImage {
				get {
					return selectedImage;
				}
				set {
					WillChangeValue("selectedImage");
					selectedImage = value;
					DidChangeValue("selectedImage");
				}
			}
			private NSImage selectedImage;

			public HostData(string host)
			{
				Host = host;
			}

			public void SelectConnection(ConnectionData connection, bool isSelected)
			{
				// Checking a candidate makes it the pick and unchecks the others. Each of those
				// unchecks calls back here with isSelected false, but its ID differs from the new
				// pick, so only the image is recomputed.
				if (isSelected)
				{
					SelectedConnection = connection;
					UncheckAllConnections();
				}
				else if (SelectedConnection.Connection.ID == connection.Connection.ID)
				{
					SelectedConnection = null;
				}
				SelectedImage = SelectedConnection is not null ? ImageResources.StatusCheckSmall : ImageResources.StatusInformationSmall;
			}

			public void loadConnections(List<ConnectionData> connectionDatas)
			{
				Connections = connectionDatas;
				// A new host starts with no pick, so this shows the information icon.
				SelectedImage = SelectedConnection is not null ? ImageResources.StatusCheckSmall : ImageResources.StatusInformationSmall;
			}

			private void UncheckAllConnections()
			{
				foreach (var connection in Connections.Where(c => c.Connection.ID != SelectedConnection?.Connection?.ID))
				{
					connection.ISSelected = false;
				}
			}
		}

		private class ConnectionData : NSObject
		{
			[Export("selected")]
			public bool ISSelected {
				get {
					return Selected;
				}
				set {
					WillChangeValue("selected");
					Selected = value;
					// The host is told about every change, including the unchecks it makes itself.
					HostData.SelectConnection(this, value);
					DidChangeValue("selected");
				}
			}
			public bool Selected;
			public Connection Connection;
			/// <summary>
			/// These read-only exports supply the candidate table's columns from the wrapped
			/// Connection and its MetaInformation.
			/// </summary>
			[Export("ipHost")]
			public string IPHost => Connection.HostIP;
			[Export("connectionHost")]
			public string ConnectionHost => Connection.Host;
			[Export("ip")]
			public string IP => Connection.MetaInformation.IP;
			[Export("name")]
			public string Name => Connection.Name;
			[Export("description")]
			public string Description => Connection.Description;
			[Export("ipRange")]
			public string IPRange => Connection.MetaInformation.NetworkIPRange;
			[Export("subnet")]
			public string Subnet => Connection.MetaInformation.NetworkSubnet;
			[Export("vlanID")]
			public string VlandID => Connection.MetaInformation.NetworkVLANID;
			[Export("gateway")]
			public string Gateway => Connection.MetaInformation.NetworkGateway;
			[Export("firewallZone")]
			public string FirewallZone => Connection.MetaInformation.NetworkFirewallZone;
			[Export("dHCPServer")]
			public string DHCPServer => Connection.MetaInformation.NetworkDHCPServer;
			[Export("dHCPRange")]
			public string DHCPRange => Connection.MetaInformation.NetworkDHCPRange;

			public HostData HostData;

			public ConnectionData(Connection connection, HostData hostData)
			{
				HostData = hostData;
				Connection = connection;
			}
		}
	}
}
