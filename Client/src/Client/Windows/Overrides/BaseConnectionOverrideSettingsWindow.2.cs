/*
 * Provides the shared modal dialog for editing a user-specific or machine-specific override of a
 * connection. Subclasses build setting pages and register each one with AddPage, which adds the
 * widget to a stack and a matching row to the side list. Picking a row in the list shows the stack
 * page whose name equals that row's title. While the dialog is alive it is registered as an
 * option-change dispatcher, so a change reported by one page is relayed to the other pages. Saving
 * passes in the same override object the pages were loaded from, then answers Ok and hides the
 * dialog.
 */
using System;

using Client.Interfaces;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Windows.Overrides;

public class BaseConnectionOverrideSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
{
    /// <summary>
    /// Column in settingsStore that holds the page title; column 0 holds the icon, as AddPage
    /// writes them.
    /// </summary>
    private const int COLUMN_SETTING_CATEGORY_NAME = 1;

    [Builder.Object]
    protected readonly Image imgTitle;
    [Builder.Object]
    protected readonly Label lblTitle;
    [Builder.Object]
    protected readonly ListStore settingsStore;
    [Builder.Object]
    protected readonly SearchEntry txtSearch;
    [Builder.Object]
    protected readonly Stack settingsStack;
    [Builder.Object]
    protected readonly TreeView tvSettings;

    protected readonly ConnectionType connectionType;
    protected readonly string connectionSubType;
    protected readonly ConnectionOverrideMode overrideMode;
    protected readonly bool supportPamCredentials;
    protected BaseConnectionOverride connectionOverride;

    protected BaseConnectionOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false) : base()
    {
        // The Destroyed handler below undoes this registration, so the dispatcher stays registered
        // for the whole life of the dialog.
        OptionChangeManager.RegisterDispatcher(this);

        // A null override is not replaced here; the getter creates one on first read, which only
        // happens after connectionType and connectionSubType are set below.
        ConnectionOverride = connectionOverride;
        connectionType = connection.ConnectionType;
        connectionSubType = connection.ConnectionSubType;
        this.overrideMode = overrideMode;
        this.supportPamCredentials = supportPamCredentials;

        Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);

        // For any other mode, the title label and image are left unchanged.
        switch (overrideMode)
        {
            case ConnectionOverrideMode.UserSpecific:
                lblTitle.Text =
                $"{UIResources.gbUserSpecificSettings} - {EmbeddedViewManager.GetConnectionTabTitle(connection)}";
                imgTitle.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.UserSpecific);
                break;
            case ConnectionOverrideMode.LocalMachineSpecific:
                lblTitle.Text =
                    $"{UIResources.gbLocalMachineSpecificSettings} - {EmbeddedViewManager.GetConnectionTabTitle(connection)}";
                imgTitle.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.LocalSpecific);
                break;
        }
    }

    public bool IsReady { get; set; }

    public BaseConnectionOverride ConnectionOverride
    {
        // On the first read, a null override is replaced by a new one for this connection's type
        // and subtype, and later reads return that same instance.
        get => connectionOverride ??= ConnectionTypeManager.CreateConnectionOverride(connectionType, connectionSubType);
        private init => connectionOverride = value;
    }

    /// <summary>
    /// Relays an option change to every stack page that implements IOptionChangeAware except the
    /// one that raised it, so a page is never notified of its own change.
    /// </summary>
    public void DispatchSignal(object sender, string optionName, object option)
    {
        foreach (var item in settingsStack.Children)
        {
            if (item != sender && item is IOptionChangeAware child)
            {
                child.OptionChanged(optionName, option);
            }
        }
    }

    /// <summary>
    /// Final step of saving, called by subclasses after their pages have written into the override;
    /// it only closes the dialog with an Ok response.
    /// </summary>
    protected virtual void Save(BaseConnectionOverride newConnectionOverride)
    {
        Respond(ResponseType.Ok);
        Hide();
    }

    /// <summary>
    /// The title is also the stack child name, so titles must differ between pages for
    /// GetSettingPage to reach the right one.
    /// </summary>
    protected void AddPage(Widget view, string title, Gdk.Pixbuf image)
    {
        settingsStack.AddNamed(view, title);
        settingsStore.AppendValues(image, title);
    }

    /// <summary>
    /// Returns the title of the selected row, or an empty string when nothing is selected.
    /// </summary>
    protected string GetSettingPage()
    {
        if (tvSettings.Selection.GetSelected(out var model, out var iter))
        {
            return (string)model.GetValue(iter, COLUMN_SETTING_CATEGORY_NAME);
        }

        return string.Empty;
    }

    protected void SelectFirstPage()
    {
        if (settingsStore.GetIterFirst(out var iter))
        {
            tvSettings.Selection.SelectIter(iter);
        }
    }

    /// <summary>
    /// Pages are saved into the same override instance they were loaded from.
    /// </summary>
    private void OnSave(object sender, EventArgs args) => Save(ConnectionOverride);

    private void OnSelectionChanged(object sender, EventArgs args)
    {
        // Shows the stack page named by the selected row's title, with no transition animation.
        settingsStack.SetVisibleChildFull(GetSettingPage(), StackTransitionType.None);
    }

    private void OnCancel(object sender, EventArgs args) => Hide();
}
