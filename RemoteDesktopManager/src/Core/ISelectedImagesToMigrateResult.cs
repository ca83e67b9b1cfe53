/*
 * Custom images chosen for migration together with a folder and a cancel flag; every member is
 * settable.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectedImagesToMigrateResult
    {
        bool Canceled { get; set; }
        List<CustomImageInfo> Images { get; set; }
        string Folder { get; set; }
    }
}
