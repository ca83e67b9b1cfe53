/*
 * Reports that a connection is already open and asks whether to continue, in a modal dialog. The
 * caller fills in details of the existing session through the string properties, each of which
 * reads and writes its text box directly. The caller then runs the dialog and checks for Ok,
 * meaning continue, or Cancel. A Logs tab is added only when the user's role has the log-view
 * right.
 */
using Client.Helpers;
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
	public class AlreadyOpenedConfirmationWindow : BaseModalDialog
	{
		[Builder.Object] private readonly Image imgConnection = null;
		[Builder.Object] private readonly Notebook tabControl = null;
		[Builder.Object] private readonly TextView txtComment = null;
		[Builder.Object] private readonly Entry txtConnectionUser = null;
		[Builder.Object] private readonly Entry txtDatabaseUsername = null;
		[Builder.Object] private readonly Entry txtMachineName = null;
		[Builder.Object] private readonly Entry txtOpenedSince = null;
		[Builder.Object] private readonly Entry txtSessionName = null;
		[Builder.Object] private readonly Entry txtUsername = null;
		/// <summary>
		/// Set only when the role allows viewing logs; otherwise it stays null.
		/// </summary>
		private ConnectionLogListView logList;

		public AlreadyOpenedConfirmationWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
		{
		}

		private AlreadyOpenedConfirmationWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("AlreadyOpenedConfirmationWindow"))
		{
			builder.Autoconnect((object)this);
			BuilderHelper.Translate(this);

			// Assigned first because the image and the log view below read it.
			Connection = connection;
			imgConnection.Pixbuf = (Gdk.Pixbuf) Connection.GetLargeImage();
			if (EngineCurrencyManager.EngineOrDefault(connection).Role.HasAccess(Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight.LogView))
			{
				logList = new ConnectionLogListView(Connection);
				// Position 1 places the Logs tab second, after the notebook's first page.
				tabControl.InsertPage(logList, new Label(UIResources.lblLogs), 1);
			}
		}

		public string Comment {
			get => txtComment.Buffer.Text;
			set => txtComment.Buffer.Text = value;
		}

		public string ConnectionUser {
			get => txtConnectionUser.Text;
			set => txtConnectionUser.Text = value;
		}

		public string DatabaseUsername {
			get => txtDatabaseUsername.Text;
			set => txtDatabaseUsername.Text = value;
		}

		public ConnectionEngine Engine { get; set; }

		public string MachineName {
			get => txtMachineName.Text;
			set => txtMachineName.Text = value;
		}

		public string OpenedSince {
			get => txtOpenedSince.Text;
			set => txtOpenedSince.Text = value;
		}

		public string Session {
			get => txtSessionName.Text;
			set => txtSessionName.Text = value;
		}

		public string UserName {
			get => txtUsername.Text;
			set => txtUsername.Text = value;
		}

		private Connection Connection { get; }

		private void OnCancel(object sender, System.EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		private void OnContinue(object sender, System.EventArgs args)
		{
			// Ok tells the caller to continue even though the connection is already open.
			Respond(ResponseType.Ok);
			Hide();
		}
	}
}
