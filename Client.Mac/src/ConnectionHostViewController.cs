using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Hosts a connection's editor controller (the entry's settings, its credentials, a template...) in a dialog
	/// or in another controller's view, and the dialog's buttons ask the editor. The callers set what the host
	/// offers: with the sidebar, the settings page of the kind the entry is edited as comes beside the editor's
	/// general page (each in a tab), edits the editor's model and saves into the entry on OK; without the general
	/// tab, the settings page shows alone. The callers release the editor themselves.
	/// </summary>
	public class ConnectionHostViewController : BaseViewController
	{
		private readonly BaseViewController editor;

		private BaseSettingsViewController settings;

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
			if (ShowSidebar)
			{
				settings = ViewControllerFactories.SettingsView.CreateController(ConnectionTypeManager.Find(ConnectionType, Connection.ConnectionSubType));
			}

			if (settings == null)
			{
				LoadView(editor.View);
				return;
			}

			settings.ConnectionModel = ((BaseConnectionViewController)editor).ConnectionModel;
			settings.ConnectionEditMode = EditMode;
			settings.IsNew = IsNew;
			settings.LoadConnectionInControls(Connection);

			if (!HasGeneralTab)
			{
				LoadView(settings.View);
				return;
			}

			var tabs = new NSTabView(new CGRect(0, 0, Math.Max(editor.View.Frame.Width, settings.View.Frame.Width), Math.Max(editor.View.Frame.Height, settings.View.Frame.Height)));
			tabs.Add(new NSTabViewItem { Label = UIResources.gbGeneral, View = editor.View });
			tabs.Add(new NSTabViewItem { Label = UIResources.gbSettings, View = settings.View });
			LoadView(tabs);
		}

		private void LoadView(NSView page)
		{
			LoadView(new CGRect(0, 0, page.Frame.Width, page.Frame.Height));
			page.Frame = View.Bounds;
			page.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			View.AddSubview(page);
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => editor.AdditionalDialogControls;

		public override bool OnBeforeOKClick() => editor.OnBeforeOKClick()
			&& (settings == null || settings.OnBeforeOKClick() && settings.SaveConnectionFromControls(Connection, Connection.ConnectionType, Connection.ConnectionSubType));

		protected override bool OnBeforeCancelClick() => editor.CanCancel();

		public override bool OnBeforeOtherClick() => editor.OnBeforeOtherClick();

		public override void OnClose() => editor.OnClose();

		public override void SaveOptions() => editor.SaveOptions();

		public override bool Release()
		{
			settings?.Release();
			return base.Release();
		}
	}
}
