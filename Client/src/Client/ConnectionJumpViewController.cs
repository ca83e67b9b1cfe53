/*
 * Lets the user pick which connection a JumpConnectionModel jumps through. Candidates are
 * RDPConfigured connections, minus an optional ignored ID and, when the jump asks for it, minus
 * connections not marked as jump hosts. The list, the selected connection and the jump are exposed
 * to the nib under the keys availableConnections, connection and jump. A selection made through a
 * binding or through the browse dialog goes through __connectionID, which writes the ID into the
 * jump and raises the change notifications.
 */
using System;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
	[Register("ConnectionJumpViewController")]
	public class ConnectionJumpViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// When this has a value, the connection with this ID is left out of the candidate list.
		/// </summary>
		private readonly Guid? _ignoredConnectionID;
		private readonly JumpConnectionModel _jump;
		private ConnectionModel[] _availableConnections;

		#endregion
		#region Properties

		public new ConnectionJumpView View
		{
			get { return (ConnectionJumpView)base.View; }
		}
		
		[Export("availableConnections")]
		private ConnectionModel[] _AvailableConnections
		{
			get {
				// The list is built lazily on first read and afterwards replaced by
				// _UpdateConnections.
				if(_availableConnections == null) _UpdateConnections();
				return _availableConnections; }
			set {
				// The Will/Did pair tells bound controls that the list was replaced.
				WillChangeValue("availableConnections");
				_availableConnections = value;
				DidChangeValue("availableConnections");
			}
		}

		[Export("connection")]
		private ConnectionModel _connection
		{
			// The selection is not stored here; it is derived from the jump's stored ID each time.
			// It is null when that ID matches no listed connection, for example Guid.Empty or a
			// connection the filter dropped.
			get => _AvailableConnections.FirstOrDefault(c => c.Connection.ID == _jump.JumpConnection.ConnectionID.ToGuid());
			// Assigning null stores Guid.Empty, which clears the selection.
			set => __connectionID(value?.Connection.ID ?? Guid.Empty);
		}

		[Export("jump")]
		private JumpConnectionModel _Jump
		{
			get
			{
				return _jump;
			}
		}

		[Outlet]
		private HeaderView headerView { get; set; }

        #endregion
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionJumpViewController(IntPtr handle) : base(handle)
		{}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
        public ConnectionJumpViewController(NSCoder coder) : base(coder)
		{}

		public ConnectionJumpViewController(Guid? ignoredConnectionID, JumpConnectionModel jump) : base("ConnectionJumpViewController", NSBundle.MainBundle)
		{
			_ignoredConnectionID = ignoredConnectionID;
			_jump = jump;
		}

		#endregion

		#region overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if (DialogHost != null)
			{
				// When the page is shown inside a dialog host, that host's Cancel button is
				// hidden.
				DialogHost.CancelButton.Hidden = true;
			}

			headerView.Title = UIResources.FrmConnectionJump_WizardTitle;
			headerView.Image = ImageResources.RibbonJumpLarge;

			// Rebuilds the candidate list whenever the jump's "connection" key changes.
			ObservingHandler.StartObserving(_jump, "connection", NSKeyValueObservingOptions.New, (s, o, c)=> _UpdateConnections());
		}

		public override bool OnBeforeOKClick()
		{
			if(!base.OnBeforeOKClick()) return false;
			// A connection ID is kept only for the Connection jump type. For every other type it
			// is reset to Guid.Empty before OK completes.
			if (_jump.JumpConnection.JumpType != JumpType.Connection)
			{
				_jump.JumpConnection.ConnectionID = Guid.Empty;
			}
			return true;
		}

		#endregion

		#region Methods

		private void _UpdateConnections()
		{
			var items = 
				ConnectionManager.Connections.Where(
					c =>
						c.ConnectionType == ConnectionType.RDPConfigured &&
						(!_ignoredConnectionID.HasValue || c.ID != _ignoredConnectionID) &&
						(!_jump.FilterIsJumpHost || c.MetaInformation.IsJumpHost)
					)
					.ToArray();

			_AvailableConnections = items.Select(c => new ConnectionModel(c)).ToArray();
		}

		private void __connectionID(Guid id)
		{
			// The notifications use the "connection" key because the _connection getter derives
			// its value from this ID.
			WillChangeValue("connection");
			_jump.JumpConnection.ConnectionID = id;
			DidChangeValue("connection");

		}

		[Action("butBrowseClick:")]
		private void _BrowseClick(NSObject sender)
		{
			// The picker offers the same filtered list as the bound list. A null result leaves the
			// selection unchanged.
			var result = UIService.ShowSelectEntry(_AvailableConnections.Select(c => c.Connection).ToArray(), false);

			if (result != null)
			{
				__connectionID(result.ID);
			}
		}

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}

        #endregion
	}
}
