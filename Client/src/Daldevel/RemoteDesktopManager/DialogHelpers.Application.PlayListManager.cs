/*
 * Names the three actions the playlist manager dialog can report for the chosen playlist when it
 * closes.
 */
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Interfaces.Managers;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public enum PlayListActionType
    {
        SelectInNavigationPane = 0,
        OpenEmbedded = 1,
        Open = 2,
    }
}
