/*
 * Lets the user pick repositories for a search filter through a tagged entry that lists every
 * repository by display name and small image. The public constructor creates a Builder and chains
 * to the private one, which loads this view's layout, binds builder fields, translates, and adds
 * the tagged entry. Reading either selection property writes the Selected flag on the shared
 * repository objects, so reads change those entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls.SearchItemTypes
{
	public class SearchItemRepositorytSelectorView : BaseSearchItemView
	{
		private readonly TaggedEntry<RepositoryEntity> taggedEntry;
		private readonly RepositoryEntity[] allRepositoryEntities;

		public SearchItemRepositorytSelectorView(ConnectionEngine engine, RepositoryEntity[] allRepositories, RepositoryEntity[] selectedRepositories = null, bool isMultiVaultMode = false) : this(engine, allRepositories, selectedRepositories, isMultiVaultMode, BuilderHelper.CreateBuilder())
		{
		}

		private SearchItemRepositorytSelectorView(ConnectionEngine engine, RepositoryEntity[] allRepositories, RepositoryEntity[] selectedRepositories, bool isMultiVaultMode, Builder builder) : base(engine, isMultiVaultMode, builder.GetRawOwnedObject(nameof(SearchItemRepositorytSelectorView)))
		{
			builder.Autoconnect(this);
			this.Translate();
			this.allRepositoryEntities = allRepositories;
			// Names and images are built from the same array, so their indexes line up.
			this.taggedEntry = new TaggedEntry<RepositoryEntity>(this.allRepositoryEntities.Select(entity => new Tuple<RepositoryEntity, string>(entity, entity.DisplayName)).ToArray(), this.allRepositoryEntities.Select(entity => entity.SmallImage).ToArray());
			Add(this.taggedEntry);
			// A null selection starts empty.
			this.CurrentSelectedRepositories = selectedRepositories ?? new RepositoryEntity[] { };
		}

		public RepositoryEntity[] AllRepositoriesWithSelected
		{
			get
			{
				var allEntities = new List<RepositoryEntity>();
				var selectedRepositories = this.CurrentSelectedRepositories;
				allEntities.AddRange(this.allRepositoryEntities);

				// Sets each entity's Selected flag from whether it is in the current selection.
				// For example, all [A, B, C] with B picked returns all three with only B marked.
				allEntities.ForEach(entity =>
				{
					entity.Selected = selectedRepositories.Contains(entity);
				});

				return allEntities.ToArray();
			}
		}

		public RepositoryEntity[] CurrentSelectedRepositories
		{
			get
			{
				var selectedRepositories = new List<RepositoryEntity>();

				selectedRepositories.AddRange(this.taggedEntry.CurrentlySelectedItems);
				selectedRepositories.ForEach(entity =>
				{
					entity.Selected = true;
				});
				return selectedRepositories.ToArray();
			}
			set
			{
				// A null value keeps the previous selection.
				if (value == null)
				{
					return;
				}

				this.taggedEntry.CurrentlySelectedItems = value;
			}
		}

		public bool IsSelectAll
		{
			get
			{
				return this.taggedEntry.IsSelectAll;
			}
		}

		public override void FocusSearch()
		{
			this.taggedEntry?.GrabFocus();
		}

		private void OnControlChanged(object sender, EventArgs args)
		{
			ItemChanged();
		}
	}
}
