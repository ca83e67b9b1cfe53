/*
 * Builds the user interface preferences page: a General box of theme, language, navigation
 * location, status bar, tab width and bold tab settings, and an Advanced box of tab and password
 * checkboxes. Every control binds by key to an exported property of this controller that forwards
 * to the inherited Model, and the key strings come from nameof on Model or its alias, so they must
 * keep matching the Export names. LoadView also observes Model's Language to show a restart
 * notice, and Release ends that observation. OnClose copies tab width and bold choice into every
 * open tab bar.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using static Client.AppkitConstants;
using UserInterfaceGeneralPreferencesModel = Client.Scaffolds.OptionModel;

using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    public class UserInterfaceUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Row holding the restart notice; AddGeneralBox creates it and OnLanguageChanged toggles
        /// it.
        /// </summary>
        private UIRow _option;

        [Export("initWithCoder:")]
        public UserInterfaceUserInterfacePreferencesViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public UserInterfaceUserInterfacePreferencesViewController()
        {
        }

        public override AppKit.NSImage Icon => AppKit.NSImage.ImageNamed(NSImageNameComputer);

        // The options under the names the page binds, answered from its Model.

        [Export("AllowRearrangingTabs")]
        public bool AllowRearrangingTabs { get => Model.AllowRearrangingTabs; set => Model.AllowRearrangingTabs = value; }

        [Export("AllowLeftTabStripToDock")]
        public bool AllowLeftTabStripToDock { get => Model.AllowLeftTabStripToDock; set => Model.AllowLeftTabStripToDock = value; }

        [Export("PasswordHide")]
        public bool PasswordHide { get => Model.PasswordHide; set => Model.PasswordHide = value; }

        [Export("ShowGroupInTabTitle")]
        public bool ShowGroupInTabTitle { get => Model.ShowGroupInTabTitle; set => Model.ShowGroupInTabTitle = value; }

        [Export("ShowTabStripUndockedWindows")]
        public bool ShowTabStripUndockedWindows { get => Model.ShowTabStripUndockedWindows; set => Model.ShowTabStripUndockedWindows = value; }

        [Export("HideStatusBar")]
        public bool HideStatusBar { get => Model.HideStatusBar; set => Model.HideStatusBar = value; }

        [Export("UseOverlappingNavigation")]
        public bool UseOverlappingNavigation { get => Model.UseOverlappingNavigation; set => Model.UseOverlappingNavigation = value; }

        [Export("BoldSelectedTab")]
        public bool BoldSelectedTab { get => Model.BoldSelectedTab; set => Model.BoldSelectedTab = value; }

        /// <summary>
        /// Read-only here; AddGeneralBox negates it to enable or disable the hide-status-bar
        /// checkbox.
        /// </summary>
        [Export("CloseButtonDisplaySearch")]
        public bool CloseButtonDisplaySearch => Model.CloseButtonDisplaySearch;

        [Export("UserInterfaceThemeSelectIndex")]
        public int UserInterfaceThemeSelectIndex { get => Model.UserInterfaceThemeSelectIndex; set => Model.UserInterfaceThemeSelectIndex = value; }

        [Export("UserInterfaceThemeList")]
        public NSArray UserInterfaceThemeList => Model.UserInterfaceThemeList;

        [Export("LanguageList")]
        public NSArray LanguageList => Model.LanguageList;

        /// <summary>The chosen language's position in LanguageList.</summary>
        [Export("Language")]
        public int Language
        {
            // Maps Model's language object to its index by CultureName, and no match gives -1; if
            // the second entry of LanguageInfos has the Model's culture name, the popup gets 1.
            get => Array.FindIndex(LocalizationManager.LanguageInfos, li => li.CultureName == Model.Language.CultureName);
            // The incoming value is the popup's selected tag used directly as an array index, so
            // tags must equal positions in LanguageInfos; a value outside the array throws
            // IndexOutOfRangeException.
            set => Model.Language = LocalizationManager.LanguageInfos[value];
        }

        [Export("ToggleTreeLocationList")]
        public NSArray ToggleTreeLocationList => Model.ToggleTreeLocationList;

        [Export("ToggleTreeLocation")]
        public int ToggleTreeLocation { get => Model.ToggleTreeLocation; set => Model.ToggleTreeLocation = value; }

        [Export("TabTreeLocationList")]
        public NSArray TabTreeLocationList => Model.TabTreeLocationList;

        [Export("TabTreeLocation")]
        public int TabTreeLocation { get => Model.TabTreeLocation; set => Model.TabTreeLocation = value; }

        [Export("RecentlyUsedTreeLocationList")]
        public NSArray RecentlyUsedTreeLocationList => Model.RecentlyUsedTreeLocationList;

        [Export("RecentlyUsedTreeLocation")]
        public int RecentlyUsedTreeLocation { get => Model.RecentlyUsedTreeLocation; set => Model.RecentlyUsedTreeLocation = value; }

        [Export("RepositoryTreeLocationList")]
        public NSArray RepositoryTreeLocationList => Model.RepositoryTreeLocationList;

        [Export("RepositoryTreeLocation")]
        public int RepositoryTreeLocation { get => Model.RepositoryTreeLocation; set => Model.RepositoryTreeLocation = value; }

        [Export("TabMaxWidth")]
        public int TabMaxWidth { get => Model.TabMaxWidth; set => Model.TabMaxWidth = value; }

        public override void LoadView()
        {
            // Observes Model's own Language key, not this controller's int Language, so
            // OnLanguageChanged runs whenever the stored language object changes, including
            // through the setter above.
            ObservingHandler.StartObserving(Model, nameof(UserInterfaceGeneralPreferencesModel.Language),
                Foundation.NSKeyValueObservingOptions.New, OnLanguageChanged);

            UIGrid.UIGrid grid = new UIGrid.UIGrid("userInterraceGeneralPreferencePanelView");

            AddGeneralBox(grid);
            AddUserInterfaceBox(grid);

            // Fixed 770 by 490 root view; EmbedUnder places the grid's view inside it.
            View = new BaseView(new CoreGraphics.CGRect(0, 0, 770, 490));

            grid.EmbedUnder(View);
        }

        public override void OnClose()
        {
            // Base close handling runs first; then tab width and bold choice are pushed to the
            // live tab bars, which keep their own ButtonMaxWidth and HasBoldSelection values
            // rather than reading Model.
            base.OnClose();

            // Requires GlobalManager.MainForm to be a MainWindowController; otherwise the as-cast
            // gives null and the next call throws NullReferenceException.
            var appDelegate = (GlobalManager.MainForm as global::RemoteDesktopManager.MainWindowController);

            appDelegate.SplitableTabContainerViewController.GetAllTabContainers().ForEach(ttc =>
            {
                ttc.TabBarView.ButtonMaxWidth = Model.TabMaxWidth;
                ttc.TabBarView.HasBoldSelection = Model.BoldSelectedTab;
            });

            // Undocked windows have their own splitable containers, so each is walked as well;
            // without this loop only the main window's tab bars would update.
            EmbeddedViewManager.AllUndockedContainerControler.ForEach(ucc =>
            {
                foreach (var ttc in ucc.SplitableTabContainer.GetAllTabContainers())
                {
                    ttc.TabBarView.ButtonMaxWidth = Model.TabMaxWidth;
                    ttc.TabBarView.HasBoldSelection = Model.BoldSelectedTab;
                }
            });
        }

        public override bool Release()
        {
            // If the base refuses release, the page stays alive and keeps its Language
            // observation.
            if (!base.Release())
            {
                return false;
            }

            // Undoes the observation registered in LoadView so Model no longer notifies a released
            // controller.
            Model.RemoveObserver(this, nameof(UserInterfaceGeneralPreferencesModel.Language), IntPtr.Zero);

            return true;
        }

        protected override void Initialize()
        {
            Title = UIResources.gbUserInterface;

            base.Initialize();
        }

        void AddUserInterfaceBox(UIGrid.UIGrid grid)
        {
            // Each checkbox binds cellValue to the exported property of the same name on this
            // controller.
            UIBox userInteraceBox = grid.CreateBox(UIResources.gbAdvanced);

            UICheckBoxCell cell = new UICheckBoxCell(UIResources.lblAllowTabsRearranged);
            cell.NativeButton.Bind("cellValue", this, nameof(UserInterfaceGeneralPreferencesModel.AllowRearrangingTabs), null);

            var option1 = userInteraceBox.CreateCheckboxRow(cell);

            UICheckBoxCell cell1 = new UICheckBoxCell(UIResources.lblAllowTabsLeaveTabBar);
            cell1.NativeButton.Bind("cellValue", this, nameof(UserInterfaceGeneralPreferencesModel.AllowLeftTabStripToDock), null);

            var option2 = userInteraceBox.CreateCheckboxRow(cell1);

            UICheckBoxCell cell2 =
                new UICheckBoxCell(UIResources.lblSaveViewPasswordMaskPasswordState);
            ((UICheckBoxCell)cell2).NativeButton.Bind("cellValue", this, nameof(UserInterfaceGeneralPreferencesModel.PasswordHide), null);
            var option3 = userInteraceBox.CreateCheckboxRow(cell2);

            UICheckBoxCell cell3 = new UICheckBoxCell(UIResources.lblShowGroupInTabTitle);
            cell3.NativeButton.Bind("cellValue", this, nameof(UserInterfaceGeneralPreferencesModel.ShowGroupInTabTitle), null);

            var option4 = userInteraceBox.CreateCheckboxRow(cell3);

            UICheckBoxCell option5Cell = new UICheckBoxCell(UIResources.lblShowTabBarUndockedWindows);
            option5Cell.NativeButton.Bind("cellValue", this, nameof(UserInterfaceGeneralPreferencesModel.ShowTabStripUndockedWindows), null);
            userInteraceBox.CreateCheckboxRow(option5Cell);
        }

        void AddGeneralBox(UIGrid.UIGrid grid)
        {
            UIBox box = grid.CreateBox(UIResources.gbGeneral);

            // The UISpaceCell(265) used by checkbox rows below takes the place of the 265 label
            // cell, keeping those rows in step with the labelled popup rows.
            UIPopUpButtonCell option1Cell = new UIPopUpButtonCell(240);
            // The value binding carries the selected index while both content bindings use the
            // same list, so the index is a position in UserInterfaceThemeList.
            option1Cell.NativeButton.Bind(NSObjectExtensions.ValueBinding, this, nameof(Model.UserInterfaceThemeSelectIndex), null);
            option1Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.UserInterfaceThemeList), null);
            option1Cell.NativeButton.Bind("contentValues", this, nameof(Model.UserInterfaceThemeList), null);
            UIRow option1 = box.CreateStandardRow(new UILabelCell(UIResources.lblUserInterface, 265, true), option1Cell);

            UICheckBoxCell option2Cell = new UICheckBoxCell(UIResources.lblHideFooter);
            option2Cell.NativeButton.Bind("cellValue", this, nameof(Model.HideStatusBar), null);
            // Through NSNegateBooleanTransformerName the checkbox is enabled only while
            // CloseButtonDisplaySearch is false.
            option2Cell.NativeButton.Bind("enabled", this, nameof(Model.CloseButtonDisplaySearch), new NSObjectExtensions.BindingOptions()
            { ValueTransformerName = NSNegateBooleanTransformerName });
            UIRow option2 = box.CreateCheckboxRow(new UISpaceCell(265), option2Cell);

            UIPopUpButtonCell option4Cell = new UIPopUpButtonCell(240);
            option4Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.LanguageList), null);
            option4Cell.NativeButton.Bind("contentValues", this, nameof(Model.LanguageList), null);
            // The selection is bound by tag to this controller's int Language, whose setter turns
            // the tag into a LanguageInfos entry.
            option4Cell.NativeButton.Bind("selectedTag", this, nameof(Model.Language), null);
            UIRow option4 = box.CreateStandardRow(new UILabelCell(UIResources.lblLanguage, 265, true), option4Cell);

            // Restart notice in small system font, link colour and left alignment; its row starts
            // hidden, and only OnLanguageChanged changes that.
            UILabelCell option5Cell = new UILabelCell(MsgResources.ChangesWillOnlyBeAppliedAfterRestart, false);
            option5Cell.TopPadding = 3;
            UILabelCell option5Label = (UILabelCell)option5Cell;
            option5Label.NativeLabel.Alignment = AppKit.NSTextAlignment.Left;
            option5Label.NativeLabel.Font = AppKit.NSFont.SystemFontOfSize(AppKit.NSFont.SmallSystemFontSize);
            option5Label.NativeLabel.TextColor = AppKit.NSColor.LinkColor;

            _option = box.CreateCheckboxRow(new UISpaceCell(265), option5Cell);
            _option.Visible = false;

            UIPopUpButtonCell option9Cell = new UIPopUpButtonCell(240);
            // The four location popups share one pattern: the list feeds content and
            // contentValues, and selectedTag goes to the matching int location property.
            option9Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.ToggleTreeLocationList), null);
            option9Cell.NativeButton.Bind("contentValues", this, nameof(Model.ToggleTreeLocationList), null);
            option9Cell.NativeButton.Bind("selectedTag", this, nameof(Model.ToggleTreeLocation), null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblNavigationToggleLocation, 265, true), option9Cell);

            UIPopUpButtonCell option10Cell = new UIPopUpButtonCell(240);
            option10Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.TabTreeLocationList), null);
            option10Cell.NativeButton.Bind("contentValues", this, nameof(Model.TabTreeLocationList), null);
            option10Cell.NativeButton.Bind("selectedTag", this, nameof(Model.TabTreeLocation), null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblNavigationTabLocation, 265, true), option10Cell);

            UIPopUpButtonCell option8Cell = new UIPopUpButtonCell(240);
            option8Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.RecentlyUsedTreeLocationList), null);
            option8Cell.NativeButton.Bind("contentValues", this, nameof(Model.RecentlyUsedTreeLocationList), null);
            option8Cell.NativeButton.Bind("selectedTag", this, nameof(Model.RecentlyUsedTreeLocation), null);
            UIRow option8 = box.CreateStandardRow(new UILabelCell(UIResources.lblDataSourceLocation, 265,
                true), option8Cell);

            UIPopUpButtonCell option81Cell = new UIPopUpButtonCell(240);
            option81Cell.NativeButton.Bind(NSObjectExtensions.ContentBinding, this, nameof(Model.RepositoryTreeLocationList), null);
            option81Cell.NativeButton.Bind("contentValues", this, nameof(Model.RepositoryTreeLocationList), null);
            option81Cell.NativeButton.Bind("selectedTag", this, nameof(Model.RepositoryTreeLocation), null);
            UIRow option81 = box.CreateStandardRow(new UILabelCell(UIResources.lblRepositoryLocation, 265,
                true), option81Cell);

            UICheckBoxCell option3Cell = new UICheckBoxCell(UIResources.chkUseOverlappingNavigation);
            option3Cell.NativeButton.Bind("cellValue", this, nameof(Model.UseOverlappingNavigation), null);
            UIRow option3 = box.CreateCheckboxRow(new UISpaceCell(265), option3Cell);

            // The field and the stepper both bind TabMaxWidth, so typing and stepping edit one
            // value, and both are built with 130 and 10000; ContinuouslyUpdatesValue writes on
            // each edit rather than when editing ends.
            UINumFieldCell option6Cell = new UINumFieldCell(50, 130, 10000);
            option6Cell.RightPadding = 1;
            option6Cell.NativeTextField.Bind("cellValue", this, nameof(Model.TabMaxWidth), new AppKit.NSObjectExtensions.BindingOptions()
            { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

            UIStepperCell option7Cell = new UIStepperCell(130d, 10000d);
            option7Cell.NativeStepper.Bind("cellValue", this, nameof(Model.TabMaxWidth), null);

            UIRow option6 = box.CreateStandardRow(new UILabelCell(UIResources.lblMaximumTabWidth, 265, true), option6Cell,
                option7Cell);

            UICheckBoxCell option11Cell = new UICheckBoxCell(UIResources.lblUseBoldTitleInSelectedTab, 265);
            option11Cell.NativeButton.Bind("cellValue", this, nameof(Model.BoldSelectedTab), null);
            UIRow option11 = box.CreateCheckboxRow(new UISpaceCell(265), option11Cell);
        }

        /// <summary>
        /// Shows the notice only when the culture built from the chosen language differs by Name
        /// from the culture the app started with; started in en-US, choosing fr-FR shows it and
        /// choosing en-US again hides it.
        /// </summary>
        void OnLanguageChanged()
        {
            var cultureInfo = LocalizationService.CreateCultureInfo(Model.Language.CultureName);
            _option.Visible = cultureInfo.Name != LocalizationService.InitialCultureInfo.Name;
        }
    }
}
