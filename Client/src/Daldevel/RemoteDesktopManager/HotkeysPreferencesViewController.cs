/*
 * Builds the hotkeys preferences page for two system-wide hotkeys: one shows or hides all windows,
 * the other shows or hides the quick-find window. Each hotkey gets a checkbox row and a
 * key-recorder row. Every control is wired through Cocoa bindings to key paths under self.model,
 * so edits reach the model without handler code here. When the page closes, the base close runs
 * first and the global hotkeys are then re-registered, so the chosen keys and enable flags take
 * effect.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class HotkeysPreferencesViewController : BasePreferencesViewController
    {
        public override NSImage Icon
        {
            get => NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
        }

        public HotkeysPreferencesViewController(ConnectionEngine engine) : base(engine)
        {
        }

        public override void LoadView()
        {
            base.LoadView();

            // The grid is identified by this controller's Objective-C class name.
            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);
            UIBox box = grid.CreateBox(UIResources.gbHotkeys);

            UICheckBoxCell chkEnableRecording = new UICheckBoxCell(UIResources.lblShowHideWindowsWithSystemWideHotkey);
            chkEnableRecording.NativeButton.Bind("value", this, "self.model.enableShowAllWindowsHotkey", null);

            box.CreateCheckboxRow(chkEnableRecording);

            UIKeyCodeViewCell keyCodeToggleRecordingHotkey = new UIKeyCodeViewCell(100, KeyCodeView.DataMode.KeyCode, false);
            // Key code and modifiers are bound separately, so a hotkey is stored as two model
            // values.
            keyCodeToggleRecordingHotkey.NativeKeyCodeView.Bind("keyCode", this, "self.model.showAllWindowsHotkeyKeyCode", null);
            keyCodeToggleRecordingHotkey.NativeKeyCodeView.Bind("modifiers", this, "self.model.showAllWindowsHotkeyModifiers", null);
            // Editable follows the enable checkbox, so the recorder is locked while this hotkey is
            // switched off.
            keyCodeToggleRecordingHotkey.NativeKeyCodeView.Bind("editable", this, "self.model.enableShowAllWindowsHotkey", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblHotkey, 140, true), keyCodeToggleRecordingHotkey);

            UICheckBoxCell chkEnableShowQuickFindWindowsHotkey = new UICheckBoxCell(UIResources.lblShowHideQuickFindWindowWithSystemWideHotkey);
            chkEnableShowQuickFindWindowsHotkey.NativeButton.Bind("value", this, "self.model.enableShowQuickFindWindowsHotkey", null);

            box.CreateCheckboxRow(chkEnableShowQuickFindWindowsHotkey);


            // Same pattern as the first hotkey, bound to the quick-find key paths instead.
            UIKeyCodeViewCell keyCodeShowQuickFindWindowHotkey = new UIKeyCodeViewCell(100, KeyCodeView.DataMode.KeyCode, false);
            keyCodeShowQuickFindWindowHotkey.NativeKeyCodeView.Bind("keyCode", this, "self.model.showQuickFindWindowHotkeyKeyCode", null);
            keyCodeShowQuickFindWindowHotkey.NativeKeyCodeView.Bind("modifiers", this, "self.model.showQuickFindWindowHotkeyModifiers", null);
            keyCodeShowQuickFindWindowHotkey.NativeKeyCodeView.Bind("editable", this, "self.model.enableShowQuickFindWindowsHotkey", null);

            box.CreateStandardRow(new UILabelCell(UIResources.lblHotkey, 140, true), keyCodeShowQuickFindWindowHotkey);

            // Embedded only after every row has been added to the box.
            grid.EmbedUnder(this.View);
        }

        public override void OnClose()
        {
            base.OnClose();
            // Comes after base.OnClose, so registration happens once the page has finished its own
            // close handling.
            HotkeyManager.ReinitializeGlobalHotkeys();
        }

        #region Initializing

        protected override void Initialize()
        {
            this.Title = UIResources.gbHotkeys;

            base.Initialize();
        }

        #endregion
    }
}
