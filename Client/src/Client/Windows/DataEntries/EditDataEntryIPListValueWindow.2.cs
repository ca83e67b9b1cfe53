/*
 * Edits one IP-list entry (name, host and description) in a modal dialog loaded from the builder.
 * The passed item only seeds the fields. On OK, a new item built from the fields is published in
 * IPListItem, but only if name and host are both non-empty.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Microsoft.IdentityModel.Tokens;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows.DataEntries;

public class EditDataEntryIPListValueWindow : BaseModalDialog
{
    [UI] private readonly Entry txtName = null!;
    [UI] private readonly Entry txtHost = null!;
    [UI] private readonly TextView txtDescription = null!;

    public EditDataEntryIPListValueWindow(DataEntryIPListItem ipListItem) : this(ipListItem, BuilderHelper.CreateBuilder())
    {
    }

    private EditDataEntryIPListValueWindow(DataEntryIPListItem ipListItem, Builder builder) : base(builder.GetRawOwnedObject("EditDataEntryIPListValueWindow"))
    {
        builder.Autoconnect(this);

        // Runs after Autoconnect because the [UI] fields stay null until then.
        WidgetUtils.Translate(this);

        txtName.Text = ipListItem.Name;
        txtHost.Text = ipListItem.Host;
        txtDescription.Buffer.Text = ipListItem.Description;
    }

    /// <summary>
    /// Write-only: true makes all three text widgets read-only, false makes them editable again.
    /// </summary>
    public bool IsViewMode
    {
        set
        {
            txtName.IsEditable = !value;
            txtHost.IsEditable = !value;
            txtDescription.Editable = !value;
        }
    }

    /// <summary>
    /// Stays unset until OnOk succeeds, and is then a new object, not the item passed to the
    /// constructor.
    /// </summary>
    public DataEntryIPListItem IPListItem { get; private set; }

    private bool CanSave()
    {
        // An empty name or host shows an error and keeps the dialog open. The description may be
        // empty.
        if (txtHost.Text.IsNullOrEmpty() || txtName.Text.IsNullOrEmpty())
        {
            UIService.ShowErrorMessage(MsgResources.PleaseEnterTheNameAndValue);
            return false;
        }

        return true;
    }

    private void OnOk(object sender, EventArgs args)
    {
        if (!CanSave())
        {
            return;
        }

        IPListItem = new DataEntryIPListItem { Name = txtName.Text, Host = txtHost.Text, Description = txtDescription.Buffer.Text };

        Respond(ResponseType.Ok);
        Hide();
    }
}
