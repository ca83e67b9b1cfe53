/*
 * Lists the computers of a Splashtop dashboard connection and opens or imports them as Splashtop
 * connections. AwakeFromNib adds Connect, Import and Refresh buttons to the action bar, then fills
 * the acConnection array controller through LoadList. Each computer is wrapped in a ComputerObject
 * so bindings can read its host, name and status. Connect and Import both go through
 * CreateConnection, which builds a connection from the dashboard's account, API key and region
 * plus the chosen computer's name, host and uuid.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedSplashtopDashboardView")]
	public class EmbeddedSplashtopDashboardView : BaseView
	{
		public EmbeddedSplashtopDashboardView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedSplashtopDashboardView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("EmbeddedSplashtopDashboardViewController")]
	public class EmbeddedSplashtopDashboardViewController : BaseEmbeddedViewController
	{
		#region Override

		public EmbeddedSplashtopDashboardViewController(NativeHandle handle) : base(handle)
		{
		}

		public EmbeddedSplashtopDashboardViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult) : base(engine, embeddedConnectionResult, "EmbeddedSplashtopDashboardView")
		{
		}

		public new EmbeddedSplashtopDashboardView View
		{
			get
			{
				return (EmbeddedSplashtopDashboardView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			var buttonConnect = actionBar.AddActionButton(Connect, Resources.ConnectTemplate, UIResources.lblConnect);
			// Binding keeps Connect enabled only while HasSelectionTransformer maps the array
			// controller's selectionIndexes to true, so the handlers rarely see an empty
			// selection.
			buttonConnect.Bind("enabled", acConnection, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

			var buttonImport = actionBar.AddActionButton(ImportConnection, Resources.ImportTemplate, UIResources.lblImport);
			buttonImport.Bind("enabled", acConnection, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

			actionBar.AddActionButton(RefreshConnection, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.lblRefresh);
			// Runs last because AwakeFromNib is where the nib outlets, acConnection among them,
			// are first connected.
			LoadList();
		}

		#endregion

		#region Private methods

		private void Connect(object obj, EventArgs e)
		{
			if (acConnection.SelectedObjects.Length < 1)
				return;

			// Only the first selected computer is opened, even when several are selected; Import,
			// by contrast, walks the whole selection.
			if (acConnection.SelectedObjects[0] is ComputerObject computerObject)
			{
				ActionManager.OpenConnection(Engine, this.CreateConnection(computerObject.Computer), new OpenConnectionParameter(OpenConnectionMode.Default), null, false);
			}
		}

		private Connection CreateConnection(SplashtopComputer computer)
		{
			if (computer == null)
				return null;

			// The instance is created with ConnectionType.Terminal and then switched below, so the
			// finished connection is always SplashtopRoomCloud.
			Connection connection = ConnectionManager.CreateConnectionInstance(Engine, ConnectionType.Terminal, false, true);

			// The display name is trimmed, while the ComputerName field below keeps the untrimmed
			// name.
			connection.Name = computer.Name.Trim();
			connection.ConnectionType = ConnectionType.SplashtopRoomCloud;

			// The dashboard's account and API key become this connection's user name and password.
			connection.AddOn.UserName = Connection.SplashtopDashboard.Account;
			connection.AddOn.Password = Connection.SplashtopDashboard.APIKey;

			connection.AddOn.SetEnumField("Region", Connection.SplashtopDashboard.Region, SplashtopRegion.US);
			connection.AddOn.SetStringField("ComputerName", computer.Name);
			connection.AddOn.Host = computer.Host;
			connection.AddOn.SetStringField("ComputerUuid", computer.Uuid);
			connection.AddOn.SetStringField("MacAddress", string.Empty);

			// Sub type is the Splashtop configuration key with every leading and trailing curly
			// brace removed.
			connection.ConnectionSubType = SplashtopConfiguration.Key().Trim('{').Trim('}');

			return connection;
		}

		private void ImportConnection(object obj, EventArgs e)
		{
			if (acConnection.SelectedObjects.Length < 1)
				return;

			foreach (var item in acConnection.SelectedObjects)
			{
				if (item is ComputerObject computerObject)
				{
					ActionManager.AddConnection(Engine, this.CreateConnection(computerObject.Computer), true, false, false, false, false, "");
				}
			}
		}

		private void LoadList()
		{
			// The list is fetched synchronously on each call, and the array controller's content
			// is replaced as a whole rather than merged.
			var arr = SplashtopManager.GetComputers(Connection.SplashtopDashboard.APIKey, Connection.SplashtopDashboard.Region);
			NSMutableArray dataArray = new NSMutableArray();

			foreach (var item in arr)
			{
				dataArray.Add(new ComputerObject { Computer = item });
			}

			acConnection.Content = dataArray;
		}

		private void RefreshConnection(object obj, EventArgs e)
		{
			this.LoadList();
		}

		/// <summary>
		/// NSObject wrapper whose exported keys let nib bindings read host, name and the status
		/// image off the wrapped SplashtopComputer.
		/// </summary>
		private class ComputerObject : NSObject
		{
            [Export("host")]
            string Host => Computer.Host;

            [Export("name")]
            string Name => Computer.Name;

			[Export("onlineStatus")]
            NSImage OnlineStatus => (NSImage)Computer.ObjectImage;

			public SplashtopComputer Computer { get; init; }
		}

		#endregion

		#region Outlets

		[Outlet]
		private NSArrayController acConnection { get; set; }

		[Outlet]
		private Client.Controls.ActionBar actionBar { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Each outlet is disposed and then set to null, so a second call skips outlets that are
		/// already released.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (this.actionBar != null)
			{
				this.actionBar.Dispose();
				this.actionBar = null;
			}

			if (this.acConnection != null)
			{
				this.acConnection.Dispose();
				this.acConnection = null;
			}
		}

		#endregion
	}
}
