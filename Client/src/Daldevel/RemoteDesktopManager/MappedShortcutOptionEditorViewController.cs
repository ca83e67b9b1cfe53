/*
 * Edits one mapping from a local key combination to a remote one inside a dialog. The controller
 * works on its own shortcut wrapped in a MappedShortcutModel, and its two KeyCodeView outlets are
 * bound to that model's key codes. Modifier flags do not go through the bindings: they arrive
 * through FlagsDidChange events and are split into separate booleans. Key-value observers on both
 * key codes decide whether the host dialog's OK button is enabled. A Clear button handed to the
 * host resets every field. All wiring happens in AwakeFromNib, once the nib's outlets are
 * connected.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business.Options;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Foundation;

    [Register("MappedShortcutOptionEditorViewController")]
    public class MappedShortcutOptionEditorViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the two constructors that name the nib; the handle and coder constructors
        /// leave it unset.
        /// </summary>
        private MappedShortcutModel _mappedShortcut;

        /// <summary>
        /// Created with the controller so AdditionalDialogControls can return it; its title, look
        /// and action are set in Initialize.
        /// </summary>
        private readonly NSButton btnClear = new NSButton();

        /// <summary>
        /// Exported so the nib can bind a label to it. The localized name gets two spaces on each
        /// side plus a colon, so a value "Alt" would give "  Alt:  ".
        /// </summary>
        [Export("altLabel")]
        private string AltLabel
        {
            get
            {
                return String.Format("  {0}:  ", UIResources.butAlt);
            }
        }

        /// <summary>
        /// CmdLabel, CtrlLabel, ShiftLabel and WinLabel use the same padded format with their own
        /// localized names.
        /// </summary>
        [Export("cmdLabel")]
        private string CmdLabel
        {
            get
            {
                return String.Format("  {0}:  ", UIResources.butCmd);
            }
        }

        [Export("ctrlLabel")]
        private string CtrlLabel
        {
            get
            {
                return String.Format("  {0}:  ", UIResources.butCtrl);
            }
        }

        [Export("shiftLabel")]
        private string ShiftLabel
        {
            get
            {
                return String.Format("  {0}:  ", UIResources.butShift);
            }
        }

        [Export("winLabel")]
        private string WinLabel
        {
            get
            {
                return String.Format("  {0}:  ", UIResources.butWin);
            }
        }

        public MappedShortcutOptionEditorViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MappedShortcutOptionEditorViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Starts from a default MappedShortcut and loads MappedShortcutOptionEditorView from the
        /// main bundle.
        /// </summary>
        public MappedShortcutOptionEditorViewController() : base("MappedShortcutOptionEditorView", NSBundle.MainBundle)
        {
            this._mappedShortcut = new MappedShortcutModel(new MappedShortcut());
        }

        /// <summary>
        /// Copies the five fields into a fresh MappedShortcut, so edits made through the bindings
        /// change the copy and not the passed-in object. A null argument throws on the first field
        /// access.
        /// </summary>
        public MappedShortcutOptionEditorViewController(MappedShortcut mappedShortcut) : base("MappedShortcutOptionEditorView", NSBundle.MainBundle)
        {
            MappedShortcut shortcut1 = new MappedShortcut();
            shortcut1.Enabled = mappedShortcut.Enabled;
            shortcut1.LocalKeyCode = mappedShortcut.LocalKeyCode;
            shortcut1.LocalMasks = mappedShortcut.LocalMasks;
            shortcut1.RemoteKeyCode = mappedShortcut.RemoteKeyCode;
            shortcut1.RemoteMasks = mappedShortcut.RemoteMasks;

            this._mappedShortcut = new MappedShortcutModel(shortcut1); ;
        }

        /// <summary>
        /// Supplies the Clear button to the dialog host as its only extra control.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] { this.btnClear };
            }
        }

        [Export("mappedShortcut")]
        public MappedShortcutModel MappedShortcut
        {
            get
            {
                return this._mappedShortcut;
            }
            // The WillChangeValue/DidChangeValue pair sends KVO notifications for the
            // "mappedShortcut" key, so anything bound to that key refreshes when the whole model
            // is replaced.
            private set
            {
                this.WillChangeValue("mappedShortcut");
                this._mappedShortcut = value;
                this.DidChangeValue("mappedShortcut");
            }
        }

        //strongly typed view accessor
        public new MappedShortcutOptionEditorView View
        {
            get
            {
                return (MappedShortcutOptionEditorView)base.View;
            }
        }

        [Outlet]
        private NSMenu mnuWindowsKeyCodeList { get; set; }

        [Outlet]
        private KeyCodeView txtLocalKeyCode { get; set; }

        [Outlet]
        private KeyCodeView txtRemoteKeyCode { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // DialogHost may be null. When present, OK starts enabled only if both key codes are
            // non-negative, since -1 marks an unassigned key, as the Clear button shows.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = this.MappedShortcut.LocalKeyCode >= 0 && this.MappedShortcut.RemoteKeyCode >= 0;
            }

            // Links the field's currentEvent binding to the model's LocalKeyCode. Modifiers are
            // not part of this binding and come through FlagsDidChange instead.
            this.txtLocalKeyCode.Bind(new NSString("currentEvent"), this.MappedShortcut, "LocalKeyCode", ObjectHelper.NSDictionaryEmpty);
            this.txtLocalKeyCode.FlagsDidChange += this.txtLocalKeyCode_FlagsDidChange;
            
            this.txtRemoteKeyCode.Bind(new NSString("currentEvent"), this.MappedShortcut, "RemoteKeyCode", ObjectHelper.NSDictionaryEmpty);
            // The remote field shows key codes in their Windows form, the same form the
            // special-key menu below offers.
            this.txtRemoteKeyCode.UseWindowsRepresentation = true;
            this.txtRemoteKeyCode.FlagsDidChange += this.txtRemoteKeyCode_FlagsDidChange;

            // Both key paths feed one handler, because a change to either code can flip the OK
            // button's state.
            this.ObservingHandler.StartObserving(this.MappedShortcut, "LocalKeyCode", NSKeyValueObservingOptions.New, this.LocalKeyCodeOnValueChanged);
            this.ObservingHandler.StartObserving(this.MappedShortcut, "RemoteKeyCode", NSKeyValueObservingOptions.New, this.LocalKeyCodeOnValueChanged);

            // Adds a menu item for each Windows special key except the one keyed by the '?'
            // character code. Choosing an item writes its code into RemoteKeyCode, which the
            // binding and the observer above then pick up.
            foreach (KeyValuePair<int, string> kvp in KeyCodeHelper.WindowsSpecialKeyCodeRepresentations)
            {
                if (kvp.Key != (int)'?')
                {
                    var menuItem = new NSMenuItem(kvp.Value);
                    // The foreach variable is fresh on each pass, so each item's handler assigns
                    // its own kvp.Key and not the last one's.
                    menuItem.Activated += (sender, e) => this.MappedShortcut.RemoteKeyCode = kvp.Key;

                    this.mnuWindowsKeyCodeList.AddItem(menuItem);
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            this.btnClear.Title = UIResources.butClear;
            this.btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            this.btnClear.BezelStyle = NSBezelStyle.Rounded;

            // Sets both key codes to -1 and all eight modifier flags to false. The -1 codes
            // trigger the observers, which disable OK until both keys are captured again.
            this.btnClear.Activated += delegate
            {
                this.MappedShortcut.LocalKeyCode = -1;
                this.MappedShortcut.LocalShiftDown = false;
                this.MappedShortcut.LocalCommandDown = false;
                this.MappedShortcut.LocalControlDown = false;
                this.MappedShortcut.LocalAlternateDown = false;

                this.MappedShortcut.RemoteKeyCode = -1;
                this.MappedShortcut.RemoteShiftDown = false;
                this.MappedShortcut.RemoteControlDown = false;
                this.MappedShortcut.RemoteCommandDown = false;
                this.MappedShortcut.RemoteAlternateDown = false;
            };
        }

        /// <summary>
        /// Reads the model's current values rather than the change dictionary, so the same check
        /// serves both observed key paths.
        /// </summary>
        private void LocalKeyCodeOnValueChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = this.MappedShortcut.LocalKeyCode >= 0 && this.MappedShortcut.RemoteKeyCode >= 0;
            }
        }

        /// <summary>
        /// Splits the combined modifier mask into the four Local booleans with bitwise ANDs. For
        /// example, Shift+Command sets LocalShiftDown and LocalCommandDown to true and the other
        /// two to false.
        /// </summary>
        private void txtLocalKeyCode_FlagsDidChange(NSEventModifierMask flags)
        {
            this.MappedShortcut.LocalShiftDown = (flags & NSEventModifierMask.ShiftKeyMask) != 0;
            this.MappedShortcut.LocalCommandDown = (flags & NSEventModifierMask.CommandKeyMask) != 0;
            this.MappedShortcut.LocalControlDown = (flags & NSEventModifierMask.ControlKeyMask) != 0;
            this.MappedShortcut.LocalAlternateDown = (flags & NSEventModifierMask.AlternateKeyMask) != 0;
        }

        /// <summary>
        /// Same split as the local handler, writing the four Remote booleans instead.
        /// </summary>
        private void txtRemoteKeyCode_FlagsDidChange(NSEventModifierMask flags)
        {
            this.MappedShortcut.RemoteShiftDown = (flags & NSEventModifierMask.ShiftKeyMask) != 0;
            this.MappedShortcut.RemoteCommandDown = (flags & NSEventModifierMask.CommandKeyMask) != 0;
            this.MappedShortcut.RemoteControlDown = (flags & NSEventModifierMask.ControlKeyMask) != 0;
            this.MappedShortcut.RemoteAlternateDown = (flags & NSEventModifierMask.AlternateKeyMask) != 0;
        }
		
		/// <summary>
		/// Disposes each outlet that is still set and then nulls it, so a repeat call finds nothing
		/// left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
            if (this.mnuWindowsKeyCodeList != null)
            {
                this.mnuWindowsKeyCodeList.Dispose();
                this.mnuWindowsKeyCodeList = null;
            }

            if (this.txtLocalKeyCode != null)
            {
                this.txtLocalKeyCode.Dispose();
                this.txtLocalKeyCode = null;
            }

            if (this.txtRemoteKeyCode != null)
            {
                this.txtRemoteKeyCode.Dispose();
                this.txtRemoteKeyCode = null;
            }
		}

    }
}
