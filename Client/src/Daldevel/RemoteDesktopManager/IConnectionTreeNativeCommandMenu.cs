/*
 * Declares the native tree-menu commands and a contract to check and run each one.
 */
namespace Daldevel.RemoteDesktopManager;

internal enum ConnectionTreeNativeCommand
{
    Copy,
    Delete,
    Find,
    Paste,
    SelectAll
}

internal interface IConnectionTreeNativeCommandMenu
{
    bool CanExecute(ConnectionTreeNativeCommand command);
    void Execute(ConnectionTreeNativeCommand command);
}
