/*
 * Supplies overridable defaults for connection overrides: adding and removing do nothing, the list
 * comes back new and empty, overrides are not saved one by one, and import is reported as
 * supported.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class ConnectionOverrideSubDataSource : SubDataSource
{
    public virtual bool AreSavedIndividually => false;
    public virtual bool IsImportSupported => true;

    public virtual void AddConnectionOverride(BaseConnectionOverride connectionOverride)
    {
    }

    public virtual List<BaseConnectionOverride> GetConnectionOverrides()
    {
        return new List<BaseConnectionOverride>();
    }

    public virtual void RemoveConnectionOverride(BaseConnectionOverride connectionOverride)
    {
    }
}
