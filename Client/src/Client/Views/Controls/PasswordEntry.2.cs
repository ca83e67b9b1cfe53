/*
 * A GTK entry that keeps its real value in a SecureString and shows a fixed mask while hidden,
 * revealing the value only when the user's role or the data source's security allows it. Reveal
 * requests come from a visibility Button, a CheckButton whose active state means hidden,
 * Control+Alt+Return, or the Visibility property, and all of these reach ForceReveal. ForceReveal
 * enforces permissions, records a one-time touch on the connection and swaps the mask for the
 * value. The Password property merges the stored secret with text typed after the mask, while the
 * text-inserted handler blocks edits inside the mask. PasswordbuttonBox supplies optional
 * generator and history buttons whose clicks are wired here.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Client.Views.Controls
{
    public class PasswordEntry : Entry
    {
        /// <summary>
        /// Shown in place of a hidden value; its length also bounds the region in which
        /// OnTextInserted rejects typing.
        /// </summary>
        public const string DefaultValueConsts = "********";
        public readonly PasswordbuttonBox PasswordButtonBox;

        /// <summary>
        /// Shared read-only instance returned for empty strings, so ToSecureString allocates
        /// nothing for them.
        /// </summary>
        private static SecureString emptySecureString;
        private bool checkPermissions = true;
        private bool canRevealPassword = true;

        /// <summary>
        /// Set after the first audited reveal, so the reveal-message prompt and touch record happen
        /// at most once per entry.
        /// </summary>
        private bool hasTouchedPassword;
        private bool isRevealed;
        /// <summary>
        /// Set by OnChanged on any text change; the Password setter and ForceReveal clear it so
        /// their own writes do not count as user edits.
        /// </summary>
        private bool modified;
        private readonly Widget visibilityWidget;
        private Connection touchConnection;
        private SecureString password;

        /// <summary>
        /// Delegates to the visibility-widget constructor with the box's visibility button, then
        /// wires the generator and history buttons when the box has them. A null box leaves the
        /// entry without a visibility widget.
        /// </summary>
        public PasswordEntry(nint raw, PasswordbuttonBox passwordButtonBox) : this(
            raw,
            passwordButtonBox?.ButVisibility)
        {
            if (passwordButtonBox is null)
            {
                return;
            }

            PasswordButtonBox = passwordButtonBox;
            if (PasswordButtonBox.HasPasswordGeneratorButton)
            {
                PasswordButtonBox.ButPasswordGenerator.Clicked += (sender, args) =>
                {
                    var password = UIManager.ShowPasswordGenerator(true);
                    // A cancelled or empty generator result keeps the current password.
                    Password = !string.IsNullOrEmpty(password) ? password : Password;
                };
            }

            if (PasswordButtonBox.HasPasswordHistoryButton)
            {
                PasswordButtonBox.ButPasswordHistory.Clicked += (sender, args) =>
                {
                    UIService.ShowPasswordHistory(TouchConnection);
                };
            }
        }

        /// <summary>
        /// Clicking the button toggles the value unless CanRevealPassword is false. After each
        /// reveal change, the button's icon is updated from Visibility when it is a
        /// PasswordVisibilityButton.
        /// </summary>
        public PasswordEntry(nint raw, Button button) : this(raw)
        {
            if (button is null)
            {
                return;
            }

            visibilityWidget = button;
            button.Clicked += (sender, args) =>
            {
                if (!CanRevealPassword)
                {
                    return;
                }

                RevealPassword();
            };

            IsVisibilityChanged += o =>
            {
                if (o is not PasswordEntry passwordEntry)
                {
                    return;
                }

                if (button is PasswordVisibilityButton passVisibilityButton)
                {
                    passVisibilityButton.UpdateVisibility(passwordEntry.Visibility);
                }
            };
        }

        /// <summary>
        /// The check button's Active state means hidden, so toggling it asks ForceReveal for the
        /// opposite of Active.
        /// </summary>
        public PasswordEntry(nint raw, CheckButton chkButton) : this(raw)
        {
            if (chkButton is null)
            {
                return;
            }

            visibilityWidget = chkButton;
            chkButton.Toggled += OnChkButtonToggled;

            IsVisibilityChanged += ChangeChkButtonState;
            return;

            void OnChkButtonToggled(object sender, EventArgs args)
            {
                if (!CanRevealPassword)
                {
                    return;
                }

                // When the reveal is refused, the handler is detached while Active is reset from
                // isRevealed, so the rollback does not fire another toggle.
                if (ForceReveal(!chkButton.Active))
                {
                    return;
                }

                chkButton.Toggled -= OnChkButtonToggled;
                chkButton.Active = !isRevealed;
                chkButton.Toggled += OnChkButtonToggled;
            }

            void ChangeChkButtonState(object o)
            {
                if (o is not PasswordEntry passwordEntry)
                {
                    return;
                }

                chkButton.Active = !passwordEntry.Visibility;
            }
        }

        /// <summary>
        /// Base constructor for all the others: it starts hidden and wires the handlers that track
        /// edits, guard the mask, block copying of hidden text and manage selection on focus.
        /// </summary>
        public PasswordEntry(nint raw): base(raw)
        {
            base.Visibility = false;
            FocusOnClick = true;
            ClipboardCopied += OnClipboardCopy;
            Changed += OnChanged;
            TextInserted += OnTextInserted;
            KeyPressEvent += OnKeyPressEvent;
            FocusInEvent += OnFocus;
            FocusOutEvent += OnFocusOut;

            PrimaryIconPixbuf = ImageResources.RibbonCredentialsSmall;
        }

        /// <summary>
        /// Created lazily on first use and made read-only, so callers sharing it cannot append to
        /// it.
        /// </summary>
        public static SecureString EmptySecureString
        {
            get
            {
                if (emptySecureString is null)
                {
                    emptySecureString = new SecureString();
                    emptySecureString.MakeReadOnly();
                }

                return emptySecureString;
            }
        }
        /// <summary>
        /// Sensitive-only entries are checked against the current UI engine's role; others are
        /// checked by the security of the connection's data source.
        /// </summary>
        public bool AllowRevealPassword => IsSensitiveOnly
            ? EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(TouchConnection)
            : CanViewPassword(TouchConnection);

        /// <summary>
        /// The visibility widget is shown only when this flag and AllowRevealPassword are both
        /// true.
        /// </summary>
        public bool CanRevealPassword
        {
            get => canRevealPassword;
            set
            {
                canRevealPassword = value;
                visibilityWidget.Visible = value && AllowRevealPassword;
            }
        }

        public bool IsSensitiveOnly { get; set; }
        public Action<object> IsVisibilityChanged { get; set; }

        /// <summary>
        /// In the hidden, edited case, a stored value of "abc" with text "********x" gives "abcx",
        /// while text without six leading asterisks is returned as typed. An unedited hidden entry
        /// returns the stored secret, a revealed entry returns its visible text, and an unset entry
        /// returns an empty string.
        /// </summary>
        public string Password
        {
            get => modified && !isRevealed
                ? base.Text.StartsWith("******") ? FromSecureString(password) + base.Text.TrimStart('*') : base.Text
                : isRevealed ? base.Text : password == null ? string.Empty : FromSecureString(password);
            set
            {
                password = ToSecureString(value);
                // The guard handler is detached so writing the mask is not treated as an insertion
                // inside it. modified is cleared last because the text change has just set it
                // through OnChanged.
                TextInserted -= OnTextInserted;
                if (string.IsNullOrEmpty(value))
                {
                    base.Text = string.Empty;
                }
                else if (isRevealed)
                {
                    base.Text = value;
                }
                else
                {
                    base.Text = DefaultValueConsts;
                }

                TextInserted += OnTextInserted;
                modified = false;
            }
        }

        public bool Sensitivity
        {
            get => Sensitive;
            set
            {
                Sensitive = value;
                if (visibilityWidget is not null)
                {
                    visibilityWidget.Sensitive = value;
                }

                if (PasswordButtonBox is not null)
                {
                    PasswordButtonBox.Sensitive = value;
                }
            }
        }

        public Connection TouchConnection
        {
            private get => touchConnection;
            set
            {
                touchConnection = value;
                // Shown when permission allows reveal, or when permission checks are off.
                visibilityWidget.Visible = AllowRevealPassword || !CheckPermissions;
            }
        }

        public bool CheckPermissions
        {
            get => checkPermissions;
            set
            {
                checkPermissions = value;
                visibilityWidget.Visible = !value || (IsSensitiveOnly
                    ? EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(touchConnection)
                    : CanViewPassword(touchConnection));
            }
        }

        /// <summary>
        /// Writes text without the insert guard and without updating the stored secret.
        /// </summary>
        [Obsolete("Use the Password property")]
        public new string Text
        {
            get => base.Text;
            set
            {
                TextInserted -= OnTextInserted;
                base.Text = value;
                TextInserted += OnTextInserted;
            }
        }

        /// <summary>
        /// Hides the base property: reading it reports isRevealed, and setting it calls
        /// ForceReveal, whose refusal is ignored here.
        /// </summary>
        public new bool Visibility
        {
            get => isRevealed;
            set => ForceReveal(value);
        }

        /// <summary>
        /// Clears checkPermissions so ForceReveal skips the access check and the audited touch.
        /// After a successful change it syncs a check button to the new state and restores the
        /// flag.
        /// </summary>
        public void ForceRevealWithoutSecurityCheck(bool revealed)
        {
            var previous = checkPermissions;
            checkPermissions = false;
            if (!ForceReveal(revealed))
            {
                return;
            }
            if (visibilityWidget is CheckButton chkButton)
            {
                chkButton.Active = !isRevealed;
            }
            checkPermissions = previous;
        }

        /// <summary>
        /// Returns false when the reveal is refused or the user cancels the reveal message, and
        /// true when the state already matched or was changed. Without permission and with checks
        /// on, any request returns false, but only a request to reveal shows the access-denied
        /// warning.
        /// </summary>
        public bool ForceReveal(bool revealed)
        {
            if (!AllowRevealPassword)
            {
                if (CheckPermissions)
                {
                    if (revealed)
                    {
                        UIService.ShowWarningMessage(MsgResources.ShowAccessDenied, false);
                    }

                    return false;
                }
            }

            if (revealed == isRevealed)
            {
                return true;
            }

            // Only the first reveal on a connection-bound entry with checks on asks for the reveal
            // message and records the touch, as sensitive data or as a password depending on
            // IsSensitiveOnly.
            if (TouchConnection is not null && !hasTouchedPassword && !isRevealed && CheckPermissions)
            {
                OpenSessionComment message;
                try
                {
                    message = ConnectionManager.GetMessagePasswordRevealed(TouchConnection);
                }
                catch (UserCancelConnectionException)
                {
                    return false;
                }

                if (IsSensitiveOnly)
                {
                    DataEntryConnectionTypeManager.TouchViewSensitiveData(TouchConnection, message);
                }
                else
                {
                    DataEntryConnectionTypeManager.TouchViewPassword(TouchConnection, message);
                }

                hasTouchedPassword = true;
            }

            // Before revealing, the value is resolved when the data source requires it, so the
            // shown text is the actual value.
            if (!isRevealed && DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties)
            {
                Password = ActionManager.ResolveSensitiveOrPassword(Password, IsSensitiveOnly);
            }

            if (revealed)
            {
                // Copies the value in with the guard detached; modified is reset because this
                // write is not a user edit.
                TextInserted -= OnTextInserted;
                base.Text = Password;
                TextInserted += OnTextInserted;
                isRevealed = true;
                base.Visibility = isRevealed;
                modified = false;
            }
            else
            {
                // isRevealed must be false before Password is set, so the setter stores the
                // visible text and replaces it with the mask.
                isRevealed = false;
                base.Visibility = isRevealed;
                Password = base.Text;
                modified = false;
            }

            IsVisibilityChanged?.Invoke(this);
            return true;
        }

        /// <summary>
        /// Toggles the current state when allowed and otherwise warns that reveal is unavailable,
        /// unlike ForceReveal, which is given the target state.
        /// </summary>
        public void RevealPassword()
        {
            if (AllowRevealPassword)
            {
                ForceReveal(!isRevealed);
            }
            else
            {
                UIManager.ShowWarningMessage(MsgResources.TheRevealPasswordFeatureIsNotAvailable);
            }
        }

        public void ShowVisibilityWidget(bool show)
        {
            visibilityWidget.Visible = show;
        }

        /// <summary>
        /// Returns null for null and empty for zero length; otherwise it copies through an
        /// unmanaged BSTR that is freed in the finally block even if the copy throws.
        /// </summary>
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

            nint ptr = Marshal.SecureStringToBSTR(value);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.FreeBSTR(ptr);
            }
        }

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

            var chars = s.ToCharArray();
            var secureString = new SecureString();
            foreach (var c in chars)
            {
                secureString.AppendChar(c);
            }

            return secureString;
        }

        private bool CanViewPassword(Connection connection)
        {
            return DataSourceManager.FromConnection(connection).Engine.Security.AllowRevealPassword(
                connection,
                connection is null);
        }

        /// <summary>
        /// Control plus Mod1 (usually Alt) plus Return toggles the value. The Control state comes
        /// from UIService and the Mod1 state from the default keymap.
        /// </summary>
        private void OnKeyPressEvent(object sender, KeyPressEventArgs args)
        {
            if ((UIService.ControlPressed && ((Keymap.Default.ModifierState &
                                               (uint)Gdk.ModifierType.Mod1Mask) !=
                                              0)) &&
                args.Event.Key == Gdk.Key.Return)
            {
                RevealPassword();
            }
        }

        /// <summary>
        /// Runs before default focus handling. A hidden entry on a data source that resolves
        /// sensitive properties gets its value resolved when permitted, then all text is selected
        /// after a 50 ms timeout, which runs once because its callback returns false.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnFocus(object sender, EventArgs args)
        {
            if (isRevealed || !(DataSourceManager.CurrentUIDataSource?.MustResolveSensitiveProperties ?? false))
            {
                return;
            }

            if (IsSensitiveOnly
                    ? EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(TouchConnection)
                    : CanViewPassword(TouchConnection))
            {
                Password = ActionManager.ResolveSensitiveOrPassword(Password, IsSensitiveOnly);
            }

            GLib.Timeout.Add(50, () =>
            {
                SelectRegion(0, -1);
                return false;
            });
        }

        private void OnFocusOut(object sender, EventArgs args)
        {
            SelectRegion(0, 0);
        }

        /// <summary>
        /// Rejects typing inside the mask of a hidden entry, treating args.Position as the caret
        /// after insertion. With text "********" and "a" typed at offset 3, Position is 4, below 9,
        /// so the "a" is removed, the caret returns to 3 and a notice is shown. Typing at the end
        /// gives Position 9, so the text is kept and Password later appends it to the secret.
        /// </summary>
        private void OnTextInserted(object sender, TextInsertedArgs args)
        {
            if (!isRevealed && base.Text.Contains(args.NewText) && (base.Text.Contains(DefaultValueConsts) ||
                                                               base.Text.Remove(args.Position - args.NewText.Length, args.NewText.Length).Contains(DefaultValueConsts)) && args.Position < DefaultValueConsts.Length + args.NewText.Length)
            {
                TextInserted -= OnTextInserted;
                base.Text = base.Text.Remove(args.Position = args.Position - args.NewText.Length, args.NewText.Length);
                TextInserted += OnTextInserted;
                Position = args.Position;
                UIManager.ShowNotificationMessage(
                    MsgResources.PasswordBoxWarningMessage_CantEditHiddenPassword,
                    this);
            }
        }

        /// <summary>
        /// Copying from a hidden entry empties the clipboard, so neither the mask nor a partial
        /// value is left there.
        /// </summary>
        private void OnClipboardCopy(object sender, EventArgs args)
        {
            if (!isRevealed && sender == this)
            {
                ClipboardManager.SetText(string.Empty);
            }
        }

        /// <summary>
        /// Any text change, including programmatic ones, marks the entry modified; code that writes
        /// text itself clears the flag afterwards.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnChanged(object sender, EventArgs args)
        {
            modified = true;
        }
    }
}
