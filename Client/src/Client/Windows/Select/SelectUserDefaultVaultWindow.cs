/*
 * Shows the given vaults as a checklist and returns the IDs of the ticked ones as the user's
 * default vaults. Rows are built once in the constructor and ticked when their vault ID is among
 * the passed IDs. Select-all, unselect-all and single toggles change only the store. OK writes
 * each row's tick into its entity's Selected flag and replaces UserDefaultVaultIDs with the IDs of
 * the ticked vaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OpenScripting;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;

namespace Client.Windows.Select
{
    public class SelectUserDefaultVaultWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns: 0 tick, 1 icon, 2 name, 3 description, 4 the RepositoryEntity itself.
        /// </summary>
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        private const int MODEL_COLUMN_VALUE = 4;

        [BuilderObject]
        private readonly Image imgLogo;
        [BuilderObject]
        private readonly Button butSelectAll;
        [BuilderObject]
        private readonly Button butUnselectAll;
        [BuilderObject]
        private readonly TreeView tvVaults;
        [BuilderObject]
        private readonly ListStore storeVaults;

        /// <summary>
        /// Holds the IDs passed in; after construction only OK replaces it, so otherwise it keeps
        /// the passed value, possibly null.
        /// </summary>
        public Guid[] UserDefaultVaultIDs;
        private readonly RepositoryEntity[] repositoryEntities;

        public SelectUserDefaultVaultWindow(RepositoryEntity[] repositoryEntities, Guid[] userDefaultVaultIDs = null) : this(repositoryEntities, userDefaultVaultIDs, BuilderHelper.CreateBuilder())
        {
        }

        private SelectUserDefaultVaultWindow(RepositoryEntity[] repositoryEntities, Guid[] userDefaultVaultIDs, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectUserDefaultVaultWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM,
                ImagePaletteType.light,
                ImageEffect.None).ToPixbuf();

            this.repositoryEntities = repositoryEntities;
            this.UserDefaultVaultIDs = userDefaultVaultIDs;

            LoadDataInControls();
        }

        private void LoadDataInControls()
        {
            if (this.repositoryEntities == null)
            {
                return;
            }

            // With no IDs given, only a vault whose ID is Guid.Empty starts ticked; every other
            // vault starts unticked.
            var uuids = this.UserDefaultVaultIDs ?? new[] { Guid.Empty };

            foreach (var entrie in repositoryEntities)
            {
                storeVaults.AppendValues(
                    uuids.Any(s => s == entrie.ID), 
                        entrie.SmallImage.ToPixbuf(), 
                        entrie.Name, 
                        entrie.Description,
                        entrie);
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
                return false;
            });
        }

        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            // The toggle path is resolved against storeVaults directly; an unknown path does
            // nothing.
            if (!storeVaults.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            bool selectedValue;
            var value = storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);

            // A cell that doesn't hold a bool is left unchanged.
            if (value is bool)
            {
                selectedValue = (bool)value;
            }
            else
            {
                return;
            }

            storeVaults.SetValue(
                iter,
                MODEL_COLUMN_HAS_ACCESS,
                !selectedValue);
        }

        private void OnOk(object sender, EventArgs args)
        {
            List<RepositoryEntity> vaults = new List<RepositoryEntity>();
            // Returning false keeps the walk going over every row; rows without an entity in
            // column 4 are skipped.
            storeVaults.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryEntity entitie))
                {
                    return false;
                }

                // This sets Selected on the caller's entity objects as well, so unticked vaults
                // get false.
                entitie.Selected = (bool)storeVaults.GetValue(iter,MODEL_COLUMN_HAS_ACCESS);

                vaults.Add(entitie);
                return false;
            });

            // E.g. three vaults with the first and third ticked yield those two IDs, in store
            // order.
            this.UserDefaultVaultIDs = vaults.Where(entity => entity.Selected).Select(entity => entity.ID).ToArray();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
