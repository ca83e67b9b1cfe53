using Client.Helpers;
using Daldevel.Server.Pam.Dto;
using Gtk;

namespace Client.Windows;

public class PromptPAMCheckOutApprovalWindow : BaseModalDialog
{
    #region Private Fields

    [Builder.Object] private readonly Label lblTitle;
    [Builder.Object] private readonly Grid boxName;
    [Builder.Object] private readonly Entry txtCheckoutOwner;
    [Builder.Object] private readonly Entry txtRequestedApprover;
    [Builder.Object] private readonly TextView txtCheckoutReason;
    [Builder.Object] private readonly Entry txtTicketNumber;
    [Builder.Object] private readonly Grid boxDetails;
    [Builder.Object] private readonly SpinButton sbDuration;
    [Builder.Object] private readonly TextView txtApproverMessage;
    [Builder.Object] private readonly Button butApprove;
    [Builder.Object] private readonly Button butCheckIn;
    [Builder.Object] private readonly Button butDeny;
    private readonly bool isCheckIn;
    
    #endregion

    #region Constructors

    public PromptPAMCheckOutApprovalWindow(PamCheckout pamCheckout, bool isCheckIn) : this(pamCheckout, isCheckIn, BuilderHelper.CreateBuilder())
    {
    }

    private PromptPAMCheckOutApprovalWindow(PamCheckout pamCheckout, bool isCheckIn, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        // One dialog serves both modes: approve or deny a pending request, or check in an approved
        // one.
        this.isCheckIn = isCheckIn;

        txtCheckoutOwner.Text = pamCheckout.UserName;
        txtRequestedApprover.Text = pamCheckout.ApproverName;
        txtCheckoutReason.Buffer.Text = pamCheckout.Reason;
        txtTicketNumber.Text = pamCheckout.TicketNumber;

        if (pamCheckout.Duration.HasValue)
            sbDuration.Value = pamCheckout.Duration.Value;

        // The approver's earlier message is shown only at check-in; at approval the field starts
        // empty for new input.
        if (this.isCheckIn)
            txtApproverMessage.Buffer.Text = pamCheckout.ApproverMessage;

        // At check-in the duration and message are read-only, so Duration and ApproverMessage
        // return what was loaded.
        sbDuration.Sensitive = !this.isCheckIn;
        txtApproverMessage.Sensitive = !this.isCheckIn;

        butApprove.Visible = !this.isCheckIn;
        butDeny.Visible = !this.isCheckIn;
        butCheckIn.Visible = this.isCheckIn;

        butApprove.Clicked += (_, _) =>
        {
            // Each handler checks the mode again, so a button shown by mistake still cannot answer
            // for the wrong mode.
            if (isCheckIn)
                return;
            
            Respond(ResponseType.Ok);
            Hide();
        };
            
        butDeny.Clicked += (_, _) =>
        {
            if (isCheckIn)
                return;
            
            // Deny answers No, so callers tell it apart from approve, which answers Ok.
            Respond(ResponseType.No);
            Hide();
        };

        butCheckIn.Clicked += (_, _) =>
        {
            if (!isCheckIn)
                return;
            
            Respond(ResponseType.Ok);
            Hide();
        };
    }

    #endregion

    #region Public Properties

    public string ApproverMessage => txtApproverMessage.Buffer.Text;

    public int Duration => sbDuration.ValueAsInt;

    #endregion
}
