using System.Collections.Generic;

using AppKit;
using CoreGraphics;

using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Hosts a connection's editor controller (the entry's settings, its credentials, a template...) in a dialog
	/// or in another controller's view: the editor's view fills the host's, and the dialog's buttons ask the
	/// editor. The callers set what the host offers (sidebar, general tab, changing the entry's type); they
	/// release the editor themselves.
	/// </summary>
	public class ConnectionHostViewController : BaseViewController
	{
		private readonly BaseViewController editor;

		public ConnectionHostViewController(BaseViewController editor, Connection connection, ConnectionOverrideMode overrideMode, ConnectionEditMode editMode = ConnectionEditMode.Default, bool isNew = false)
			: this(editor, connection, connection.ConnectionType, overrideMode, editMode, isNew)
		{
		}

		public ConnectionHostViewController(BaseViewController editor, Connection connection, ConnectionType connectionType, ConnectionOverrideMode overrideMode, ConnectionEditMode editMode = ConnectionEditMode.Default, bool isNew = false)
		{
			this.editor = editor;
			Connection = connection;
			ConnectionType = connectionType;
			OverrideMode = overrideMode;
			EditMode = editMode;
			IsNew = isNew;
			HasGeneralTab = true;
		}

		public Connection Connection { get; }

		/// <summary>
		/// The type the entry is edited as (a credential entry for the credentials of another one).
		/// </summary>
		public ConnectionType ConnectionType { get; }

		public ConnectionOverrideMode OverrideMode { get; }

		public ConnectionEditMode EditMode { get; }

		public bool IsNew { get; }

		public bool ShowSidebar { get; set; }

		public bool HasGeneralTab { get; set; }

		public bool CanChangeType { get; set; }

		public override void LoadView()
		{
			LoadView(new CGRect(0, 0, editor.View.Frame.Width, editor.View.Frame.Height));
			editor.View.Frame = View.Bounds;
			editor.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			View.AddSubview(editor.View);
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => editor.AdditionalDialogControls;

		public override bool OnBeforeOKClick() => editor.OnBeforeOKClick();

		protected override bool OnBeforeCancelClick() => editor.CanCancel();

		public override bool OnBeforeOtherClick() => editor.OnBeforeOtherClick();

		public override void OnClose() => editor.OnClose();

		public override void SaveOptions() => editor.SaveOptions();
	}
}
