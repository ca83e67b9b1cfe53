/*
 * RDP session preferences page. After the nib loads, AwakeFromNib adds add, remove and edit
 * buttons that manage mapped keyboard shortcuts held in an array controller, seeds that list from
 * Model.MappedShortcutModels and starts two observers. OnClose writes the arranged list back to
 * the model, so shortcut edits reach the model only when the page closes. isCustomScreenSize is a
 * KVO-exported flag reflecting whether the display size option is Custom. The keyboard layout
 * button picks a layout through a dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDPSessionTypePreferencesViewController")]
    public class RDPSessionTypePreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Change this only through _IsCustomScreenSize so that observers of isCustomScreenSize are
        /// notified.
        /// </summary>
        private bool _isCustomScreenSize;

		[Outlet]
		private ActionBar abActions
		{
			get;
			set;
		}

		[Outlet]
		private NSArrayController acMappedShortcuts
		{
			get;
			set;
		}

		[Outlet]
		private NSButton butChangeKeyboardLayout
		{
			get;
			set;
		}

		[Outlet]
		private NSScrollView svScrollView
		{
			get;
			set;
		}

        [Export("initWithCoder:")]
		public RDPSessionTypePreferencesViewController (NSCoder coder) : base (coder)
		{
		}

		public RDPSessionTypePreferencesViewController() : base("RDPSessionTypePreferencesView")
		{
		}

		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);
			}
		}

		public RDPSessionTypePreferencesView View
		{
			get { return (RDPSessionTypePreferencesView)base.View; }
		}

		[Export("isCustomScreenSize")]
		private bool _IsCustomScreenSize
		{
			get
			{
                return _isCustomScreenSize;
			}

			set
			{
				// The will/did pair is what makes the exported key observable; writing the field
				// directly would leave bindings stale.
				WillChangeValue("isCustomScreenSize");
                _isCustomScreenSize = value;
				DidChangeValue("isCustomScreenSize");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Starts the scrolled content at the top.
			svScrollView.ScrollToTop(true);

			// Opens the editor sheet for a new mapping. Cancel leaves the list untouched;
			// otherwise the edited mapping is appended.
			var addButton = abActions.AddActionButton((s, e) =>
			{
				MappedShortcutOptionEditorViewController ctrl = new MappedShortcutOptionEditorViewController();
				if (DialogHelper.RunSheetForController(ctrl, View.Window) == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}
				acMappedShortcuts.AddObject(ctrl.MappedShortcut);
			}, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);

			var removeButton = abActions.AddActionButton((s, e) =>
			{ 
				// Ignores clicks with no selection. With several rows selected, only the first is
				// removed.
				if (acMappedShortcuts.SelectedObjects == null || acMappedShortcuts.SelectedObjects.Length == 0)
				{
					return;
				}
				var opt = acMappedShortcuts.SelectedObjects[0] as MappedShortcutModel;
				if (opt == null)
				{
					return;
				}
				acMappedShortcuts.RemoveObject(opt);
			}, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);

			// Enabled state comes from the transformer applied to the selection indexes, so it
			// reflects whether a row is selected.
			removeButton.Bind(new NSString(@"enabled"), acMappedShortcuts, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			var editButton = abActions.AddActionButton((s, e) =>
			{ 
				// Same guards as remove: it acts only on the first selected MappedShortcutModel.
				if (acMappedShortcuts.SelectedObjects == null || acMappedShortcuts.SelectedObjects.Length == 0)
				{
					return;
				}
				var opt = acMappedShortcuts.SelectedObjects[0] as MappedShortcutModel;
				if (opt == null)
				{
					return;
				}
				// The editor starts from the existing mapping. On acceptance every local and
				// remote key and modifier is copied onto the same model object rather than
				// replacing it, so the entry keeps its place in the array controller.
				MappedShortcutOptionEditorViewController ctrl = new MappedShortcutOptionEditorViewController(opt.MappedShortcut);
				if (DialogHelper.RunSheetForController(ctrl, View.Window) == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}
				opt.LocalKeyCode = ctrl.MappedShortcut.LocalKeyCode;
				opt.LocalShiftDown = ctrl.MappedShortcut.LocalShiftDown;
				opt.LocalCommandDown = ctrl.MappedShortcut.LocalCommandDown;
				opt.LocalControlDown = ctrl.MappedShortcut.LocalControlDown;
				opt.LocalAlternateDown = ctrl.MappedShortcut.LocalAlternateDown;
				opt.RemoteKeyCode = ctrl.MappedShortcut.RemoteKeyCode;
				opt.RemoteShiftDown = ctrl.MappedShortcut.RemoteShiftDown;
				opt.RemoteCommandDown = ctrl.MappedShortcut.RemoteCommandDown;
				opt.RemoteControlDown = ctrl.MappedShortcut.RemoteControlDown;
				opt.RemoteAlternateDown = ctrl.MappedShortcut.RemoteAlternateDown;
			}, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);

			// Edit is enabled only while a row is selected, the same as remove.
			editButton.Bind(new NSString(@"enabled"), acMappedShortcuts, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			// A null model list leaves the controller empty.
			var shortcuts = Model.MappedShortcutModels;
			if (shortcuts != null)
			{
				foreach (var shortcut in shortcuts)
				{
					acMappedShortcuts.AddObject(shortcut);
				}
				// Clears any selection left by the adds, so no row starts selected and edit and
				// remove start disabled.
				acMappedShortcuts.SelectionIndexes = new NSIndexSet();
			}

			butChangeKeyboardLayout.SizeToFit();

			//Keep the size dropdown in updated with DesktopSize
			UpdateRDPDisplaySize();

            // Recomputes the custom-size flag whenever the model's RDPKeyboardLayout changes.
            ObservingHandler.StartObserving(Model, "RDPKeyboardLayout", NSKeyValueObservingOptions.New, () =>
            {
                UpdateRDPDisplaySize();
            });
		    // When captionSwitch changes and the legacy engine is now True, asks for confirmation.
		    // On No, it schedules a reset to False about 50 ms later, run through
		    // ThreadManager.Invoke rather than inside this callback.
		    ObservingHandler.StartObserving(this, "captionSwitch", NSKeyValueObservingOptions.New, () =>
		    {
		        if (Model.Option.UseLegacyRDPEngine == DefaultBoolean.True)
		        {
		            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.TheLegacyIsDeprecatedDoYouStillWantToSwitchToTheLegacyEngine) ==
		                DialogResult.No)
		            {
		                Task.Delay(50).ContinueWith(t =>
		                {
		                    ThreadManager.Invoke(() =>
                            {
                                Model.SetUseLegacyRDPEngine(DefaultBoolean.False);
                            }, false, false);
		                });
		            }
		        }
		    });
        }

		/// <summary>
		/// For example, Custom yields true and any other size yields false.
		/// </summary>
		private void UpdateRDPDisplaySize()
		{
			_IsCustomScreenSize = Model.Option.RDPDisplaySize == ScreenSize.Custom;
		}

		[Action("ChangeKeyboardLayout:")]
		private void ChangeKeyboardLayout(NSObject sender)
		{
			string layoutName;
			// If the dialog does not return a layout, the model and the button are left as they
			// were.
			if (DialogHelper.TrySelectKeyboardLayout(out layoutName))
			{
				Model.RDPKeyboardLayout = layoutName;
				// Resizes the button again after the layout change, as is done at load.
				butChangeKeyboardLayout.SizeToFit();
			}
		}

        public override void OnClose()
        {
            base.OnClose();

            // Replaces the model's list with the arranged objects after base close handling. Any
            // item that is not a MappedShortcutModel becomes null through the as cast.
            Model.MappedShortcutModels = acMappedShortcuts.ArrangedObjects().Select(mappedShortcut => mappedShortcut as MappedShortcutModel).ToArray();
		}

		protected override void Initialize()
		{
			Title = UIResources.butRDP;
			base.Initialize();
		}

		/// <summary>
		/// Disposes each outlet that is still set and nulls it, so repeated calls are harmless.
		/// </summary>
		private void _DisposeControls()
		{
			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}

			if (acMappedShortcuts != null)
			{
				acMappedShortcuts.Dispose();
				acMappedShortcuts = null;
			}

			if (svScrollView != null)
			{
				svScrollView.Dispose();
				svScrollView = null;
			}

			if (butChangeKeyboardLayout != null)
			{
				butChangeKeyboardLayout.Dispose();
				butChangeKeyboardLayout = null;
			}
		}
	}
}
