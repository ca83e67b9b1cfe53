/*
 * Lists every repository in a data source as a checkable row and lets the user choose which ones
 * belong to a business unit. A repository starts checked when its BusinessUnitID equals the unit's
 * ID string, ignoring case. Each row stores the entity itself in column 4, and checkbox toggles,
 * row activation and the select-all and unselect-all buttons flip the entity's Selected flag and
 * rewrite the row from it. SaveAssignments sends the data source every entity whose Selected flag
 * is true. The two buttons are enabled from the check column: select-all while any row is
 * unchecked, and unselect-all while any row is checked.
 */
using Client.Helpers;
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Management.BusinessUnits
{
    public class BusinessUnitUserAssignmentView : Grid
    {
        /// <summary>
        /// The store columns are: 0 the Selected flag, 1 the small image, 2 the display name, 3 the
        /// description and 4 the RepositoryEntity. They must stay in the same order as
        /// RepositoryEntityToValues.
        /// </summary>
        private const int MODEL_ISMEMBER_COLUMN_ID = 0;
        private const int MODEL_ITEM_COLUMN_ID = 4;
        
#pragma warning disable 0649, 0169
        [Builder.Object]
        private readonly Gtk.Button butSelectAll;
        [Builder.Object]
        private readonly Gtk.Button butUnselectAll;
        [Builder.Object]
        private readonly TreeView tvVaults;
        [Builder.Object]
        private readonly ListStore storeVaults;
#pragma warning restore 0649, 0169
        
        private readonly BaseConnectionDataSource dataSource;
        private readonly BusinessUnitEntity businessUnit;

        /// <summary>
        /// The same entity instances are stored in the list store, so changing Selected on a row's
        /// entity changes it here as well.
        /// </summary>
        private System.Collections.Generic.List<RepositoryEntity> repositories;

        public BusinessUnitUserAssignmentView(BusinessUnitEntity businessUnit, BaseConnectionDataSource dataSource) : this(businessUnit, dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private BusinessUnitUserAssignmentView(BusinessUnitEntity businessUnit, BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject(nameof(BusinessUnitUserAssignmentView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.businessUnit = businessUnit;
            this.dataSource = dataSource;
            
            this.LoadVaults();
        }
        
        public void SaveAssignments()
        {
            this.dataSource.Security.UpdateBusinessUnitRepositories(this.businessUnit,
                this.storeVaults.GetValues<RepositoryEntity>().Where(r => r.Selected).ToArray());
        }
        
        private void ChangeAllRepositories(bool selected)
        {
            // Returning false from the Foreach callback keeps the walk going, so every row is
            // visited. Rows without an entity in column 4 are left unchanged.
            this.storeVaults.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is not RepositoryEntity repositoryEntity)
                    {
                        return false;
                    }

                    repositoryEntity.Selected = selected;

                    this.storeVaults.SetValues(iter, this.RepositoryEntityToValues(repositoryEntity));
                    
                    return false;
                }
            );
            
            this.SetControlStates();
        }

        private void LoadVaults()
        {
            this.repositories = this.dataSource.Context.Repositories.ToList();

            if (this.repositories == null)
            {
                return;
            }

            foreach (var repositoryEntity in this.repositories)
            {
                // A repository with a null BusinessUnitID starts unchecked.
                repositoryEntity.Selected = repositoryEntity.BusinessUnitID?.Equals(this.businessUnit.IDString, StringComparison.OrdinalIgnoreCase) ?? false;

                this.storeVaults.AppendValues(this.RepositoryEntityToValues(repositoryEntity));
            }
            
            this.SetControlStates();
        }
        
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Row activation is passed on as a toggle of the same row, using the path string that
            // ToggledArgs.Path reads back, so a double click works like clicking the checkbox.
            this.OnToggleAssign(sender, new ToggledArgs
            {
                Args = new object[]
                {
                    args.Path.ToString()
                }
            });
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            this.ChangeAllRepositories(true);
        }

        private void OnToggleAssign(object sender, ToggledArgs args)
        {
            this.storeVaults.GetIter(out var iter, new TreePath(args.Path));

            if (this.storeVaults.GetValue(iter, MODEL_ITEM_COLUMN_ID) is not RepositoryEntity repositoryEntity)
            {
                return;
            }
            
            // The entity's flag is flipped first and then the row is rebuilt from it, which keeps
            // column 0 and the entity in step.
            repositoryEntity.Selected = !repositoryEntity.Selected;

            this.storeVaults.SetValues(iter, this.RepositoryEntityToValues(repositoryEntity));
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.ChangeAllRepositories(false);
        }

        private void SetControlStates(object sender = null, EventArgs args = null)
        {
            // With no rows, both arrays of checks find nothing, so both buttons are disabled.
            bool[] selected = this.tvVaults.GetValues<bool>(MODEL_ISMEMBER_COLUMN_ID).ToArray();
            this.butSelectAll.Sensitive = selected.Contains(false);
            this.butUnselectAll.Sensitive = selected.Contains(true);
        }
        
        private object[] RepositoryEntityToValues(RepositoryEntity entity)
        {
            return new object []
            {
                entity.Selected,
                entity.SmallImage.ToPixbuf(),
                entity.DisplayName,
                entity.Description,
                entity
            };
        }
    }
}
