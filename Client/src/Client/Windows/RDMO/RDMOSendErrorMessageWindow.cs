/*
 * A modal dialog that shows an EmailInfo in entry fields and a text view, lets the user edit it,
 * and writes the edited values back into that same object. The constructor fills the controls
 * through LoadInControls. OnOk closes the dialog with an Ok response only after the email passes
 * validation. SaveFromControls then copies the trimmed values back into the stored EmailInfo and
 * returns it.
 */
using System;
using Gtk;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.RDMO {
    public class RDMOSendErrorMessageWindow : BaseModalDialog {
	    [UI] private readonly Button butOk;
	    
	    [UI] private readonly CheckButton chkIncludeDiagnostic;
	    [UI] private readonly CheckButton chkIncludeApplicationLogs;
	    
	    [UI] private readonly Entry txtCompanyName;
	    [UI] private readonly Entry txtEmail;
	    [UI] private readonly Entry txtName;
	    
	    [UI] private readonly TextView tvDetails;

	    /// <summary>
	    /// The same instance the constructor or LoadInControls received, so SaveFromControls
	    /// changes the caller's object instead of creating a new one.
	    /// </summary>
	    private EmailInfo emailInfo;
	    
        public RDMOSendErrorMessageWindow(EmailInfo emailInfo) : base() {
            this.emailInfo = emailInfo;
            LoadInControls(emailInfo);
        }

        public bool ErrorIncludeApplicationLogs {
	        get => chkIncludeApplicationLogs.Active;
			set => chkIncludeApplicationLogs.Active = value;
        }
        
        public bool ErrorIncludeDiagnostic {
	        get => chkIncludeDiagnostic.Active;
        	set => chkIncludeDiagnostic.Active = value;
        }

        public void LoadInControls(EmailInfo info) {
	        this.emailInfo = info;
	        txtEmail.Text = info.Email;
	        txtName.Text = info.Name;

	        // An empty or null company name is set to an empty string on the info itself, and the
	        // company entry is left untouched.
	        if (string.IsNullOrEmpty(info.CompanyName)) {
		        info.CompanyName = string.Empty;
	        } else if (string.IsNullOrEmpty(txtName.Text) && info.CompanyName.IndexOf('/') > 0) {
		        txtCompanyName.Text = info.CompanyName.Split('/', 2)[0];
		        txtName.Text = info.CompanyName.Split('/', 2)[1];
	        } else {
		        txtCompanyName.Text = info.CompanyName;
	        }

	        tvDetails.Buffer.Text = info.Message;
	        // A locked email stays visible but cannot be edited.
	        txtEmail.Sensitive = !info.LockedEmail;
        }
        
        public EmailInfo SaveFromControls() {
	        this.emailInfo.Email = txtEmail.Text.Trim();
	        this.emailInfo.CompanyName = txtCompanyName.Text.Trim();
	        this.emailInfo.Name = txtName.Text.Trim();
	        // The saved message is not the raw text: it goes through AdaptDetailsForWeb.
	        this.emailInfo.Message = AdaptDetailsForWeb(this.tvDetails.Buffer.Text);

	        return this.emailInfo;
        }

        private static string AdaptDetailsForWeb(string text) {
	        if (string.IsNullOrEmpty(text)) {
		        return string.Empty;
	        }

	        // Any non-empty text is prefixed with a line-break tag, so loading a saved message
	        // back adds a second prefix.
	        return "<br/>" + StringUtils.ReplaceEnterForWeb(text);
        }
        
        private bool CanSaveFromControls() {
	        // Only the untrimmed text is checked here, so whitespace alone passes this test and
	        // falls to IsValidEmail.
	        if (string.IsNullOrEmpty(this.txtEmail.Text)) {
		        UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
		        this.txtEmail.GrabFocus();
		        return false;
	        }

	        if (!ValidationHelper.IsValidEmail(this.txtEmail.Text)) {
		        UIManager.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
		        this.txtEmail.GrabFocus();
		        return false;
	        }

	        return true;
        }

        private void OnEmailChange(object sender, EventArgs args) {
	        this.SetControlStates();
        }
        
        private void OnOk(object sender, EventArgs args) {
	        if (!CanSaveFromControls()) {
		        return;
	        }

	        // The Ok response is sent only after validation succeeds, and the dialog is hidden
	        // after that response.
	        Respond(ResponseType.Ok);
	        Hide();
        }
        
        private void SetControlStates() {
	        // The Ok button is enabled whenever the email text is non-empty, and
	        // CanSaveFromControls still checks the format on click.
	        this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtEmail.Text);
        }
    }
}
