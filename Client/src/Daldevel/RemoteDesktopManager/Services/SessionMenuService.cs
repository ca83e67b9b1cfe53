/*
 * Builds the connection tree's context menu for one connection: SessionMenuManager supplies the
 * menu definitions for the given engine and source, and the navigation tree's factory turns them
 * into item view models.
 */
using Client.Views.Navigation;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class SessionMenuService : IService, ISessionMenuService
    {
        public string ServiceName => "SessionMenuService";

        public IReadOnlyList<ConnectionTreeContextMenuItemViewModel> GetContextMenuItems(ConnectionEngine engine, IConnectionSource source)
        {
            // A missing engine or source returns an empty list instead of reaching the menu
            // manager.
            if (engine is null || source is null)
            {
                return Array.Empty<ConnectionTreeContextMenuItemViewModel>();
            }

            var definitions = UIManager.SessionMenuManager.GetSessionMenu(engine, source);
            return NavigationConnectionTreeView.ConnectionTreeContextMenuFactory.Create(definitions);
        }
    }
}
