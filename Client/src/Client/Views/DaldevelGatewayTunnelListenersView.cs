/*
 * Shows JetsocatListener entries in a tree view with their translated mode, bind address, target
 * and description, keeping the listener object in column TV_LISTENERS_VALUE, which Listeners reads
 * back. Users add, edit and delete entries through EditJetsocatListenerWindow dialogs. When
 * HideEditor is set, the buttons and icon are hidden and the edit handlers and the button-state
 * refresh return without acting. ContentChanged fires after a load and after each completed add,
 * edit or delete, but not on selection changes or cancelled dialogs.
 */
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;
using DialogResult = System.Windows.Forms.DialogResult;
using Builder = Gtk.Builder;

namespace Client.Views;

public class DaldevelGatewayTunnelListenersView : Box
{
    /// <summary>
    /// Column index of the stored listener object; columns 0 to 3 hold its display text.
    /// </summary>
    private const int TV_LISTENERS_VALUE = 4;

    [UI] readonly Button butEditListener = null;
    [UI] readonly Button butDeleteListener = null;
    [UI] readonly Button butAddListener = null;
    [UI] readonly TreeView tvListeners = null;
    [UI] readonly Box editorButtonsBox = null;
    [UI] readonly Image imgGateway = null;

    private bool hideEditor;

    /// <summary>
    /// Raised with null event arguments.
    /// </summary>
    public event ChangedHandler ContentChanged;

    public DaldevelGatewayTunnelListenersView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private DaldevelGatewayTunnelListenersView(Builder builder) : base(builder.GetRawOwnedObject(nameof(DaldevelGatewayTunnelListenersView)))
    {
        builder.Autoconnect(this);
        this.Translate();

        // NoShowAll stops a parent's ShowAll from revealing these widgets once HideEditor has
        // hidden them.
        editorButtonsBox.NoShowAll = true;
        imgGateway.NoShowAll = true;

        tvListeners.Selection.Changed += (sender, args) =>
        {
            SetControlStates();
        };
    }

    public bool HideEditor
    {
        set
        {
            hideEditor = value;
            imgGateway.Visible = editorButtonsBox.Visible = !value;
        }
    }

    public JetsocatListener[] Listeners => tvListeners.GetValues<JetsocatListener>(TV_LISTENERS_VALUE).ToArray();

    private JetsocatListener CurrentListener
    {
        get
        {
            // A listener counts as current only when exactly one row is selected.
            var items = tvListeners.GetSelectedValues<JetsocatListener>(TV_LISTENERS_VALUE).ToArray();
            return items.Length == 1 ? items[0] : null;
        }
        // Mode is displayed through LocalizationManager.TranslateEnum, so the shown text follows
        // the current language while the stored object keeps the enum value.
        set => tvListeners.UpdateSelectedRow(LocalizationManager.TranslateEnum(value.Mode), value.BindAddr, value.Target, value.Description, value);
    }

    public void LoadListeners(JetsocatListener[] listeners)
    {
        // All existing rows are dropped, so loading replaces the list.
        tvListeners.Clear();
        foreach (var listener in listeners)
        {
            tvListeners.AppendValues(LocalizationManager.TranslateEnum(listener.Mode), listener.BindAddr, listener.Target, listener.Description, listener);
        }

        SetControlStates();
        ContentChanged?.Invoke(this, null);
    }

    private void SetControlStates()
    {
        // With the editor hidden, button sensitivity is left as it was.
        if (hideEditor)
        {
            return;
        }

        butEditListener.Sensitive = butDeleteListener.Sensitive = CurrentListener is not null;
    }

    private void OnAddListener(object sender, EventArgs args)
    {
        if (hideEditor)
        {
            return;
        }

        // Null opens the dialog for a new listener; the window is disposed when the handler exits.
        using var editJetsocatListenerWindow = new EditJetsocatListenerWindow(null);
        if (editJetsocatListenerWindow.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        var newListener = editJetsocatListenerWindow.Listener;
        tvListeners.AppendValues(LocalizationManager.TranslateEnum(newListener.Mode), newListener.BindAddr, newListener.Target, newListener.Description, newListener);
        SetControlStates();
        ContentChanged?.Invoke(this, null);
    }

    private void OnEditListener(object sender, EventArgs args)
    {
        if (hideEditor)
        {
            return;
        }

        using var editJetsocatListenerWindow = new EditJetsocatListenerWindow(CurrentListener);
        if (editJetsocatListenerWindow.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        var newListener = editJetsocatListenerWindow.Listener;
        // Rewrites the selected row with the edited listener.
        CurrentListener = newListener;
        SetControlStates();
        ContentChanged?.Invoke(this, null);
    }

    private void OnDeleteListener(object sender, EventArgs args)
    {
        if (hideEditor || CurrentListener is null)
        {
            return;
        }

        if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) == DialogResult.Yes)
        {
            // Removes the row whose stored object is the current listener, then subscribers are
            // told the content changed.
            tvListeners.Model.RemoveValue(CurrentListener, TV_LISTENERS_VALUE);
            SetControlStates();
            ContentChanged?.Invoke(this, null);
        }
    }
}
