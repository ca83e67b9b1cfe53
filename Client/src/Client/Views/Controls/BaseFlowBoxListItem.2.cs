/*
 * Flow box child built from the builder object named BaseFlowBoxListItem. It shows a name, an
 * optional description, an optional extra label and an image. Hover is mirrored onto the child by
 * setting or clearing the prelight state when the pointer enters or leaves.
 */
using Gdk;
using Gtk;
using Client.Helpers;

using Client.Utils;

namespace Client.Views.Controls;

public class BaseFlowBoxListItem:FlowBoxChild
{
    private BaseFlowBoxListItem(Builder builder) : base(builder.GetRawOwnedObject("BaseFlowBoxListItem"))
    {
        // Autoconnect fills the [UI] fields, so the label resets that follow depend on it running
        // first.
        builder.Autoconnect(this);
        lblName.Text = string.Empty;
        lblDescription.Text = string.Empty;
        lblExtraLabel.Text = string.Empty;
    }

    public BaseFlowBoxListItem() : this(BuilderHelper.CreateBuilder())
    {

    }

    public string Description
    {
        get
        {
            return this.lblDescription.Text;
        }
        set
        {
            this.lblDescription.Text = value ?? string.Empty;
            // Hides the description label when it is empty, so it takes up no space.
            this.lblDescription.Visible = !string.IsNullOrEmpty(lblDescription.Text);
        }
    }

    public Pixbuf Image
    {
        set
        {
            this.image.Pixbuf = value;
        }
    }

    public string Name
    {
        get
        {
            return this.lblName.Text;
        }
        set
        {
            this.lblName.Text = value ?? string.Empty;
        }
    }

    public bool TextLengthLimit
    {
        set
        {
            // With a limit, both labels are capped at 30 characters wide; -1 removes the cap.
            var length = value ? 30 : -1;
            this.lblName.MaxWidthChars = this.lblDescription.MaxWidthChars = length;
        }
    }

    protected string ExtraLabel
    {
        get => this.lblExtraLabel.Text;
        set
        {
            this.lblExtraLabel.Text = value ?? string.Empty;
            // Visibility follows the passed value, so null or empty hides the label.
            this.lblExtraLabel.Visible = !string.IsNullOrEmpty(value);
        }
    }

    [UI] private readonly Image image;
    [UI] private readonly Label lblName;
    [UI] private readonly Label lblDescription;
    [UI] private readonly Label lblExtraLabel;

    private void OnLeaveNotify(object sender, LeaveNotifyEventArgs args)
    {
        this.UnsetStateFlags(StateFlags.Prelight);
    }

    private void OnEnterNotify(object sender, EnterNotifyEventArgs args)
    {
        this.SetStateFlags(StateFlags.Prelight, false);
    }
}
