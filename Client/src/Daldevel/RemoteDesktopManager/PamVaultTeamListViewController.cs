/*
 * Keeps a toolbar popup of PAM team folders in step with PamVaultManager's current team folder.
 * RefreshTeamFolders reads every page of team folders from the data source and rebuilds the popup
 * items. It then restores the current selection and writes the popup's selection back to
 * PamVaultManager.CurrentTeamFolder. A user choice, made either in the popup or through the search
 * button's picker, reaches TeamFolderChanged, which saves the PAM connection tree state and
 * switches the team folder. The isLoading flag turns TeamFolderChanged into a no-op while the list
 * is being rebuilt.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    public class PamVaultTeamListViewController : BaseViewController
    {
        /// <summary>
        /// True only while RefreshTeamFolders runs; TeamFolderChanged returns at once while it is
        /// set, so rebuilding the popup never switches folders.
        /// </summary>
        private bool isLoading;
        private readonly NSPopUpButton listToolbarItem = new NSPopUpButton();
        private readonly RDMToolbarButton refreshToolbarItem = new RDMToolbarButton();
        private readonly RDMToolbarButton searchToolbarItem = new RDMToolbarButton();

        public PamVaultTeamListViewController(ConnectionEngine engine) : base(engine)
        {
        }

        public NSPopUpButton ListToolbarItem => listToolbarItem;
        public RDMToolbarButton RefreshToolbarItem => refreshToolbarItem;
        public RDMToolbarButton SearchToolbarItem => searchToolbarItem;

        public PamTeamFolderViewModel TeamFolder
        {
            get
            {
                // Returns the team folder of the selected popup item, or null when nothing is
                // selected or the item carries no PamFolderModel, so an empty popup reads as null.
                return ThreadManager.InvokeAndReturn(() =>
                    ListToolbarItem.SelectedItem is { RepresentedObject: PamFolderModel folder } ? folder.PamTeamFolder : null
                );
            }
            // Does nothing when value is null, when the popup has no selected PamFolderModel item,
            // or when the selected folder is already the same object; otherwise it selects the
            // first item whose folder Id equals value.Id. Moving the selection here does not call
            // TeamFolderChanged.
            set
            {
                if (value is null)
                {
                    return;
                }

                if (ListToolbarItem.SelectedItem is null)
                {
                    return;
                }

                if (ListToolbarItem.SelectedItem.RepresentedObject is not PamFolderModel folderData)
                {
                    return;
                }
                var teamFolderSelected = folderData.PamTeamFolder;
                if (teamFolderSelected is not null && teamFolderSelected == value)
                {
                    return;
                }

                foreach (NSMenuItem menuItem in ListToolbarItem.Items())
                {
                    if (menuItem.RepresentedObject is not PamFolderModel folderModel)
                    {
                        return;
                    }

                    var teamFolder = folderModel.PamTeamFolder;
                    if (teamFolder is not null && teamFolder.Id == value.Id)
                    {
                        ListToolbarItem.SelectItem(menuItem);
                        break;
                    }
                }
            }
        }

        public void RefreshTeamFolders(bool reload = false)
        {
            // Set before the popup is cleared; the finally block resets it on every path,
            // including the early return and exceptions.
            isLoading = true;

            try
            {
                ListToolbarItem.RemoveAllItems();

                // Starts at page 1 and keeps the same parameters object, so the loop below only
                // has to advance PageNumber.
                var queryParameter = new PamTeamFolderQueryParameters { PageNumber = 1 };
                var pamFolderModel = EngineCurrencyManager.DataSourceEngine.DataSource.Pam?.GetTeamFolders(queryParameter);

                if (pamFolderModel?.Data is null || pamFolderModel.TotalCount < 1)
                {
                    return;
                }

                var folders = pamFolderModel.Data.ToList();

                // Fetches further pages until the collected count reaches TotalCount; e.g. with
                // TotalCount 45 and pages of 20, pages 2 and 3 bring the list to 40 and then 45. A
                // page with no data ends the loop, so a TotalCount that is never reached cannot
                // spin forever.
                while (pamFolderModel.TotalCount > folders.Count)
                {
                    queryParameter.PageNumber++;
                    var pamFolderModelData = EngineCurrencyManager.DataSourceEngine.DataSource.Pam?.GetTeamFolders(queryParameter);
                    if (pamFolderModelData?.Data is null || pamFolderModelData.TotalCount < 1 || !pamFolderModelData.Data.Any())
                    {
                        break;
                    }

                    folders.AddRange(pamFolderModelData.Data);
                }

                NSMenuItem selectedItemMenu = null;
                var selectedFolderId = PamVaultManager.CurrentTeamFolder?.Id;

                foreach (var folder in folders)
                {
                    PamFolderModel folderModel = new PamFolderModel(folder);
                    NSMenuItem item = new NSMenuItem(folderModel.Name)
                    {
                        Image = folderModel.Image,
                        RepresentedObject = folderModel
                    };
                    ListToolbarItem.Menu.AddItem(item);

                    // The first item is the default, and a later item replaces it when its Id
                    // matches the current team folder; e.g. folders A, B, C with current B: A is
                    // taken first, B replaces it, C does not match.
                    if (selectedItemMenu is null)
                    {
                        selectedItemMenu = item;
                    }
                    else if (selectedFolderId is { } id && id == folder.Id)
                    {
                        selectedItemMenu = item;
                    }
                }

                if (selectedItemMenu is not null)
                {
                    ListToolbarItem.SelectItem(selectedItemMenu);
                }
            }
            finally
            {
                isLoading = false;
                // Runs after every path: when no folders came back the popup is empty, the getter
                // returns null, and CurrentTeamFolder is cleared.
                PamVaultManager.CurrentTeamFolder = TeamFolder;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Every data source change rebuilds the popup, but OnDataSourceChanged skips engines
            // without PAM vault support.
            DataSourceManager.DataSourceChanged += OnDataSourceChanged;

            refreshToolbarItem.ImageTemplate = RDMToolbarButtonImageTemplate.Refresh;
            refreshToolbarItem.ImagePosition = NSCellImagePosition.ImageLeft;
            refreshToolbarItem.ToolTip = UIResources.lblRefresh;
            refreshToolbarItem.Activated += RefreshToolbarItemClick;

            searchToolbarItem.ImageTemplate = RDMToolbarButtonImageTemplate.Action;
            searchToolbarItem.ImagePosition = NSCellImagePosition.ImageLeft;
            searchToolbarItem.ToolTip = UIResources.lblTeamFolders;
            searchToolbarItem.Target = this;
            searchToolbarItem.Activated += SearchToolbarItemClick;

            listToolbarItem.Cell!.ControlSize = NSControlSize.Small;
            listToolbarItem.Bordered = false;
            listToolbarItem.Alignment = NSTextAlignment.Justified;
            listToolbarItem.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin;
            // Only this event leads from a popup choice to TeamFolderChanged.
            listToolbarItem.Activated += ListToolbarItemValueChanged;
        }

        private void ListToolbarItemValueChanged(object sender, EventArgs args)
        {
            TeamFolderChanged();
        }

        private void OnDataSourceChanged(object sender, EventArgs eventArgs)
        {
            var engine = Engine;
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (!PamVaultManager.IsSupported(engine))
            {
                return;
            }

            RefreshTeamFolders();
        }

        private void RefreshToolbarItemClick(object sender, EventArgs args)
        {
            RefreshTeamFolders(true);
        }

        private void SearchToolbarItemClick(object sender, EventArgs args)
        {
            SelectTeamFolder();
        }


        private void SelectTeamFolder()
        {
            // The picker is seeded with the current selection and the manager's team folders; a
            // null result leaves the popup and the vault unchanged.
            var folder = ActionManager.SelectPamTeamFolder(Engine, TeamFolder, PamVaultManager.TeamFolders(Engine));

            if (folder is null)
            {
                return;
            }

            // The setter only moves the popup selection, so the switch is applied explicitly right
            // after.
            TeamFolder = folder;
            TeamFolderChanged();
        }

        private void TeamFolderChanged()
        {
            if (isLoading)
            {
                return;
            }

            // The PAM connection tree's state is saved before ChangeTeamFolder is called with the
            // popup's current selection.
            DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPAMConnectionTreeViewController.ConnectionTreeViewController.SaveTreeState();
            PamVaultManager.ChangeTeamFolder(TeamFolder);
        }
    }
}
