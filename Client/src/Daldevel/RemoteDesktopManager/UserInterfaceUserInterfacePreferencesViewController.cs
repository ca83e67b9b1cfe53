/*
 * Builds the user-interface preferences page entirely in code. LoadView starts observing the
 * model's Language, fills a UIGrid with general, undocking and advanced boxes, and embeds the grid
 * in a 770×490 view. Every control is bound by key name to a property on this controller through
 * Cocoa bindings, so values flow both ways without explicit handlers. A Language change shows or
 * hides a restart notice. Closing the page pushes tab width and bold-selection settings to every
 * open tab bar, and Release removes the Language observer.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    public class UserInterfaceUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
            }
        }

        /// <summary>
        /// Restart notice row, created hidden in GeneralBox and shown or hidden by
        /// ObservePropertyValue.
        /// </summary>
        private UIRow _restartRow;

        [Export("initWithCoder:")]
        public UserInterfaceUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// No view name is passed here because LoadView builds the view in code.
        /// </summary>
        public UserInterfaceUserInterfacePreferencesViewController()
        {

        }

        public override void LoadView()
        {
            // ObservePropertyValue reads _restartRow, which GeneralBox assigns a few steps later.
            ObservingHandler.StartObserving(Model, nameof(Model.Language), NSKeyValueObservingOptions.New, ObservePropertyValue);

            var grid = new UIGrid("UserInterfaceUserInterfacePreferencesViewController");

            GeneralBox(grid);
            UndockingBox(grid);
            AdvancedBox(grid);

            // EmbedUnder returns the NSScrollView that holds the grid inside this fixed-size root
            // view.
            View = new BaseView(new CGRect(0, 0, 770, 490));

            NSScrollView scrollView = grid.EmbedUnder(View);
        }

        public override void OnClose()
        {
            // Open tab bars are updated only here, on close: first every tab container of the main
            // window's split container, then each undocked window's containers, all receiving the
            // same TabMaxWidth and BoldSelectedTab.
            base.OnClose();

            (Managers.UIManager.FrmMain as global::RemoteDesktopManager.MainWindowController).SplitableTabContainerViewController.GetAllTabContainers().ForEach(tabContainer =>
            {
                tabContainer.TabBarView.ButtonMaxWidth = Model.TabMaxWidth;
                tabContainer.TabBarView.HasBoldSelection = Model.BoldSelectedTab;
            });

            // Each floating undocked window has its own split tab container, so its tab bars are
            // walked separately from the main window's.
            EmbeddedViewManager.FloatingControls.ForEach(undockedWindow =>
            {
                foreach (var container in undockedWindow.SplitableTabContainer.GetAllTabContainers())
                {
                    container.TabBarView.ButtonMaxWidth = Model.TabMaxWidth;
                    container.TabBarView.HasBoldSelection = Model.BoldSelectedTab;
                }
            });
        }

        /// <summary>
        /// If the base refuses release, the Language observer stays registered and false is passed
        /// on. It is removed only after base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Pairs with the StartObserving call in LoadView.
            Model.RemoveObserver(this, nameof(Model.Language));

            return true;
        }

        protected override void Initialize()
        {
            Title = UIResources.gbUserInterface;

            base.Initialize();
        }

        /// <summary>
        /// Three checkbox rows, each bound two-way by string key to a property on this controller.
        /// A misspelled key is caught only at run time, when the binding is set up.
        /// </summary>
        private void AdvancedBox(UIGrid grid)
        {
            UIBox box = grid.CreateBox(UIResources.gbAdvanced);

            var arrangeTabsCell = new UICheckBoxCell(UIResources.lblAllowTabsRearranged);
            arrangeTabsCell.NativeButton.Bind (NSButton.ValueBinding, this, "AllowTabsRearranged", null);
            box.CreateCheckboxRow(new[] { arrangeTabsCell });

            var maskPasswordBoxCell = new UICheckBoxCell(UIResources.lblSaveViewPasswordMaskPasswordState);
            maskPasswordBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "SaveViewPasswordMaskPasswordState", null);
            box.CreateCheckboxRow(new[] { maskPasswordBoxCell });

            var groupBoxCell = new UICheckBoxCell(UIResources.lblShowGroupInTabTitle);
            groupBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "ShowGroupInTabTitle", null);
            UIRow groupRow = box.CreateCheckboxRow(new[] { groupBoxCell });
        }

        /// <summary>
        /// Same pattern as AdvancedBox, for the three undocking options.
        /// </summary>
        private void UndockingBox(UIGrid grid)
        {
            UIBox undockBox = grid.CreateBox(UIResources.gbUndocking);

            var tabBarBoxCell = new UICheckBoxCell(UIResources.lblAllowTabsLeaveTabBar);
            tabBarBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "AllowOutsideTabDrag", null);
            undockBox.CreateCheckboxRow(new[] { tabBarBoxCell });

            var showBoxCell = new UICheckBoxCell(UIResources.lblShowTabBarUndockedWindows);
            showBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "UndockedWindowShowFloatingControl", null);
            UIRow showBoxCellRow = undockBox.CreateCheckboxRow(new[] { showBoxCell });

            var openSessionIntoLastWindowCell = new UICheckBoxCell(UIResources.lblOpenUndockedSessionsInLastCreatedUndockedWindow);
            openSessionIntoLastWindowCell.NativeButton.Bind(NSButton.ValueBinding, this, "OpenUndockedSessionsInLastCreatedUndockedWindow", null);
            UIRow openSessionIntoLastWindowRow = undockBox.CreateCheckboxRow(new[] { openSessionIntoLastWindowCell });
        }

        /// <summary>
        /// Labels take a 265-point column and controls are 240 points wide. Checkbox rows start
        /// with a 265-point spacer so the boxes line up under the pop-up buttons.
        /// </summary>
        private void GeneralBox(UIGrid grid)
        {
            UIBox box = grid.CreateBox(UIResources.gbGeneral);

            var userInterfacePopUpButtonCell = new UIPopUpButtonCell(240f);
            // Each pop-up uses three bindings: SelectedIndex for the chosen position,
            // ContentValues for the titles shown, and ContentObjects for the objects behind them.
            // The same trio is used for every pop-up below.
            userInterfacePopUpButtonCell.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "UserInterfaceModeIndex", null);
            userInterfacePopUpButtonCell.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "UserInterfaceModeNameList", null);
            userInterfacePopUpButtonCell.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "UserInterfaceModeIndentList", null);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblUserInterface, 265f, true), userInterfacePopUpButtonCell });

            var hideFooterBoxCell = new UICheckBoxCell(UIResources.lblHideFooter);
            hideFooterBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "HideFooter", null);
            // The negate transformer inverts AllowFooter for the enabled state. For example,
            // AllowFooter true disables the checkbox, and false enables it.
            hideFooterBoxCell.NativeButton.Bind(NSButton.EnabledBinding, this, "AllowFooter", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(265), hideFooterBoxCell });

            var languagePopUpButtonCell = new UIPopUpButtonCell(240f);
            languagePopUpButtonCell.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "LanguageIndex", null);
            languagePopUpButtonCell.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "LanguageNameList", null);
            languagePopUpButtonCell.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "LanguageIndentList", null);

            UIRow languageRow = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblLanguage, 265f, true), languagePopUpButtonCell });

            // Small link-coloured notice telling the user a language change needs a restart.
            var restartCell = new UILabelCell(MsgResources.ChangesWillOnlyBeAppliedAfterRestart, false);
            restartCell.TopPadding = 3;
            restartCell.NativeLabel.Alignment = NSTextAlignment.Left;
            restartCell.NativeLabel.Font = NSFont.SystemFontOfSize(NSFont.SmallSystemFontSize);
            restartCell.NativeLabel.TextColor = NSColor.LinkColor;
            _restartRow = box.CreateCheckboxRow(new UICell[] { new UISpaceCell(265), restartCell });
            // Stays hidden until ObservePropertyValue sees a language different from the one the
            // app started with.
            _restartRow.Visible = false;

            var navToggleLocation = new UIPopUpButtonCell(240f);
            navToggleLocation.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "NavigationToggleIndex", null);
            navToggleLocation.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "NavigationToggleLocationNameList", null);
            navToggleLocation.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "NavigationToggleIndentList", null);

            UIRow navLocation = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblNavigationToggleLocation, 265f, true), navToggleLocation });

            var tabsLocation = new UIPopUpButtonCell(240f);
            tabsLocation.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "NavigationTabsIndex", null);
            tabsLocation.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "NavigationTabLocationNameList", null);
            tabsLocation.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "NavigationTabIndentList", null);
            UIRow tabLocation = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblNavigationTabLocation, 265f, true), tabsLocation });

            var dataStoreLocation = new UIPopUpButtonCell(240f);
            dataStoreLocation.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "DataSourceIndex", null);
            dataStoreLocation.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "DataSourceNameList", null);
            dataStoreLocation.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "DataSourceIndentList", null);

            UIRow dataLocation = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblDataSourceLocation, 265f, true), dataStoreLocation });

            var repoStoreLocation = new UIPopUpButtonCell(240f);
            repoStoreLocation.NativeButton.Bind(NSPopUpButton.SelectedIndexBinding, this, "RepositoryIndex", null);
            repoStoreLocation.NativeButton.Bind(NSPopUpButton.ContentValuesBinding, this, "RepositoryNameList", null);
            repoStoreLocation.NativeButton.Bind(NSPopUpButton.ContentObjectsBinding, this, "RepositoryIndentList", null);

            UIRow repoLocation = box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblRepositoryLocation, 265f, true), repoStoreLocation });

            var overlappingBoxCell = new UICheckBoxCell(UIResources.chkUseOverlappingNavigation);
            overlappingBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "OverlappingNavigation", null);
            box.CreateCheckboxRow(new UICell[] { new UISpaceCell(265), overlappingBoxCell });

            // The field is limited to 130–10000 by its cell and writes on every keystroke. Its
            // value passes through NullToZeroTransformer before reaching TabMaxWidth.
            var numFieldCell = new UINumFieldCell(50f, 130, 10000) { RightPadding = 1 };
            numFieldCell.NativeTextField.Bind(NSTextField.ValueBinding, this, "TabMaxWidth", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

            // The stepper shares the TabMaxWidth key and the same 130–10000 range, so the field
            // and stepper follow each other's changes.
            var numStepperCell = new UIStepperCell(130, 10000);
            numStepperCell.NativeStepper.Bind(NSStepper.ValueBinding, this, "TabMaxWidth", null);

            box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblMaximumTabWidth, 265f, true), numFieldCell, numStepperCell });

            var boldBoxCell = new UICheckBoxCell(UIResources.lblUseBoldTitleInSelectedTab, 265f);
            boldBoxCell.NativeButton.Bind(NSButton.ValueBinding, this, "BoldSelectedTab", null);
            UIRow boldRow = box.CreateCheckboxRow(new UICell[] { new UISpaceCell(265), boldBoxCell });
        }

        /// <summary>
        /// Compares the culture name of the newly selected Language with the culture the app
        /// started with. For example, starting in en-US and choosing fr-FR gives different names,
        /// so the row is shown; choosing en-US again hides it.
        /// </summary>
        private void ObservePropertyValue()
        {
            _restartRow.Visible = LocalizationService.CreateCultureInfo(Model.Language.CultureName).Name != LocalizationService.InitialCultureInfo.Name;
        }
    }
}
