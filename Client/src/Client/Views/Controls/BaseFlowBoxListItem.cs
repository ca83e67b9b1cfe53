/*
 * Base for flow box items built from the UI definition whose root object is named
 * BaseFlowBoxListItem. The builder's Autoconnect fills the [UI] image and label fields, which the
 * properties read and write. Subclasses set Name, Description, Image and ExtraLabel.
 */
using System;
using Client;
using Client.Helpers;
using Client.Utils;
using Gdk;
using Gtk;


namespace Client.Views.Controls;


public abstract class BaseFlowBoxListItem : FlowBoxChild
{
    public BaseFlowBoxListItem() : this(BuilderHelper.CreateBuilder())
    {
    }

    BaseFlowBoxListItem(Builder builder) : base(builder.GetRawOwnedObject(nameof(BaseFlowBoxListItem)))
    {
        builder.Autoconnect(this);

        // The labels start empty until a subclass sets the properties.
        lblName.Text = string.Empty;
        lblDescription.Text = string.Empty;
        lblExtraLabel.Text = string.Empty;
    }

    public string Description
    {
        get { return lblDescription.Text; }
        set
        {
            lblDescription.Text = value ?? string.Empty;
            // An empty or null description hides the label entirely, unlike Name, whose label
            // stays visible.
            lblDescription.Visible = !string.IsNullOrEmpty(lblDescription.Text);
        }
    }

    public Pixbuf Image
    {
        set { image.Pixbuf = value; }
    }

    public string Name
    {
        get { return lblName.Text; }
        set { lblName.Text = value ?? string.Empty; }
    }

    public bool TextLengthLimit
    {
        set
        {
            // A value of 30 caps the name and description widths in characters; -1 removes the
            // cap.
            var size = value ? 30 : -1;
            lblName.MaxWidthChars = lblDescription.MaxWidthChars = size;
        }
    }


    protected string ExtraLabel
    {
        get { return lblExtraLabel.Text; }
        set
        {
            lblExtraLabel.Text = value ?? String.Empty;
            lblExtraLabel.Visible = !String.IsNullOrEmpty(value);
        }
    }


    /// <summary>
    /// Enter and leave toggle the Prelight state, so the item looks hovered while the pointer is
    /// over it.
    /// </summary>
    void OnLeaveNotify(object sender, LeaveNotifyEventArgs args)
    {
        UnsetStateFlags(StateFlags.Prelight);
    }

    void OnEnterNotify(object sender, EnterNotifyEventArgs args)
    {
        SetStateFlags(StateFlags.Prelight, false);
    }


    #pragma warning disable 169, 649
    [UI] readonly Image image;
    [UI] readonly Label lblName;
    [UI] readonly Label lblDescription;
    [UI] readonly Label lblExtraLabel;
    #pragma warning restore

}
