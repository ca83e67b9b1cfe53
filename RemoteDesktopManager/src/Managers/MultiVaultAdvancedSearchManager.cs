/*
 * Provides search across every repository of the current data source. It holds a fixed registry of
 * search descriptors, a cached list of the connection types those repositories use, filter
 * parameters built from the user's options, and the search call itself. Each data source call
 * passes the IDs of all repositories in RepositoryManager.Repositories.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class MultiVaultAdvancedSearchManager
	{
		/// <summary>
		/// Filled once in the static constructor. GetDescriptor returns the first entry whose
		/// SearchItemType matches.
		/// </summary>
		private static readonly List<MultiVaultSearchDescriptor> descriptors;

		static MultiVaultAdvancedSearchManager()
		{
			descriptors = new List<MultiVaultSearchDescriptor>
			{
				new SearchMultiVaultNameDescriptor(),
				new SearchMultiVaultConnectionTypeDescriptor(),
				new SearchMultiVaultCreationDateDescriptor(),
				new SearchMultiVaultLastUpdateDateDescriptor(),
				new SearchMultiVaultGroupDescriptor()
			};
		}
		
		private static ConnectionType[] connectionTypes;
		/// <summary>
		/// Loaded on the first read, and again whenever the cache is null or empty, while a wait
		/// indicator is shown. The finally hides the indicator even when loading throws. Setting
		/// null or an empty array makes the next read reload.
		/// </summary>
		public static ConnectionType[] ConnectionTypes 
		{ 
			get
			{
				if (ArrayUtils.IsNullOrEmpty(connectionTypes))
				{
					try
					{
						UIManager.ShowWaitProgress(MsgResources.LoadingUsableConnectionTypes);
						connectionTypes = ConnectionManager.DataSource.GetConnectionTypes(RepositoryManager.Repositories.Select(x=>x.ID).ToArray());
					}
					finally
					{
						UIManager.HideWaitProgress();
					}
				}
				return connectionTypes;
			}

			set
			{
				connectionTypes = value;
			}
		}

		/// <summary>
		/// Returns a new array on each read, so callers cannot change the registry list itself.
		/// </summary>
		public static MultiVaultSearchDescriptor[] Descriptors
		{
			get
			{
				return descriptors.ToArray();
			}
		}

		/// <summary>
		/// True only when the option is on, the data source supports multi-vault search and more
		/// than one repository exists.
		/// </summary>
		public static bool IncludeAllVaultsInFilter
		{
            get
            {
                return OptionManager.Options.IncludeAllVaultsInFilter && ConnectionManager.DataSource.SupportMultiVaultSearch && RepositoryManager.Repositories.Length > 1;
            }
		}

		/// <summary>
		/// The name-prefix term is always included. Username, host and description terms are added
		/// only when their options are on with Or, and every term uses the same search text.
		/// </summary>
		public static MultiVaultSearchItemParameters CreateFilterSearchParameters(string searchTerm)
		{
			// With all three options on, Data ends up as Prefix (And), UserName (Or), Host (Or),
			// Description (Or), each holding searchTerm.
			var searchNamePrefix = new MultiVaultSearchItemData()
			{
				Value = searchTerm,             
				SearchItemType = SearchItemType.Prefix,
				ExpressionLogicalOperator = SearchItemLogicalOperator.And
			};

			var dataList = new List<MultiVaultSearchItemData>();
			dataList.Add(searchNamePrefix);

			if (OptionManager.Options.IncludeUsernameInFilterAllVaults)
			{
				var searchUserName = new MultiVaultSearchItemData()
				{
					Value = searchTerm,
					SearchItemType = SearchItemType.UserName,
					ExpressionLogicalOperator = SearchItemLogicalOperator.Or
				};
				dataList.Add(searchUserName);
			}

			if (OptionManager.Options.IncludeUrlInFilterAllVaults)
			{
				var searchHost = new MultiVaultSearchItemData()
				{
					Value = searchTerm,
					SearchItemType = SearchItemType.Host,
					ExpressionLogicalOperator = SearchItemLogicalOperator.Or
				};
				
				dataList.Add(searchHost);
			}

			if (OptionManager.Options.IncludeDescriptionInFilterAllVaults)
			{
				var searchDesc = new MultiVaultSearchItemData
				{
					Value = searchTerm,
					SearchItemType = SearchItemType.Description,
					ExpressionLogicalOperator = SearchItemLogicalOperator.Or
				};
				dataList.Add(searchDesc);
			}

			var parameters = new MultiVaultSearchItemParameters
			{
				Data = dataList.ToArray()
			};

			return parameters;
		}

		/// <summary>
		/// Unlike the ConnectionTypes property, this queries the data source on every call, without
		/// the cache or the wait indicator.
		/// </summary>
		public static ConnectionType[] GetConnectionTypes()
		{
			return ConnectionManager.DataSource.GetConnectionTypes(RepositoryManager.Repositories.Select(x=>x.ID).ToArray());
		}

		public static MultiVaultSearchDescriptor GetDescriptor(SearchItemType searchItemType)
		{
			foreach (var descriptor in descriptors)
			{
				if (descriptor.SearchItemType == searchItemType)
				{
					return descriptor;
				}
			}
			// Null when no registered descriptor has that type.
			return null;
		}

		public static Connection[] Search(MultiVaultSearchItemParameters parameters)
		{
			return ConnectionManager.DataSource.GetConnectionsWithMultiVaultFilter(RepositoryManager.Repositories.Select(x=>x.ID).ToArray(), parameters);
		}
	}

}
