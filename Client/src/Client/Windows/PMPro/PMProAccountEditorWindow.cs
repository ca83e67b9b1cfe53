/*
 * Edits the user name, workstation and token of a PMPro token in a modal dialog, and writes the
 * edited values back into the same object the caller passed in. The constructor fills the entries
 * from that token and fills the user-name list from the other tokens. It also fills a blank user
 * name or workstation with local defaults. OnValueChanged keeps OK enabled only while all three
 * fields have text, and OnOk copies the entries back and answers Ok. In token-only mode the token
 * is cleared and the user-name controls are locked, so only a token can be entered.
 */
using System;
using System.Linq;

using Gtk;

using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.PMPro
{
    public class PMProAccountEditorWindow : BaseModalDialog
    {
#pragma warning disable CS0649

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly ComboBox cbUsername;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtWorkstation;
        [Builder.Object] private readonly Label lblTitle;
        private readonly PasswordEntry txtToken;

        private readonly bool isNew;
        private readonly bool tokenOnly;
        private PMProToken[] tokens;

#pragma warning restore CS0649
        
        public PMProAccountEditorWindow(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false) : this(tokens, currentToken, isNew, tokenOnly, BuilderHelper.CreateBuilder())
        {
        }

        private PMProAccountEditorWindow(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly, Builder builder) : base(builder.GetRawOwnedObject("PMProAccountEditorWindow"))
        {
            // Autoconnect must run before any [Builder.Object] field is read; the public
            // constructor supplies a fresh builder for this.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isNew = isNew;
            this.tokenOnly = tokenOnly;
            this.tokens = tokens;
            PMProToken = currentToken;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            // The token entry is wrapped by hand rather than bound, pairing the raw entry with the
            // visibility button from the same builder.
            txtToken = new PasswordEntry(builder.GetRawOwnedObject("txtToken"), builder.GetObject("butPasswordVisibility") as Button);

            // With no token the dialog opens empty, with no user-name list and no defaults, and
            // PMProToken stays null.
            if (currentToken is null)
            {
                return;
            }

            txtUsername.Text = currentToken.UserName;
            txtWorkstation.Text = currentToken.Workstation;
            txtToken.Password = currentToken.Token;

            // Token-only mode keeps the stored user name and workstation but blanks the token so
            // it must be typed again, and disables both user-name controls.
            if (tokenOnly)
            {
                lblTitle.Text = MsgResources.TheAuthorizationTokenIsMissingForThisWorkstationPleaseProvideIt;
                txtToken.Password = string.Empty;
                txtUsername.Sensitive = false;
                cbUsername.Sensitive = false;
            }

            LoadUsernameList();

            // Each default is written to both the token and the entry so they agree even if OK is
            // never pressed; the user name is whatever Path.GetFileName returns for the current
            // Windows user name.
            if (string.IsNullOrEmpty(PMProToken.UserName))
            {
                PMProToken.UserName = System.IO.Path.GetFileName(SecurityManager.CurrentWindowsUserName);
                txtUsername.Text = System.IO.Path.GetFileName(SecurityManager.CurrentWindowsUserName);
            }

            if (string.IsNullOrEmpty(PMProToken.Workstation))
            {
                PMProToken.Workstation = Environment.MachineName;
                txtWorkstation.Text = Environment.MachineName;
            }

        }

        public PMProToken PMProToken { get; }
        
        private void LoadUsernameList()
        {
            if (this.tokens is null)
            {
                return;
            }

            // Grouping by UserName and taking the first of each group adds each distinct name
            // once, in order of first appearance; nothing is added if the combo model is not a
            // ListStore.
            foreach (var token in this.tokens.GroupBy(t => t.UserName).Select(t => t.First()))
            {
                if (token != null)
                {
                    (cbUsername.Model as ListStore)?.AppendValues(token.UserName);
                }
            }
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // A null or empty host from the picker leaves the current workstation text unchanged.
            var host = UIManager.SelectHost();

            if (!string.IsNullOrEmpty(host))
            {
                txtWorkstation.Text = host;
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The entries are copied into the object the caller passed in, so the caller sees the
            // edits through its own reference.
            PMProToken.UserName = txtUsername.Text;
            PMProToken.Workstation = txtWorkstation.Text;
            PMProToken.Token = txtToken.Password;

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnValueChanged(object sender, EventArgs args)
        {
            butOk.Sensitive = !string.IsNullOrEmpty(txtUsername.Text) && !string.IsNullOrEmpty(txtWorkstation.Text) && !string.IsNullOrEmpty(txtToken.Password);
        }
    }
}
