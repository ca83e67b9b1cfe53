using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The undocked container windows as a list, for pages that apply a setting to each of them.
    /// </summary>
    internal static class EmbeddedViewManagerUndocked
    {
        extension(EmbeddedViewManager)
        {
            internal static List<UndockedContainerWindowController> AllUndockedContainerControler => EmbeddedViewManager.UndockedWindows.ToList();
        }
    }
}
