using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Base of the editors of one kind of entry (the descriptor's). The editor edits the model it
	/// is given, usually through the "connectionModel" binding its host sets up; its controls bind
	/// to the model's keys. LoadConnectionInControls and SaveConnectionFromControls move what the
	/// bindings don't carry, and a false save keeps the dialog open. The edit mode decides what
	/// may change: every mode but View is editable, and a change of mode reaches
	/// ConnectionEditModeChanged.
	/// </summary>
	[Register("BaseSettingsViewController")]
	public class BaseSettingsViewController : BaseViewController
	{
		private ConnectionModel connectionModel;
		private ConnectionEditMode connectionEditMode;
		private bool enableSettings = true;

		/// <summary>
		/// The width of a page's standard cell (a check box or field of a UIGrid row), and the space above a row that
		/// starts a group: the check box row of the clipboard preferences page uses the same.
		/// </summary>
		protected const float BaseWidth = 250f;

		protected const float BaseSpacing = 9f;

		public BaseSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		public BaseSettingsViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BaseSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public BaseSettingsViewController(IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(nibName, bundle)
		{
			ConnectionTypeDescriptor = descriptor;
		}

		public BaseSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine)
		{
			ConnectionTypeDescriptor = descriptor;
		}

		public BaseSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, nibName, bundle)
		{
			ConnectionTypeDescriptor = descriptor;
		}

		public IConnectionTypeDescriptor ConnectionTypeDescriptor { get; private set; }

		[Export("connectionModel")]
		public ConnectionModel ConnectionModel
		{
			get { return connectionModel; }
			set
			{
				WillChangeValue("connectionModel");
				connectionModel = value;
				DidChangeValue("connectionModel");
			}
		}

		[Export("ConnectionEditMode")]
		public ConnectionEditMode ConnectionEditMode
		{
			get { return connectionEditMode; }
			set
			{
				if (connectionEditMode == value)
				{
					return;
				}

				WillChangeValue("isEditable");
				connectionEditMode = value;
				DidChangeValue("isEditable");
				ConnectionEditModeChanged();
			}
		}

		[Export("isEditable")]
		public bool IsEditable => ConnectionEditMode != ConnectionEditMode.View;

		/// <summary>
		/// Whether the editor's controls are enabled; hosts bind it to their own "enabled".
		/// </summary>
		[Export("enabled")]
		public bool EnableSettings
		{
			get { return enableSettings; }
			set
			{
				WillChangeValue("enabled");
				enableSettings = value;
				DidChangeValue("enabled");
			}
		}

		public bool IsNew { get; set; }

		/// <summary>
		/// True when the editor changes several entries at once.
		/// </summary>
		public bool BatchEdit { get; set; }

		/// <summary>
		/// The name a new entry takes when the user gives none.
		/// </summary>
		public virtual string DefaultName => string.Empty;

		/// <summary>
		/// The editor's page edits the entry it is loaded with (a batch edit's first entry).
		/// </summary>
		public virtual void LoadConnectionInControls(Connection connection)
		{
			ConnectionModel = new ConnectionModel(connection);
		}

		public virtual bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
		{
			return true;
		}

		protected virtual void ConnectionEditModeChanged()
		{
		}
	}
}
