/*
 * Looks up keywords from a string of current keywords, optionally across given connections into a
 * sortable binding list.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IKeywordsService : IService
	{
		Keyword[] GetKeywords(string currentKeywords);

		SortableBindingList<Keyword> GetKeywords(string currentKeywords, Connection[] connections);

	}
}
