using Client.Utils;
using Client.Windows.TemporaryAccess;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    // A pending request for the entry saved at the start, asking access for half an hour.
    static AccessRequestEntity PendingRequest() => new()
    {
        ConnectionID = ConnectionManager.DataSource.Engine.Connections.First(c => c.Name == "Saved first").IDString,
        RequestedAction = AccessRequestAction.AccessEntry,
        RequestedDuration = 30,
    };

    /// <summary>The approver's choice of action in the response dialog is written to the request as the authorized action.</summary>
    [Fact]
    public void TheApproversChosenActionIsWrittenToTheRequest()
    {
        Start();
        var request = gtk.Run(PendingRequest);
        gtk.Run(() =>
        {
            var dialog = new TemporaryAccessResponseWindow(ConnectionManager.DataSource.Engine, request, AccessRequestStatus.Approved);
            Field<Gtk.ComboBox>(dialog, "cbAction").SelectValue(AccessRequestAction.ViewPassword);
            Handler(dialog, "OnSendResponse");
            dialog.Destroy();
        });

        Assert.Equal(AccessRequestAction.ViewPassword, request.AuthorizedAction);
        Assert.Equal(AccessRequestAction.AccessEntry, request.RequestedAction);
    }

    /// <summary>The response dialog opens with its permission details popover hidden, so hovering the icon can load a set.</summary>
    [Fact]
    public void TheResponseDialogOpensWithItsPermissionDetailsHidden()
    {
        Start();
        var shown = gtk.Run(() =>
        {
            var dialog = new TemporaryAccessResponseWindow(ConnectionManager.DataSource.Engine, PendingRequest(), AccessRequestStatus.Approved);
            var shown = Field<Gtk.Popover>(dialog, "popoverPermissionDetails").Visible;
            dialog.Destroy();
            return shown;
        });

        Assert.False(shown);
    }

    /// <summary>The request dialog opens with its permission details popover hidden, so hovering the icon can load a set.</summary>
    [Fact]
    public void TheRequestDialogOpensWithItsPermissionDetailsHidden()
    {
        Start();
        var shown = gtk.Run(() =>
        {
            var engine = ConnectionManager.DataSource.Engine;
            var dialog = new TemporaryAccessRequestWindow(engine.Connections.First(c => c.Name == "Saved first").ID, AccessRequestAction.AccessEntry, false, engine);
            var shown = Field<Gtk.Popover>(dialog, "popoverPermissionDetails").Visible;
            dialog.Destroy();
            return shown;
        });

        Assert.False(shown);
    }
}
