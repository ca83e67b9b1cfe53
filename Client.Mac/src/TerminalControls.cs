using System;
using AppKit;

namespace Daldevel.Protocols
{
    /// <summary>Asks the user for a secret (password, key passphrase); null when none is given.</summary>
    public delegate SecretString NeedSecretHandler(object sender);

    /// <summary>Asks the user for a user name; null when none is given.</summary>
    public delegate string NeedUserHandler(object sender);

    /// <summary>
    /// The macOS view controllers' terminal controls under the names they use: each is this library's Xterm
    /// kind, is its own TerminalControl, gives its disconnection as a CompletionCode and, for SSH and Telnet,
    /// asks for credentials through Need* events raised from the terminal's prompts.
    /// </summary>
    internal static class TerminalControls
    {
        /// <summary>SUCCESS for a clean disconnection, the failure's code, else FAIL.</summary>
        internal static CompletionCode ReasonOf(Exception cause) =>
            cause == null ? CompletionCode.SUCCESS : cause is FailException ? (CompletionCode)cause.HResult : CompletionCode.FAIL;

        /// <summary>No answer (null) cancels the connection.</summary>
        internal static void Answer(Interactive interactive, SecretString secret)
        {
            if (secret == null)
            {
                interactive.SetResponseCancelConnection();
            }
            else
            {
                interactive.SetResponse(secret);
            }
        }
    }

    public class SshTerminal : XtermSsh, Daldevel.RemoteDesktopManager.IDaldevelTerminal
    {
        public SshTerminal()
        {
            Interactive += OnInteractive;
        }

        public event NeedSecretHandler NeedPassword;
        public event NeedSecretHandler NeedKeyPassword;
        public event NeedSecretHandler NeedJumpPassword;
        public event NeedSecretHandler NeedJumpKeyPassword;
        public event NeedSecretHandler NeedProxyPassword;
        public event NeedUserHandler NeedUser;

        public SshTerminal TerminalControl => this;

        /// <summary>Whether the view's find bar serves this terminal's Find command (OnFindPanel).</summary>
        public bool UsesFindPanel { get; set; }

        public CompletionCode DisconnectionReason => TerminalControls.ReasonOf(DisconnectionCause);

        private void OnInteractive(object sender, Interactive interactive)
        {
            switch (interactive.StringId)
            {
                case StringId.USER:
                case StringId.JUMP_USER:
                case StringId.PROXY_USER:
                    var user = NeedUser?.Invoke(this);
                    if (user == null)
                    {
                        interactive.SetResponseCancelConnection();
                    }
                    else
                    {
                        interactive.SetResponse(user);
                    }

                    return;
                case StringId.SSH_KEY_PASSWORD:
                    TerminalControls.Answer(interactive, NeedKeyPassword?.Invoke(this));
                    return;
                case StringId.JUMP_SSH_KEY_PASSWORD:
                    TerminalControls.Answer(interactive, NeedJumpKeyPassword?.Invoke(this));
                    return;
                case StringId.JUMP_PASSWORD:
                    TerminalControls.Answer(interactive, NeedJumpPassword?.Invoke(this));
                    return;
                case StringId.PROXY_PASSWORD:
                    TerminalControls.Answer(interactive, NeedProxyPassword?.Invoke(this));
                    return;
                default:
                    TerminalControls.Answer(interactive, NeedPassword?.Invoke(this));
                    return;
            }
        }
    }

    public class TelnetTerminal : XtermTelnet, Daldevel.RemoteDesktopManager.IDaldevelTerminal
    {
        public TelnetTerminal()
        {
            // The user name is typed on the terminal (or sent on its expected prompt); passwords are asked for.
            Interactive += (sender, interactive) =>
            {
                if (interactive.StringId == StringId.USER)
                {
                    interactive.SetIgnored();
                }
                else
                {
                    TerminalControls.Answer(interactive, NeedPassword?.Invoke(this));
                }
            };
        }

        public event NeedSecretHandler NeedPassword;

        public TelnetTerminal TerminalControl => this;

        public CompletionCode DisconnectionReason => TerminalControls.ReasonOf(DisconnectionCause);
    }

    public class SerialTerminal : XtermSerial, Daldevel.RemoteDesktopManager.IDaldevelTerminal
    {
        public SerialTerminal TerminalControl => this;

        public CompletionCode DisconnectionReason => TerminalControls.ReasonOf(DisconnectionCause);
    }

    public class PlayerTerminal : XtermPlayer
    {
        public PlayerTerminal TerminalControl => this;

        public CompletionCode DisconnectionReason => TerminalControls.ReasonOf(DisconnectionCause);

        public NSFont Font => NSFont.FromFontName(FontName, FontSize);
    }
}
