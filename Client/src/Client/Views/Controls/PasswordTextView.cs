/*
 * A read-only Gtk TextView holds a password in a SecureString and shows a fixed mask of invisible
 * characters until the user reveals it. Revealing goes through ForceReveal. It checks the engine's
 * permissions, asks for a comment and records the view on the first reveal for a connection, and
 * then swaps the buffer between the mask and the plain text. The Password getter chooses what to
 * return from the modified flag, the revealed flag and the stored secure value, so buffer writes,
 * the Changed handler and those flags must stay in step. A button or check button passed at
 * construction toggles the state.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Client.Views.Controls
{
    public class PasswordTextView : TextView
    {
        /// <summary>
        /// Wires a reveal button: each click toggles visibility, and when the button is a
        /// PasswordVisibilityButton its icon and tooltip follow the new state. A null button leaves
        /// the view without these handlers.
        /// </summary>
        public PasswordTextView(IntPtr raw, Button button) : this(raw)
        {
            if (button == null)
            {
                return;
            }

            button.Clicked += (sender, args) => this.RevealPassword();
            // Assigning replaces any callback set earlier, because IsVisibilityChanged is a single
            // Action property, not an event.
            this.IsVisibilityChanged += o =>
            {
                if (!(o is PasswordTextView text))
                    return;

                if (button is PasswordVisibilityButton visibility)
                {
                    visibility.UpdateVisibility(text.Visibility);
                }
            };

            var entry = new Entry(string.Empty) {Visibility = false};
            this.InvisibleCharacter = entry.InvisibleChar;
            entry.Dispose();
        }
        
        public PasswordTextView(IntPtr raw, CheckButton chkButton) : this(raw)
        {
            if (chkButton == null)
            {
                return;
            }

            if (this.TouchConnection != null)
                this.Visibility = !chkButton.Active;

            // Each toggle goes through ForceReveal, so a denied permission or a cancelled comment
            // prompt leaves the text hidden even though the check button has changed.
            chkButton.Toggled += (sender, args) =>
            {
                // When checkbox is checked, the password is hidden.
                this.ForceReveal(!chkButton.Active);
            };
        }

        /// <summary>
        /// Fields that are not sensitive-only use the engine's Security.AllowRevealPassword, which
        /// gets true as its second argument when no connection is set. Sensitive-only fields ask
        /// the parent engine's role for CanViewSensitiveInformation on the connection.
        /// </summary>
        public bool AllowRevealPassword => !this.IsSensitiveOnly ? this.CanViewPassword(this.TouchConnection) : WidgetUtils.GetParentTouchEngine(this).Role.CanViewSensitiveInformation(this.TouchConnection);

        public bool IsSensitiveOnly { get; set; }

        /// <summary>
        /// Starts as not editable. The mask character comes from a hidden Gtk Entry's InvisibleChar
        /// so the mask matches a normal password entry, and the temporary entry is disposed at
        /// once.
        /// </summary>
        public PasswordTextView(IntPtr raw) : base(raw)
        {
            this.Editable = false;
            this.FocusOnClick = true;
            var maskEntry = new Entry(string.Empty) {Visibility = false};
            this.InvisibleCharacter = maskEntry.InvisibleChar;
            maskEntry.Dispose();
            this.CopyClipboard += OnClipboardCopy;
            this.Buffer.Changed += OnChanged;
            this.KeyPressEvent += OnKeyPressEvent;
            // An attempt to edit while the text is hidden and not editable shows a notification.
            this.Buffer.UserActionBegun += (sender, args) =>
            {
                if (!this.isRevealed && !this.Editable)
                {
                    UIManager.ShowNotificationMessage(MsgResources.AHiddenPasswordCannotBeEditedPleaseRevealThePasswordFirst, this);
                }
            };
        }

        public Action<object> IsVisibilityChanged { get; set; }
        public const string DefaultValueConsts = "********";
        /// <summary>
        /// Created on first use, made read-only, then shared as the value for every empty password.
        /// </summary>
        private static SecureString emptySecureString;
        public static SecureString EmptySecureString
        {
            get
            {
                if (emptySecureString == null)
                {
                    emptySecureString = new SecureString();
                    emptySecureString.MakeReadOnly();
                }
                return emptySecureString;
            }
        }

        /// <summary>
        /// Set after the first successful reveal with a connection, so the comment prompt and the
        /// view record happen at most once per instance.
        /// </summary>
        private bool hasTouchedPassword = false;
        /// <summary>
        /// Set by OnChanged on every buffer change and cleared after each write from the Password
        /// setter or ForceReveal, so it is true only after edits made since then.
        /// </summary>
        private bool modified;
        private bool isRevealed;
        private SecureString password;
        private char InvisibleCharacter;

        /// <summary>
        /// Write-only from outside; while null, a reveal makes no comment prompt and no view
        /// record.
        /// </summary>
        public Connection TouchConnection
        {
            private get;
            set;
        }

        public string Password
        {
            get
            { 
                // While hidden and edited, the buffer mixes mask characters and typed text. If it
                // begins with six '*' characters, leading '*' are trimmed and the rest is appended
                // to the stored value: stored "abc" with buffer "********x" gives "abcx". Any
                // other buffer text is returned as it stands.
                if (this.modified && !this.isRevealed)
                {
                    string ret;

                    // Handle the nasty case where the '*' token is prefixing the password, causing the textview
                    // to not update the modified flag even when the first character of the password is edited.
                    if (this.Buffer.Text.StartsWith("******"))
                    {
                        ret = Buffer.Text.TrimStart('*');
                        ret = FromSecureString(this.password) + ret;
                    }
                    else
                    {
                        ret = Buffer.Text;
                    }

                    return ret;
                }
                else if (this.isRevealed)
                {
                    return Buffer.Text;
                }
                else
                {
                    // Hidden and unedited: the stored secure value is decoded, and a null value
                    // reads as an empty string.
                    if (this.password == null)
                        return string.Empty;

                    return PasswordTextView.FromSecureString(this.password);
                }
            }
            set 
            {
                this.password = PasswordTextView.ToSecureString(value);
                // A non-empty value shown hidden always displays eight mask characters, whatever
                // its length.
                if (string.IsNullOrEmpty(value))
                    this.Buffer.Text = string.Empty;
                else if (this.isRevealed)
                    this.Buffer.Text = value;
                else
                    this.Buffer.Text = DefaultValueConsts.Replace('*', InvisibleCharacter);

                // Must come after the buffer write, because that write fires OnChanged and sets
                // modified to true.
                this.modified = false;
            }
        }

        public bool Visibility
        {
            get => this.isRevealed;
            set => this.ForceReveal(value);
        }

        public void ForceReveal(bool revealed)
        {
            // The permission check runs first, so even hiding is refused with a warning when
            // revealing is not allowed.
            if (!this.AllowRevealPassword)
            {
                UIService.ShowWarningMessage(MsgResources.ShowAccessDenied);
                return;
            }
            
            if (revealed == this.isRevealed)
                return;

            var engine = WidgetUtils.GetParentTouchEngine(this);
            
            // First reveal with a connection: if TryGetMessagePasswordRevealed returns false the
            // call ends with nothing changed. Otherwise the view is recorded as sensitive-data or
            // password access.
            if (this.TouchConnection != null && !this.hasTouchedPassword && !this.isRevealed)
            {
                if (!ConnectionManager.TryGetMessagePasswordRevealed(engine, this.TouchConnection, out OpenSessionComment comment))
                    return;

                if (this.IsSensitiveOnly)
                    DataEntryConnectionTypeManager.TouchViewSensitiveData(engine, this.TouchConnection, comment, "");
                else
                    DataEntryConnectionTypeManager.TouchViewPassword(engine, this.TouchConnection, comment, "");

                this.hasTouchedPassword = true;
            }

            // When the data source requires it, the value is resolved while still hidden. The
            // assignment goes through the setter, which re-masks the buffer and clears modified.
            if (!this.isRevealed && engine.DataSource.MustResolveSensitiveProperties)
                this.Password = ActionManager.ResolveSensitiveOrPassword(engine, this.Password, IsSensitiveOnly);

            if (revealed)
            {
                // Password is read before isRevealed flips, so the getter still applies the hidden
                // rules instead of returning the mask that is in the buffer.
                this.Buffer.Text = this.Password;
                this.isRevealed = true;
                this.Editable = this.isRevealed;
                this.modified = false;
            }
            else
            {
                // isRevealed is cleared before the assignment, so the setter stores the edited
                // text and writes the mask back, not the plain text.
                this.isRevealed = false;
                this.Editable = this.isRevealed;
                this.Password = this.Buffer.Text;
                this.modified = false;
            }

            this.IsVisibilityChanged?.Invoke(this);
        }

        public void RevealPassword()
        {
            this.ForceReveal(!this.isRevealed);
        }
        private static string FromSecureString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            if (value.Length == 0)
            {
                return string.Empty;
            }

            // The secure value is copied into an unmanaged BSTR and read into a managed string;
            // the BSTR is freed in finally even if the read throws.
            IntPtr valuePtr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                Marshal.FreeBSTR(valuePtr);
            }
        }

        /// <summary>
        /// Null maps to null and empty maps to the shared read-only instance. Other strings are
        /// copied character by character into a new SecureString that is left writable.
        /// </summary>
        private static SecureString ToSecureString(string s)
        {
            if (s == null)
            {
                return null;
            }

            if (s.Length == 0)
            {
                return EmptySecureString;
            }

            char[] valueChars = s.ToCharArray();
            SecureString securePassword = new();

            foreach (char c in valueChars)
            {
                securePassword.AppendChar(c);
            }

            return securePassword;
        }

        private bool CanViewPassword(Connection connection)
        {
            var engine = WidgetUtils.GetParentTouchEngine(this);
            return engine.Security.AllowRevealPassword(connection, connection == null /*if connection is null allow*/);
        }

        private void OnKeyPressEvent(object sender, KeyPressEventArgs args)
        {
            // Ctrl+Alt+Return toggles visibility; Alt is read as the Mod1 modifier of the default
            // keymap.
            if (UIService.ControlPressed && (Keymap.Default.ModifierState & ModifierType.Mod1Mask) != (ModifierType)0 && args.Event.Key == Gdk.Key.Return)
            {
                this.RevealPassword();
            }
        }

        private void OnClipboardCopy(object sender, EventArgs args)
        {
            // While hidden, a copy from this view sets the clipboard to an empty string.
            if (!this.isRevealed && sender == this)
            {
                ClipboardManager.SetText(string.Empty);
            }
        }

        /// <summary>
        /// ConnectBefore makes the flag update run before the default Changed handler.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnChanged(object sender, EventArgs args)
        {
            this.modified = true;
        }
    }
}
