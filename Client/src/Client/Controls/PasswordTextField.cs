/*
 * Password field that reveals its text by swapping its cell between the original secure cell and a
 * plain text cell, both kept for the control's lifetime. ShowText, SecureText and ToggleTextShown
 * all set ShowsText, whose setter sends the key-value notifications by hand and then calls
 * ToggleTextVisible to move the text, editing flags and selection onto the other cell. The control
 * is its own delegate, so a whole-field replacement with surrounding whitespace is trimmed before
 * it is stored.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;

namespace Client.Controls
{
    [Register("PasswordTextField")]
    public class PasswordTextField : NSSecureTextField
    {
        #region Fields

        /// <summary>
        /// Taken from the cell the base class created, and swapped back in when the text is hidden
        /// again.
        /// </summary>
        private NSSecureTextFieldCell _secureTextFieldCell;
        private bool _showsText;
        /// <summary>
        /// Cell of a throwaway NSTextField, created once and reused on every reveal.
        /// </summary>
        private NSTextFieldCell _plainTextFieldCell;

        #endregion

        #region Constructors

        public PasswordTextField(IntPtr handle) : base(handle)
        {
            InitializeCommon();
        }

        public PasswordTextField(CGRect frameRect) : base(frameRect)
        {
            InitializeCommon();
        }

        public PasswordTextField(NSObjectFlag t) : base(t)
        {
            InitializeCommon();
        }

        public PasswordTextField() : base()
        {
            InitializeCommon();
        }

        public PasswordTextField(NSCoder coder) : base(coder)
        {
            InitializeCommon();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns false for showsText because its setter calls WillChangeValue and DidChangeValue
        /// itself; automatic notification as well would report each change twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // don't self-notify for showsText
            if (key == "showsText")
                return false;

            // for everything else, default behavior
            return true;
        }

        /// <summary>
        /// Bindings the plain cell exposes are mirrored onto it so the revealed field stays tied to
        /// the same bound value; any other binding is set on the control only.
        /// </summary>
        [Obsolete]
        public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            // First, give the superclass our bindings
            base.Bind(binding, observable, keyPath, options);

            // then configure our plainTextFieldCell to have similar bindings
            if (_plainTextFieldCell.ExposedBindings().Contains(binding.ToNSString()))
                _plainTextFieldCell.Bind(binding, observable, keyPath, options);
        }

        public void SecureText()
        {
            ShowsText = false;
        }

        [Export("textView:shouldChangeTextInRange:replacementString:")]
        public bool ShouldChangeTextInRange(NSTextView textView, NSRange affectedCharRange, string replacementString)
        {
            bool shouldChange = true;

            if (affectedCharRange.Location == 0 && affectedCharRange.Length == textView.TextStorage.Length) // Due to delegate, only works for TextField
            {
                // Example: pasting " abc " over the whole text trims to "abc", which differs, so
                // the edit is refused and "abc" is stored instead; pasting "abc" passes through
                // unchanged.
                string replacementStringTrimmed = replacementString.Trim();
                if (replacementStringTrimmed != replacementString)
                {
                    shouldChange = false;

                    // With a value binding, the trimmed string goes to the observed object's key
                    // path so the model receives it; without one it goes straight into
                    // StringValue.
                    NSDictionary infos = GetBindingInfo(AppkitConstants.NSValueBinding);
                    if (infos != null)
                    {
                        infos.ObjectForKey(AppkitConstants.NSObservedObjectKey)
                            .SetValueForKeyPath(new NSString(replacementStringTrimmed), (NSString)infos.ObjectForKey(AppkitConstants.NSObservedKeyPathKey));
                    }
                    else
                    {
                        StringValue = replacementStringTrimmed;
                    }
                }
            }

            return shouldChange;
        }

        public void ShowText()
        {
            ShowsText = true;
        }

        public void ToggleTextShown()
        {
            ShowsText = !ShowsText;
        }

        #endregion

        [Export("showsText")]
        public bool ShowsText
        {
            get
            {
                return _showsText;
            }
            set
            {
                if (_showsText != value)
                {
                    WillChangeValue("showsText");
                    _showsText = value;
                    DidChangeValue("showsText");

                    ToggleTextVisible(_showsText);
                }
            }
        }

        private void InitializeCommon()
        {
            _secureTextFieldCell = (NSSecureTextFieldCell)Cell;
            _plainTextFieldCell = new NSTextField().Cell;
            WeakDelegate = this;
        }

        private void ToggleTextVisible(bool showsText)
        {
            NSValue selectedRange = null;
            if (CurrentEditor != null)
            {
                selectedRange = (NSValue)CurrentEditor.ValueForKey((NSString)"selectedRange");
            }

            NSTextFieldCell newCell = showsText ? _plainTextFieldCell : (NSTextFieldCell)_secureTextFieldCell;
            // The incoming cell takes the control's current alignment, editable and enabled state,
            // because it was not the active cell while these may have changed.
            newCell.Alignment = Alignment;
            newCell.Editable = Editable;
            newCell.Enabled = Enabled;

            // Read before the swap, because the incoming cell carries its own value and would
            // otherwise replace the text.
            var stringValue = StringValue;

            Cell = newCell;
            NeedsDisplay = true;
            StringValue = stringValue;

            // Taking first responder again lets editing continue in the swapped cell, after which
            // the selection read earlier is applied to the current editor.
            if (Window != null)
            {
                var d = Window.MakeFirstResponder(this);
            }

            if (selectedRange != null)
            {
                CurrentEditor.SelectedRange = selectedRange.RangeValue;
            }
        }
    }
}
