/*
 * Collects a reason, and optionally a ticketing system and ticket number, shaping the dialog from
 * the given prerequisites. The layout holds three alternative reason inputs: a plain entry, an
 * editable combo filled with predefined reasons, and a select-only combo. The constructor hides
 * the two that do not apply, and the Reason getter repeats the same test to read from the one left
 * visible. SetControlStates enables Ok only when a required reason is filled in the visible input,
 * and its event overload lets layout signals re-check on every change.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Client.Windows
{
    public class CyberArkAskOptionsWindow: BaseModalDialog
    {
        #pragma warning disable CS0649
        [UI] private readonly Image imgHeader;
        [UI] private readonly Label lblReason;
        [UI] private readonly Entry txtReason;
        [UI] private readonly Label lblReason2;
        [UI] private readonly ComboBox cbReasonEdit;
        [UI] private readonly Entry txtReasonEdit;
        [UI] private readonly Label lblReason3;
        [UI] private readonly ComboBox cbReasonSelect;
        [UI] private readonly Label lblTicketingSystem;
        [UI] private readonly ComboBox cbTicketingSystem;
        [UI] private readonly Label lblTicketNumber;
        [UI] private readonly Entry txtTicketNumber;
        [UI] private readonly Button butOk;
        #pragma warning restore CS0649

        /// <summary>
        /// May be null; the dialog then shows a plain optional reason entry and no ticket fields.
        /// </summary>
        private readonly CyberArkPrerequisites prerequisites;
        
        public CyberArkAskOptionsWindow(CyberArkPrerequisites prerequisites) : this(prerequisites, BuilderHelper.CreateBuilder())
        {
        }

        private CyberArkAskOptionsWindow(CyberArkPrerequisites prerequisites, Builder builder) :
            base(builder.GetRootWidget())
        {
            builder.Autoconnect(this);
            this.Translate();
            
            imgHeader.Pixbuf = (Pixbuf) ImageResources.DashboardCyberArkLarge;

            this.prerequisites = prerequisites;
            
            // Required must be exactly true, so a missing reason block gives the optional label.
            var reasonLabel = this.prerequisites?.Reason?.Required == true
                ? UIResources.lblReason
                : UIResources.lblReasonOptional;

            // A reason block with zero predefined reasons uses the plain entry even when free text
            // is not allowed.
            if (this.prerequisites?.Reason is null || this.prerequisites.Reason.PreDefinedReasons.Count == 0)
            {
                lblReason.Text = reasonLabel;
                lblReason2.Hide();
                cbReasonEdit.Hide();
                lblReason3.Hide();
                cbReasonSelect.Hide();
            } 
            else if (this.prerequisites.Reason.AllowFreeText)
            {
                lblReason2.Text = reasonLabel;

                // The combo model is cast to a ListStore and each reason string goes into its
                // first column, the column the getters read.
                var reasonEditListStore = (ListStore) cbReasonEdit.Model;
                this.prerequisites.Reason.PreDefinedReasons.ForEach(i =>
                {
                    reasonEditListStore.AppendValues(i); 
                });
                
                lblReason.Hide();
                txtReason.Hide();
                lblReason3.Hide();
                cbReasonSelect.Hide();
            }
            else
            {
                lblReason3.Text = reasonLabel;
                
                var reasonSelectListStore = (ListStore) cbReasonSelect.Model;
                this.prerequisites.Reason.PreDefinedReasons.ForEach(i =>
                {
                    reasonSelectListStore.AppendValues(i); 
                });
                
                lblReason.Hide();
                txtReason.Hide();
                lblReason2.Hide();
                cbReasonEdit.Hide();
            }

            // Ticket fields appear only when ticketing is required; otherwise TicketingSystem is
            // "" and TicketNumber reads a hidden entry.
            if (this.prerequisites is not null && this.prerequisites.Ticketing.Required)
            {
                var ticketingSystemListStore = (ListStore) cbTicketingSystem.Model;
                this.prerequisites.Ticketing.TicketingSystems.ForEach(i =>
                {
                    ticketingSystemListStore.AppendValues(i);
                });
            }
            else
            {
                lblTicketingSystem.Hide();
                cbTicketingSystem.Hide();
                lblTicketNumber.Hide();
                txtTicketNumber.Hide();
            }
            
            // Evaluated once here so Ok starts disabled when a required reason is still empty.
            SetControlStates();
        }
        
        public string Reason
        {
            get
            {
                // These tests must stay in the same order as the constructor's branches, or Reason
                // would read a hidden input.
                if (this.prerequisites?.Reason is null || this.prerequisites.Reason.PreDefinedReasons.Count == 0)
                    return txtReason.Text;

                if (this.prerequisites.Reason.AllowFreeText)
                    return txtReasonEdit.Text;
                
                // Nothing selected gives null, which becomes "".
                return cbReasonSelect.GetSelectedValue<string>(0) ?? string.Empty;
            }
        }

        public string TicketingSystem => cbTicketingSystem.GetSelectedValue<string>(0) ?? string.Empty;

        public string TicketNumber => txtTicketNumber.Text;
        
        /// <summary>
        /// Event-handler form of SetControlStates for signals connected by Autoconnect.
        /// </summary>
        private void SetControlStates(object sender, System.EventArgs args)
        {
            SetControlStates();
        }
        
        private void SetControlStates()
        {
            // A hidden input passes automatically because of its !Visible test. For example, with
            // Required true and the select combo shown but nothing chosen, the last clause is
            // false and Ok stays disabled. Ticket fields are not checked.
            butOk.Sensitive = prerequisites?.Reason?.Required != true ||
                              ((!txtReason.Visible || !string.IsNullOrEmpty(txtReason.Text))
                               && (!cbReasonEdit.Visible || !string.IsNullOrEmpty(txtReasonEdit.Text))
                               && (!cbReasonSelect.Visible || !string.IsNullOrEmpty(cbReasonSelect.GetSelectedValue<string>(0))));
        }
    }
}
