/*
 * Holds a password in a SecureString and shows it in a text view, either as a fixed mask or, once
 * revealed, as plain editable text. Every reveal or hide goes through ForceReveal, which checks
 * the viewer's rights and logs the first reveal against TouchConnection. It may also resolve the
 * value, then swaps the buffer content and the isRevealed flag in a set order. The modified flag,
 * set by every buffer change, tells the Password getter whether the buffer or the stored secret is
 * current, so code that writes the buffer resets it afterwards.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    public class PasswordTextView : TextView
    {
        static SecureString emptySecureString;

        public PasswordTextView(IntPtr raw, Button button) : this(raw)
        {
            if (button == null)
            {
                return;
            }

            button.Clicked += delegate
            {
                this.RevealPassword();
            };

            // Keeps the button's icon and tooltip in step after each completed change; only a
            // PasswordVisibilityButton is updated.
            this.IsVisibilityChanged += (o) =>
            {
                if (o is PasswordTextView pswView)
                {
                    if (button is PasswordVisibilityButton vButton)
                    {
                        vButton.UpdateVisibility(pswView.Visibility);
                    }
                }
            };

            var entry = new Entry(string.Empty) { Visibility = false };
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
            {
                this.Visibility = !chkButton.Active;
            }

            // An active check button means hidden, so the view is revealed when the box is
            // cleared.
            chkButton.Toggled += delegate
            {
                this.ForceReveal(!chkButton.Active);
            };
        }

        public PasswordTextView(IntPtr raw) : base(raw)
        {
            this.Editable = false;
            this.FocusOnClick = true;
            this.CopyClipboard += OnClipboardCopy;
            this.Buffer.Changed += OnChanged;
            this.KeyPressEvent += OnKeyPressEvent;
            // Copies the mask character from a temporary hidden Entry, so this view masks with the
            // same character as ordinary entries; the Entry is disposed right away.
            var maskEntry = new Entry(string.Empty) { Visibility = false };
            this.InvisibleCharacter = maskEntry.InvisibleChar;
            maskEntry.Dispose();
            // A hidden view is not editable, so the user gets a notice when trying to type instead
            // of nothing happening.
            this.Buffer.UserActionBegun += (sender, args) =>
            {
                if (!this.isRevealed && !base.Editable)
                {
                    UIManager.ShowNotificationMessage(MsgResources.PasswordBoxWarningMessage_CantEditHiddenPassword, this);
                }
            };
        }


        public static SecureString EmptySecureString
        {
            get
            {
                // Created once on first use and made read-only, then shared by every empty
                // password this class stores.
                if (emptySecureString == null)
                {
                    emptySecureString = new SecureString();
                    emptySecureString.MakeReadOnly();
                }
                return emptySecureString;
            }
        }

        public bool AllowRevealPassword
        {
            get
            {
                // Sensitive-only views ask the current role about sensitive information; other
                // views ask the connection's engine security whether the password may be revealed.
                return this.IsSensitiveOnly ? EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.TouchConnection) : this.CanViewPassword(this.TouchConnection);
            }
        }

        public bool IsSensitiveOnly { get; set; }

        public Action<object> IsVisibilityChanged { get; set; }

        public string Password
        {
            get
            {
                // Reached only when the buffer changed while hidden. With '*' as the mask
                // character, a stored "abc" and a buffer "********xy" trim to "xy" and yield
                // "abcxy". A buffer that does not start with six asterisks is returned as it
                // stands.
                if (modified && isRevealed == false)
                {
                    string pass;
                    if (this.Buffer.Text.StartsWith("******"))
                    {
                        pass = this.Buffer.Text.TrimStart('*');
                        pass = FromSecureString(this.password) + pass;
                    }
                    else
                    {
                        pass = this.Buffer.Text;
                    }

                    return pass;
                }

                if (isRevealed)
                {
                    return this.Buffer.Text;
                }

                if (this.password == null)
                {
                    return string.Empty;
                }

                return FromSecureString(this.password);
            }
            set
            {
                // The mask is always eight characters, whatever the value's length.
                this.password = ToSecureString(value);

                if (string.IsNullOrEmpty(value))
                {
                    this.Buffer.Text = string.Empty;
                }
                else
                {
                    if (isRevealed)
                    {
                        this.Buffer.Text = value;
                    }
                    else
                    {
                        this.Buffer.Text = PasswordTextView.DefaultValueConsts.Replace('*', this.InvisibleCharacter);
                    }
                }

                // Assigning Buffer.Text above fires OnChanged, which sets modified. Clearing it
                // last marks the buffer as matching the stored value.
                modified = false;
            }
        }

        public Connection TouchConnection { private get; set; }

        public bool Visibility
        {
            get
            {
                return this.isRevealed;
            }
            set
            {
                // Goes through the same rights, logging and swap path as a click.
                this.ForceReveal(value);
            }
        }

        public void ForceReveal(bool revealed)
        {
            // The rights check also applies to requests to hide, which get the same warning.
            if (this.AllowRevealPassword == false)
            {
                UIService.ShowWarningMessage(MsgResources.ShowAccessDenied, false);
                return;
            }

            if (revealed == this.isRevealed)
            {
                return;
            }

            // Runs at most once per view. A cancel in the comment prompt returns early, leaving
            // the view hidden and nothing logged.
            if (this.TouchConnection != null && this.hasTouchedPassword == false && !this.isRevealed)
            {
                OpenSessionComment opComment;
                try
                {
                    opComment = ConnectionManager.GetMessagePasswordRevealed(this.TouchConnection);
                }
                catch (UserCancelConnectionException)
                {
                    return;
                }

                if (this.IsSensitiveOnly)
                {
                    DataEntryConnectionTypeManager.TouchViewSensitiveData(EngineCurrencyManager.EngineOrDefault(this.TouchConnection), this.TouchConnection, opComment);
                }
                else
                {
                    DataEntryConnectionTypeManager.TouchViewPassword(this.TouchConnection, opComment);
                }

                this.hasTouchedPassword = true;
            }

            // Goes through the setter, which rewrites the mask and clears modified.
            if (!this.isRevealed && DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties)
            {
                this.Password = ActionManager.ResolveSensitiveOrPassword(this.Password, this.IsSensitiveOnly);
            }

            if (revealed)
            {
                // The buffer is filled while isRevealed is still false, so the getter returns the
                // stored secret rather than the mask.
                this.Buffer.Text = this.Password;
                this.isRevealed = true;
                this.Editable = this.isRevealed;
                this.modified = false;
            }
            else
            {
                // isRevealed is cleared before the typed text is stored, so the setter writes the
                // mask, not the plain text, back into the buffer.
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

            // Copies the secret into unmanaged BSTR memory to build the string, and frees that
            // memory in finally even if the conversion throws.
            IntPtr p = Marshal.SecureStringToBSTR(value);

            try
            {
                return Marshal.PtrToStringBSTR(p);
            }
            finally
            {
                Marshal.FreeBSTR(p);
            }
        }

        private static SecureString ToSecureString(string s)
        {
            if (s == null)
            {
                return null;
            }

            // Empty input returns the shared read-only instance; a null result makes the getter
            // report an empty string.
            if (s.Length == 0)
            {
                return PasswordTextView.EmptySecureString;
            }

            var charArray = s.ToCharArray();

            var ss = new SecureString();

            foreach (char c in charArray)
            {
                ss.AppendChar(c);
            }

            return ss;
        }

        private bool CanViewPassword(Connection connection)
        {
            return EngineCurrencyManager.EngineOrDefault(connection).Security.AllowRevealPassword(connection, connection == null);
        }

        private void OnKeyPressEvent(object sender, KeyPressEventArgs args)
        {
            // Ctrl together with the Mod1 modifier and Return toggles the reveal state, like the
            // visibility button.
            if ((UIService.ControlPressed && (Gdk.Keymap.Default.ModifierState & (uint)Gdk.ModifierType.Mod1Mask) != 0) && args.Event.Key == Gdk.Key.Return)
            {
                this.RevealPassword();
            }
        }

        private void OnClipboardCopy(object sender, EventArgs args)
        {
            // While the view is hidden, a copy from it replaces the clipboard text with an empty
            // string.
            if (!this.isRevealed && sender == this)
            {
                ClipboardManager.SetText(string.Empty);
            }
        }

        /// <summary>
        /// Fires for programmatic buffer changes as well as typing, which is why setters clear
        /// modified afterwards.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnChanged(object sender, EventArgs args)
        {
            this.modified = true;
        }

        public const string DefaultValueConsts = "********";
        private char InvisibleCharacter;

        private bool hasTouchedPassword = false;

        private bool isRevealed = false;

        private bool modified = false;
        private SecureString password;
    }
}
