/*
 * Shows, on separate notebook tabs, which entries the user lacks add, edit, move, view-password or
 * view-sensitive-information permission for. Each tab page has a label and a text view, and each
 * Hide*Tab property lets a caller drop a tab that does not apply.
 */
namespace Client.Windows.Permissions;

using Client.Utils;
using Business;

public class PermissionResultWindow : BaseModalDialog
{
    /// <summary>
    /// The [UI] fields start as null and are dereferenced by the properties below, so they must be
    /// bound to widgets before those properties are used.
    /// </summary>
    [UI] private readonly Gtk.Label lblYouDontHaveTheViewRightForOneOrMoreEntries = null;
    [UI] private readonly Gtk.Notebook notebook = null;

    [UI] private readonly Gtk.Container tpAdd = null;
    [UI] private readonly Gtk.Container tpEdit = null;
    [UI] private readonly Gtk.Container tpMove = null;
    [UI] private readonly Gtk.Container tpViewPassword = null;
    [UI] private readonly Gtk.Container tpViewSensitiveInformation = null;
    [UI] private readonly Gtk.Label lblYouDontHaveTheAddPermissionForTheFollowingEntries = null;
    [UI] private readonly Gtk.Label lblYouDontHaveTheEditPermissionForTheFollowingEntries = null;
    [UI] private readonly Gtk.Label lblYouDontHaveTheMovePermissionForTheFollowingEntries = null;
    [UI] private readonly Gtk.Label lblYouDontHaveTheViewPasswordPermissionForTheFollowingEntries = null;
    [UI] private readonly Gtk.Label lblYouDontHaveTheViewSensitiveInformationPermissionForTheFollowingEntries = null;
    [UI] private readonly Gtk.TextView txtAddConnections = null;
    [UI] private readonly Gtk.TextView txtEditConnections = null;
    [UI] private readonly Gtk.TextView txtMoveConnections = null;
    [UI] private readonly Gtk.TextView txtViewPasswordConnections = null;
    [UI] private readonly Gtk.TextView txtViewSensitiveInformationConnections = null;
    [UI] private readonly Gtk.Button butOk = null;
    [UI] private readonly Gtk.Button butCancel = null;

    private readonly string actionMessage;
    private readonly CanEditResult canEditResult;
    private readonly System.Collections.Generic.List<Connection> canAddList;
    private readonly System.Collections.Generic.List<Connection> canMoveList;
    private readonly System.Collections.Generic.List<Connection> canViewPasswordList;
    private readonly System.Collections.Generic.List<Connection> canViewSensitiveInformationList;

    /// <summary>
    /// Each Hide*Tab property is the inverse of its page container's Visible flag; a notebook does
    /// not show the tab of a page whose child is hidden, so setting true removes the tab.
    /// </summary>
    public bool HideAddTab
    {
        get => !this.tpAdd.Visible;
        set => this.tpAdd.Visible = !value;
    }

    public bool HideEditTab
    {
        get => !this.tpEdit.Visible;
        set => this.tpEdit.Visible = !value;
    }

    public bool HideMoveTab
    {
        get => !this.tpMove.Visible;
        set => this.tpMove.Visible = !value;
    }

    public bool HideViewPasswordTab
    {
        get => !this.tpViewPassword.Visible;
        set => this.tpViewPassword.Visible = !value;
    }

    public bool HideViewSensitiveInformationTab
    {
        get => !this.tpViewSensitiveInformation.Visible;
        set => this.tpViewSensitiveInformation.Visible = !value;
    }
}
