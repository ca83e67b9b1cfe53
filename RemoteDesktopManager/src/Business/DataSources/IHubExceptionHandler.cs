/*
 * Contract for handing a caught exception to a single handling point.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using System;

public interface IHubExceptionHandler
{
    void HandleException(Exception e);
}
