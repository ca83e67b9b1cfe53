/*
 * Settings tab for editing the list of PuTTY scripting commands. AwakeFromNib copies the
 * connection's string array into CommandString objects on ConnectionModel.Putty.Scripting. The add
 * and remove buttons change the list through the acCommands array controller. The nested data
 * source lets rows be reordered by dragging inside the table. The edited list is turned back into
 * strings and written to the connection only in OnBeforeOKClick.
 */
using System;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.Utils;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PuttyCommandsTabViewController")]
    public class PuttyCommandsTabViewController: BaseSettingsViewController
	{
        #region Constructor

        public PuttyCommandsTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PuttyCommandsTabViewController (NSCoder coder) : base (coder)
		{

		}

        public PuttyCommandsTabViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "PuttyCommandsTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        #region Outlet

        [Outlet]
        NSArrayController acCommands { get; set; }

        #endregion

        [Outlet]
        NSTableView tvCommands { get; set; }

	    /// <summary>
	    /// Text of the command being typed; the add button reads it, and it is cleared once the
	    /// command has been added.
	    /// </summary>
	    private string _command;

        [Export("command")]
        public string Command
	    {
	        get { return _command; }
	        set
	        {
	            // Change notifications let a bound text field show the value, including the reset
	            // to an empty string.
	            WillChangeValue("command");
	            _command = value;
	            DidChangeValue("command");
	        }
        }

	    #endregion
        #region Parent

        public new PuttyCommandsTabView View
        {
            get { return (PuttyCommandsTabView)base.View; }
        }

        #endregion

        #region Method

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            tvCommands.DataSource = new tvCommandsDataSource(this);
            // Registers the private type that WriteRows puts on the pasteboard, so the table
            // accepts drops from its own rows.
            tvCommands.RegisterForDraggedTypes(new [] { "internalTableDataType" });

            if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Putty.Scripting))
            {
                ConnectionModel.Putty.Scripting = ConnectionModel.Connection.Putty.Scripting.Select(c => new CommandString(c)).ToArray();
		    }
            else
            {
                // A missing or empty source becomes an empty array, so the list starts empty
                // instead of null.
                ConnectionModel.Putty.Scripting = new CommandString[] {};
            }
        }

        [Action("butAddCommandClick:")]
        void butAddCommandClick(NSObject sender)
        {
            // Empty input is ignored, so blank commands cannot be added.
            if (string.IsNullOrEmpty(Command))
            {
                return;
            }

            acCommands.AddObject(new CommandString(Command)); 
            Command = string.Empty;
        }

        [Action("butRemoveCommandClick:")]
	    void butRemoveCommandClick(NSObject sender)
        {
            if (acCommands.SelectedObjects.Length == 0)
                return;


            // Every selected row is removed, not only the first one.
            acCommands.SelectedObjects.ForEach(c => { acCommands.RemoveObject(c); });
        }


        public override bool OnBeforeOKClick()
        {
            // Base validation runs first, and a failure stops the command list from being saved.
            if (!base.OnBeforeOKClick())
                return false;
            
            if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Putty.Scripting))
            {
                ConnectionModel.Connection.Putty.Scripting = ConnectionModel.Putty.Scripting.Select(c => c.Command)
                    .ToArray();
		    }
		    else
		    {
		        // An empty list is saved as an empty array rather than null.
		        ConnectionModel.Connection.Putty.Scripting = new string[] {};
		    }

            return true;
        }

        #endregion

        #region TableDelegate / DataSource
        void ReleaseDesignerOutlets()
        {
            if (acCommands != null) {
                acCommands.Dispose();
                acCommands = null;
            }

            if (tvCommands != null) {
                tvCommands.Dispose();
                tvCommands = null;
            }
	    }

        /// <summary>
        /// Handles drag-and-drop reordering by archiving the dragged row indexes under a private
        /// pasteboard type and moving the matching items in acCommands on drop.
        /// </summary>
        private class tvCommandsDataSource : NSTableViewDataSource
        {
            private readonly PuttyCommandsTabViewController _controller;

            public tvCommandsDataSource(PuttyCommandsTabViewController controller)
            {
                this._controller = controller;
            }

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Index sets from other sources fail to unarchive, and the drop is then refused.
                var sourceRowIndexSet = NSKeyedUnarchiver.UnarchiveObject(info.DraggingPasteboard.GetDataForType("internalTableDataType")) as NSIndexSet;

                if (sourceRowIndexSet == null)
                    return false;

                // The index set is walked in ascending order. Each item moved from above the drop
                // point shifts later source rows up by one, which countMoveUp makes up for. Each
                // item dropped below the point moves the next insert slot down. For example,
                // moving rows {0,1} of A,B,C,D to row 3 gives B,C,A,D and then C,A,B,D.
                nint countMoveUp = 0;
                nint countMoveDown = 0;
                sourceRowIndexSet.ForEach(index =>
                 {
                     if ((nint)index < row)
                     {
                         var item = _controller.acCommands.ArrangedObjects()[(int)index + countMoveUp];
                         _controller.acCommands.RemoveAt((int)index + countMoveUp);
                         // Removing a row above the target moves the target up one place, so the
                         // item goes in at row - 1.
                         _controller.acCommands.Insert(item, row - 1);
                         countMoveUp--;
                     }
                     else
                     {
                         var item = _controller.acCommands.ArrangedObjects()[(int)index];
                         _controller.acCommands.RemoveAt((int)index);
                         // Rows at or below the target keep their index when earlier items are
                         // moved up, so the raw index is used. For example, moving {2,3} to row 0
                         // gives C,A,B,D and then C,D,A,B.
                         _controller.acCommands.Insert(item, row + countMoveDown);
                         countMoveDown++;
                     }
                 });

                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var pasteboard = info.DraggingPasteboard;
                // Only drops between rows are allowed, because a drop onto a row has no place to
                // insert into.
                if (dropOperation == NSTableViewDropOperation.Above)
                {
                    if (pasteboard != null && pasteboard.Types.Contains("internalTableDataType"))
                    {
                        return NSDragOperation.Move;
                    }
                }

               return NSDragOperation.None;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                // The row indexes are archived so that AcceptDrop can read them back from the same
                // pasteboard.
                var data = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
                pboard.DeclareTypes(new[] { "internalTableDataType" }, this);
                var result = pboard.SetDataForType(data, "internalTableDataType");
                
                return true;
            }

        }

        #endregion
    }
}
