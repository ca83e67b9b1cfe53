/*
 * Sub data source whose IsSupported stays false unless a subclass overrides it.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DynamicSubDataSource : SubDataSource
    {
        public virtual bool IsSupported
        {
            get { return false; }
        }
    }
}
