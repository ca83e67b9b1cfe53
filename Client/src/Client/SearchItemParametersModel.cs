using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client
{
    /// <summary>
    /// A saved advanced search as a row of the search manager's list.
    /// </summary>
    public class SearchItemParametersModel : NSObject
    {
        public SearchItemParametersModel(SearchItemParameters searchParameters)
        {
            SearchParameters = searchParameters;
        }

        public SearchItemParameters SearchParameters { get; }

        [Export("name")]
        public string Name => SearchParameters.Name;

        [Export("description")]
        public string Description => SearchParameters.Description;
    }
}
