/*
 * Flow box item showing one user or role with its image and name, and a remove button that takes
 * the item out of its parent flow box. Hovering sets and clears the prelight state directly.
 */
using System;
using Client.Utils;
using Client.Windows;
using Gdk;
using Gtk;

namespace Client.Views.Controls;

public class VaultOwnerFlowBoxListItem : FlowBoxChild
{
    [UI] private readonly Button butRemove = default;
    [UI] private readonly Image image = default;
    [UI] private readonly Image imgRemove = default;
    [UI] private readonly Label lblName = default;
    public VaultOwnerFlowBoxListItem(BaseGrantPermissionWindow.UserRoleItem userRoleItem) : this(userRoleItem, Helpers.BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The builder object is looked up under the name BaseFlowBoxListItem, not under this class's
    /// name.
    /// </summary>
    private VaultOwnerFlowBoxListItem(BaseGrantPermissionWindow.UserRoleItem userRoleItem, Builder builder) : base(builder.GetRawOwnedObject(nameof(BaseFlowBoxListItem)))
    {
        builder.Autoconnect(this);
        Helpers.BuilderHelper.Translate(this);

        UserRoleItem = userRoleItem;
        lblName.Text = UserRoleItem.Name;
        image.Pixbuf = UserRoleItem.Image;
    }

    public BaseGrantPermissionWindow.UserRoleItem UserRoleItem { get; init; }
    
    public Pixbuf Image
    {
        set => image.Pixbuf = value;
    }

    public string Name
    {
        get => lblName.Text;
        set => lblName.Text = value ?? string.Empty;
    }

    public bool TextLengthLimit
    {
        set
        {
            // True caps the label at 30 characters of width; false sets -1, which removes the cap.
            var limitChar = value ? 30 : -1;
            lblName.MaxWidthChars = limitChar;
        }
    }
    
    private void OnEnterNotify(object sender, EnterNotifyEventArgs args)
    {
        // Passing false keeps the widget's other state flags and only adds Prelight.
        SetStateFlags(StateFlags.Prelight, false);
    }

    private void OnLeaveNotify(object sender, LeaveNotifyEventArgs args)
    {
        UnsetStateFlags(StateFlags.Prelight);
    }

    private void OnRemoveOwner(object sender, EventArgs args)
    {
        ((FlowBox)Parent).Remove(this);
    }
}
