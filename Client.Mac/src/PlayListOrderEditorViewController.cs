/*
 * Lets the user reorder or remove the connections of a play list. Each connection passed to the
 * constructor is wrapped in an object that exposes its group, name and image to the bindings of
 * the array controller and table view. The Delete, Move Up and Move Down buttons change only the
 * controller's rows. On OK the arranged rows are written back into the same list instance,
 * replacing its contents, so the caller sees the new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(PlayListOrderEditorViewController))]
    public partial class PlayListOrderEditorViewController : BaseViewController
    {
        /// <summary>
        /// The caller's list; on OK it is changed in place, not replaced.
        /// </summary>
        public List<Connection> Connections { get; set; }

        #region Constructors

        // Called when created from unmanaged code
        public PlayListOrderEditorViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PlayListOrderEditorViewController(NSCoder coder) : base(coder)
        {
        }


        public PlayListOrderEditorViewController(List<Connection> selectedConnections) : base("PlayListOrderEditorViewController", NSBundle.MainBundle)
        {
            this.Connections = selectedConnections;
        }

        public new PlayListOrderEditorView View
        {
            get { return (PlayListOrderEditorView)base.View; }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // With no list or an empty one, the table stays empty.
            if (Connections == null) return;
            if (Connections.Count <= 0) return;

            foreach (var connection in Connections)
            {
                this.acPlayList.AddObject(new PlayListOrderEditorViewControllerObject(connection));
            }
        }

        public override bool OnBeforeOKClick()
        {
            // With no rows left, the list keeps its previous contents, so deleting every row and
            // pressing OK leaves it as it was.
            if (this.acPlayList.ArrangedObjects().Length == 0) return base.OnBeforeOKClick();

            Connections.Clear();
            foreach (PlayListOrderEditorViewControllerObject items in this.acPlayList.ArrangedObjects())
            {
                Connections.Add(items.Connection);
            }

            return base.OnBeforeOKClick();
        }

        #region actions

        [Outlet] NSArrayController acPlayList { get; set; }
        [Outlet] NSTableView tvPlayList { get; set; }

        /// <summary>
        /// Removes only the first selected object, even when several rows are selected.
        /// </summary>
        [Action("but_Delete:")]
        void but_Delete(Foundation.NSObject sender)
        {
            if (this.acPlayList.SelectedObjects.Length == 0) return;

            this.acPlayList.Remove(acPlayList.SelectedObjects[0]);
        }

        [Action("but_MoveDown:")]
        void but_MoveDown(Foundation.NSObject sender)
        {
            if (this.acPlayList.SelectedObjects.Length == 0) return;
            PlayListOrderEditorViewControllerObject obj = this.acPlayList.SelectedObjects[0] as PlayListOrderEditorViewControllerObject;
            int index = (int)this.acPlayList.SelectionIndex;
            // Moving needs a row below: the object is removed and then inserted one past its old
            // index. For rows A, B, C with B selected at 1, removal gives A, C and inserting at 2
            // gives A, C, B.
            if (index < (this.acPlayList.ArrangedObjects().Length -1))
            {
                this.acPlayList.Remove(obj);
                this.acPlayList.Insert(obj, index + 1);
            }
        }

        [Action("but_MoveUp:")]
        void but_MoveUp(Foundation.NSObject sender)
        {
            if (this.acPlayList.SelectedObjects.Length == 0) return;
            PlayListOrderEditorViewControllerObject obj = this.acPlayList.SelectedObjects[0] as PlayListOrderEditorViewControllerObject;
            int index = (int)this.acPlayList.SelectionIndex;
            // For rows A, B, C with B at 1, removal gives A, C and inserting at 0 gives B, A, C.
            // The top row cannot move.
            if (index > 0)
            {
                this.acPlayList.Remove(obj);
                this.acPlayList.Insert(obj, index - 1);
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (this.acPlayList != null)
            {
                this.acPlayList.Dispose();
                this.acPlayList = null;
            }
            if (this.tvPlayList != null)
            {
                this.tvPlayList.Dispose();
                this.tvPlayList = null;
            }
        }
        #endregion

        /// <summary>
        /// Exposes connection fields under the keys group, image and name for the table bindings.
        /// The image is loaded again on every read of that key.
        /// </summary>
        class PlayListOrderEditorViewControllerObject : NSObject
        {
            [Export("group")]
            private string Group => this.Connection.Group;

            [Export("image")]
            private NSImage Image => Managers.CustomImageManager.LoadCustomLargeImage(this.Connection.ImageName).ToNSImage();

            public Connection Connection { get; private set; }

            [Export("name")]
            private string Name => this.Connection.Name;

            public PlayListOrderEditorViewControllerObject(Connection connection)
            {
                Connection = connection;
            }
        }
    }

}
