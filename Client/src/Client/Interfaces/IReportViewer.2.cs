/*
 * A report viewer whose content can be reloaded on request.
 */
namespace Client.Interfaces
{
    public interface IReportViewer
    {
        void RefreshContent();
    }
}
