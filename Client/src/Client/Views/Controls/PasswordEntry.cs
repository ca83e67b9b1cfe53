/*
 * A GTK entry keeps a password out of its displayed text. The value lives in a SecureString while
 * the entry shows a fixed mask, and the real text goes into the widget only when it is revealed.
 * ForceReveal is the path between the two states: it checks the user's rights for the connection,
 * may ask for and log a reveal comment once, and may fetch the real value from the data source
 * first. The insert, copy, focus and change handlers guard the mask, and IsVisibilityChanged keeps
 * an attached check box or button in step.
 */
using System.Runtime.InteropServices;
using System.Security;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls;

[Template("PasswordEntry.glade")]
[TypeName("PasswordEntry")]
public partial class PasswordEntry : Entry
{
    public const string DefaultValueConsts = "********";
    public readonly PasswordbuttonBox PasswordButtonBox;
    private static SecureString emptySecureString;

    private bool checkPermissions;
    /// <summary>
    /// Set after the first logged reveal, so the comment prompt and the view log happen at most
    /// once per entry.
    /// </summary>
    private bool hasTouchedPassword;
    private bool isRevealed;
    /// <summary>
    /// True once the displayed text has changed since the last programmatic write; the Password
    /// getter then builds the value from the text instead of the SecureString.
    /// </summary>
    private bool modified;
    private Connection touchConnection;

    private SecureString password;
    private Widget visibilityWidget;
    private bool canRevealPassword;

    public PasswordEntry(IntPtr raw, Button button) : this(raw)
    {
        if (button == null) return;
        VisibilityWidget = button;
    }

    public PasswordEntry(IntPtr raw, CheckButton chkButton) : this(raw)
    {
        if (chkButton == null) return;
        VisibilityWidget = chkButton;
    }

    public PasswordEntry(IntPtr raw) : base(raw)
    {
        checkPermissions = true;
        canRevealPassword = true;
        base.Visibility = false;
        this.FocusOnClick = true;
        ClipboardCopied += OnClipboardCopy;
        Changed += OnChanged;
        TextInserted += OnTextInserted;
        KeyPressEvent += OnKeyPressEvent;
        FocusInEvent += OnFocus;
        FocusOutEvent += OnFocusOut;
        PrimaryIconPixbuf = ImageResources.GetSvgSmallImage(SvgNames.Credentials);
    }

    public static GType GType { get; } = RegisterGType(typeof(PasswordEntry));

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

    public bool AllowRevealPassword
    {
        get
        {
            // Sensitive-only entries ask the engine's role; other entries ask the engine's
            // security, passing true as the second argument when there is no connection.
            return IsSensitiveOnly ? this.GetParentTouchEngine().Role.CanViewSensitiveInformation(TouchConnection) : CanViewPassword(TouchConnection);
        }
    }

    public bool CanRevealPassword
    {
        get
        {
            return canRevealPassword;
        }
        set
        {
            canRevealPassword = value;
            visibilityWidget.Visible = value && AllowRevealPassword;
        }
    }

    public bool IsSensitiveOnly { get; set; }

    public Action<object> IsVisibilityChanged { get; set; }

