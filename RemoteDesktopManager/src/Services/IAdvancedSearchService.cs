/*
 * Service for saved advanced searches: creating, editing, importing, exporting and checking them
 * by name, getting the descriptor for a search item type, and running a search that returns
 * matching connections.
 */
namespace Daldevel.RemoteDesktopManager.Services;

using Business;

public interface IAdvancedSearchService : IService
{
    void CreateSearchParameters(SearchItemParameters searchItemParameters, string name, string description);

    SearchItemParameters EditSavedSearch(SearchItemParameters searchItemParameters, SearchItemParameters newSearchItemParameters, string name, string description);

    void ExportSearchParameters(string path, SearchItemParameters[] searchItemParameters);

    SearchDescriptor GetDescriptor(SearchItemType searchItemType);

    void ImportSearchParameters(string path);

    bool IsSearchParametersExists(string name);

    Connection[] Search(SearchItemParameters parameters);
}
