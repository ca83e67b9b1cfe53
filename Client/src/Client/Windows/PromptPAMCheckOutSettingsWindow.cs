using System;
using Client.Helpers;
using Client.Views;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.EntryNextAction;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Pam.Dto;
using Gtk;

namespace Client.Windows;

public partial class PromptPAMCheckOutSettingsWindow : BaseModalDialog
{
    /// <summary>
    /// Row object for the approver combo; ToString supplies the shown text, full name first and
    /// username in parentheses.
    /// </summary>
    private class PAMApprover
    {
        public PAMApprover(PamUserSummary pamUserSummary)
        {
            PamUserAccountApprover = pamUserSummary;
        }

        public PamUserSummary PamUserAccountApprover { get; set; }

        public Guid ID => PamUserAccountApprover.ID;

        public override string ToString()
        {
            // An empty summary shows as blank text, though ID would still throw on it.
            if (PamUserAccountApprover == null)
                return string.Empty;

            if (string.IsNullOrEmpty(PamUserAccountApprover.FullName))
                return PamUserAccountApprover.Username;

            return $"{PamUserAccountApprover.FullName} ({PamUserAccountApprover.Username})";
        }
    }

    private const int MODEL_COLUMN_VALUE = 1;

    #region Private Fields

    [Builder.Object] private readonly Box boxTicketNumber;
    [Builder.Object] private readonly Entry txtTicketNumber;
    [Builder.Object] private readonly Box boxTicketingServiceChooser;
    [Builder.Object] private readonly Label lblTitle;
    [Builder.Object] private readonly Grid boxDetails;
    [Builder.Object] private readonly SpinButton sbDuration;
    [Builder.Object] private readonly Label lblApprover;
    [Builder.Object] private readonly ComboBox cbApprovers;
    [Builder.Object] private readonly ListStore storeApprovers;
    [Builder.Object] private readonly Box boxReason;
    [Builder.Object] private readonly TextView txtReason;
    [Builder.Object] private readonly Button butOk;
    private readonly TicketingServiceChooserView ticketingServiceChooserView;
    private readonly CheckoutTicketNumberMode checkoutTicketNumberMode;
    private readonly CheckoutApprovalMode pamCheckoutApprovalMode;
    private readonly CheckoutReasonMode pamCheckoutReasonMode;
    private DataSourceSettings dataSourceSettings;

    #endregion

    #region Constructors

    public PromptPAMCheckOutSettingsWindow(EntryNextAction checkOutInformation, Guid? userID) : this(checkOutInformation, userID, BuilderHelper.CreateBuilder())
    {
    }

    public string Reason => txtReason.Buffer.Text;

    /// <summary>
    /// A zero or negative spinner value becomes 1, so callers never get a duration below one.
    /// </summary>
    public int Duration => sbDuration.ValueAsInt <= 0 ? 1 : sbDuration.ValueAsInt;

    public string TicketNumber
    { 
        get 
        {
            // With a ticketing service the chosen ticket wins and the typed text is ignored.
            if (dataSourceSettings.TicketingServiceType != TicketingServiceType.Disabled)
                return ticketingServiceChooserView.SelectedTicket;
            
            return txtTicketNumber.Text;
        }
    }

    public PamUserSummary PamUserAccountApprover
    {
        get
        {
            if (!cbApprovers.GetActiveIter(out var iter))
                return null;

            return (storeApprovers.GetValue(iter, MODEL_COLUMN_VALUE) as PAMApprover)?.PamUserAccountApprover;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Run again on each reason, approver or ticket change so the OK button follows the current
    /// input.
    /// </summary>
    private void SetControlStates()
    {
        boxReason.Visible = (pamCheckoutReasonMode != CheckoutReasonMode.Disabled);
        cbApprovers.Visible = (pamCheckoutApprovalMode != CheckoutApprovalMode.Disabled);
        lblApprover.Visible = (pamCheckoutApprovalMode != CheckoutApprovalMode.Disabled);

        // When ticket numbers are off both ticket inputs are hidden, whatever the service type.
        if (checkoutTicketNumberMode != CheckoutTicketNumberMode.Disabled)
        {
            boxTicketNumber.Visible = dataSourceSettings.TicketingServiceType == TicketingServiceType.Disabled;
            boxTicketingServiceChooser.Visible = dataSourceSettings.TicketingServiceType != TicketingServiceType.Disabled;
        }
        else
        {
            boxTicketNumber.Visible = false;
            boxTicketingServiceChooser.Visible = false;
        }

        bool isValidReason = pamCheckoutReasonMode != CheckoutReasonMode.Required || !string.IsNullOrEmpty(txtReason.Buffer.Text);
        bool isValidApprover = pamCheckoutApprovalMode != CheckoutApprovalMode.Required || PamUserAccountApprover != null;
        
        // A ticket picked in the chooser counts in any case; typed text counts only when no
        // ticketing service is set.
        bool isValidTicketNumber = checkoutTicketNumberMode != CheckoutTicketNumberMode.Required || 
                                   !string.IsNullOrEmpty(ticketingServiceChooserView.SelectedTicket) || 
                                   (dataSourceSettings.TicketingServiceType == TicketingServiceType.Disabled && !string.IsNullOrEmpty(txtTicketNumber.Text));

        // OK is enabled only when every required field has a value; fields that are optional or
        // disabled always pass.
        butOk.Sensitive = isValidReason && isValidApprover && isValidTicketNumber;
    }

    private void OnOk(object sender, EventArgs args)
    {
        if (pamCheckoutReasonMode == CheckoutReasonMode.Required)
        {
            // With a required reason this also demands an approver, whatever the approval mode.
            if (string.IsNullOrEmpty(txtReason.Buffer.Text) || PamUserAccountApprover == null)
                return;
        }

        Respond(ResponseType.Ok);
        Hide();
    }

    private void OnApproverChange(object sender, EventArgs args) => SetControlStates();

    private void OnReasonChange(object sender, EventArgs args) => SetControlStates();

    /// <summary>
    /// Ticket services load only once the window is shown and a ticketing service is set.
    /// </summary>
    private void OnShown(object sender, EventArgs args)
    {
        if (dataSourceSettings.TicketingServiceType != TicketingServiceType.Disabled)
            ticketingServiceChooserView.LoadTicketServices();
    }

    private void OnTicketNumberChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    #endregion
}
