/*
 * Three in-memory caches keyed by Guid, each built from nested Dictionary levels: HubCache holds
 * one value per data source, HubVaultCache one per data source and repository, and
 * HubConnectionCache one per data source, repository and connection. Set creates any missing level
 * and overwrites an existing entry. Get throws ArgumentOutOfRangeException for an absent key, so
 * callers check Contains first. Clear drops everything under a data source in one step.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Hub
{
	public class HubCache<T>
	{
		public bool Contains(Guid dataSourceId) => this.items.ContainsKey(dataSourceId);

		public T Get(Guid dataSourceId)
		{
			if (!this.Contains(dataSourceId))
			{
				throw new ArgumentOutOfRangeException(nameof(dataSourceId), $"Call contains before get.");
			}

			return this.items[dataSourceId];
		}

		/// <summary>
		/// Removing an absent key does nothing, since Dictionary.Remove then just returns false.
		/// </summary>
		public void Remove(Guid dataSourceId)
		{
			this.items.Remove(dataSourceId);
		}

		public void Set(Guid dataSourceId, T item)
		{
			this.items[dataSourceId] = item;
		}

		private readonly Dictionary<Guid, T> items = new();
	}

	public class HubVaultCache<T>
	{
		public void Clear(Guid dataSourceId)
		{
			this.items.Remove(dataSourceId);
		}

		public bool Contains(Guid dataSourceId, Guid repositoryId)
		{
			// The && short-circuits, so the inner lookup runs only once the data source level
			// exists; indexing it directly would throw KeyNotFoundException.
			return this.items.ContainsKey(dataSourceId) && this.items[dataSourceId].ContainsKey(repositoryId);
		}

		public T Get(Guid dataSourceId, Guid repositoryId)
		{
			if (!this.Contains(dataSourceId, repositoryId))
			{
				throw new ArgumentOutOfRangeException(nameof(repositoryId), $"Call contains before get.");
			}

			return this.items[dataSourceId][repositoryId];
		}

		public void Remove(Guid dataSourceId, Guid repositoryId)
		{
			if (!this.Contains(dataSourceId, repositoryId))
			{
				return;
			}

			// Only the repository entry goes; the data source's inner dictionary stays, even when
			// left empty.
			this.items[dataSourceId].Remove(repositoryId);
		}

		public void Set(Guid dataSourceId, Guid repositoryId, T item)
		{
			if (!this.items.TryGetValue(dataSourceId, out var repositoryCache))
			{
				repositoryCache = new Dictionary<Guid, T>();
				this.items.Add(dataSourceId, repositoryCache);
			}

			repositoryCache[repositoryId] = item;
		}

		private readonly Dictionary<Guid, Dictionary<Guid, T>> items = new();
	}

	public class HubConnectionCache<T>
	{
		public void Clear(Guid dataSourceId)
		{
			this.items.Remove(dataSourceId);
		}

		public bool Contains(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			return this.items.ContainsKey(dataSourceId) && this.items[dataSourceId].ContainsKey(repositoryId) && this.items[dataSourceId][repositoryId].ContainsKey(connectionId);
		}

		public T Get(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			if (!this.Contains(dataSourceId, repositoryId, connectionId))
			{
				throw new ArgumentOutOfRangeException(nameof(connectionId), $"Call contains before get.");
			}

			return this.items[dataSourceId][repositoryId][connectionId];
		}

		public void Set(Guid dataSourceId, Guid repositoryId, Guid connectionId, T item)
		{
			if (!this.items.TryGetValue(dataSourceId, out var repositoryCache))
			{
				repositoryCache = new Dictionary<Guid, Dictionary<Guid, T>>();
				this.items.Add(dataSourceId, repositoryCache);
			}

			// The repository level is checked separately because a data source can already exist
			// without this repository.
			if (!repositoryCache.ContainsKey(repositoryId))
			{
				repositoryCache.Add(repositoryId, new Dictionary<Guid, T>());
			}

			repositoryCache[repositoryId][connectionId] = item;
		}

		private readonly Dictionary<Guid, Dictionary<Guid, Dictionary<Guid, T>>> items = new();
	}
}
