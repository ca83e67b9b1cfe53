/*
 * Clears offline data on load only while the parent is logged in.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class RDMSOfflineSubDataSource : OfflineSubDataSource
{
    // Properties
    public override bool ClearOfflineOnLoad => Parent.IsLogged;
}
