/*
 * A dialog that lets the user reorder the entries of one group and stores that order as sort
 * priorities. The list constructor keeps only connections in the current group, wrapped as
 * ConnectionModel, and AwakeFromNib loads them into the array controller acEntries and sets up the
 * table for drag-and-drop. The Up and Down buttons and row drops all go through Move, which
 * removes the selected rows and reinserts them as one block. OK and Reset both call SaveAsync,
 * which writes priorities inside one data-source batch and reports failure through saveFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SortEntriesViewController")]
    public partial class SortEntriesViewController : BaseViewController
    {
        const string DataEntryDragUTI = "com.daldevel.passwordvaultmanager.dataentryDrag";
        const string SessionDragUTI = "com.daldevel.remotedesktopmanager.sessionDrag";
        /// <summary>
        /// WriteRows stores dragged rows under this type, while the table registration and
        /// AcceptDrop use ConnectionTreeViewController.DragUTI. A drop finds its data only when
        /// both give the same string.
        /// </summary>
        static public string DragUTI => Kernel.ApplicationService.IsRemoteDesktopManager ? SessionDragUTI : DataEntryDragUTI;

        /// <summary>
        /// Set only by the list constructor; LoadConnectionList rebuilds the table from it, which
        /// discards any moves that were not saved.
        /// </summary>
        readonly List<ConnectionModel> connections;

        bool connectionsOverflow;

        /// <summary>
        /// Written by SaveAsync and read by OnBeforeOKClick so the dialog stays open when saving
        /// throws.
        /// </summary>
        bool saveFailed;
        public bool ConnectionsOverflow
        {
            get => connectionsOverflow;
            private set => connectionsOverflow = value;
        }

        public SortEntriesViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]

        public SortEntriesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// currentGroupConnection must be non-null; entries are kept in input order when their
        /// GroupMain equals its GroupMain.
        /// </summary>
        public SortEntriesViewController(IEnumerable<Connection> connections, Connection currentGroupConnection): base("SortEntriesView",NSBundle.MainBundle)
        {
            this.connections = new List<ConnectionModel>();
            foreach (var connection in connections)
            {
                if (connection.GroupMain == currentGroupConnection.GroupMain)
                {
                    this.connections.Add(new ConnectionModel(connection));
                }
            }

            // True at 999 or more kept entries, so exactly 999 counts as overflow.
            this.ConnectionsOverflow = this.connections.Count() >= 999;
        }

 
        
        public SortEntriesView View => (SortEntriesView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Filled before the data source and bindings are attached.
            LoadConnectionList();
            headerView.Title = UIResources.FrmSortEntries_WizardTitle;
            headerView.Image = ImageResources.RibbonSortLarge;
            
            var icolors = new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);
            tvEntries.DataSource = new TableDataSource(this, acEntries);
            tvEntries.RegisterForDraggedTypes(new[] {ConnectionTreeViewController.DragUTI});
            // Binds column 0's image to each model's IconImage, mapped from an image-list index to
            // an image by the transformer.
            tvEntries.TableColumns()[0].Bind( new NSString("Image"), acEntries, "arrangedObjects.IconImage", new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, icolors));
        }


        /// <summary>
        /// Clears the controller, re-adds every model in list order and leaves nothing selected.
        /// </summary>
        public void LoadConnectionList()
        {
            acEntries.Remove(acEntries.ArrangedObjects());

            foreach (var connection in connections)
            {
                acEntries.AddObject(connection);
            }

            acEntries.SelectionIndexes = new NSIndexSet();
        }

        
        public override bool OnBeforeOKClick()
        {
            // If the base check vetoes, nothing is saved.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            SaveAsync(false);

            return !saveFailed;
        }

        void OnDown()
        {
            // Does nothing when there is no selection or the last selected row is already at the
            // bottom.
            if (acEntries.SelectedObjects.Length == 0 || ((int) acEntries.SelectionIndexes.LastIndex + 1) >= acEntries.ArrangedObjects().Length)
                return;
            
            Move((int) acEntries.SelectionIndexes.FirstIndex + 1);
        }

        /// <summary>
        /// index is a position in the list after the selected rows are removed. Selected rows are
        /// reinserted in selection order as one contiguous block, which also closes any gaps in the
        /// selection. Example: with rows 2–3 of 5 selected, Down calls Move(3); removal leaves 3
        /// rows, and reinserting at 3 and 4 puts them at the bottom.
        /// </summary>
        void Move(nint index)
        {
            var selectedObjs = acEntries.SelectedObjects.Select(x => x as ConnectionModel).ToArray();
            
            acEntries.Remove(selectedObjs);

            var objs = acEntries.ArrangedObjects();

            nint i = -1;
            
            foreach (ConnectionModel model in selectedObjs)
            {
                // Clamps to the count taken after removal, so an index past the end appends the
                // block.
                if (index > objs.Length) index = objs.Length;

                if (i == -1)
                {
                    //Inserts selected model at the appropriate index location
                    acEntries.Insert(model, index); 
                
                    i = index;
                }
                else //Inserts successive items after last location
                {
                    acEntries.Insert(model, i + 1);
                    
                    i = i + 1;
                }
            }
            
            // Reselecting the moved models keeps repeated Up or Down presses working on the same
            // block.
            acEntries.SelectedObjects = selectedObjs;
        }

        void OnUp()
        {
            // Stops when the first selected row is already row 0. For rows 2–3, Move(1) places
            // them at rows 1–2.
            if (acEntries.SelectedObjects.Length == 0 || ((int) acEntries.SelectionIndexes.FirstIndex - 1) == -1)
                return;

            Move((int) acEntries.SelectionIndexes.FirstIndex - 1);
        }

        /// <summary>
        /// Without reset, the first row gets the entry count and each later row one less; with 3
        /// rows that gives 3, 2, 1. With reset, every row gets 0. Only rows whose priority changes
        /// are saved, and EndBatch in finally closes the batch on every path.
        /// </summary>
        void SaveAsync(bool reset)
        {
            var resets = reset;

            saveFailed = false;

            var entries = acEntries.ArrangedObjects();

            int value = 0;

            if (!resets)
                value = entries.Length;

            Kernel.ConnectionService.DataSource.BeginBatch();

            try
            {
                Kernel.UIService.ShowWaitProgress(MsgResources.Saving, () =>
                {
                    for (var i = 0; i < entries.Length; i++)
                    {
                        var connection = entries[i] as ConnectionModel;
                        if (connection == null)
                            continue;

                        if (connection.SortPriority != value)
                        {
                            connection.SortPriority = value;

                            Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, connection.Connection, null, ConnectionDataSourceDestination.All, true, false);
                        }

                        if (!resets)
                            value--;
                    }
                });
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
                saveFailed = true;
            }
            finally
            {
                Kernel.ConnectionService.DataSource.EndBatch();
            }
        }

        partial void ButDownClick(NSObject sender)
        {
            OnDown();
        }

        partial void ButResetClick(NSObject sender)
        {
            SaveAsync(true);
            
            // Closes with DialogResult.None whatever saveFailed ends up as.
            DialogHost.Close(System.Windows.Forms.DialogResult.None);
        }

        partial void ButUpClick(NSObject sender)
        {
            OnUp();
        }

        /// <summary>
        /// Implements drag reordering. WriteRows archives the dragged row indexes to the
        /// pasteboard, and AcceptDrop unarchives them, selects those rows and hands an adjusted
        /// target row to Move.
        /// </summary>
        class TableDataSource : NSTableViewDataSource
        {
            readonly NSArrayController dataSource;
            readonly SortEntriesViewController parent;
            public TableDataSource(SortEntriesViewController parent, NSArrayController dataSource)
            {
                this.parent = parent;
                this.dataSource = dataSource;
            }

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                if (row < 0)
                {
                    return false;
                }

                var index = info.DraggingPasteboard.GetDataForType(ConnectionTreeViewController.DragUTI);
                var sortIndexSet = NSKeyedUnarchiver.UnarchiveObject(index) as NSIndexSet;

                dataSource.SelectionIndexes = sortIndexSet;
                
                // A drop anywhere from the first to the last dragged row is refused.
                if ((nuint)row >= sortIndexSet.FirstIndex && (nuint)row <= sortIndexSet.LastIndex)
                {
                    return false;
                }
                else if ((nuint)row >= sortIndexSet.LastIndex)
                {
                    row = row - (int)sortIndexSet.Count;
                }

                parent.Move(row);

                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Only drops between rows are accepted, and only as moves; dropping onto a row is
                // refused.
                if(dropOperation == NSTableViewDropOperation.Above)
                {
                    return NSDragOperation.Move;
                }
                return NSDragOperation.None;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                var archivedData = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
                var b = pboard.SetDataForType(archivedData, DragUTI);
                // Always returns true, so any selection of rows can start a drag.
                return true;
            }

            
        }
    }
}
