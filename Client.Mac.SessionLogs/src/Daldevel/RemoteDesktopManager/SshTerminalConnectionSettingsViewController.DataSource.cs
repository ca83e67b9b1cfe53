/*
 * Lets users reorder the post-login command table by dragging rows. WriteRows archives the dragged
 * row indexes onto the pasteboard under the custom "commands" type. ValidateDrop allows only a
 * move that drops between rows and carries that type. AcceptDrop unarchives the indexes and moves
 * the matching items inside the parent controller's acCommands array controller.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.Utils;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SshTerminalConnectionSettingsViewController : BaseSettingsViewController
    {
        private class SshTerminalConnectionSettingsViewController_DataSource : NSTableViewDataSource
        {
            /// <summary>
            /// Owning controller, used to reach its acCommands array controller.
            /// </summary>
            private readonly SshTerminalConnectionSettingsViewController _parent;
            public SshTerminalConnectionSettingsViewController_DataSource (SshTerminalConnectionSettingsViewController parent)
            {
                _parent = parent;
            }

            public override bool AcceptDrop (NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Reads back the index set that WriteRows stored; a missing or foreign payload
                // rejects the drop.
                var rowIndexes = NSKeyedUnarchiver.UnarchiveObject (info.DraggingPasteboard.GetDataForType ("commands")) as NSIndexSet;
                if (rowIndexes == null) {
                    return false;
                }

                // plus counts rows already moved from above the target, shifting later source
                // indexes up; max counts rows already inserted at or below the target, so each
                // lands after the previous one.
                nint plus = 0;
                nint max = 0;
                // For example, dragging rows 1 and 2 of [a,b,c,d,e] above row 4 moves b to index
                // 3, giving [a,c,d,b,e], then takes index 2-1=1 (c) and inserts it at 3, giving
                // [a,d,b,c,e].
                rowIndexes.ForEach (i => {
                    if ((nint)i < row) {
                        var item = _parent.acCommands.ArrangedObjects () [(long)((nint)i + plus)];
                        _parent.acCommands.RemoveAt ((nint)i + plus);
                        _parent.acCommands.Insert (item, row - 1);
                        plus--;
                    } else {
                        var item = _parent.acCommands.ArrangedObjects () [(int)i];
                        _parent.acCommands.RemoveAt ((nint)i);
                        _parent.acCommands.Insert (item, row + max);
                        max++;
                    }
                });

                return true;
            }

            public override NSDragOperation ValidateDrop (NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var pasteBorad = info.DraggingPasteboard;
                // Drops onto a row are refused, so items are only ever moved between rows.
                if (dropOperation == NSTableViewDropOperation.Above && pasteBorad != null && pasteBorad.Types.Contains ("commands")) {
                    return NSDragOperation.Move;
                }
                return NSDragOperation.None;
            }

            public override bool WriteRows (NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                var data = NSKeyedArchiver.ArchivedDataWithRootObject (rowIndexes);
                // The type name has to match the one registered on tvCommands and read in
                // AcceptDrop.
                pboard.DeclareTypes (new string[]{ "commands" }, this);
                pboard.SetDataForType (data, "commands");
                return true;
            }
        }
    }
}
