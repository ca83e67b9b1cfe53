/*
 * Wraps a UI control as a tree: name, tag, editable text and wrapped children.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    public interface IControlWrapper
    {
        object Control { get; }
        List<IControlWrapper> Controls { get; }
        string Name { get; }
        string Tag { get; }
        string Text { get; set; }
    }
}
