/*
 * Edits a role's vault access as a checklist. When the data source supports repositories,
 * LoadSettings fills a list store with one row per vault, checked if the role already has that
 * vault. The select-all, unselect-all and toggle handlers change only the check column. Save reads
 * the checks back onto the vault entities and stores the checked ones on the role. When
 * repositories are unsupported the list stays empty, and Save returns true without storing
 * anything.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SecurityManagementViewHelpers;
using Daldevel.RemoteDesktopManager.Services;
using GLib;
using Gtk;
using Pango;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Management.Role;

public class RoleVaultsSettingsView : BaseView, ISettingPage
{
    /// <summary>
    /// Column indices into storeVaults, matching the order LoadSettings appends values: access
    /// flag, pixbuf, name, description, entity.
    /// </summary>
    private const int MODEL_COLUMN_HAS_ACCESS = 0;
    private const int MODEL_COLUMN_VALUE = 4;

    [UI] private readonly Frame frameVaults = null;
    [UI] private readonly ScrolledWindow scrolledWindowAdmin = null;
    [UI] private readonly Box boxAdmin = null;
    [UI] private readonly Button butSelectAll = null;
    [UI] private readonly Button butUnselectAll = null;
    [UI] private readonly TreeView tvVaults = null;
    [UI] private readonly ListStore storeVaults = null;
    private readonly RoleEntity role;

    public RoleVaultsSettingsView(ConnectionEngine engine, RoleEntity role) : this(engine, role, BuilderHelper.CreateBuilder()) { }

    /// <summary>
    /// Settings load inside the constructor, so role is assigned just before LoadSettings reads it.
    /// </summary>
    private RoleVaultsSettingsView(ConnectionEngine engine, RoleEntity role, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(RoleVaultsSettingsView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        this.role = role;
        LoadSettings();
    }

    private BaseConnectionDataSource DataSource => Engine.DataSource;

    public bool Save()
    {
        if (!DataSource.Security.IsRepositorySupported)
        {
            return true;
        }

        var vaults = new List<RepositoryEntity>();
        // Returning false keeps Foreach going, so every row is visited; rows whose value column
        // holds no RepositoryEntity are skipped.
        storeVaults.Foreach((model, _, value) =>
        {
            if (model.GetValue(value, MODEL_COLUMN_VALUE) is not RepositoryEntity vault)
            {
                return false;
            }

            // The check state is written onto the entity stored in the row, and the Where filter
            // below reads it from there.
            vault.Selected = (bool)storeVaults.GetValue(value, MODEL_COLUMN_HAS_ACCESS);
            vaults.Add(vault);
            return false;
        });

        // Only checked vaults are passed; for example, three rows with two checked hand two vaults
        // to SaveRepositories.
        role.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());

        return true;
    }

    private void LoadSettings()
    {
        if (!DataSource.Security.IsRepositorySupported)
        {
            return;
        }

        var vaults = role.UserSecurity.GetRepositories();

        foreach (var vault in DataSource.Context.Repositories)
        {
            // A vault starts checked when any of the role's current repositories has the same ID.
            storeVaults.AppendValues(new object[]
            {
                vaults.Any(s => s.ID == vault.ID),
                vault.SmallImage.ToPixbuf(),
                vault.Name,
                vault.Description,
                vault
            });
        }
    }

    private void OnSelectAll(object sender, EventArgs args)
    {
        storeVaults.Foreach((model, _, iter) =>
        {
            model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
            return false;
        });
    }

    private void OnUnselectAll(object sender, EventArgs args)
    {
        storeVaults.Foreach((model, _, iter) =>
        {
            model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
            return false;
        });
    }

    private void OnToggleHasAccess(object sender, ToggledArgs args)
    {
        // args.Path is the toggled row's path string; if no row matches it, the store is left
        // unchanged.
        if (!storeVaults.GetIterFromString(out var iter, args.Path))
        {
            return;
        }

        bool hasValue;

        // A non-bool value in the access column leaves the row as it is.
        if (storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool value)
        {
            hasValue = value;
        }
        else
        {
            return;
        }

        storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !hasValue);
    }
}
