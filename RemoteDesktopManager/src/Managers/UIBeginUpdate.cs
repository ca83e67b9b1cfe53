/*
 * Brackets a UI update: construction begins it and Dispose ends it with the online-check flag, so
 * wrap the work in a using block.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Managers;

public class UIBeginUpdate : IDisposable
{
    private readonly bool checkOnline;

    public UIBeginUpdate() : this(false)
    {
    }

    public UIBeginUpdate(bool checkOnline)
    {
        this.checkOnline = checkOnline;
        Kernel.UIService.BeginUpdate();
    }

    public void Dispose()
    {
        Kernel.UIService.EndUpdate(checkOnline);
    }
}
