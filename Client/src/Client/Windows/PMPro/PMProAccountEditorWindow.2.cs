/*
 * Edits a PMProToken's user name, workstation and token in a modal dialog. The constructor fills
 * the fields from the given token and fills the user-name combo from the token list.
 * OnValueChanged keeps OK disabled until all three fields hold text. OnOk writes the fields back
 * into the same PMProToken object the caller passed in, then answers Ok. In token-only mode the
 * user-name controls are disabled and the loaded token is cleared, so a new one has to be typed.
 */
using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.PMPro
{
    
    public class PMProAccountEditorWindow : BaseModalDialog
    {
        #region Builder Controls

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly ComboBox cbUsername;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtWorkstation;
        [Builder.Object] private readonly Label lblTitle;

        #endregion
        
        private readonly PasswordEntry txtToken;
        private readonly bool isNew;
        private readonly bool tokenOnly;
        /// <summary>
        /// Used only to fill the user-name combo; it may be null, in which case the combo stays
        /// empty.
        /// </summary>
        private PMProToken[] tokens;
        
        public PMProAccountEditorWindow(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
            : this(tokens, currentToken, isNew, tokenOnly, BuilderHelper.CreateBuilder()) { }

        private PMProAccountEditorWindow(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly, Builder builder) : base(builder.GetRawOwnedObject("PMProAccountEditorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.isNew = isNew;
            this.tokenOnly = tokenOnly;
            this.tokens = tokens;
            this.PMProToken = currentToken;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            // The password entry wraps the builder's txtToken widget and is tied to the same
            // visibility button that the line above sets up.
            this.txtToken = new PasswordEntry(builder.GetRawOwnedObject("txtToken"), builder.GetObject("butPasswordVisibility") as Button);
            
            // With no current token the fields stay empty, the combo is not filled and PMProToken
            // stays null.
            if (currentToken == null)
                return;
            
            this.txtUsername.Text = currentToken.UserName;
            this.txtWorkstation.Text = currentToken.Workstation;
            this.txtToken.Password = currentToken.Token;

            // Token-only mode keeps the loaded user name and workstation on screen but clears the
            // token just copied in, so the user must enter a new one.
            if (tokenOnly)
            {
                this.lblTitle.Text = MsgResources.TheAuthorizationTokenIsMissingForThisWorkstationPleaseProvideIt;
                this.txtToken.Password = string.Empty;
                this.txtUsername.Sensitive = false;
                this.cbUsername.Sensitive = false;
            }

            this.LoadUsernameList();
            
            if (string.IsNullOrEmpty(this.PMProToken.UserName))
            {
                this.PMProToken.UserName = System.IO.Path.GetFileName(SecurityManager.CurrentWindowsUserName);
                txtUsername.Text = System.IO.Path.GetFileName(SecurityManager.CurrentWindowsUserName);
            }
            if (string.IsNullOrEmpty(this.PMProToken.Workstation))
            {
                this.PMProToken.Workstation = Environment.MachineName;
                this.txtWorkstation.Text = Environment.MachineName;
            }
            
        }

        public PMProToken PMProToken { get; }

        /// <summary>
        /// Adds one combo row per distinct UserName, in order of first appearance: tokens named a,
        /// b, a give the rows a and b. Nothing is added when tokens is null or when the combo's
        /// model is not a ListStore.
        /// </summary>
        private void LoadUsernameList()
        {
            if (tokens == null)
                return;
            
            var userNames = tokens.GroupBy(t => t.UserName).Select(t => t.First());

            foreach (var userName in userNames)
            {
	            if (userName != null)
		            (this.cbUsername.Model as ListStore)?.AppendValues(userName.UserName);
            }
        }

        #region Control Events

        private void OnBrowse(object sender, EventArgs args)
        {
            // A null or empty result from the host picker leaves the current workstation text
            // unchanged.
            var host = UIManager.SelectHost(null);

            if (!string.IsNullOrEmpty(host))
            {
                this.txtWorkstation.Text = host;
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The values go into the PMProToken instance shared with the caller, so the caller
            // reads the result from the object it passed in.
            this.PMProToken.UserName = this.txtUsername.Text;
            this.PMProToken.Workstation = this.txtWorkstation.Text;
            this.PMProToken.Token = this.txtToken.Password;

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnValueChanged(object sender, EventArgs args)
        {
            // OK is enabled only when user name, workstation and token are all non-empty; text
            // made only of spaces still counts as filled.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtUsername.Text)
                                   && !string.IsNullOrEmpty(this.txtWorkstation.Text)
                                   && !string.IsNullOrEmpty(this.txtToken.Password);
        }

        #endregion
    }
}
