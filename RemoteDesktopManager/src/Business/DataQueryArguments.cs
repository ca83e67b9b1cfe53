namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base of the query arguments sent when data (attachments...) is fetched: its subclasses' public
    /// properties become the query string (QueryArguments.ToQueryString).
    /// </summary>
    public class DataQueryArguments : QueryArguments
    {
    }
}
