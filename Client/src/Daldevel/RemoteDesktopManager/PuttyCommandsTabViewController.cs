/*
 * Edits the script commands of a Putty connection in a settings tab, shown in a table backed by an
 * array controller. On nib load, the connection's string commands are wrapped as CommandString
 * objects in the connection model. On OK they are unwrapped back to strings on the connection, so
 * edits stay in the model until OK succeeds. The inner data source lets rows be reordered by
 * dragging within the table.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Commons;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Daldevel;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("PuttyCommandsTabViewController")]
	public partial class PuttyCommandsTabViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Acts as both drag source and drop target for the command table. The dragged row indexes
		/// travel as keyed-archived data under the "NSTableViewRowIndex" pasteboard type.
		/// </summary>
		private class NSTableViewDataSourceInner : NSTableViewDataSource
		{
			private readonly PuttyCommandsTabViewController _parent;

			public NSTableViewDataSourceInner(PuttyCommandsTabViewController parent)
			{
				_parent = parent;
			}

			public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
			{
				var rowSelect = row;
				var dRow = 0;
				var uRow = 0;

				if (!(NSKeyedUnarchiver.UnarchiveObject(info.DraggingPasteboard.GetDataForType("NSTableViewRowIndex")) is NSIndexSet indexSet))
				{
					return false;
				}

				// Moves each dragged row in ascending index order. Removing a row above the drop
				// point shifts later rows up, so dRow corrects their index and each is inserted at
				// rowSelect - 1. Rows at or below the drop point go after the previous one via
				// uRow. For example, dragging rows 0 and 1 of ABCDE to drop row 3 gives BCADE,
				// then CABDE, keeping A before B and above D.
				indexSet.ForEach(idx =>
				{
					if ((nint)idx < rowSelect)
					{
						var nso = _parent.acCommands.ArrangedObjects()[(nint)idx + dRow];
						_parent.acCommands.RemoveAt((nint)idx + dRow);
						_parent.acCommands.Insert(nso, rowSelect - 1);
						dRow--;
					}
					else
					{
						var nso = _parent.acCommands.ArrangedObjects()[(nint)idx];
						_parent.acCommands.RemoveAt((nint)idx);
						_parent.acCommands.Insert(nso, rowSelect + uRow);
						uRow++;
					}
				});

				return true;
			}

			public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
			{
				var pboard = info.DraggingPasteboard;

				// Only drops between rows (Above) that carry row indexes are accepted, and only as
				// a move.
				if (dropOperation == NSTableViewDropOperation.Above && pboard != null && pboard.Types.Contains("NSTableViewRowIndex"))
				{
					return NSDragOperation.Move;
				}

				return NSDragOperation.None;
			}

			public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
			{
				// Archives the selected row indexes so AcceptDrop can unarchive them as an
				// NSIndexSet.
				var data = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
				var res = pboard.DeclareTypes(new []{"NSTableViewRowIndex"}, this);

				var success = pboard.SetDataForType(data, "NSTableViewRowIndex");
				return true;
			}
		}

		private string _Command;

		/// <summary>
		/// Raises key-value notifications around the change so bindings on "command" see new
		/// values, including the reset after adding.
		/// </summary>
		[Export("command")]
		public string Command
		{
			get { return _Command; }
			set
			{
				WillChangeValue("command");
				_Command = value;
				DidChangeValue("command");
			}
		}

		// Called when created from unmanaged code
		public PuttyCommandsTabViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public PuttyCommandsTabViewController(NSCoder coder) : base(coder)
		{
		}

		public PuttyCommandsTabViewController(Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "PuttyCommandsTabViewController", NSBundle.MainBundle)
		{
		}

		public new PuttyCommandsTabView View => (PuttyCommandsTabView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The row-index type must be registered on the table for drags from the table itself
			// to be validated and accepted.
			tvCommands.DataSource = new NSTableViewDataSourceInner(this);
			tvCommands.RegisterForDraggedTypes(new [] { "NSTableViewRowIndex" });

			// The model gets a fresh CommandString array on each load, so table edits leave the
			// connection's string array untouched until OK.
			if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Putty.Scripting))
			{
				ConnectionModel.Putty.Scripting = ConnectionModel.Connection.Putty.Scripting.Select(x => new CommandString(x)).ToArray();
			}
			else
			{
				ConnectionModel.Putty.Scripting = new CommandString[] { };
			}
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// A null or empty model list is saved as an empty array, never as null.
			if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Putty.Scripting))
			{
				ConnectionModel.Connection.Putty.Scripting = ConnectionModel.Putty.Scripting.Select(x => x.Command).ToArray();
			}
			else
			{
				ConnectionModel.Connection.Putty.Scripting = new string[] { };
			}
			return true;
		}

		partial void butAddCommandClick(NSObject sender)
		{
			// Empty input is ignored. Otherwise the command is appended and the input is cleared
			// through the notifying setter.
			if (string.IsNullOrEmpty(Command))
			{
				return;
			}

			acCommands.AddObject(new CommandString(Command));
			Command = string.Empty;
		}

		partial void butRemoveCommandClick(NSObject sender)
		{
			if (acCommands.SelectedObjects.Length == 0)
			{
				return;
			}

			// SelectedObjects is read once into an array, so removing objects from the controller
			// does not disturb the iteration.
			acCommands.SelectedObjects.ForEach(o => acCommands.RemoveObject(o));
		}
	}
}
