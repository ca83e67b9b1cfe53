using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    /// <summary>
    /// Identifies the results page requested in search operations.
    /// </summary>
    [AngularModelGenerator]
    public enum AssetSearchRequestedPage : int
    {
        /// <summary>
        /// Indeterminate requested page; depends on the circumstances.
        /// </summary>
        Default = 0,

        /// <summary>
        /// First page (not the default when an invalid requested page is specified).
        /// </summary>
        First = 1,

        /// <summary>
        /// Next page of results. Start from the first page if the search was previously restarted, and there are no more results after the first page.
        /// </summary>
        Next = 2,

        /// <summary>
        /// Previous page of results.
        /// </summary>
        Previous = 3
    }
}
