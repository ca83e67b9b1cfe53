/*
 * Modal prompt for Secret Server access checks, shaped by the API code passed in. RequestPassword
 * and ConfigurePassword require a reason, DoubleLockPassword requires the double-lock password,
 * and only ConfigurePassword enables the approval duration. The constructor enables each size
 * group's widgets once according to the code and then sets OK's sensitivity. OnOk repeats the same
 * required-input test before it responds Ok and hides. The caller then reads DoubleLockPassword,
 * Reason and ExpirationDate.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Gdk;
using Gtk;
using Client.Images;
using Client.Views.Controls;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public partial class SecretServerSecurityPromptWindow : BaseModalDialog
    {
        public SecretServerSecurityPromptWindow(SecretServerAPICode apiCode)
            : this(apiCode, BuilderHelper.CreateBuilder())
        {
        }

        [UI]
        private readonly SizeGroup sgDoubleLockPassword = null;
        [UI]
        private readonly SizeGroup sgDuration = null;
        [UI]
        private readonly SizeGroup sgReason = null;
        [UI]
        private readonly TextView txtReason = null;
        [UI]
        private readonly ComboBox cbDuration = null;
        [UI]
        private readonly ListStore storeDuration = null;
        [UI]
        private readonly Button butOk = null;
        [UI]
        private readonly Button butRefresh = null;

        private readonly PasswordEntry txtDoubleLockPassword;

        private readonly SecretServerAPICode apiCode;

        /// <summary>
        /// Each size group's rows follow the code: the double-lock password rows, the reason rows
        /// (the codes that request something) and the duration rows.
        /// </summary>
        private SecretServerSecurityPromptWindow(SecretServerAPICode apiCode, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SecretServerSecurityPromptWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.apiCode = apiCode;
            this.txtDoubleLockPassword = new PasswordEntry(builder.GetRawOwnedObject("txtDoubleLockPassword"));
            // Typing in the password field re-evaluates whether OK is enabled.
            this.txtDoubleLockPassword.Changed += this.OnSetControlStates;

            // Fills the duration combo from the enum's localized values; the predicate picks out
            // 30 minutes.
            this.cbDuration.PopulateLocalized<SecretServerApprovalDuration>(value => value == SecretServerApprovalDuration.Minute30);

            this.sgDoubleLockPassword.Widgets.ForEach(this.OnSetControlVisibility);
            this.sgReason.Widgets.ForEach(this.OnRequestOnlySecretServerAPICodes);
            this.sgDuration.Widgets.ForEach(this.OnReasonOnlySecretServerAPICodes);

            // This first call makes OK start disabled until the required field has text.
            this.OnSetControlStates(this, EventArgs.Empty);
        }

        public string DoubleLockPassword
        {
            get
            {
                return this.txtDoubleLockPassword.Password;
            }
        }

        /// <summary>
        /// With no active duration, the current UTC time is returned. Most durations are UTC
        /// offsets from now. Hours12 and Hours48 instead give the last tick of the current local
        /// day or of the next local day, converted to UTC. For example, at 15:00 local time Hours12
        /// yields 23:59:59.9999999 local time today.
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                if (!this.cbDuration.GetActiveIter(out var iter))
                {
                    return DateTime.UtcNow;
                }

                // Column 1 of the duration store holds the enum value.
                switch ((SecretServerApprovalDuration)this.storeDuration.GetValue(iter, 1))
                {
                    case SecretServerApprovalDuration.Minute30:
                        return DateTime.UtcNow.AddMinutes(30);
                    case SecretServerApprovalDuration.Hour1:
                        return DateTime.UtcNow.AddHours(1);
                    case SecretServerApprovalDuration.Hours4:
                        return DateTime.UtcNow.AddHours(4);
                    case SecretServerApprovalDuration.Hours8:
                        return DateTime.UtcNow.AddHours(8);
                    case SecretServerApprovalDuration.Hours12:
                        return DateTime.Now.Date.AddDays(1).AddTicks(-1).ToUniversalTime();
                    case SecretServerApprovalDuration.Hours24:
                        return DateTime.UtcNow.AddHours(24);
                    case SecretServerApprovalDuration.Hours48:
                        return DateTime.Now.Date.AddDays(2).AddTicks(-1).ToUniversalTime();
                    case SecretServerApprovalDuration.Day7:
                        return DateTime.UtcNow.AddDays(7);
                    case SecretServerApprovalDuration.Day30:
                        return DateTime.UtcNow.AddDays(30);                    
                    // Any unlisted value returns the current local time.
                    default:
                        return DateTime.Now;
                }
            }
        }

        public string Reason
        {
            get
            {
                return this.txtReason.Buffer.Text;
            }
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            // OK is enabled only when the field that the code requires is non-empty. For any other
            // API code it stays disabled.
            this.butOk.Sensitive =
                (this.apiCode == SecretServerAPICode.RequestPassword && !String.IsNullOrEmpty(this.txtReason.Buffer.Text))
                || (this.apiCode == SecretServerAPICode.DoubleLockPassword && !String.IsNullOrEmpty(this.txtDoubleLockPassword.Password))
                || (this.apiCode == SecretServerAPICode.ConfigurePassword && !String.IsNullOrEmpty(this.txtReason.Buffer.Text));
        }

        private void OnOk(object sender, EventArgs args)
        {
            // This is the inverse of the test in OnSetControlStates, so a call made while the
            // required field is empty returns without responding.
            if (((this.apiCode == SecretServerAPICode.RequestPassword) && String.IsNullOrEmpty(this.txtReason.Buffer.Text))
                || (this.apiCode == SecretServerAPICode.DoubleLockPassword && String.IsNullOrEmpty(this.txtDoubleLockPassword.Password))
                || (this.apiCode == SecretServerAPICode.ConfigurePassword && String.IsNullOrEmpty(this.txtReason.Buffer.Text)))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// Applied to the double-lock group: enabled only for DoubleLockPassword.
        /// </summary>
        private void OnSetControlVisibility(Widget w)
        {
            w.Sensitive = (this.apiCode == SecretServerAPICode.DoubleLockPassword);
        }

        /// <summary>
        /// Applied to the duration group: enabled only for ConfigurePassword.
        /// </summary>
        private void OnReasonOnlySecretServerAPICodes(Widget w)
        {
            w.Sensitive = (this.apiCode == SecretServerAPICode.ConfigurePassword);
        }

        /// <summary>
        /// Applied to the reason group: enabled for RequestPassword and ConfigurePassword.
        /// </summary>
        private void OnRequestOnlySecretServerAPICodes(Widget w)
        {
            w.Sensitive = (this.apiCode == SecretServerAPICode.RequestPassword ||
                               this.apiCode == SecretServerAPICode.ConfigurePassword);
        }
    }
}
