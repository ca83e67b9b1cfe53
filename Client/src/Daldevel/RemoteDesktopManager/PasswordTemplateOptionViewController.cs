/*
 * Options page for password policies, shown as two tabs: shared templates held in the data source
 * settings and local templates held in the application options. AwakeFromNib removes any tab the
 * user may not edit, wires each tab's action bar, observes both array controllers' selection and
 * fills both lists. Add, edit and duplicate run EditPasswordTemplateViewController as a sheet and
 * then call RefreshList with the affected template so it can be selected again; delete removes
 * from the options or the data source and saves. A read-only details panel follows the selection
 * of whichever tab is selected. ShowDetails builds it lazily and ClearDetailsPanelController drops
 * it.
 */
using System;
using System.Drawing;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordTemplateOptionViewController")]
    public class PasswordTemplateOptionViewController : BaseViewController
    {
        /// <summary>
        /// RefreshList rebuilds both lists from the options and the data source settings. The array
        /// controllers display TemplateData wrappers made from them.
        /// </summary>
        private SortableBindingList<PasswordConfiguration>? localPasswordTemplates;
        private SortableBindingList<PasswordConfiguration>? sharedPasswordTemplates;
        /// <summary>
        /// Embedded read-only editor inside the details panel. ShowDetails creates it on demand and
        /// ClearDetailsPanelController disposes it, so it is rebuilt after each refresh or tab
        /// change.
        /// </summary>
        private EditPasswordTemplateViewController? detailsPanelController;

        public PasswordTemplateOptionViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordTemplateOptionViewController(NSCoder coder) : base(coder)
        {
        }

        public PasswordTemplateOptionViewController(ConnectionEngine engine) : base(engine, nameof(PasswordTemplateOptionView),
            NSBundle.MainBundle)
        {
        }

        public new PasswordTemplateOptionView View => (PasswordTemplateOptionView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Header
            headerView.Image = ImageResources.RibbonPasswordTemplateLarge;
            headerView.Title = UIResources.lblPasswordPolicies;

            tabView.Delegate = new TabViewDelegate(this);

            // A tab is removed when the engine's rights deny editing that kind of template. The
            // handlers below then treat any state where the local tab is not selected as the
            // shared tab.
            if (!PasswordTemplateManager.CanEditShared(Engine))
                tabView.Remove(sharedTab);

            if (!PasswordTemplateManager.CanEditLocal(Engine))
                tabView.Remove(localTab);

            // Add and Manage dictionaries are always enabled, and dictionary management appears on
            // the shared bar only. Edit, Delete, Duplicate and Details are enabled only while
            // exactly one row is selected, through HasSingleSelectionTransformer on
            // selectionIndexes.
            sharedActionBar.AddActionButton(AddPolicy, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            sharedActionBar.AddActionButton(EditPolicy, Resources.EditEntryTemplate, UIResources.lblEdit).Bind("enabled", acShared, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            sharedActionBar.AddActionButton(DeletePolicy, Resources.DeleteTemplate, UIResources.lblDelete).Bind("enabled", acShared, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            sharedActionBar.AddActionButton(DuplicatePolicy, Resources.CloneTemplate, UIResources.lblDuplicate).Bind("enabled", acShared, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            sharedActionBar.AddActionButton(ManageDictionaries, Resources.NavAllTemplate, UIResources.lblManagePassphraseDictionaries);
            sharedActionBar.AddActionButton(ToggleDetails, Resources.DetailsTemplate, UIResources.lblDetails).Bind("enabled", acShared, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });

            localActionBar.AddActionButton(AddPolicy, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
            localActionBar.AddActionButton(EditPolicy, Resources.EditEntryTemplate, UIResources.lblEdit).Bind("enabled", acLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            localActionBar.AddActionButton(DeletePolicy, Resources.DeleteTemplate, UIResources.lblDelete).Bind("enabled", acLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            localActionBar.AddActionButton(DuplicatePolicy, Resources.CloneTemplate, UIResources.lblDuplicate).Bind("enabled", acLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });
            localActionBar.AddActionButton(ToggleDetails, Resources.DetailsTemplate, UIResources.lblDetails).Bind("enabled", acLocal, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });

            // Each selection change in either list calls ShowDetails. ShowDetails reads the
            // controller of the selected tab, so a change in the hidden tab's list just redisplays
            // the current tab's selection.
            ObservingHandler.StartObserving(acLocal, "selectionIndexes", NSKeyValueObservingOptions.New, ShowDetails);
            ObservingHandler.StartObserving(acShared, "selectionIndexes", NSKeyValueObservingOptions.New, ShowDetails);

            // The lists are filled before ToggleDetails runs ShowDetails, so ShowDetails reads
            // populated array controllers. ToggleDetails inverts the panel's hidden state as
            // loaded from the nib and sets the layout constraint to match.
            RefreshList();
            ToggleDetails(null, null);
        }

        /// <summary>
        /// Switching tabs disposes the embedded editor first, so ShowDetails builds a fresh one for
        /// the new tab's selection instead of reloading the old one.
        /// </summary>
        private class TabViewDelegate(PasswordTemplateOptionViewController controller) : NSTabViewDelegate
        {
            public override void DidSelect(NSTabView tabView, NSTabViewItem item)
            {
                controller.ClearDetailsPanelController();
                controller.ShowDetails();
            }
        }

        /// <summary>
        /// Does nothing when no controller exists. Otherwise it disposes the controller and nulls
        /// the field so the next ShowDetails creates a new one.
        /// </summary>
        internal void ClearDetailsPanelController()
        {
            if (detailsPanelController != null)
            {
                detailsPanelController.Dispose();
                detailsPanelController = null;
            }
        }

        private void AddPolicy(object sender, EventArgs args)
        {
            // The target store follows the selected tab: local when the local tab is selected,
            // otherwise shared.
            var isLocal = localTab.TabState == NSTabState.Selected;

            // A new template starts with a minimum of one for each listed character class.
            var newTemplate = new PasswordConfiguration
            {
                BracketsMin = 1,
                UpperCaseMin = 1,
                LowerCaseMin = 1,
                DigitsMin = 1,
                MinusMin = 1,
                UnderlineMin = 1,
                SpaceMin = 1,
                SpecialCharMin = 1,
                HighAnsiMin = 1
            };

            var editController = new EditPasswordTemplateViewController(Engine, newTemplate, isLocal);

            try
            {
                DialogHelper.RunSheetForController(editController);
            }
            finally
            {
                editController.Release();
            }

            // RefreshList reselects by name, so the new template is selected only if a stored
            // template now carries its name.
            RefreshList(newTemplate);
        }

        private void DeletePolicy(object sender, EventArgs args)
        {
            var isLocal = localTab.TabState == NSTabState.Selected;
            var arrayController = isLocal ? acLocal : acShared;

            if (arrayController.SelectedObjects.Length < 1)
                return;

            // Nothing is deleted unless the user answers Yes.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToDeleteSelectedTemplates) != System.Windows.Forms.DialogResult.Yes)
                return;

            // Each selected wrapper is removed from its own store. Local ones are removed from the
            // options, which are saved after each removal. Shared ones are deleted from the data
            // source, followed by an offline save of its engine.
            foreach (NSObject selectedObject in arrayController.SelectedObjects)
            {
                var data = selectedObject as TemplateData;
                if (data == null)
                    continue;

                if (isLocal)
                {
                    OptionManager.Options.PasswordConfigurationTemplates.Remove(data.configuration);
                    OptionManager.SaveOptions();
                }
                else
                {
                    ConnectionManager.DataSource.DeletePasswordTemplate(data.configuration);
                    OfflineManager.Save(ConnectionManager.DataSource.Engine); 
                }
            }

            // The index is read before the lists are rebuilt and set back afterwards, so the same
            // position stays selected. For example, deleting index 2 of 5 leaves index 2 selected,
            // which now holds the former index 3.
            ulong selectionIndex = arrayController.SelectionIndex;
            RefreshList();
            arrayController.SelectionIndex = selectionIndex;
        }

        private void DuplicatePolicy(object sender, EventArgs args)
        {
            var isLocal = localTab.TabState == NSTabState.Selected;
            var arrayController = isLocal ? acLocal : acShared;

            if (arrayController.SelectedObjects.Length < 1)
                return;

            var data = arrayController.SelectedObjects[0] as TemplateData;
            if (data == null)
                return;

            var alteredConfiguration = data.configuration;
            if (alteredConfiguration == null)
                return;

            // The copy gets the duplicate label and a new GUID as its ID, so it no longer shares
            // the original's ID.
            var newConfiguration = alteredConfiguration.Clone();
            newConfiguration.Name = ConnectionManager.FormatDuplicateConnectionLabel(newConfiguration.Name);
            newConfiguration.ID = Guid.NewGuid().ToString();

            var editController = new EditPasswordTemplateViewController(Engine, newConfiguration, isLocal, false);

            try
            {
                DialogHelper.RunSheetForController(editController);
            }            
            finally
            {
                editController.Release();
            }

            // The copy is reselected by the name it has after the sheet closes.
            RefreshList(newConfiguration);
        }

        private void EditPolicy(object sender, EventArgs args)
        {
            var isLocal = localTab.TabState == NSTabState.Selected;
            var arrayController = isLocal ? acLocal : acShared;

            if (arrayController.SelectedObjects.Length < 1)
                return;

            var data = arrayController.SelectedObjects[0] as TemplateData;
            if (data == null)
                return;

            var alteredConfiguration = data.configuration;
            if (alteredConfiguration == null)
                return;

            var editController = new EditPasswordTemplateViewController(Engine, alteredConfiguration, isLocal, false);
            try
            {
                DialogHelper.RunSheetForController(editController);
            }
            finally
            {
                editController.Release();
            }


            // The edited template is reselected by its name after the sheet closes. If the editor
            // changed the name, the new name is the one matched.
            RefreshList(alteredConfiguration);
        }

        private  void ManageDictionaries(object sender, EventArgs args)
        {
            // Dictionaries are managed in their own sheet, and the lists are not refreshed
            // afterwards.
            var editController = new ManagePassPhraseDictionariesViewController(Engine);
            try
            {
                DialogHelper.RunSheetForController(editController);
            }
            finally
            {
                editController.Release();
            }
        }

        /// <summary>
        /// Drops the embedded editor, reloads the data source settings and rebuilds both lists
        /// sorted by name from fresh SortableBindingList copies. When passwordConfiguration is
        /// given, the wrapper whose Name equals its Name is picked for selection. The local list is
        /// scanned last, so a local match overrides a shared one with the same name.
        /// </summary>
        private void RefreshList(PasswordConfiguration? passwordConfiguration = null)
        {
            ClearDetailsPanelController();

            ConnectionManager.RefreshDataSourceSettings(Engine);
            var dataSourceSettings = ConnectionManager.DataSourceSettings;

            localPasswordTemplates = new SortableBindingList<PasswordConfiguration>(OptionManager.Options.PasswordConfigurationTemplates);
            sharedPasswordTemplates = new SortableBindingList<PasswordConfiguration>(dataSourceSettings.PasswordConfigurationTemplates);


            NSMutableArray sharedArray = new NSMutableArray();

            TemplateData? selectedTemplate = null;
            foreach (var template in sharedPasswordTemplates.OrderBy(o => o.Name).ToList())
            {
                TemplateData item = new TemplateData(template);
                if (passwordConfiguration?.Name == template.Name)
                {
                    selectedTemplate = item;
                }

                sharedArray.Add(item);
            }

            acShared.Content = sharedArray;

            NSMutableArray localArray = new NSMutableArray();

            foreach (var template in localPasswordTemplates.OrderBy(o => o.Name).ToList())
            {
                TemplateData item = new TemplateData(template);
                if (passwordConfiguration?.Name == template.Name)
                {
                    selectedTemplate = item;
                }

                localArray.Add(item);
            }

            acLocal.Content = localArray;


            // The controller that receives the selection is chosen by the template's IsShared
            // flag, not by the list the match came from.
            if (selectedTemplate != null)
            {
                if (selectedTemplate.configuration.IsShared)
                {
                    acShared.SelectedObjects = new NSObject[] { selectedTemplate };
                }
                else
                {
                    acLocal.SelectedObjects = new NSObject[] { selectedTemplate };
                }
            }
        }

        /// <summary>
        /// NSObject wrapper that exposes name, mode and configurationDescription to the table
        /// bindings.
        /// </summary>
        private class TemplateData(PasswordConfiguration configuration) : NSObject
        {
            public PasswordConfiguration configuration { get; private set; } = configuration;

            [Export("name")]
            private string Name => this.configuration.Name;

            [Export("mode")]
            private string Mode => this.configuration.ModeString;

            [Export("configurationDescription")]
            private string Description => this.configuration.Description;
           
        }

        /// <summary>
        /// Returns without change when the selected tab's list has no selection or no
        /// configuration. Otherwise it creates the embedded read-only editor on first use, or
        /// reloads the existing editor with the selected configuration.
        /// </summary>
        private void ShowDetails()
        {
            NSArrayController arrayController = localTab.TabState == NSTabState.Selected ? acLocal : acShared;
            if (arrayController.SelectedObjects.Length == 0)
                return;

            var data = arrayController.SelectedObjects[0] as TemplateData;
            if (data == null)
                return;

            PasswordConfiguration? configuration = data.configuration;
            if (configuration == null)
                return;

            if (detailsPanelController == null)
            {
                detailsPanelController = new EditPasswordTemplateViewController(Engine, configuration, false, withActions: false, isDetail:true); 

                var detailsView = detailsPanelController.View;
                if (detailsView == null)
                    return;

                // The panel holds one embedded view: an existing first subview is replaced,
                // otherwise the view is added.
                if (detailsPanel.Subviews.Length > 0)
                {
                    detailsPanel.ReplaceSubviewWith(detailsPanel.Subviews[0], detailsView);
                }
                else
                {
                    detailsPanel.AddSubview(detailsView);
                }

                // Constraints are reset so the embedded view fits the details panel.
                detailsView.ResetConstraintsForEmbedding(detailsPanel);
            }
            else
            {
                detailsPanelController.ReloadWithConfiguration(configuration);
            }
        }

        /// <summary>
        /// Each call inverts visibility, so the panel alternates with every Details click, and
        /// AwakeFromNib's call inverts the nib's initial state. ShowDetails runs in both cases,
        /// including right after the panel is hidden.
        /// </summary>
        private void ToggleDetails(object sender, EventArgs args)
        {
            NSView detailsPanel = this.detailsPanel;
            detailsPanel.Hidden = !detailsPanel.Hidden;

            if (detailsPanel.Hidden)
            {
                constraintTabView.Constant = -772;
            }
            else
            {
                constraintTabView.Constant = 8;
            }

            ShowDetails();
        }

        [Outlet]
        private NSArrayController acLocal { get; set; }

        [Outlet]
        private NSArrayController acShared { get; set; }

        [Outlet]
        private NSLayoutConstraint constraintTabView { get; set; }

        [Outlet("DetailsPanel")]
        private NSView detailsPanel { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private ActionBar localActionBar { get; set; }

        [Outlet]
        private NSTabViewItem localTab { get; set; }

        [Outlet]
        private ActionBar sharedActionBar { get; set; }

        [Outlet]
        private NSTabViewItem sharedTab { get; set; }

        [Outlet]
        private NSTabView tabView { get; set; }

        /// <summary>
        /// Both double-click actions go to EditPolicy, which picks the list from the selected tab
        /// rather than from the sender.
        /// </summary>
        [Action("LocalTvDoubleClick:")]
        private void LocalTvDoubleClick(NSObject sender) => EditPolicy(null, null);

        [Action("SharedTvDoubleClick:")]
        private void SharedTvDoubleClick(NSObject sender) => EditPolicy(null, null);

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so calling again finds them null and does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acLocal != null)
            {
                acLocal.Dispose();
                acLocal = null;
            }

            if (acShared != null)
            {
                acShared.Dispose();
                acShared = null;
            }

            if (constraintTabView != null)
            {
                constraintTabView.Dispose();
                constraintTabView = null;
            }

            if (detailsPanel != null)
            {
                detailsPanel.Dispose();
                detailsPanel = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (localActionBar != null)
            {
                localActionBar.Dispose();
                localActionBar = null;
            }

            if (localTab != null)
            {
                localTab.Dispose();
                localTab = null;
            }

            if (sharedActionBar != null)
            {
                sharedActionBar.Dispose();
                sharedActionBar = null;
            }

            if (sharedTab != null)
            {
                sharedTab.Dispose();
                sharedTab = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }
    }
}
