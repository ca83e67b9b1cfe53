/*
 * Lets the user reorder, or drop entries from, a list of connections before confirming. The list
 * given to the constructor is wrapped item by item in PLObject instances and loaded into the
 * acPlayList array controller when the nib wakes. The Delete, MoveUp and MoveDown actions edit
 * that controller, and OnBeforeOKClick copies the arranged order back into the same List object,
 * so the caller sees the result in the list it passed in.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListOrderEditorViewController")]
    public class PlayListOrderEditorViewController : BaseViewController
    {
        #region SubClass

        /// <summary>
        /// Adapter exposing a connection's group, name and large image as key-value coding keys for
        /// table column bindings.
        /// </summary>
        class PLObject : NSObject
        {
            public Connection Connection { get; private set; }

            public PLObject(Connection connection)
            {
                Connection = connection;
            }

            [Export("group")]
            string Group
            {
                get
                {
                    return Connection.Group;
                }
            }

            [Export("image")]
            NSImage Image
            {
                get
                {
                    // Loads the image on every read instead of caching it; the cast expects the
                    // manager to return an NSImage.
                    return (NSImage)CustomImageManager.LoadCustomLargeImage(Connection.ImageName);
                }
            }

            [Export("name")]
            string Name
            {
                get
                {
                    return Connection.Name;
                }
            }
        }

        #endregion

        #region Fields

        private List<Connection> _connections;

        #endregion

        #region Inherited Methods

        public PlayListOrderEditorViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PlayListOrderEditorViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Stores the caller's list by reference; OnBeforeOKClick later clears and refills it in
		/// place.
		/// </summary>
		public PlayListOrderEditorViewController(List<Connection> selectedConnections) : base("PlayListOrderEditorView", NSBundle.MainBundle)
		{
            Connections = selectedConnections;	
		}

        public List<Connection> Connections
        {
            get
            {
                return _connections;
            }

            set
            {
                _connections = value;
            }
        }

        public new PlayListOrderEditorView View => (PlayListOrderEditorView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // A null or empty list leaves the array controller with no rows.
            if (Connections != null)
            {
                if (Connections.Count > 0)
                {
                    foreach (Connection connection in Connections)
                    {
                        acPlayList.AddObject(new PLObject(connection));
                    }
                }
            }
        }
        
        public override bool OnBeforeOKClick()
        {
            // If every row was deleted, Connections keeps its old contents instead of being
            // emptied.
            if (acPlayList.ArrangedObjects().Length > 0)
            {
                Connections.Clear();

                // ArrangedObjects is the order shown to the user, so that order becomes the new
                // list order.
                foreach (PLObject obj in acPlayList.ArrangedObjects())
                {
                    Connections.Add(obj.Connection);
                }
            }

            return base.OnBeforeOKClick();
        }
        #endregion

        #region Outlets

        [Action("but_Delete:")]
        void Delete(NSObject sender)
        {
            if (acPlayList.SelectedObjects.Length > 0)
            {
                // Only the first selected object is removed, even when several rows are selected.
                acPlayList.Remove(acPlayList.SelectedObjects[0]);
            }
        }

        [Action("but_MoveDown:")]
        void MoveDown(NSObject sender)
        {
            if (acPlayList.SelectedObjects.Length == 0)
                return;
            var selectedItem = acPlayList.SelectedObjects[0] as PLObject;
            int index = (int)acPlayList.SelectionIndex;
            // The last row cannot move down. Example: three rows with row 0 selected: removing it
            // leaves two, and inserting at index 1 puts it between them, one step lower.
            if (index < acPlayList.ArrangedObjects().Length - 1)
            {
                acPlayList.Remove(selectedItem);
                acPlayList.Insert(selectedItem, index + 1);
            }
        }

        [Action("but_MoveUp:")]
        void MoveUp(NSObject sender)
        {
            if (acPlayList.SelectedObjects.Length == 0)
                return;
            var selectedItem = acPlayList.SelectedObjects[0] as PLObject;
            int index = (int)acPlayList.SelectionIndex;
            // Row 0 cannot move up; otherwise the item is removed and reinserted one place
            // earlier.
            if (index > 0)
            {
                acPlayList.Remove(selectedItem);
                acPlayList.Insert(selectedItem, index - 1);
            }
        }

        [Outlet]
        private NSArrayController acPlayList { get; set; }

        [Outlet]
        private NSTableView tvPlayList { get; set; }

        /// <summary>
        /// Disposes the outlet wrappers and nulls them so later null checks treat them as gone.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acPlayList != null)
            {
                acPlayList.Dispose();
                acPlayList = null;
            }

            if (tvPlayList != null)
            {
                tvPlayList.Dispose();
                tvPlayList = null;
            }
        }

        #endregion
    }
}
