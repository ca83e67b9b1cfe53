/*
 * Lists the vaults with check boxes so the user can choose which ones to export. When the nib
 * awakes, the repositories from the engine context are filtered and loaded into the acVaults array
 * controller, each wrapped in a model whose IsSelected starts true. The select-all and
 * unselect-all actions set that flag on every arranged item, and SelectedVaults collects the
 * checked repositories. VaultContentType and isExport take effect only when LoadVaults runs in
 * AwakeFromNib, so they must be set beforehand.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
    [Register("ExportAllVaultsViewController")]
    public class ExportAllVaultsViewController : BaseViewController
    {
    	/// <summary>
    	/// When true, LoadVaults leaves out repositories for which IsPamEnabled() returns true.
    	/// </summary>
    	private readonly bool isExport = false;

		public ExportAllVaultsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public ExportAllVaultsViewController(Foundation.NSCoder coder) : base(coder)
		{
		}

		public ExportAllVaultsViewController(ConnectionEngine engine, VaultContentType? vaultContentType = null, bool isExport = false) : base(engine, "ExportAllVaultsView", NSBundle.MainBundle)
		{
			this.VaultContentType = vaultContentType;
			this.isExport = isExport;
		}
		/// <summary>
		/// Null disables content-type filtering; otherwise only vaults whose settings have this
		/// content type are listed.
		/// </summary>
		public VaultContentType? VaultContentType = null;
		
        public RepositoryEntity[] SelectedVaults
        {
			get
			{
				// Reads the controller's arranged objects, so items that are not currently
				// arranged are not returned even if they are checked.
				var objects = acVaults.ArrangedObjects();
                var results = new System.Collections.Generic.List<RepositoryEntity>();

				foreach (var item in objects)
				{
					if (item is RepositoryEntityExportModel vault && vault.IsSelected)
					{
                        results.Add(vault.Repository);
                    }
				}

				return results.ToArray();
			}
        }

		/// <summary>
		/// Casts the loaded view, so the nib's view has to be an ExportAllVaultsView or this throws
		/// InvalidCastException.
		/// </summary>
		public new ExportAllVaultsView View => (ExportAllVaultsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Loading happens here and not in the constructor because the acVaults outlet is
			// connected only once the nib is loaded.
			LoadVaults();

            hvHeader.Title = UIResources.gbExportAllVaults;
            hvHeader.Image = ImageResources.DashboardExportLarge;
		}

		 private void ChangeIsSelectedAll(bool isSeletedState)
		{
			var objects = acVaults.ArrangedObjects();

			foreach (var item in objects)
			{
			    if (item is RepositoryEntityExportModel vault)
				{
					// Setting through the property raises KVO notifications, so the bound check
					// boxes update.
					vault.IsSelected = isSeletedState;
				}
			}
		}

		private void LoadVaults()
		{
			var cArray = new NSMutableArray();

			var repositories = Engine.Context.Repositories
				.Where(r => !VaultContentType.HasValue || r.RepositorySettings.VaultContentType == VaultContentType.GetValueOrDefault())
				.Where(r => !isExport || !r.IsPamEnabled())
				.OrderBy(v => v.Name).ToArray();

			foreach (var repository in repositories)
			{
				cArray.Add(new RepositoryEntityExportModel(Engine, repository));
			}

            acVaults.Content = cArray;
		}

        [Outlet]
        private AppKit.NSArrayController acVaults { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

		[Foundation.Action("butSelectAll_Click:")]
		private void butSelectAll_Click(Foundation.NSObject sender)
		{
			ChangeIsSelectedAll(true);
		}

		[Foundation.Action("butUnSelectAll_Click:")]
		private void butUnSelectAll_Click(Foundation.NSObject sender)
		{
			ChangeIsSelectedAll(false);
		}

        void ReleaseDesignerOutlets()
        {
            if (acVaults != null)
            {
                acVaults.Dispose();
                acVaults = null;
            }
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        /// <summary>
        /// Adds a KVO-observable check state to the repository model for the table bindings.
        /// </summary>
        private class RepositoryEntityExportModel : Scaffolds.RepositoryEntityModel
        {
			public RepositoryEntityExportModel(ConnectionEngine engine, RepositoryEntity entity) : base(engine, entity)
			{
                // Every vault starts checked, so SelectedVaults returns the whole list unless the
                // user unchecks some.
                IsSelected = true;
            }

            private bool isSelected;

            [Foundation.Export("isSelected")]
			public bool IsSelected
			{
				get
				{
					return isSelected;
				}
				set
				{
                    WillChangeValue("isSelected");
                    this.isSelected = value;
					DidChangeValue("isSelected");
				}
			}
        }
    }
}
