/*
 * Edits one mapping from a local key combination to a remote one inside a dialog. The shortcut
 * being edited lives in a MappedShortcutModel, which is a copy when an existing shortcut is passed
 * in. AwakeFromNib binds both key-code fields to the model and turns their modifier masks into the
 * model's flags. It also watches LocalMasks and RemoteMasks to recompute whether OK is enabled,
 * and fills a menu that sets the remote key code. Initialize sets up a Clear button that is handed
 * to the dialog as an extra control.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Options;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MappedShortcutOptionEditorViewController")]
    public partial class MappedShortcutOptionEditorViewController : BaseViewController
    {
		/// <summary>
		/// Built in code rather than in the nib; Initialize sets its title, font, bezel and click
		/// handler.
		/// </summary>
		NSButton btnClear = new NSButton();

        #region Property
		[Export("mappedShortcut")]
		public MappedShortcutModel MappedShortcut { 
			get => _mappedShortcut; 
			private set { 
				// Bracketing the assignment with these calls lets observers and bindings on
				// "mappedShortcut" see the replaced model.
				WillChangeValue("mappedShortcut");
				_mappedShortcut = value;
				DidChangeValue("mappedShortcut");
			} 
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new [] { btnClear };

		public new MappedShortcutOptionEditorView View => (MappedShortcutOptionEditorView)base.View;

		/// <summary>
		/// Read-only labels exported for the nib to bind; each is the localized modifier name
		/// formatted after a leading caret.
		/// </summary>
		[Export("altLabel")]
		string _altLabel => string.Format("^{0}", Properties.UIResources.butAlt);

        [Export("cmdLabel")]
		string _cmdLabel => string.Format("^{0}", Properties.UIResources.butCmd);

        [Export("ctrlLabel")]
		string _ctrlLabel => string.Format("^{0}", Properties.UIResources.butCtrl);

        [Export("shiftLabel")]
		string _shiftLabel => string.Format("^{0}", Properties.UIResources.butShift);

        [Export("winLabel")]
		string _winLabel => string.Format("^{0}", Properties.UIResources.butWin);

		#endregion
		private MappedShortcutModel _mappedShortcut;

		#region Constructor
		public MappedShortcutOptionEditorViewController (nint handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public MappedShortcutOptionEditorViewController (NSCoder coder) : base (coder)
		{

		}

		public MappedShortcutOptionEditorViewController () : base("MappedShortcutOptionEditorView", NSBundle.MainBundle)
		{
			_mappedShortcut = new MappedShortcutModel(new MappedShortcut());
		}

		public MappedShortcutOptionEditorViewController(MappedShortcut mappedShortcut) : base("MappedShortcutOptionEditorView", NSBundle.MainBundle)
        {
			// Copies field by field, so edits made in the dialog land on this new MappedShortcut
			// and not on the caller's.
			var map = new MappedShortcut()
			{
                Enabled = mappedShortcut.Enabled,
                LocalKeyCode = mappedShortcut.LocalKeyCode,
                LocalMasks = mappedShortcut.LocalMasks,
                RemoteKeyCode = mappedShortcut.RemoteKeyCode,
				RemoteMasks = mappedShortcut.RemoteMasks,
			};
            _mappedShortcut = new MappedShortcutModel(map);
        }
		#endregion
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// OK starts enabled only when both key codes are non-negative; the Clear button uses
			// -1 for an unset key.
			if(DialogHost != null)
				DialogHost.OKButton.Enabled = MappedShortcut.LocalKeyCode >= 0 && MappedShortcut.RemoteKeyCode >= 0;

			// Binds the field's keyCodeRepresentation to the model's LocalMasks key path, with no
			// binding options.
			txtLocalKeyCode.Bind(new NSString("keyCodeRepresentation"), MappedShortcut, "LocalMasks", ObjectHelper.NSDictionaryEmpty);
			// Each Local*Down flag is set from its bit in the reported mask; for example,
			// Shift+Command sets Shift and Command true and Control and Alternate false.
			txtLocalKeyCode.FlagsDidChange += (modifierMask) =>
			{
				MappedShortcut.LocalShiftDown = (modifierMask & NSEventModifierMask.ShiftKeyMask) != 0;
			    MappedShortcut.LocalCommandDown = (modifierMask & NSEventModifierMask.CommandKeyMask) != 0;
			    MappedShortcut.LocalControlDown = (modifierMask & NSEventModifierMask.ControlKeyMask) != 0;
			    MappedShortcut.LocalAlternateDown = (modifierMask & NSEventModifierMask.AlternateKeyMask) != 0;
			};

			txtRemoteKeyCode.Bind(new NSString("keyCodeRepresentation"), MappedShortcut, "RemoteMasks", ObjectHelper.NSDictionaryEmpty);
			// Shows the remote key in Windows form, which matches the Windows key list placed in
			// the menu below.
			txtRemoteKeyCode.UseWindowsRepresentation = true;
			txtRemoteKeyCode.FlagsDidChange += (modifierMask) =>
			{
                MappedShortcut.RemoteShiftDown = (modifierMask & NSEventModifierMask.ShiftKeyMask) != 0;
			    MappedShortcut.RemoteCommandDown = (modifierMask & NSEventModifierMask.CommandKeyMask) != 0;
			    MappedShortcut.RemoteControlDown = (modifierMask & NSEventModifierMask.ControlKeyMask) != 0;
			    MappedShortcut.RemoteAlternateDown = (modifierMask & NSEventModifierMask.AlternateKeyMask) != 0;
			};

			// Recomputes the OK rule whenever either mask changes; DialogHost is null-checked
			// because the controller can run without a hosting dialog.
			ObservingHandler.StartObserving(MappedShortcut, "LocalMasks", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
			{
				if (DialogHost != null)
					DialogHost.OKButton.Enabled = MappedShortcut.LocalKeyCode >= 0 && MappedShortcut.RemoteKeyCode >= 0;
			});
			ObservingHandler.StartObserving(MappedShortcut, "RemoteMasks", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
			{
                if (DialogHost != null)
                    DialogHost.OKButton.Enabled = MappedShortcut.LocalKeyCode >= 0 && MappedShortcut.RemoteKeyCode >= 0;
			});

			foreach (KeyValuePair<int, string> entry in KeyCodeHelper.WindowsSpecialKeyCodeRepresentations)
			{
			    if (entry.Key == 63) continue; // The Fn key, skip it.
				NSMenuItem item = new NSMenuItem(entry.Value);
				// The foreach variable is captured separately on each pass, so each item sets its
				// own key code.
				item.Activated += (sender, e) => 
				{
					MappedShortcut.RemoteKeyCode = entry.Key;
				};
				mnuWindowsKeyCodeList.AddItem(item);
			}
		}

		protected override void Initialize()
		{
			base.Initialize();

			btnClear.Title = Properties.UIResources.butClear;
			btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			btnClear.BezelStyle = NSBezelStyle.Rounded;
			btnClear.Activated += (sender, e) =>
			{
				// Resets both sides to key code -1 with every modifier cleared, which fails the
				// non-negative check behind the OK button.
				MappedShortcut.LocalKeyCode = -1;
				MappedShortcut.LocalShiftDown = false;
				MappedShortcut.LocalCommandDown = false;
				MappedShortcut.LocalControlDown = false;
				MappedShortcut.LocalAlternateDown = false;

				MappedShortcut.RemoteKeyCode = -1;
				MappedShortcut.RemoteShiftDown = false;
				MappedShortcut.RemoteControlDown = false;
				MappedShortcut.RemoteCommandDown = false;
				MappedShortcut.RemoteAlternateDown = false;
			};
		}
    }
}
