/*
 * An EditText that keeps earlier versions of its own text on an undo stack by registering itself
 * as its own text watcher. BeforeTextChanged pushes the current text whenever a one-character edit
 * switches between typing and deleting, and remembers the text as it was before each edit.
 * OnTextChanged then pushes that remembered text when a separator, punctuation mark or newline is
 * typed, or when an edit changes more than one character. Undo pops a text and assigns it with
 * _restoreState set, so the change it causes records nothing. The undo stack and the recording
 * flag are saved in a Bundle alongside the base state.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Client.CustomComponents
{
    public sealed class UndoEditText : EditText, ITextWatcher
    {
        private const string RecordingEnabledInstanceState = "IS_RECORDING_ENABLED";
        private const string SuperStateInstanceState = "SUPER_STATE";
        private const string UndoStackInstanceState = "UNDO_STACK";
        private TypingAction _lastAction = TypingAction.None;
        private bool _restoreState;
        private string _startText;
        private UndoStack _undoStack;
        private bool _recordingEnabled;

        public bool RecordingEnabled
        {
            get => _recordingEnabled;
            set => _recordingEnabled = value;
        }

        /// <summary>
        /// Undo checks this first and does nothing when it is false.
        /// </summary>
        public bool CanUndo => _undoStack.Count > 0;

        /// <summary>
        /// Passed straight through to the undo stack.
        /// </summary>
        public int MaxUndoStackSize
        {
            get => _undoStack.MaxSize;
            set => _undoStack.MaxSize = value;
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        /// <summary>
        /// Example: with text "ab", typing "c" pushes "ab" because the last action changes from
        /// None to Typing. Typing a further letter pushes nothing, since the last action is already
        /// Typing.
        /// </summary>
        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
            int difference = after - count;
            if (difference == 1)
            {
                PushState(TypingAction.Typing);
            }

            if (after - count == -1)
            {
                PushState(TypingAction.Deleting);
            }

            // OnTextChanged pushes this pre-edit text.
            _startText = s.ToString();
        }

        public void ClearUndoHistory()
        {
            _undoStack.Clear();
        }

        /// <summary>
        /// The stack is replaced by the saved one; the as cast gives null if the bundle holds no
        /// UndoStack. Recording is switched off while the base view restores its text, so that
        /// restored text is not pushed, and is then set back to its saved value.
        /// </summary>
        public override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is not Bundle bundle)
            {
                base.OnRestoreInstanceState(state);
                return;
            }

            _undoStack = bundle.GetParcelable(UndoStackInstanceState) as UndoStack;

            RecordingEnabled = bundle.GetBoolean(RecordingEnabledInstanceState);

            var superState = bundle.GetParcelable(SuperStateInstanceState) as IParcelable;

            var recordingEnabled = RecordingEnabled;

            if (RecordingEnabled)
                RecordingEnabled = false;

            base.OnRestoreInstanceState(superState);

            RecordingEnabled = recordingEnabled;
        }

        public override IParcelable OnSaveInstanceState()
        {
            var superState = base.OnSaveInstanceState();
            var state = new Bundle();
            state.PutParcelable(SuperStateInstanceState, superState);
            state.PutBoolean(RecordingEnabledInstanceState, RecordingEnabled);
            state.PutParcelable(UndoStackInstanceState, _undoStack);
            return state;
        }

        /// <summary>
        /// Single-character inserts of anything other than a separator, punctuation or newline
        /// return early, as do single-character deletions unless the last action is Typing.
        /// Example: after "abc", typing a space pushes "abc" and resets the last action to None.
        /// </summary>
        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            if (count - before == 1 && _lastAction != TypingAction.Deleting)
            {
                char newChar = s.CharAt(start);
                bool punctuationCondition = char.IsSeparator(newChar) || char.IsPunctuation(newChar);

                if (!punctuationCondition && newChar != '\n')
                {
                    return;
                }
            }

            if (count - before == -1 && _lastAction != TypingAction.Typing)
            {
                return;
            }

            PushUndo(_startText);
        }

        /// <summary>
        /// _lastAction is reset so the next edit starts a new group, and _restoreState makes
        /// PushState and PushUndo ignore the change caused by assigning Text.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }

            _lastAction = TypingAction.None;

            string text = _undoStack.Pop();

            _restoreState = true;

            ClearFocus();

            Text = text;

            _restoreState = false;
        }

        public UndoEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public UndoEditText(Context context) : base(context)
        {
            Initialize();
        }

        public UndoEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public UndoEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public UndoEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        public enum TypingAction
        {
            None,
            Typing,
            Deleting,
        }

        /// <summary>
        /// After a push, the last action is reset to None so that the next one-character edit
        /// pushes again through PushState.
        /// </summary>
        private void PushUndo(string text)
        {
            if (RecordingEnabled == false || _restoreState)
            {
                return;
            }

            _undoStack.Push(text);
            
            _lastAction = TypingAction.None;
        }

        private void Initialize()
        {
            this.AddTextChangedListener(this);

            RecordingEnabled = true;
            _undoStack = new UndoStack();
        }

        /// <summary>
        /// Pushes the current Text only when the kind of edit changes, so a run of typing or a run
        /// of deleting adds just one entry.
        /// </summary>
        private void PushState(TypingAction newAction)
        {
            if (RecordingEnabled == false || _restoreState)
            {
                return;
            }

            if (_lastAction == newAction)
            {
                return;
            }

            _undoStack.Push(Text);

            _lastAction = newAction;
        }
    }
}
