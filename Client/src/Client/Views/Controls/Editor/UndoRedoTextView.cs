/*
 * Adds snapshot-based undo and redo to a GTK text view. Every insert or delete in the buffer
 * pushes the whole text, the cursor offset and the vertical scroll onto an undo stack, and empties
 * the redo stack. Undo moves the top snapshot to the redo stack and shows the one beneath it,
 * while Redo moves a snapshot back and shows it. The isUndoRedo flag stops the two handlers from
 * recording the buffer edits that Undo and Redo make themselves. Ctrl+Z and Ctrl+Y reach these
 * methods through the key handler.
 */
using System.Collections.Generic;

using static Daldevel.RemoteDesktopManager.Kernel;

using Gtk;

namespace Client.Views.Controls.Editor
{
    public class UndoRedoTextView : TextView
    {
        private readonly Stack<Change> undoPile;
        private readonly Stack<Change> redoPile;
        /// <summary>
        /// Set to true only while Undo or Redo replaces Buffer.Text, because that replacement
        /// raises the same insert and delete events as typing does.
        /// </summary>
        private bool isUndoRedo;

        public UndoRedoTextView(System.IntPtr raw)
            : base(raw)
        {
            undoPile = new Stack<Change>();
            redoPile = new Stack<Change>();

            Buffer.InsertText += OnChanges;
            Buffer.DeleteRange += OnDeletion;
            KeyPressEvent += OnKeyPress;
        }

        /// <summary>
        /// This is true as soon as any snapshot was ever recorded, even if undoing later brought
        /// the text back to what it was before.
        /// </summary>
        public bool Modified => redoPile.Count > 0 || undoPile.Count > 0;

        public void Undo()
        {
            // Undo needs at least two snapshots, because the top one is moved away and the one
            // below is displayed. For example, with the stack A, B, C (C on top), C goes to redo
            // and B is shown.
            if (undoPile.Count <= 1)
            {
                return;
            }

            isUndoRedo = true;

            Vadjustment.Value = 0;

            var change = undoPile.Pop();
            redoPile.Push(change);

            change = undoPile.Peek();
            Buffer.Text = change.Text;
            Buffer.PlaceCursor(Buffer.GetIterAtOffset(change.OffSet));

            Vadjustment.Value = change.ScrollPosition;
            isUndoRedo = false;
        }

        public void Redo()
        {
            // The popped snapshot returns to the top of undoPile and becomes the shown text.
            if (redoPile.Count == 0)
            {
                return;
            }

            isUndoRedo = true;
            Vadjustment.Value = 0;

            var change = redoPile.Pop();
            undoPile.Push(change);

            Buffer.Text = change.Text;
            Buffer.PlaceCursor(Buffer.GetIterAtOffset(change.OffSet));

            Vadjustment.Value = change.ScrollPosition;

            isUndoRedo = false;
        }

        private void OnChanges(object sender, System.EventArgs args)
        {
            if (isUndoRedo)
            {
                return;
            }

            // Each edit stores a full copy of the text, not a difference, so memory grows with the
            // size of the document times the number of edits.
            undoPile.Push(new Change(Buffer.Text, Buffer.CursorPosition, Vadjustment.Value));
            // Any new edit drops the redo history, so Redo only works directly after Undo and
            // before any further typing.
            redoPile.Clear();
        }

        private void OnDeletion(object sender, System.EventArgs args)
        {
            if (isUndoRedo)
            {
                return;
            }

            undoPile.Push(new Change(Buffer.Text, Buffer.CursorPosition, Vadjustment.Value));
            redoPile.Clear();
        }

        private void OnKeyPress(object sender, KeyPressEventArgs args)
        {
            // Only Z and Y are acted on while Control is held. The event is not marked as handled
            // here.
            if (UIService.ControlPressed)
            {
                if (args.Event.Key == Gdk.Key.z)
                {
                    Undo();
                }
                else if (args.Event.Key == Gdk.Key.y)
                {
                    Redo();
                }
            }
        }

        /// <summary>
        /// Immutable snapshot of the text, the cursor offset and the vertical scroll value,
        /// restored as a whole by Undo and Redo.
        /// </summary>
        private class Change
        {
            public Change(string text, int offSet, double scrollPosition)
            {
                Text = text;
                OffSet = offSet;
                ScrollPosition = scrollPosition;
            }

            public string Text { get; }
            public int OffSet { get; }
            public double ScrollPosition { get; }
        }
    }
}
