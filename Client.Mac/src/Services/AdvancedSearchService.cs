using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The advanced search service Kernel hands out: saved searches and their execution, done by AdvancedSearchManager.
    /// </summary>
    public class AdvancedSearchService : IAdvancedSearchService
    {
        public string ServiceName => "AdvancedSearchService";

        public void CreateSearchParameters(SearchItemParameters searchItemParameters, string name, string description) => AdvancedSearchManager.CreateSearchParameters(searchItemParameters, name, description);

        public SearchItemParameters EditSavedSearch(SearchItemParameters searchItemParameters, SearchItemParameters newSearchItemParameters, string name, string description) => AdvancedSearchManager.EditSavedSearch(searchItemParameters, newSearchItemParameters, name, description);

        public void ExportSearchParameters(string path, SearchItemParameters[] searchItemParameters) => AdvancedSearchManager.ExportSearchParameters(path, searchItemParameters);

        public SearchDescriptor GetDescriptor(SearchItemType searchItemType) => AdvancedSearchManager.GetDescriptor(searchItemType);

        public void ImportSearchParameters(string path) => AdvancedSearchManager.ImportSearchParameters(path);

        public bool IsSearchParametersExists(string name) => AdvancedSearchManager.IsSearchParametersExists(name);

        public Connection[] Search(SearchItemParameters parameters) => AdvancedSearchManager.Search(parameters);
    }
}
