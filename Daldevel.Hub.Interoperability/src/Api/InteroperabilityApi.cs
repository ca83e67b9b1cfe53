/*
 * Bundles the seven endpoint groups of the hub API behind one object. The constructor hands the
 * same RestClient instance to every group, so all of them go through that one client. Each
 * property is settable, so a group can be swapped after construction.
 */
namespace Daldevel.Hub.Interoperability.Api
{
    public class InteroperabilityApi
    {
        public InteroperabilityApi(RestClient restClient)
        {
            Entry = new EntryApi(restClient);
            Tokens = new TokensApi(restClient);
            Folder = new FolderApi(restClient);
            Repository = new RepositoryApi(restClient);
            Repositories = new RepositoriesApi(restClient);
            HandbookPage = new HandbookPageApi(restClient);
            Element = new ElementApi(restClient);
        }

        public EntryApi Entry { get; set; }

        public TokensApi Tokens { get; set; }

        public FolderApi Folder { get; set; }

        public RepositoriesApi Repositories { get; set; }

        public RepositoryApi Repository { get; set; }


        public HandbookPageApi HandbookPage { get; set; }

        public ElementApi Element { get; set; }
    }
}
