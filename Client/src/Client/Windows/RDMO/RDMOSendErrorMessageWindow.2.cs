/*
 * Edits the contact details and message of an error report held in an EmailInfo. The constructor
 * fills the entries from that object, and SaveFromControls writes the trimmed values back into the
 * same instance and returns it. The OK handler validates the email first and only then responds
 * and hides the dialog, and the email change handler keeps the OK button disabled while the email
 * is empty.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
namespace Client.Windows.RDMO;

using System;
using Business;
using Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Utils;

public class RDMOSendErrorMessageWindow : BaseModalDialog
{
    [UI] private readonly Gtk.Button butOk = null;
    [UI] private readonly Gtk.CheckButton chkIncludeDiagnostic = null;
    [UI] private readonly Gtk.CheckButton chkIncludeApplicationLogs = null;
    [UI] private readonly Gtk.Entry txtCompanyName = null;
    [UI] private readonly Gtk.Entry txtEmail = null;
    [UI] private readonly Gtk.Entry txtName = null;
    [UI] private readonly Gtk.TextView tvDetails = null;

    private EmailInfo emailInfo;

    public RDMOSendErrorMessageWindow(EmailInfo emailInfo) : base()
    {
        this.emailInfo = emailInfo;
        this.LoadInControls(emailInfo);
    }

    public bool ErrorIncludeApplicationLogs
    {
        get => this.chkIncludeApplicationLogs.Active;
        set => this.chkIncludeApplicationLogs.Active = value;
    }

    public bool ErrorIncludeDiagnostic
    {
        get => this.chkIncludeDiagnostic.Active;
        set => this.chkIncludeDiagnostic.Active = value;
    }

    /// <summary>
    /// Replaces the stored EmailInfo, so a later SaveFromControls writes into this object rather
    /// than the one given to the constructor.
    /// </summary>
    public void LoadInControls(EmailInfo info)
    {
        this.emailInfo = info;
        this.txtEmail.Text = info.Email;
        this.txtName.Text = info.Name;

        // An empty company name is normalised to an empty string on the info object itself, and
        // the company entry is left untouched.
        if (string.IsNullOrEmpty(info.CompanyName))
        {
            info.CompanyName = string.Empty;
        }
        else
        {
            // A combined value is split only when the name is empty and the slash is not the first
            // character. For example, "Corp/Team" gives company "Corp" and name "Team", and
            // "a/b/c" gives "a" and "b/c", because Split is limited to two parts.
            if (string.IsNullOrEmpty(this.txtName.Text) && info.CompanyName.IndexOf('/') > 0)
            {
                this.txtCompanyName.Text = info.CompanyName.Split('/', 2)[0];
                this.txtName.Text = info.CompanyName.Split('/', 2)[1];
            }
            else
            {
                this.txtCompanyName.Text = info.CompanyName;
            }
        }

        this.tvDetails.Buffer.Text = info.Message;

        // A locked email is shown but cannot be edited.
        this.txtEmail.Sensitive = !info.LockedEmail;
    }

    public EmailInfo SaveFromControls()
    {
        this.emailInfo.Email = this.txtEmail.Text.Trim();
        this.emailInfo.CompanyName = this.txtCompanyName.Text.Trim();
        this.emailInfo.Name = this.txtName.Text.Trim();
        this.emailInfo.Message = AdaptDetailsForWeb(this.tvDetails.Buffer.Text);

        return this.emailInfo;
    }

    /// <summary>
    /// Non-empty text gets a leading "&lt;br/&gt;" and has its line breaks converted by
    /// StringUtils; empty or null text becomes an empty string with no prefix.
    /// </summary>
    private static string AdaptDetailsForWeb(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        return "<br/>" + StringUtils.ReplaceEnterForWeb(text);
    }

    /// <summary>
    /// The email is checked for presence first and then for format, and each failure shows its own
    /// message and puts focus back on the email entry.
    /// </summary>
    private bool CanSaveFromControls()
    {
        if (string.IsNullOrEmpty(this.txtEmail.Text))
        {
            UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
            this.txtEmail.GrabFocus();
            return false;
        }

        if (!ValidationHelper.IsValidEmail(this.txtEmail.Text))
        {
            UIManager.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
            this.txtEmail.GrabFocus();
            return false;
        }

        return true;
    }

    private void OnEmailChange(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnOk(object sender, EventArgs args)
    {
        if (!this.CanSaveFromControls())
        {
            return;
        }

        // The dialog responds before it hides; if validation fails, neither happens and the dialog
        // stays open for correction.
        this.Respond(Gtk.ResponseType.Ok);
        this.Hide();
    }

    private void SetControlStates()
    {
        // The OK button is enabled only when the email has text, and the format check waits until
        // OnOk.
        this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtEmail.Text);
    }
}
