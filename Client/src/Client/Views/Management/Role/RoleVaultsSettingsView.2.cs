/*
 * Shows every vault of the connected data source in a checkbox list and saves which of them a role
 * may access. The constructor builds the widgets and fills the list once through LoadSettings,
 * ticking the vaults the role already holds. The toggle, select-all and unselect-all handlers then
 * change only the access column in the store. Save walks the store, copies each row's tick onto
 * its vault entity and passes the ticked ones to the role. Loading and saving both do nothing when
 * the data source's security does not support repositories.
 */
using Gtk;
using Client.Interfaces;
using Client.Services;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Services;
using Application = Daldevel.RemoteDesktopManager.Application;
using Client.Helpers;

namespace Client.Views.Management.Role
{
    public class RoleVaultsSettingsView : Gtk.Grid, ISettingPage
    {
        /// <summary>
        /// Column 0 holds the access flag and column 4 the vault entity; columns 1 to 3 hold the
        /// image, name and description, in the order LoadSettings appends them.
        /// </summary>
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        private const int MODEL_COLUMN_VALUE = 4;

        #region Widgets

        [Builder.Object] private readonly Frame frameVaults;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
        [Builder.Object] private readonly Box boxAdmin;
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly Button butUnselectAll;
        [Builder.Object] private readonly TreeView tvVaults;
        [Builder.Object] private readonly ListStore storeVaults;

        #endregion

        private readonly BaseConnectionDataSource dataSource;
        private readonly RoleEntity role;

        public RoleVaultsSettingsView(RoleEntity role, BaseConnectionDataSource dataSource) : this(role, dataSource, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Autoconnect has to run before LoadSettings so that storeVaults is bound when rows are
        /// appended.
        /// </summary>
        private RoleVaultsSettingsView(RoleEntity role, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(RoleVaultsSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.role = role;
            this.dataSource = dataSource;
            this.LoadSettings();
        }

        public bool Save()
        {
            // Returning true lets the caller treat the page as saved even though nothing was
            // written.
            if (!this.dataSource.Security.IsRepositorySupported)
            {
                return true;
            }

            var vaults = new List<RepositoryEntity>();

            this.storeVaults.Foreach((model, _, iter) =>
            {
                // Rows without a vault entity are skipped; returning false from the callback keeps
                // the walk going to the next row.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryEntity vault))
                {
                    return false;
                }

                vault.Selected = (bool)this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                vaults.Add(vault);
                return false;
            });

            // Selected is set on every stored entity before filtering, so an unticked vault ends
            // with Selected false and is left out of the array passed to the role.
            role.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());
            return true;
        }

        private void LoadSettings()
        {
            if (!this.dataSource.Security.IsRepositorySupported)
            {
                return;
            }

            var repositories = this.role.UserSecurity.GetRepositories();
            foreach (var vault in this.dataSource.Context.Repositories)
            {
                // The access flag is true when any of the role's repositories has this vault's ID;
                // a role holding only vault A ticks row A and leaves row B clear.
                this.storeVaults.AppendValues(repositories.Any(s => s.ID == vault.ID), vault.SmallImage.ToPixbuf(), vault.Name, vault.Description, vault);
            }
        }

        #region Events
        private void OnSelectAll(object sender, EventArgs args)
        {
            this.storeVaults.Foreach((model, _, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeVaults.Foreach((model, _, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
                return false;
            });
        }

        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            // The toggled path arrives from the cell renderer as a string, and a path that matches
            // no row is ignored.
            if (!this.storeVaults.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            if (!(this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool hasAccess))
            {
                return;
            }

            // The store does not flip the checkbox by itself, so the handler writes the inverse
            // value back.
            this.storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !hasAccess);
        }
        #endregion


    }
}