    public string Password
    {
        get
        {
            // A hidden entry that was edited is rebuilt from its text. If the text still starts
            // with the mask, the user typed after it, so the leading asterisks are dropped and the
            // rest is appended to the stored value: stored "abc" with text "********xy" gives
            // "abcxy". Any other edited text replaces the value.
            if (modified && !isRevealed)
            {
                string rep;
                if (Text.StartsWith("******"))
                {
                    rep = Text.TrimStart('*');
                    rep = FromSecureString(password) + rep;
                }
                else
                {
                    rep = Text;
                }
                return rep;
            }
            if (isRevealed)
            {
                return Text;
            }
            if (password == null)
            {
                return string.Empty;
            }
            return FromSecureString(password);
        }
        set
        {
            password = ToSecureString(value);

            // OnTextInserted is detached while the display text is written, so the mask written
            // here is not treated as user input. modified is cleared last because OnChanged also
            // marks this write.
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

    [Property("sensitive")]
    public new bool Sensitive
    {
        get
        {
            return base.Sensitive;
        }
        set
        {
            base.Sensitive = value;
            if (visibilityWidget != null)
                visibilityWidget.Sensitive = value;
            if (PasswordButtonBox != null)
                PasswordButtonBox.Sensitive = value;
        }
    }

    [Property("visibility-widget")]
    public Widget VisibilityWidget
    {
        get
        {
            return visibilityWidget;
        }
        set
        {
            visibilityWidget = value;

            if (value is CheckButton button)
            {
                // For a check box, active means hidden, so a toggle requests the opposite of
                // Active. If ForceReveal refuses, Active is reset to !isRevealed with the handler
                // detached so the reset does not raise another toggle.
                void OnToggled(object sender, EventArgs args)
                {
                    if (!CanRevealPassword)
                    {
                        return;
                    }
                    if (ForceReveal(!button.Active))
                    {
                        return;
                    }
                    button.Toggled -= OnToggled;
                    button.Active = !isRevealed;
                    button.Toggled += OnToggled;
                }

                button.Toggled += OnToggled;
                IsVisibilityChanged += o =>
                {
                    if (o is not PasswordEntry p)
                    {
                        return;
                    }
                    button.Active = !p.Visibility;
                };
            }
            else if (value is Button button2)
            {
                button2.Clicked += (object sender, EventArgs args) =>
                {
                    if (!CanRevealPassword)
                    {
                        return;
                    }
                    RevealPassword();
                };

                IsVisibilityChanged += o =>
                {
                    if (o is not PasswordEntry p)
                    {
                        return;
                    }
                    if (button2 is PasswordVisibilityButton buttonVisibility)
                    {
                        buttonVisibility.UpdateVisibility(p.Visibility);
                    }
                };
            }
        }
    }

    public Connection TouchConnection
    {
        private get
        {
            return touchConnection;
        }
        set
        {
            touchConnection = value;
            // Rights are evaluated again for the new connection; the widget stays visible when
            // checks are off or when the user may reveal.
            visibilityWidget.Visible = AllowRevealPassword || !CheckPermissions;
        }
    }

    public bool CheckPermissions
    {
        get
        {
            return checkPermissions;
        }
        set
        {
            checkPermissions = value;
            visibilityWidget.Visible = !value || (IsSensitiveOnly ? this.GetParentTouchEngine().Role.CanViewSensitiveInformation(touchConnection) : CanViewPassword(touchConnection));
        }
    }

    [Property("text")]
    [Obsolete("Use the Password property")]
    public new string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            TextInserted -= OnTextInserted;
            base.Text = value;
            TextInserted += OnTextInserted;
        }
    }

    [Property("visibility")]
    public new bool Visibility
    {
        get
        {
            return isRevealed;
        }
        set
        {
            // Setting this goes through ForceReveal, so permission checks and the reveal comment
            // still apply; the getter reports the reveal state rather than GTK's own flag.
            ForceReveal(value);
        }
    }

    public void ForceRevealWithoutSecurityCheck(bool revealed)
    {
        // Turning checks off for one call also skips the comment prompt and logging in
        // ForceReveal, which then cannot return false, so the earlier setting is always restored.
        // A check box is resynced explicitly because no toggle happened.
        var checkPermissionsBackup = checkPermissions;
        checkPermissions = false;
        if (!ForceReveal(revealed))
        {
            return;
        }
        if (visibilityWidget is CheckButton button)
        {
            button.Active = !isRevealed;
        }
        checkPermissions = checkPermissionsBackup;
    }

    /// <summary>
    /// Returns true when the entry ends up in the requested state and false when the request was
    /// refused. A refused request to hide returns false without any warning.
    /// </summary>
    public bool ForceReveal(bool revealed)
    {
        if (!AllowRevealPassword && CheckPermissions)
        {
            if (revealed)
            {
                UIService.ShowWarningMessage(MsgResources.ShowAccessDenied, false);
            }
            return false;
        }
        if (revealed == isRevealed)
        {
            return true;
        }

        var engine = this.GetParentTouchEngine();
        // The first reveal with a connection and active checks asks for a reveal message;
        // cancelling it returns false and leaves the entry hidden. The reveal is then logged as a
        // view of sensitive data or of the password.
        if (TouchConnection != null && !hasTouchedPassword && !isRevealed && CheckPermissions)
        {
            if (!ConnectionManager.TryGetMessagePasswordRevealed(engine, TouchConnection, out var comment))
            {
                return false;
            }
            if (IsSensitiveOnly)
            {
                DataEntryConnectionTypeManager.TouchViewSensitiveData(engine, TouchConnection, comment, this.GetParentTouchPasswordList()?.Description ?? String.Empty);
            }
            else
            {
                DataEntryConnectionTypeManager.TouchViewPassword(engine, TouchConnection, comment, this.GetParentTouchPasswordList()?.Description ?? String.Empty);
            }
            hasTouchedPassword = true;
        }
        //for remote engine, must always fetch data from server
        if (!isRevealed && engine.DataSource.MustResolveSensitiveProperties)
        {
            // Reached only while revealing, because a hidden entry asked to hide returned earlier.
            // The value is resolved and stored back before it is shown.
            Password = ActionManager.ResolveSensitiveOrPassword(engine, Password, IsSensitiveOnly);
        }
        if (revealed)
        {
            TextInserted -= OnTextInserted;
            // The text is taken from Password before isRevealed is set, because once revealed the
            // getter returns the current text, which is still the mask.
            base.Text = Password;
            TextInserted += OnTextInserted;

            isRevealed = true;
            base.Visibility = isRevealed;
            modified = false;
        }
        else
        {
            // isRevealed is cleared first so that the setter stores the revealed text, including
            // any edits, and then shows the mask, which it does only while hidden.
            isRevealed = false;
            base.Visibility = isRevealed;
            Password = Text;
            modified = false;
        }
        IsVisibilityChanged?.Invoke(this);
        return true;
    }

