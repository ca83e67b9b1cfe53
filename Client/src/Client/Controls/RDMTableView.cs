/*
 * Table view whose copy, paste, move and delete commands and Find-panel search come from the owner
 * as delegates. Each Set…Action call stores an action and an optional enabled check.
 * RespondsToSelector reports the standard selector as handled only when the action is set and its
 * check passes, which is what AppKit's menu validation sees. The exported handlers run the action,
 * or play the Funk sound when the action is missing or disabled. CanBecomeFirstResponder controls
 * whether the table can take focus.
 */
using System;
using AppKit;
using static Daldevel.RemoteDesktopManager.SoundHelper;
using Foundation;
using ObjCRuntime;

namespace Client.Controls
{
    [Register("RDMTableView")]
    public class RDMTableView : NSTableView
    {
        /// <summary>
        /// Defaults to true. AcceptsFirstResponder returns it, so setting it to false keeps the
        /// table from taking keyboard focus.
        /// </summary>
        private bool canBecomeFirstResponder = true;

        /// <summary>
        /// Optional enabled checks. A null check means the matching action is always allowed once
        /// it is set.
        /// </summary>
        private Func<bool> canCopy;
        private Func<bool> canDelete;
        private Func<bool> canMove;
        private Func<bool> canPaste;
        private Action<NSObject> copyAction;
        private Action<NSObject> deleteAction;
        private Action<NSObject> moveAction;
        private Action<NSObject> pasteAction;
        private Action<NSObject> searchAction;

        public bool CanBecomeFirstResponder
        {
            get
            {
                return this.canBecomeFirstResponder;
            }

            set
            {
                this.canBecomeFirstResponder = value;
            }
        }

        public RDMTableView(NSObjectFlag t) : base(t)
        {
        }

        public RDMTableView(IntPtr handle) : base(handle)
        {
        }

        public RDMTableView()
        {
        }

        public RDMTableView(NSCoder coder) : base(coder)
        {
        }

        public override bool AcceptsFirstResponder()
        {
            return this.CanBecomeFirstResponder;
        }

        public override bool RespondsToSelector(Selector sel)
        {
            if (sel != null)
            {
                var name = sel.Name;

                // When the matching action is unset, control falls through to the base class, so
                // the table answers as its superclass would.
                if (name == "copy:")
                {
                    if (this.copyAction != null)
                    {
                        return this.canCopy == null || this.canCopy();
                    }
                }
                else if (name == "paste:")
                {
                    if (this.pasteAction != null)
                    {
                        return this.canPaste == null || this.canPaste();
                    }
                }
                else if (name == "move:")
                {
                    if (this.moveAction != null)
                    {
                        return this.canMove == null || this.canMove();
                    }
                }
                else if (name == "delete:")
                {
                    if (this.deleteAction != null)
                    {
                        return this.canDelete == null || this.canDelete();
                    }
                }
            }

            return base.RespondsToSelector(sel);
        }

        /// <summary>
        /// Passing a null action turns the command off. A later call replaces both the action and
        /// its check.
        /// </summary>
        public void SetCopyAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            this.copyAction = action;
            this.canCopy = enabled;
        }

        public void SetDeleteAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            this.deleteAction = action;
            this.canDelete = enabled;
        }

        public void SetMoveAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            this.moveAction = action;
            this.canMove = enabled;
        }

        public void SetPasteAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            this.pasteAction = action;
            this.canPaste = enabled;
        }

        public void SetSearchAction(Action<NSObject> action)
        {
            this.searchAction = action;
        }

        [Export("copy:")]
        private void Copy(NSObject sender)
        {
            // Tests the same condition as RespondsToSelector again before running. If it fails,
            // the Funk alert sound signals that the command is unavailable.
            if (this.copyAction != null && (this.canCopy == null || this.canCopy()))
            {
                this.copyAction(sender);
            }
            else
            {
                FunkSound.Play();
            }
        }

        [Export("delete:")]
        private void Delete(NSObject sender)
        {
            if (this.deleteAction != null && (this.canDelete == null || this.canDelete()))
            {
                this.deleteAction(sender);
            }
            else
            {
                FunkSound.Play();
            }
        }

        [Export("move:")]
        private void Move(NSObject sender)
        {
            if (this.moveAction != null && (this.canMove == null || this.canMove()))
            {
                this.moveAction(sender);
            }
            else
            {
                FunkSound.Play();
            }
        }

        [Export("paste:")]
        private void Paste(NSObject sender)
        {
            if (this.pasteAction != null && (this.canPaste == null || this.canPaste()))
            {
                this.pasteAction(sender);
            }
            else
            {
                FunkSound.Play();
            }
        }

        [Export("performFindPanelAction:")]
        private void PerformFindPanelAction(NSObject sender)
        {
            var menuItem = sender as NSMenuItem;

            // Only a menu item whose tag is 1 starts the search. Any other sender or tag returns
            // silently, without the alert sound.
            if (menuItem == null || menuItem.Tag != 1)
            {
                return;
            }

            // Unlike the other commands, search has no enabled check and is not covered by
            // RespondsToSelector.
            if (this.searchAction != null)
            {
                this.searchAction(sender);
            }
            else
            {
                FunkSound.Play();
            }
        }
    }
}
