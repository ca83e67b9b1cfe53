using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Context menu of the log lists: views the selected log entry, edits its comment or flags it as closed
	/// (through LogActions), then asks the list to reload.
	/// </summary>
	public class LogMenuManager : BaseMenuManager
	{
		public readonly ToolStripMenuItem MnuViewLogEntry = new ToolStripMenuItem();
		public readonly ToolStripMenuItem MnuEditLogEntryComment = new ToolStripMenuItem();
		public readonly ToolStripMenuItem MnuFlagAsClosed = new ToolStripMenuItem();

		private NSTableView tableView;
		private NSArrayController arrayController;

		public event EventHandler OnRefreshData;

		public ConnectionLogEntity[] DataSource { get; set; }

		public override IToolStripMenuItem[] Menus => new IToolStripMenuItem[] { MnuViewLogEntry, MnuEditLogEntryComment, MnuFlagAsClosed };

		/// <summary>
		/// The selected row's entry: the array controller's selected object (a log model or the entity
		/// itself), else the table's selected row in the data source.
		/// </summary>
		public ConnectionLogEntity SelectedLog
		{
			get
			{
				var selected = arrayController?.SelectedObjects?.FirstOrDefault();
				if (selected is ConnectionLogEntityModel model)
					return model.ConnectionLogEntity;
				var row = tableView?.SelectedRow ?? -1;
				return DataSource != null && row >= 0 && row < DataSource.Length ? DataSource[row] : null;
			}
		}

		public void Initialize(NSMenu menu, ConnectionLogEntity[] dataSource, NSTableView table, NSArrayController controller)
		{
			DataSource = dataSource;
			tableView = table;
			arrayController = controller;
			Init(MnuViewLogEntry, "mnuViewLogEntry", UIResources.butViewEntry, (s, e) => Run(LogActions.ViewLogEntry, false));
			Init(MnuEditLogEntryComment, "mnuEditLogEntryComment", UIResources.lblViewEntryComment, (s, e) => Run(LogActions.EditLogEntryComment, true));
			Init(MnuFlagAsClosed, "mnuFlagAsClosed", UIResources.mnuFlagAsClosed, (s, e) => Run(LogActions.FlagAsClosed, true));
			if (menu == null)
				return;
			foreach (var item in Menus.OfType<NSMenuItem>().Where(i => i.Menu == null))
				menu.AddItem(item);
		}

		private void Init(ToolStripMenuItem item, string name, string text, EventHandler handler)
		{
			item.Name = name;
			item.Text = text;
			item.Command = new Command { Target = this, Handler = handler };
		}

		private void Run(Action<ConnectionLogEntity> action, bool refresh)
		{
			var log = SelectedLog;
			if (log == null)
				return;
			action(log);
			if (refresh)
				OnRefreshData?.Invoke(this, EventArgs.Empty);
		}

		protected override void InternalSetControlStates()
		{
			var hasSelection = SelectedLog != null;
			foreach (var item in Menus)
				item.Enabled = hasSelection;
		}
	}
}
