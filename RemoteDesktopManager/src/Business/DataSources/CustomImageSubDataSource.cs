/*
 * Inherits GlobalSubDataSource unchanged and adds no members of its own.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class CustomImageSubDataSource : GlobalSubDataSource
{
}
