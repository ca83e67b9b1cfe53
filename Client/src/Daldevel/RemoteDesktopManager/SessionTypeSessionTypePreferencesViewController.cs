/*
 * Builds the session-type preferences page in code: LoadView creates a bare BaseView, fills a
 * UIGrid with a General box and a Duplicate entry box, and embeds the grid. Each control is tied
 * by Cocoa bindings to key paths on this controller, and the key path Model.LoadLocalSetting
 * enables or disables both drop-downs. The duplicate-entry box keeps two rows in fields and shows
 * at most one of them, chosen by the suffix method, through a key-value observer registered with
 * the Initial option.
 */
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class SessionTypeSessionTypePreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Fixed widths shared by every label and control cell so the columns line up across both
        /// boxes.
        /// </summary>
        private const int LabelWidth = 240;
        private const int ControlWidth = 280;

        /// <summary>
        /// Kept so OnDuplicateEntrySuffixMethodChange can toggle them: option 1 is the suffix text
        /// row, option 2 the start-number row.
        /// </summary>
        private Daldevel.UIGrid.UIRow mDuplicateEntrySuffixMethodOption1;
        private Daldevel.UIGrid.UIRow mDuplicateEntrySuffixMethodOption2;

        public SessionTypeSessionTypePreferencesViewController() { }

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

        public override void LoadView()
        {
            // The view is built here in code instead of being loaded from a nib.
            View = new BaseView();

            var ogrid = new Daldevel.UIGrid.UIGrid("SessionTypeSessionTypePreferencesViewController");
            CreateGeneralSection(ogrid);
            CreateDuplicateEntrySection(ogrid);

            ogrid.EmbedUnder(View);
        }

        protected override void Initialize()
        {
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbTypes;
            base.Initialize();
        }

        private void CreateGeneralSection(Daldevel.UIGrid.UIGrid igrid)
        {
            var sectionGeneral = igrid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral);

            // default close all action
            var lDefaultCloseAllActionLabelCell = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDefaultCloseAllAction, LabelWidth);
            var lDefaultCloseAllActionDropDown = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);
            // contentArray supplies the menu items and selectedTag binds the chosen item's tag, so
            // each item's tag must match a SessionContentTerminationMethod value.
            lDefaultCloseAllActionDropDown.NativeButton.Bind("contentArray", this, "SessionContentTerminationMethods", null);
            lDefaultCloseAllActionDropDown.NativeButton.Bind("selectedTag", this, "SessionContentTerminationMethod", null);
            // The drop-down is enabled only while Model.LoadLocalSetting is true.
            lDefaultCloseAllActionDropDown.NativeButton.Bind("enabled", this, "Model.LoadLocalSetting", null);

            var lDefaultCloseAllActionSectionRow = sectionGeneral.CreateStandardRow(lDefaultCloseAllActionLabelCell, lDefaultCloseAllActionDropDown);
        }

        private void CreateDuplicateEntrySection(Daldevel.UIGrid.UIGrid igrid)
        {
            var sectionDuplicateEntrySuffix = igrid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.gbDuplicateEntry);

            // DuplicateEntrySuffixMethod
            var lDuplicateEntrySuffixMethodLabelCell = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblRenameMethod, LabelWidth);
            var lDuplicateEntrySuffixMethodDropDown = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);
            lDuplicateEntrySuffixMethodDropDown.NativeButton.Bind("contentArray", this, "DuplicateEntrySuffixMethods", null);
            lDuplicateEntrySuffixMethodDropDown.NativeButton.Bind("selectedTag", this, "DuplicateEntrySuffixMethod", null);
            lDuplicateEntrySuffixMethodDropDown.NativeButton.Bind("enabled", this, "Model.LoadLocalSetting", null);

            var lDuplicateEntrySuffixMethodSectionRow = sectionDuplicateEntrySuffix.CreateStandardRow(lDuplicateEntrySuffixMethodLabelCell, lDuplicateEntrySuffixMethodDropDown);

            // DuplicateEntrySuffix
            var lDuplicateEntrySuffixLabelCell = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblSuffix, LabelWidth);
            var lDuplicateEntrySuffixCell = new Daldevel.UIGrid.UITextFieldCell(ControlWidth);
            // ContinuouslyUpdatesValue pushes every keystroke to DuplicateEntrySuffix instead of
            // waiting for editing to end.
            lDuplicateEntrySuffixCell.NativeTextField.Bind("value", this, "DuplicateEntrySuffix", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            mDuplicateEntrySuffixMethodOption1 = sectionDuplicateEntrySuffix.CreateStandardRow(lDuplicateEntrySuffixLabelCell, lDuplicateEntrySuffixCell);

            // DuplicateEntryStartNumber
            var lDuplicateEntrySuffixStartNumberLabelCell = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblStartAtNumberFormat, LabelWidth);
            var lDuplicateEntrySuffixStartNumberCell = new Daldevel.UIGrid.UITextFieldCell(ControlWidth);
            // Also updates continuously, so DuplicateEntryStartNumber receives each partial entry
            // as it is typed.
            lDuplicateEntrySuffixStartNumberCell.NativeTextField.Bind("value", this, "DuplicateEntryStartNumber", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            mDuplicateEntrySuffixMethodOption2 = sectionDuplicateEntrySuffix.CreateStandardRow(lDuplicateEntrySuffixStartNumberLabelCell, lDuplicateEntrySuffixStartNumberCell);

            // The Initial option runs the handler once right away, so the rows start with the
            // right visibility; registration comes after both rows exist because the handler
            // dereferences them.
            ObservingHandler.StartObserving(this, "DuplicateEntrySuffixMethod", Foundation.NSKeyValueObservingOptions.Initial, OnDuplicateEntrySuffixMethodChange);
        }

        private void OnDuplicateEntrySuffixMethodChange()
        {
            // Reads the setting from Model.Option; Append shows the suffix row, Increment the
            // start-number row, and any other value hides both.
            mDuplicateEntrySuffixMethodOption1.Visible = Model.Option.DuplicateEntrySuffixMethod == DuplicateEntrySuffixMethod.Append;
            mDuplicateEntrySuffixMethodOption2.Visible = Model.Option.DuplicateEntrySuffixMethod == DuplicateEntrySuffixMethod.Increment;
        }
    }
}
