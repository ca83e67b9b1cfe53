/*
 * Maps the macOS edit actions copy, delete, paste, find and select all on the connection tree view
 * to commands run by a shared ConnectionTreeNativeCommandHandler. RespondsToSelector reports a
 * mapped selector as handled only while the handler can execute its command, so AppKit enables or
 * disables the matching menu items. Each exported action method routes through Execute, which
 * checks CanExecute again before running the command.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

internal sealed class ConnectionTreeAvaloniaView : AvaloniaView<TreeViewViewModel>
{
    private readonly ConnectionTreeNativeCommandHandler commandHandler;

    public ConnectionTreeAvaloniaView(
        TreeViewViewModel viewModel,
        ConnectionEngine engine,
        ConnectionTreeNativeCommandHandler commandHandler)
        : base(viewModel, engine)
    {
        this.commandHandler = commandHandler;
    }

    public override bool RespondsToSelector(Selector selector)
    {
        // A null selector gives a null name, which hits the default case and falls back to the
        // base answer, just as any unmapped selector does.
        if (TryGetCommand(selector?.Name, out var command))
        {
            return commandHandler.CanExecute(command);
        }

        return base.RespondsToSelector(selector);
    }

    /// <summary>
    /// The out value only matters when this returns true; the default case assigns Copy solely
    /// because an out parameter must be set.
    /// </summary>
    private static bool TryGetCommand(string selectorName, out ConnectionTreeNativeCommand command)
    {
        switch (selectorName)
        {
            case "copy:":
                command = ConnectionTreeNativeCommand.Copy;
                return true;
            case "delete:":
                command = ConnectionTreeNativeCommand.Delete;
                return true;
            case "paste:":
                command = ConnectionTreeNativeCommand.Paste;
                return true;
            case "performFindPanelAction:":
                command = ConnectionTreeNativeCommand.Find;
                return true;
            case "selectAll:":
                command = ConnectionTreeNativeCommand.SelectAll;
                return true;
            default:
                command = ConnectionTreeNativeCommand.Copy;
                return false;
        }
    }

    [Export("copy:")]
    private void Copy(NSObject sender)
    {
        Execute(ConnectionTreeNativeCommand.Copy);
    }

    [Export("delete:")]
    private void Delete(NSObject sender)
    {
        Execute(ConnectionTreeNativeCommand.Delete);
    }

    /// <summary>
    /// CanExecute is checked again at call time, so a command that has become unavailable does
    /// nothing instead of reaching the handler.
    /// </summary>
    private void Execute(ConnectionTreeNativeCommand command)
    {
        if (commandHandler.CanExecute(command))
        {
            commandHandler.Execute(command);
        }
    }

    [Export("paste:")]
    private void Paste(NSObject sender)
    {
        Execute(ConnectionTreeNativeCommand.Paste);
    }

    [Export("performFindPanelAction:")]
    private void PerformFindPanelAction(NSObject sender)
    {
        // Of the find actions sent by menu items, only Show Find Panel runs Find and the others,
        // such as find next, are ignored; a sender that is not a menu item always passes through.
        if (sender is NSMenuItem menuItem && menuItem.Tag != (nint)NSFindPanelAction.ShowFindPanel)
            return;

        Execute(ConnectionTreeNativeCommand.Find);
    }

    [Export("selectAll:")]
    private void SelectAll(NSObject sender)
    {
        Execute(ConnectionTreeNativeCommand.SelectAll);
    }
}
