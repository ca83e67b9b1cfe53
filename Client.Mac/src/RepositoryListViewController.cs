/*
 * Toolbar controller that lists repositories in a popup and switches the active one through
 * RepositoryManager. RefreshRepositories rebuilds the popup from RepositoryManager and reselects
 * the current repository. It runs on data source changes and on the refresh button, which reloads
 * first. Picking an item, or choosing one from the search dialog, goes through OnListChange, which
 * asks RepositoryManager to switch and restores the previous selection if that fails.
 */
using System;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Core.GraphicsImplementation.NSImageExtensions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Security;

namespace Daldevel.RemoteDesktopManager
{
	public class RepositoryListViewController : Client.BaseViewController
	{

		readonly NSPopUpButton _toolbarItem = new NSPopUpButton();
		/// <summary>
		/// Set while OnListChange runs, so a nested call returns at once.
		/// </summary>
		bool _isRepositoryChanging;

		readonly Client.Controls.RDMToolbarButton refreshButton = new Client.Controls.RDMToolbarButton();

		readonly Client.Controls.RDMToolbarButton searchToolbarItem = new Client.Controls.RDMToolbarButton();


		public RepositoryListViewController() : base()
		{
		}

		/// <summary>
		/// Gets the repository list popup button
		/// </summary>
		/// <value>The list toolbar item.</value>
		public NSPopUpButton ListToolbarItem
		{
			get
			{
				return this._toolbarItem;
			}
		}

		public RDMToolbarButton RefreshButton
		{
			get
			{
				return this.refreshButton;
			}
		}

		/// <summary>
		/// Get or set the repository.
		/// </summary>
		/// <value>The repository.</value>
		public RepositoryEntity Repository
		{
			// Returns the selected item's repository, or null when nothing is selected or its
			// RepresentedObject is not a RepositoryEntityModel.
			get
			{
				if (ListToolbarItem.SelectedItem == null)
					return null;

				var r = ListToolbarItem.SelectedItem.RepresentedObject as RepositoryEntityModel;

				if (r == null)
					return null;

				return r.Repository;
			}
			// Selects the item whose repository has the same IDString as value. The popup is left
			// as is for a null value, no selection, a selected item without a model, or a value
			// that is already the selected instance. The loop stops at the first item without a
			// model, and with no match the selection stays.
			set
			{
				if (value == null)
					return;

				if (ListToolbarItem.SelectedItem == null)
					return;

				var selectedRepository = ListToolbarItem.SelectedItem.RepresentedObject as RepositoryEntityModel;

				if (selectedRepository == null)
					return;

				var repository = selectedRepository.Repository;
				
				if(repository != null && repository == value)
					return;

				foreach (var item in ListToolbarItem.Items())
				{
					var model = item.RepresentedObject as RepositoryEntityModel;

					if (model == null)
						return;

					var repo = model.Repository;

					if (repo != null)
					{
						if (repo.IDString == value.IDString)
						{
							ListToolbarItem.SelectItem(item);
							return;

						}
					}
				}

				return;
			}
		}


		public RDMToolbarButton SearchToolbarItem
		{
			get
			{
				return this.searchToolbarItem;
			}
		}

		public void RefreshRepositories(bool reload = false)
		{
			if(reload)
				RepositoryManager.Refresh(true);

			// Captured before the items are cleared, so the same repository can be reselected
			// afterwards.
			var repository = RepositoryManager.Repository;

			ListToolbarItem.RemoveAllItems();

			if (RepositoryManager.Repositories != null)
			{
				foreach (var repo in RepositoryManager.Repositories)
				{
					// While offline, repositories not allowed offline are left out of the list.
					if (OfflineManager.IsOffline)
					{
						if (!repo.IsAllowedOffline)
							continue;
					}

					var item = new NSMenuItem(repo.Name)
						{
							Image = (NSImage) repo.SmallImage,
							RepresentedObject = new RepositoryEntityModel(repo)
						};

					ListToolbarItem.Menu.AddItem(item);
				}
			}

			Repository = repository;
		}

		protected override void Initialize()
		{
			Kernel.DataSourceService.DataSourceChanged += Repositories_DataChanged;

			this.searchToolbarItem.ImageTemplate = Client.Controls.RDMToolbarButtonImageTemplate.Search;
			this.searchToolbarItem.ImagePosition = NSCellImagePosition.ImageLeft;
			this.searchToolbarItem.ToolTip = UIResources.mnuRepositories;
			this.searchToolbarItem.Target = this;
			this.searchToolbarItem.Activated += (sender, e) => OnSearchClick();


			this.ListToolbarItem.Cell.ControlSize = NSControlSize.Small;
			this._toolbarItem.Bordered = false;
			this._toolbarItem.Alignment = NSTextAlignment.Justified;
			this._toolbarItem.AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.WidthSizable;
			this._toolbarItem.Activated += (sender, e) => OnListChange();

			this.refreshButton.ImageTemplate = Client.Controls.RDMToolbarButtonImageTemplate.Refresh;
			this.refreshButton.ImagePosition = NSCellImagePosition.ImageLeft;
			this.refreshButton.ToolTip = UIResources.mnuRefresh;
			this.refreshButton.Activated += (sender, e) => RefreshRepositories(true);

			base.Initialize();
		}

		void Repositories_DataChanged(object sender, EventArgs e)
		{
			RefreshRepositories();
		}

		void OnListChange()
		{
			if (_isRepositoryChanging)
				return;

			using (new SetControlStatesDisabler(true))
			{
				_isRepositoryChanging = true;
				bool success = false;
				// The finally block clears the flag on every exit, including the early return when
				// no repository is selected.
				try
				{
					if (Repository == null)
						return;

					success = RepositoryManager.ChangeRepository(Repository.ID);

					// On failure, the popup goes back to the repository that RepositoryManager
					// still reports as current.
					if (!success)
						Repository = RepositoryManager.Repository;
				}
				finally
				{
					_isRepositoryChanging = false;
				}
			}
			
		}

		void OnSearchClick()
		{
			var newRepository = ActionManager.SelectRepository(Repository);

			if (newRepository == null)
				return;

			// The selection is applied first, then OnListChange is called directly so the switch
			// happens as if the item were picked from the popup.
			this.Repository = newRepository;

			OnListChange();
		}
	}
}
