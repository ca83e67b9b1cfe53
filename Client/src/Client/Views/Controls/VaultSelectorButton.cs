/*
 * A GTK button built from a Glade template that lets the user pick a vault in a selection dialog.
 * A confirmed choice is assigned to Vault. That switches Engine to the engine for that vault's ID,
 * shows the vault's image and name, and raises OnVaultChanged. LoadVaults narrows the dialog to
 * given vaults; otherwise it lists all repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;

namespace Client.Views.Controls;

[TypeName("VaultSelectorButton")]
[Template("VaultSelectorButton.glade")]
public class VaultSelectorButton : Button, IEngine
{
    public new static GType GType { get; }

    /// <summary>
    /// Registers the managed type with GLib once, before any instance exists.
    /// </summary>
    static VaultSelectorButton()
    {
        GType = RegisterGType(typeof(VaultSelectorButton));
    }

    /// <summary>
    /// Shows a "..." label and a hidden image until a vault is assigned.
    /// </summary>
    public VaultSelectorButton(IntPtr raw) : base(raw)
    {
        this.InitTemplate();
        this.BindTemplateChildren<VaultSelectorButton>();
        this.Label = @"...";
        this.Image = new Image { Visible = false };
    }

    public event EventHandler OnVaultChanged;

    public ConnectionEngine Engine { get; private set; }

    private FavoriteVaultEntity selectedVault;

    private RepositoryEntity[] loadedVaults;

    public FavoriteVaultEntity Vault
    {
        get => selectedVault;
        // Reads Engine.DataSource, so an engine must already be loaded, and a null value throws
        // when value.ID is read.
        set
        {
            this.selectedVault = value;
            this.LoadEngine(EngineCurrencyManager.Engine(Engine.DataSource, value.ID));

            (Image as Image).Pixbuf = (Gdk.Pixbuf)value.SmallImage;
            this.AlwaysShowImage = true;
            this.Label = value.DisplayName;
            this.OnVaultChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void ClearEngine(bool doOnEngineChanged = true)
    {
        Engine = null;
    }

    public void LoadEngine(ConnectionEngine engine)
    {
        Engine = engine;
    }

    protected override void OnClicked()
    {
        base.OnClicked();

        using SelectRepositoryWindow frmSelectRepo = new (Engine, this.loadedVaults ?? RepositoryManager.Repositories, this.Vault?.Repository, false, true);

        if (frmSelectRepo.Run() == (int)ResponseType.Ok)
        {
            this.Vault = frmSelectRepo.FavoriteVaultEntity;
        }
    }

    public void LoadVaults(IEnumerable<FavoriteVaultEntity> vaults)
    {
        this.loadedVaults = vaults.Select(v => v.Repository).ToArray();
    }
}
