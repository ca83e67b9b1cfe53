/*
 * Drives the data-source page of the options dialog on macOS: it loads the service's data sources
 * as clones into a tree-controller-backed outline view, and shows a detail view controller for the
 * selected one in a box that resizes the page. Initialize creates the list model, and AwakeFromNib
 * fills that model, starts watching the selection and wires the action bar. The action bar buttons
 * add, remove, edit, duplicate, lock, unlock, import and export data sources, and each change sets
 * a shared modified flag. OK marks which listed source is the default; Cancel asks for
 * confirmation when the flag is set and then restores the reopen-last option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using DialogHelper = Daldevel.RemoteDesktopManager.DialogHelper;
using DialogResult = System.Windows.Forms.DialogResult;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
using NSApplication = AppKit.NSApplication;
using NSApplicationActivationPolicy = AppKit.NSApplicationActivationPolicy;
using NSButton = AppKit.NSButton;
using NSTableView = AppKit.NSTableView;
using NSTextField = AppKit.NSTextField;
using NSView = AppKit.NSView;
using NSWindow = AppKit.NSWindow;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceOptionsViewController")]
    public class DataSourceOptionsViewController : BaseViewController
    {
        /// <summary>
        /// One key name serves both the exported property and the binding key paths built from it,
        /// so the two always match.
        /// </summary>
        private const string DataSourcesModelKey = "dataSourcesModel";

        /// <summary>
        /// Detail controller currently shown inside boxDataSourceView. It is released and replaced
        /// on every selection change, and released again in Release.
        /// </summary>
        private BgalvoTecSourceViewController _dataSourceViewController;
        /// <summary>
        /// Set by every action that changes the list or a data source. OnBeforeCancelClick reads it
        /// to decide whether to ask before discarding changes.
        /// </summary>
        private bool _bDataSourceModified;
        /// <summary>
        /// The ReOpenLastDatasource value as it was when the view loaded, written back when the
        /// dialog is cancelled.
        /// </summary>
        private bool _bOldReOpenLastDataSource;

        private readonly NSPopUpButton popupOnStartUp = new NSPopUpButton();
        private readonly NSPopUpButton popLogLevel = new NSPopUpButton();
        private readonly NSTextField chkOnStartUp = new NSTextField();

        public DataSourceOptionsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceOptionsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor assigns OptionModel; the handle and coder constructors leave it
        /// null, which the null check in OnBeforeOKClick allows for.
        /// </summary>
        public DataSourceOptionsViewController() : base("NibNamePlaceholder", NSBundle.MainBundle)
        {
            OptionModel = new OptionModel(OptionManager.Options);
        }

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSBox boxDataSourceView { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSOutlineView ovDataSources { get; set; }

        [Outlet]
        private NSScrollView ovDataSourcesScrollView { get; set; }

        [Outlet]
        private NSTreeController tcDataSources { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a repeated call skips outlets already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }

            if (boxDataSourceView != null)
            {
                boxDataSourceView.Dispose();
                boxDataSourceView = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (ovDataSources != null)
            {
                ovDataSources.Dispose();
                ovDataSources = null;
            }

            if (ovDataSourcesScrollView != null)
            {
                ovDataSourcesScrollView.Dispose();
                ovDataSourcesScrollView = null;
            }

            if (tcDataSources != null)
            {
                tcDataSources.Dispose();
                tcDataSources = null;
            }
        }

        /// <summary>
        /// These three programmatically built controls are handed to the base dialog in addition to
        /// the nib's views.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[]
        {
            chkOnStartUp, popupOnStartUp, popLogLevel
        };

        /// <summary>
        /// Unwraps the first selected tree node into its model. This needs at least one selected
        /// node, which the outline view's disallowed empty selection helps keep true.
        /// </summary>
        public BaseConnectionDataSourceModel CurrentDataSource => (BaseConnectionDataSourceModel)((TreeNode)tcDataSources.SelectedObjects[0]).ContentObject;

        [Export(DataSourcesModelKey)]
        public BaseArrayModel DataSourcesModel { get; set; }

        [Export("optionModel")]
        public OptionModel OptionModel { get; private set; }

        public new DataSourceOptionsView View => (DataSourceOptionsView)base.View;

        /// <summary>
        /// Builds a fresh array on each call by reading the model's content array as tree nodes and
        /// unwrapping each node's content object.
        /// </summary>
        public BaseConnectionDataSourceModel[] DataSources => NSArray.ArrayFromHandle<TreeNode>(DataSourcesModel.ContentArray.Handle).Select(e => e.ContentObject).Cast<BaseConnectionDataSourceModel>().ToArray();

        /// <summary>
        /// Gives every outline row a view made from the "BgalvoTecSourceModelView" identifier,
        /// whatever the column or item.
        /// </summary>
        private class OutlineDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                return outlineView.MakeView("BgalvoTecSourceModelView", this);
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.DashboardDataSourcesLarge;
            hvHeaderView.Title = UIResources.lblDataSources;

            chkOnStartUp.StringValue = UIResources.lblOnStartUp + ":";
            chkOnStartUp.Selectable = false;
            chkOnStartUp.Editable = false;
            chkOnStartUp.Bordered = false;
            chkOnStartUp.DrawsBackground = false;
            chkOnStartUp.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);

            // The start-up popup is enabled by the reopen-last option, hidden by the
            // prompt-on-start-up option, and its value follows the default data source.
            popupOnStartUp.Bind(new NSString("enabled"), OptionModel, "ReOpenLastDatasource", ObjectHelper.NSDictionaryEmpty);
            popupOnStartUp.Bind(new NSString("hidden"), OptionModel, "promptDataSourceOnStartUp", ObjectHelper.NSDictionaryEmpty);
            popupOnStartUp.Bind(new NSString("value"), OptionModel, "DefaultDataSource", ObjectHelper.NSDictionaryEmpty);

            popLogLevel.Bind(new NSString("enabled"), OptionModel, "ReOpenLastDatasource", ObjectHelper.NSDictionaryEmpty);
            // Same enable, hide and value bindings as the start-up popup, with a selection
            // placeholder given for a null value, plus content and selected value bound to the log
            // level.
            popLogLevel.Bind(new NSString("hidden"), OptionModel, "promptDataSourceOnStartUp", Foundation.NSDictionary.FromObjectAndKey(new Foundation.NSString("NSSelectionPlaceholder"), AppkitConstants.NSNullPlaceholderBindingOption));
            popLogLevel.Bind(new NSString("value"), OptionModel, "DefaultDataSource", ObjectHelper.NSDictionaryEmpty);
            popLogLevel.Bind(new NSString("content"), OptionModel, "LogLevelModel", ObjectHelper.NSDictionaryEmpty);
            popLogLevel.Bind(new NSString("selectedValue"), OptionModel, "LogLevel", ObjectHelper.NSDictionaryEmpty);

            // The list of data sources, as the nib binds it: the controller holds the model's nodes (each with its
            // "children" and "isLeaf"), and the outline view shows the controller's nodes and selection.
            tcDataSources.ChildrenKeyPath = "children";
            tcDataSources.LeafKeyPath = "isLeaf";
            tcDataSources.Bind("contentArray", this, DataSourcesModelKey + ".content", ObjectHelper.NSDictionaryEmpty);
            ovDataSources.Bind("content", tcDataSources, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            ovDataSources.Bind("selectionIndexPaths", tcDataSources, "selectionIndexPaths", ObjectHelper.NSDictionaryEmpty);
            ovDataSources.AllowsEmptySelection = false;
            ovDataSources.Delegate = new OutlineDelegate();

            // Sorts by display text with ordinal, case-insensitive comparison, so "alpha" and
            // "Alpha" compare equal and "Beta" sorts after both.
            var dataSources = Kernel.DataSourceService.DataSources;

            Array.Sort(dataSources, (x, y) => string.Compare(x.DisplayText, y.DisplayText, StringComparison.OrdinalIgnoreCase));

            // Row to select at start; it stays 0 when no listed source has the ID of the
            // connection service's current data source.
            var iSelectRow = 0;

            foreach (var dataSource in dataSources)
            {
                // Wraps a clone rather than the service's instance, so edits made on this page
                // work on the copy.
                var node = new TreeNode(new BaseConnectionDataSourceModel(dataSource.Clone()));

                if (dataSource.ID == Kernel.ConnectionService.DataSource.ID)
                {
                    // Takes the content count at the moment the matching source is reached, before
                    // its node is inserted.
                    iSelectRow = (int)DataSourcesModel.ContentArray.Count;
                }

                DataSourcesModel.InsertObject(node);
            }

            // Observation starts only after the list is filled, so the inserts above do not each
            // rebuild the detail view.
            ObservingHandler.StartObserving(tcDataSources, "selectedObjects", NSKeyValueObservingOptions.New, delegate (string key, NSObject value, NSDictionary change)
            {
                NodeSelectionChanged();
            });

            // Selecting a row that is already selected does not change the selection, so the
            // detail view is built directly in that case; otherwise selecting the row triggers the
            // observer.
            if (ovDataSources.SelectedRow == iSelectRow)
            {
                NodeSelectionChanged();
            }
            else
            {
                ovDataSources.SelectRow(iSelectRow, false);
            }

            ovDataSources.ScrollRowToVisible(iSelectRow);

            _bOldReOpenLastDataSource = OptionModel.ReOpenLastDatasource;
            if (OptionModel.ReOpenLastDatasource)
            {
                SetupConfigForLoadLast();
            }

            // Asks for a data source type in a sheet, then clones the chosen type with a fresh ID
            // and passes it to AddDataSourceCallBack for the settings sheet and insertion.
            var addDataSourceActionButton = abActions.AddActionButton((sender, args) => {
                using (var controller = new AddDataSourceViewController())
                {
                    var result = DialogHelper.RunSheetForController(controller, View.Window);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    
                    var dataSource = controller.CurrentDataSourceType.Clone();
                    dataSource.ID = Guid.NewGuid();

                    AddDataSourceCallBack(dataSource);


                }
            }, NSImage.ImageNamed("AddServerSmallTemplate"), UIResources.lblNewDataSource);

            // After a Yes answer, moves the selection before removing the row. Example with five
            // sources: removing index 2 selects min(3, 3) = 3, and removing index 4 also selects
            // min(5, 3) = 3.
            var removeDataSourceActionButton = abActions.AddActionButton((sender, args) => {
                if (DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Warning, string.Format(MsgResources.DoYouReallyWantToDeleteTheDataSourceX, CurrentDataSource.Name), UIResources.CommonYes, UIResources.CommonNo) != DialogResult.OK)
                    return;

                var selectedIndex = Array.IndexOf(DataSources, CurrentDataSource);

                if (selectedIndex > -1)
                {
                    var newIndex = Math.Min(selectedIndex + 1, DataSources.Length - 2);
                    ovDataSources.SelectRow(newIndex, false);
                    ovDataSources.ScrollRowToVisible(newIndex);

                    DataSourcesModel.RemoveObject((uint)selectedIndex);
                }

                _bDataSourceModified = true;
            }, NSImage.ImageNamed("RemoveServerSmallTemplate"), UIResources.lblDeleteDataSource);

            // The enabled bindings on this and the next buttons use the is-not-nil transformer on
            // the selected-object count, and the hidden binding passes the content count through
            // MultipleCountValueTransformer.
            removeDataSourceActionButton.Bind(new NSString("enabled"), tcDataSources, "selectedObjects.@count", Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            removeDataSourceActionButton.Bind(new NSString("hidden"), this, DataSourcesModelKey + ".content.@count", Foundation.NSDictionary.FromObjectAndKey(new MultipleCountValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var editDataSourceActionButton = abActions.AddActionButton((sender, args) => {
                EditCurrentDataSource();
            }, NSImage.ImageNamed("EditTemplate"), UIResources.lblEditDataSource);

            editDataSourceActionButton.Bind(new NSString("enabled"), tcDataSources, "selectedObjects.@count", Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            editDataSourceActionButton.Bind(new NSString("enabled2"), tcDataSources, "arrangedObjects.content", Foundation.NSDictionary.FromObjectAndKey(new StringNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // Duplicates the selected source: the same two-factor validation as edit runs first,
            // then the clone gets a new ID, a copy suffix on its name, no default flag and empty
            // credential and connection caches.
            var duplicateDataSourceActionButton = abActions.AddActionButton((sender, args) =>
            {
                if (CurrentDataSource == null)
                    return;

                if (CurrentDataSource.DataSource.DataSourceType != DataSourceType.Folder)
                {
                    if (CurrentDataSource.DataSource.TwoFactorInfo != null && CurrentDataSource.DataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                    {
                        if (Kernel.TwoFactorService.ValidateDataSourceMode(CurrentDataSource.DataSource.TwoFactorInfo, CurrentDataSource.DataSource) == false)
                        {
                            return;
                        }
                    }
                }

                var newDataSource = CurrentDataSource.DataSource.Clone();
                newDataSource.ID = Guid.NewGuid();
                newDataSource.Name = $"{newDataSource.Name} - {UIResources.mnuCopy}";
                newDataSource.IsDefault = false;
                newDataSource.ResetCredentialCache();
                newDataSource.ResetConnectionCache();

                this.AddDataSourceCallBack(newDataSource);

                _bDataSourceModified = true;

            }, (NSImage)Resources.CopyTemplate, UIResources.lblDuplicateDataSource);

            duplicateDataSourceActionButton.Bind(new NSString("enabled"), tcDataSources, "selectedObjects.@count", Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSIsNotNilTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            duplicateDataSourceActionButton.Bind(new NSString("enabled2"), tcDataSources, "arrangedObjects.content", Foundation.NSDictionary.FromObjectAndKey(new StringNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // On OK, stores the result of CalculateMD5 on the entered password as the selected
            // source's LockUICode and marks the page modified.
            var lockDataSourceActionButton = abActions.AddActionButton((sender, args) =>
            {
                using (var controller = new LockDataSourceViewController((string)null))
                {
                    var result = DialogHelper.RunSheetForController(controller, View.Window);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }

                    CurrentDataSource.LockUICode = Kernel.UnsafeEncryptionService.CalculateMD5(controller.Password);

                    _bDataSourceModified = true;
                }

            }, NSImage.ImageNamed("LockTemplate"), UIResources.lblLockDataSource);
            // Lock and unlock are bound to the same key path with opposite transformers
            // (null-or-empty versus not-null-or-empty).
            lockDataSourceActionButton.Bind(new NSString("enabled"), tcDataSources, "arrangedObjects.content", Foundation.NSDictionary.FromObjectAndKey(new StringNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var unlockDataSourceActionButton = abActions.AddActionButton((sender, args) => {
                // The sheet receives the existing code; on OK the code is cleared to an empty
                // string.
                using (var controller = new LockDataSourceViewController(CurrentDataSource.LockUICode))
                {
                    var result = DialogHelper.RunSheetForController(controller, View.Window);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }

                    CurrentDataSource.LockUICode = StringHelper.NSStringEmpty;
                    _bDataSourceModified = true;
                }


            }, NSImage.ImageNamed("UnlockTemplate"), UIResources.lblUnlockDataSource);

            unlockDataSourceActionButton.Bind(new NSString("enabled"), tcDataSources, "arrangedObjects.content", Foundation.NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            // Imports from the first chosen file only. Each imported source gets a new ID and
            // loses its default flag, and is inserted and selected in turn, so the last one ends
            // up selected.
            abActions.AddActionButton((sender, args) => {

                Kernel.UIService.ShowOpenPanel(FilterConsts.RDD_FILTER, false, urls =>
                {
                    if (urls.IsNullOrEmpty())
                    {
                        return;
                    }

                    var newDataSources = Kernel.ImportExportService.ImportDataSource(urls[0]);

                    if (newDataSources.IsNullOrEmpty())
                    {
                        return;
                    }
                    
                    foreach (var dataSource in newDataSources)
                    {
                        dataSource.ID = Guid.NewGuid();
                        dataSource.IsDefault = false;
                        var node = new TreeNode(new BaseConnectionDataSourceModel(dataSource));

                        var newIndex = (int) DataSourcesModel.InsertObject(node);
                        ovDataSources.SelectRow(newIndex, false);
                        ovDataSources.ScrollRowToVisible(newIndex);
                    }

                    _bDataSourceModified = true;
                    
                }, true, true);

            }, (NSImage)Resources.ImportDBTemplate, UIResources.lblImportDataSource);

            // Exporting a locked source first requires the lock sheet to return OK, then the same
            // two-factor validation as edit and duplicate.
            var exportDataSource = abActions.AddActionButton((sender, args) =>
            {
                if (!string.IsNullOrEmpty(CurrentDataSource.LockUICode))
                {
                    using (var lockController = new LockDataSourceViewController(CurrentDataSource.LockUICode))
                    {
                        if (DialogHelper.RunSheetForController(lockController) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                }

                if (CurrentDataSource.DataSource.DataSourceType != DataSourceType.Folder)
                {
                    if (CurrentDataSource.DataSource.TwoFactorInfo != null && CurrentDataSource.DataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                    {
                        if (Kernel.TwoFactorService.ValidateDataSourceMode(CurrentDataSource.DataSource.TwoFactorInfo, CurrentDataSource.DataSource) == false)
                        {
                            return;
                        }
                    }
                }

                // The file name is the source name, or the unnamed text when the name is null or
                // empty, followed by the first entry of the file filter.
                var fileName = CurrentDataSource.DataSource.Name.ToNotNullOrEmpty(MsgResources.Unnamed) + FilterConsts.RDD_FILTER.First();

                Kernel.UIService.ShowSavePanel(FilterConsts.RDD_FILTER, fileName, false, false, path =>
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        return;
                    }
                    // Writes a clone of the selected source to the chosen path; an empty or null
                    // path ends without writing.
                    Kernel.ImportExportService.ExportDataSource(path, CurrentDataSource.DataSource.Clone());
                }, true);
                
            }, (NSImage)Resources.ExportDBTemplate, UIResources.butExportDataSourceConfiguration);
        }

        /// <summary>
        /// Gives the base check the first say. The default flag is rewritten only when there is an
        /// option model, the list is not empty, a default with a data source is chosen, and neither
        /// reopen-last nor prompt-on-start-up is set.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            
            if (OptionModel != null)
            {
                if (!DataSources.IsNullOrEmpty())
                {
                    if (OptionModel.DefaultDataSource != null)
                    {
                        if (OptionModel.DefaultDataSource.DataSource != null)
                        {
                            if (!OptionModel.ReOpenLastDatasource)
                            {
                                if (!OptionModel.PromptDataSourceOnStartUp)
                                {
                                    foreach (var baseConnectionDataSourceModel in DataSources)
                                    {
                                        if (baseConnectionDataSourceModel != null)
                                        {
                                            // Matches by ID. Example: three sources whose second
                                            // has the default's ID end with the flags false, true,
                                            // false.
                                            if (baseConnectionDataSourceModel.DataSource.ID == OptionModel.DefaultDataSource.DataSource.ID)
                                            {
                                                baseConnectionDataSourceModel.IsDefault = true;
                                            }
                                            else
                                            {
                                                baseConnectionDataSourceModel.IsDefault = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The base release runs first; if it declines, the detail controller is kept and false is
        /// returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _dataSourceViewController?.Release();
            _dataSourceViewController = null;
            return true;
        }

        protected override void Initialize()
        {
            // The list model is assigned before the base initialization runs, so it already exists
            // for anything that initialization triggers.
            DataSourcesModel = new SimpleArrayModel();
            base.Initialize();
        }

        /// <summary>
        /// Returning false keeps the dialog open. That happens only when there are changes and the
        /// confirmation is answered with Cancel.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (_bDataSourceModified)
            {
                if (DialogHelper.ShowConfirmationMessage(View.Window, MsgResources.DoYouWantToExitAndLooseYourChanges, false) == DialogResult.Cancel)
                {
                    return false;
                }
            }

            _bDataSourceModified = false;

            //on Cancel restore initial selected default one
#pragma warning disable 618
            OptionModel.ReOpenLastDatasource = _bOldReOpenLastDataSource;
#pragma warning restore 618

            return true;
        }

        private void AddDataSourceCallBack(BaseConnectionDataSource dataSource)
        {
            // Outside the enterprise edition, enterprise-only data sources are refused after a
            // not-supported message and are never added.
            if (!Kernel.RegistrationService.IsEnterpriseEdition)
            {
                if (dataSource.IsEnterpriseDataSource)
                {
                    var bSwitchToAdvancedEdition = Kernel.UIService.ShowFeatureNotSupported(string.Format(MsgResources.XDataSourceIsOnlyAvailableInTheYEdition, dataSource.TypeName, Kernel.RegistrationService.EnterpriseLabel));
                    return;
                }
            }

            if (dataSource.DefaultSettingsRequired)
            {
                dataSource.SetDefaultSettings();
            }

            // The sheet edits the passed instance directly, and the source is inserted only if the
            // sheet is not cancelled. The new row is then selected and scrolled into view.
            using (var controller = new DataSourceViewController(dataSource))
            {
                var result = DialogHelper.RunSheetForController(controller, View.Window);

                if (result == DialogResult.Cancel)
                {
                    return;
                }

                var selectedIndex = (int)DataSourcesModel.InsertObject(new TreeNode(new BaseConnectionDataSourceModel(dataSource)));
                ovDataSources.SelectRow(selectedIndex, false);
                ovDataSources.ScrollRowToVisible(selectedIndex);

                _bDataSourceModified = true;
            }
        }

        /// <summary>
        /// Clears the default flag on every listed source when the current selection is in the
        /// list. It sets the selected one as default only while reopen-last is off.
        /// </summary>
        private void SetupConfigForLoadLast()
        {
            if (Array.IndexOf(DataSources, CurrentDataSource) > -1)
            {
                DataSources.ForEach(e => e.IsDefault = false);

                if (!OptionModel.ReOpenLastDatasource)
                {
                    CurrentDataSource.IsDefault = true;
                }
            }
        }

        /// <summary>
        /// Replaces the detail controller for the newly selected source and resizes the page.
        /// Example: a detail view of 200 by 300 gives 449 by 417; one of 200 by 100 gives 449 by
        /// 379, since the height never drops below 379.
        /// </summary>
        private void NodeSelectionChanged()
        {
            _dataSourceViewController?.Release();
            _dataSourceViewController = ViewControllerActivator.CreateInstance<BgalvoTecSourceViewController>(CurrentDataSource.DataSource);
            
            boxDataSourceView.ContentView = _dataSourceViewController.View;

            var width = (nfloat)249 + _dataSourceViewController.View.PreferredSize.Width;
            var height = _dataSourceViewController.View.PreferredSize.Height + 117 > 379 ? _dataSourceViewController.View.PreferredSize.Height + 117 : 379;

            View.PreferredSize = new CGSize(width, height);
        }

        /// <summary>
        /// Sources with two-factor authentication must pass validation before editing, except
        /// folders, which skip that check.
        /// </summary>
        private void EditCurrentDataSource()
        {
            if (CurrentDataSource.DataSource.DataSourceType != DataSourceType.Folder)
            {
                if (CurrentDataSource.DataSource.TwoFactorInfo != null)
                {
                    if (CurrentDataSource.DataSource.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                    {
                        if (Kernel.TwoFactorService.ValidateDataSourceMode(CurrentDataSource.DataSource.TwoFactorInfo, CurrentDataSource.DataSource) == false)
                        {
                            return;
                        }
                    }
                }
            }

            var selectedRow = ovDataSources.SelectedRow;

            // The sheet edits the live data source, so a clone is taken before it opens to allow
            // the old values to be restored.
            using (var dataSourceViewController = new DataSourceViewController(CurrentDataSource.DataSource))
            {
                var dataSourceClone = CurrentDataSource.DataSource.Clone();
                var result = DialogHelper.RunSheetForController(dataSourceViewController, View.Window);

                if (result == DialogResult.Cancel)
                {
                    // On cancel, the node is replaced by one wrapping the pre-edit clone, and the
                    // saved row and scroll rectangle are reapplied so the list does not jump.
                    var selectedIndex = Array.IndexOf(DataSources, CurrentDataSource);

                    if (selectedIndex > -1)
                    {
                        var dataSource = new BaseConnectionDataSourceModel(dataSourceClone);

                        var visibleRect = ovDataSourcesScrollView.DocumentVisibleRect;
                        DataSourcesModel.ReplaceObject((uint)selectedIndex, new TreeNode(dataSource));
                        ovDataSources.SelectRow(selectedRow, false);

                        ovDataSources.ScrollRectToVisible(visibleRect);
                    }

                    return;
                }

                // On OK, cached credentials are dropped and the list is reloaded. The previous row
                // is selected again, and the detail view is rebuilt from the edited source.
                CurrentDataSource.DataSource.ResetCredentialCache();
                ovDataSources.ReloadData();
                ovDataSources.SelectRow(selectedRow, false);

                NodeSelectionChanged();

                _bDataSourceModified = true;
            }
        }
    }
}
