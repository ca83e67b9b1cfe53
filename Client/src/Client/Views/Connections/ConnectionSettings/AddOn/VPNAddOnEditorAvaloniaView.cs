/*
 * Hosts a view-model-driven Avalonia editor for VPN add-on settings inside a GTK connection
 * settings view. The constructor either builds a new view model or takes a supplied one, gives it
 * the engine, then wraps it in a widget that fills the view. Saving, validation, state updates,
 * loading and enabling all forward to that view model, which holds the editor's state.
 */
namespace Client.Views.Connections.ConnectionSettings.AddOn;

using Client.Views.Connections.VPNSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;

[EditorForAddOn(typeof(RemoteDesktopManager.AddOn.CiscoAnyConnectVPNAddOn), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.CiscoAnyConnectVPNEditorViewModel))]
public sealed class VPNAddOnEditorAvaloniaView<TViewModel> : BaseConnectionSettingsView, IBaseVPNSettingsView
    where TViewModel : BaseVPNAddOnEditorViewModel, new()
{
    [UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget;
    public TViewModel viewModel;

    public VPNAddOnEditorAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Default) : this(engine, connection, new TViewModel(), connectionEditMode)
    {
    }

    public VPNAddOnEditorAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.Default) : base(engine, connection, connectionEditMode)
    {
        // Fixed to Custom for every view model type; the getter-only property cannot change after
        // construction.
        this.Application = VPNApplication.Custom;

        this.Hexpand = true;
        this.HexpandSet = true;
        this.Vexpand = true;
        this.VexpandSet = true;
        this.Expand = true;
        this.Valign = Gtk.Align.Fill;

        this.viewModel = viewModel;
        // The view model receives the engine before it is passed to the widget, which is built
        // with the same engine and view model.
        this.viewModel.LoadEngine(engine);

        avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, this.viewModel);
        avaloniaWidget.Hexpand = true;
        avaloniaWidget.HexpandSet = true;
        avaloniaWidget.Vexpand = true;
        avaloniaWidget.VexpandSet = true;
        avaloniaWidget.Expand = true;
        avaloniaWidget.Valign = Gtk.Align.Fill;

        this.Add(avaloniaWidget);

        // Makes the newly added widget and its children visible.
        this.ShowAll();
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // A failed check returns false without calling Save, so the connection is left unchanged.
        if (!this.viewModel.CanSave())
        {
            return false;
        }

        return this.viewModel.Save(connectionToSave);
    }

    public VPNApplication Application { get; }

    public Guid CurrentConnectionID { get; set; }

    public bool IsEmbeddedMode { get; set; }

    public bool IsPrivate { get; set; }

    public bool UseCredentialRepository { get; set; }

    /// <summary>
    /// Check for validation, return true if OK to save
    /// </summary>
    public bool CanSaveConnectionFromControls()
    {
        return viewModel.CanSave();
    }

    /// <summary>
    /// Update states between controls
    /// </summary>
    public void SetControlStates()
    {
        viewModel.UpdateStates();
    }

    /// <summary>
    /// Load in all controls from current connection (Load)
    /// </summary>
    public void LoadInControls(Connection connection)
    {
        // Loads in EditConfig mode; a null connection or null VPN passes null properties rather
        // than throwing.
        viewModel.Load(connection?.VPN?.AddOn.Properties, SessionAddOnEditMode.EditConfig, connection);
    }

    public void RefreshVPNList()
    {
        this.viewModel.RefreshVPNList();
    }

    public void SetSensitive(bool isSensitive)
    {
        // Enabling is handled through the view model's Enabled flag instead of GTK sensitivity.
        this.viewModel.Enabled = isSensitive;
    }
}