    public void RevealPassword()
    {
        if (AllowRevealPassword)
        {
            // Unlike a failed ForceReveal, this shows the "not available" message and ignores
            // CheckPermissions.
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
        // The SecureString is read through an unmanaged BSTR, which is freed in finally even if
        // the conversion throws. A null input returns null, and an empty one returns "" without
        // allocating.
        IntPtr stringPointer = Marshal.SecureStringToBSTR(value);
        try
        {
            return Marshal.PtrToStringBSTR(stringPointer);
        }
        finally
        {
            Marshal.FreeBSTR(stringPointer);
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
        var result = new SecureString();

        foreach (var c in chars)
        {
            result.AppendChar(c);
        }

        return result;
    }

    private bool CanViewPassword(Connection connection)
    {
        var parentEngine = this.GetParentTouchEngine();
        return parentEngine.Security.AllowRevealPassword(connection, connection == null);
    }

    private void OnKeyPressEvent(object sender, KeyPressEventArgs args)
    {
        // Ctrl+Alt+Return toggles reveal. Ctrl comes from UIService and Alt from the Mod1 state of
        // the default keymap.
        if (UIService.ControlPressed && (Gdk.Keymap.Default.ModifierState & (uint)Gdk.ModifierType.Mod1Mask) != 0 && args.Event.Key == Gdk.Key.Return)
        {
            RevealPassword();
        }
    }

    [ConnectBefore]
    private void OnFocus(object sender, EventArgs args)
    {
        var parentEngine = this.GetParentTouchEngine();
        if (isRevealed || parentEngine?.DataSource?.MustResolveSensitiveProperties != true)
        {
            return;
        }
        // The value is fetched only when the user may view it, but the text is selected either
        // way. Returning false makes the 50 ms GLib timeout fire once.
        if (IsSensitiveOnly ? parentEngine.Role.CanViewSensitiveInformation(TouchConnection) : CanViewPassword(TouchConnection))
        {
            Password = ActionManager.ResolveSensitiveOrPassword(parentEngine, Password, IsSensitiveOnly);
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

    private void OnTextInserted(object sender, TextInsertedArgs args)
    {
        // Blocks edits inside the mask of a hidden value. The code treats Text as already holding
        // the new text and args.Position as the index just past it. Example: "********" with "x"
        // typed at index 3 becomes "***x*****" with Position 4. Since 4 < 8 + 1, the "x" is
        // removed, the caret returns to 3 and a notice asks for a reveal first. Typing at the end
        // gives Position 9, which is kept, and the Password getter appends it to the stored value.
        if (!isRevealed && Text.Contains(args.NewText))
        {
            if (Text.Contains(DefaultValueConsts) || Text.Remove(args.Position - args.NewText.Length, args.NewText.Length).Contains(DefaultValueConsts))
            {
                if (args.Position < (DefaultValueConsts.Length + args.NewText.Length))
                {
                    TextInserted -= OnTextInserted;

                    base.Text = Text.Remove(args.Position = args.Position - args.NewText.Length, args.NewText.Length);

                    TextInserted += OnTextInserted;
                    Position = args.Position;
                    UIManager.ShowNotificationMessage(MsgResources.AHiddenPasswordCannotBeEditedPleaseRevealThePasswordFirst, this);
                }
            }
        }
    }

    private void OnClipboardCopy(object sender, EventArgs args)
    {
        if (!isRevealed && sender == this)
        {
            ClipboardManager.SetText(string.Empty);
        }
    }

    [ConnectBefore]
    private void OnChanged(object sender, EventArgs args)
    {
        // Runs before the default handler and marks every change, including programmatic ones,
        // which is why the code resets modified after its own writes.
        modified = true;
    }
}
