using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedTodoViewController")]
	public class EmbeddedTodoViewController : BaseEmbeddedViewController
	{
		#region Variables
		/// <summary>
		/// Created together with the controller, so the table already exists when AwakeFromNib
		/// embeds its view.
		/// </summary>
		readonly TodoTableViewController _todoTableView = new TodoTableViewController ();
		#endregion

		#region Constructors
		
		// Called when created from unmanaged code
		public EmbeddedTodoViewController (IntPtr handle) : base (handle)
		{
			
		}
		
		public EmbeddedTodoViewController (Connection connection)
			: base ("EmbeddedTodoView")
		{
			// Only this constructor sets Connection, which AwakeFromNib later reads to build the
			// container title.
			Connection = connection;
		}

		#endregion

		#region XCode UI
		[Outlet]
		NSView cvTodos { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (cvTodos != null) {
				cvTodos.Dispose ();
				cvTodos = null;
			}
		}
		#endregion

		#region Properties
		public TodoTableViewController TodoTableView
		{
			get{ return _todoTableView; }
		}

		new public EmbeddedTodoView View {
			get { return (EmbeddedTodoView)base.View; }
		}
		#endregion

		#region NSController
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			InitControls (this.Connection);

			if (this._todoTableView == null)
				return;

			this._todoTableView.View.Frame = this.cvTodos.Frame;
			this.cvTodos.AddSubview (_todoTableView.View);
		}
		#endregion
		#region Custom Methods
		private void InitControls(Connection connection)
		{
			// The title is set only when both a connection and a container are present; for
			// example, a connection whose NameExpanded is "Srv/Web" gives UIResources.lblTodo
			// followed by ": Srv/Web".
			if (connection != null)
				if (this.EmbeddedContainer != null)
					this.EmbeddedContainer.StandardTitle = UIResources.lblTodo + ": " + connection.NameExpanded;
		}
		#endregion
    }
}
