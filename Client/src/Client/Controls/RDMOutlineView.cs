/*
 * An outline view whose copy:, delete:, move: and paste: commands run caller-supplied actions.
 * Each Set*Action call stores an action and an optional enabled check. RespondsToSelector reports
 * a command as supported when its action is set and its check is absent or returns true, and
 * otherwise defers to NSOutlineView. The exported handlers run the action with the sender, or play
 * a sound when no action is set or its check returns false.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using ObjCRuntime;
using System;
using Foundation;

namespace Client.Controls
{
    [Register("RDMOutlineView")]
    public class RDMOutlineView : NSOutlineView
    {
        private Func<bool> _copyEnabled;
        private Func<bool> _deleteEnabled;
        private Func<bool> _moveEnabled;
        private Func<bool> _pasteEnabled;
        private Action<NSObject> _copyAction;
        private Action<NSObject> _deleteAction;
        private Action<NSObject> _moveAction;
        private Action<NSObject> _pasteAction;

        #region Constructors
        public RDMOutlineView(NSObjectFlag t) : base(t)
        {
        }

        public RDMOutlineView(IntPtr handle) : base(handle)
        {
        }

        public RDMOutlineView() : base()
        {
        }

        public RDMOutlineView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        public override bool RespondsToSelector(Selector sel)
        {
            if (sel != null)
            {
                switch(sel.Name)
                {
                    case "delete:":
                        // An action without a check counts as enabled; a check returning false
                        // answers false here instead of falling back to the base answer.
                        if (_deleteAction != null) return _deleteEnabled?.Invoke() ?? true;
                        break;
                    case "copy:":
                        if (_copyAction != null) return _copyEnabled?.Invoke() ?? true;
                        break;
                    case "move:":
                        if (_moveAction != null) return _moveEnabled?.Invoke() ?? true;
                        break;
                    case "paste:":
                        if (_pasteAction != null) return _pasteEnabled?.Invoke() ?? true;
                        break;
                    default:
                        break;
                }
            }

            // Null selectors, other names, and commands whose action is unset get the base answer.
            return base.RespondsToSelector(sel);
        }

        #region Public Methods
        /// <summary>
        /// Each call replaces both the action and its check, so omitting enabled clears an earlier
        /// check, and a null action turns the command off.
        /// </summary>
        public void SetCopyAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            _copyAction = action;
            _copyEnabled = enabled;
        }

        public void SetDeleteAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            _deleteAction = action;
            _deleteEnabled = enabled;
        }

        public void SetMoveAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            _moveAction = action;
            _moveEnabled = enabled;
        }

        public void SetPasteAction(Action<NSObject> action, Func<bool> enabled = null)
        {
            _pasteAction = action;
            _pasteEnabled = enabled;
        }
        #endregion

        #region Menu Actions
        [Export("copy:")]
        private void Copy(NSObject sender)
        {
            // The check is evaluated again at call time by the same rule as RespondsToSelector: a
            // null check counts as enabled and only false blocks the action.
            if (_copyAction == null || _copyEnabled?.Invoke() == false)
            {
                SoundHelper.FunkSound.Play();
                return;
            }
            _copyAction(sender);
        }

        [Export("delete:")]
        private void Delete(NSObject sender)
        {
            if (_deleteAction == null || _deleteEnabled?.Invoke() == false)
            {
                SoundHelper.FunkSound.Play();
                return;
            }
            _deleteAction(sender);
        }

        [Export("move:")]
        private void Move(NSObject sender)
        {
            if (_moveAction == null || _moveEnabled?.Invoke() == false)
            {
                SoundHelper.FunkSound.Play();
                return;
            }
            _moveAction(sender);
        }

        [Export("paste:")]
        private void Paste(NSObject sender)
        {
            if (_pasteAction == null || _pasteEnabled?.Invoke() == false)
            {
                SoundHelper.FunkSound.Play();
                return;
            }
            _pasteAction(sender);
        }
        #endregion
    }
}
