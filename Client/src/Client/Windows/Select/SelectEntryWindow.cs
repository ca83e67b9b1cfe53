/*
 * Shows a modal picker of connections in a ConnectionTreeView built over the dialog's
 * "treeEntries" widget. Callers load the list with LoadConnectionList and read SelectedConnection
 * after an Ok response. The tree view's selection callback enables OK only while connections are
 * selected, and double-click and row activation both lead to an Ok response only when one is
 * selected. The add handler creates a connection matching the content kind passed to the
 * constructor, runs its editor and, on acceptance, stores it and selects it in the refreshed tree.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectEntryWindow : BaseModalDialog
    {
		[UI] private readonly Gtk.Image imgHeader = null;
		[UI] private readonly Label lblTitle = null;
		[UI] private readonly SearchEntry txtSearch = null;
		[UI] private readonly TreeModelFilter filterEntries = null;
		[UI] private readonly TreeStore storeEntries = null;
		[UI] private readonly Button butOk = null;
		
		private readonly ConnectionTreeView treeView;
		/// <summary>
		/// Set at construction and Entry by default; OnAdd creates connections only for Credential,
		/// Document, Image and File and returns for every other kind.
		/// </summary>
		private ConnectionContent connectionContent;
		

		public SelectEntryWindow(ConnectionEngine engine, ConnectionContent connectionContent = ConnectionContent.Entry): this(engine, connectionContent, BuilderHelper.CreateBuilder()) { }
		private SelectEntryWindow(ConnectionEngine engine, ConnectionContent connectionContent, Builder builder) : base(engine, builder.GetRawOwnedObject("SelectEntryWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();
			this.connectionContent = connectionContent;
			// The OK sensitivity update goes through ThreadManager.Invoke; the double-click
			// callback clicks OK only when that update has enabled it.
			this.treeView = new ConnectionTreeView(ConnectionSourceContext.Other, builder.GetRawOwnedObject("treeEntries"))
			{ 
				OnSelectionChange = (source) => ThreadManager.Invoke(() => butOk.Sensitive = !source.CurrentConnections.IsNullOrEmpty()),
				OnDoubleClick = (source) => { if (butOk.Sensitive) butOk.Click(); },
				UseOptionFilter = false
			};
		}

		public string HeaderTitle
		{
			set { this.lblTitle.Text = value; }
		}

		public Pixbuf HeaderImage
		{ 
			set{ this.imgHeader.Pixbuf = value; }
		}

		public Connection SelectedConnection => treeView.CurrentConnection;

		/// <summary>
		/// Expands every node after loading so nested connections are visible at once.
		/// </summary>
		public void LoadConnectionList(Connection[] connections)
		{
			treeView.LoadConnectionList(Engine, connections);
			treeView.ExpandAll();
		}

		//EVENTS
		private void OnAdd(object sender, EventArgs e)
		{
			Connection newConnection;
			switch (connectionContent)
			{
				case ConnectionContent.Credential:
					newConnection = ConnectionManager.CreateNewConnection(Engine, null, string.Empty, ConnectionType.Credential);
					break;
				case ConnectionContent.Document:
				case ConnectionContent.Image:
				case ConnectionContent.File:
					newConnection = ConnectionManager.CreateNewConnection(Engine, null, string.Empty, ConnectionType.File);
					// Document and Image set a matching contact type, while File falls to the
					// discard arm and keeps the default.
					newConnection.MetaInformation.ContactType = connectionContent switch
					{
						ConnectionContent.Document => ContactConnectionType.Document,
						ConnectionContent.Image => ContactConnectionType.Image,
						ConnectionContent.Video => ContactConnectionType.Video,
						_ => newConnection.MetaInformation.ContactType
					};
					break;
				default:
					return;
			}

			// The using block disposes the editor once the run loop and the add step have
			// finished.
			using (var frm = ConnectionEditorManager.GetEditor(Engine, newConnection))
			{
				int response;
				// Reject reopens the same editor on the same connection. Only Accept, the editor's
				// save, adds it.
				do
				{
					response = frm.Run();
				} while (response == (int)ResponseType.Reject);

				// Any response other than Accept, such as Cancel or closing the editor, drops the
				// new connection without adding it.
				if (response != (int)ResponseType.Accept)
					return;

				ConnectionManager.AddConnection(Engine, newConnection);
				var connections = Engine.FindConnections(connectionContent).Concat(EngineCurrencyManager.GlobalEngine.FindConnections(connectionContent)).ToArray();
				// The view is refreshed first so the new connection has a row before it is
				// selected.
				treeView.RefreshView(true);
				treeView.SelectConnection(newConnection);
			}
		}

        private void OnCollapseAll(object sender, EventArgs args)
        {
            treeView.CollapseAll();
        }

        private void OnCurrentFolder(object sender, EventArgs e)
        {
            // Moves the selection to the group currently open in the main window.
            treeView.SelectGroup(UIManager.FrmMain.CurrentGroup, UIManager.FrmMain.RootType);
        }
		
        private void OnExpandAll(object sender, EventArgs args)
        {
            treeView.ExpandAll();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // The text is stored as the custom filter and then applied right away.
            this.treeView.CustomFilterString = this.txtSearch.Text;
            this.treeView.ApplyFilter(this.txtSearch.Text);
        }        
        
        private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			// Like double-click, activation responds Ok only when a connection is selected.
			if (SelectedConnection == null)
				return;
			Respond(ResponseType.Ok);
			Hide();
		}
    }
}
