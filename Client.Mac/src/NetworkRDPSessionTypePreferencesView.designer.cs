using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// RDP session type preferences view.
	/// </summary>
	[Register("RDPSessionTypePreferencesView")]
	public class RDPSessionTypePreferencesView : Client.BaseView
	{
		

		/// <summary>
		/// Initializes a new instance of the <see cref="RDPSessionTypePreferencesView"/> class.
		/// </summary>
		/// <param name="handle">
		/// Handle.
		/// </param>
		public RDPSessionTypePreferencesView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RDPSessionTypePreferencesView"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		[Export("initWithCoder:")]
		public RDPSessionTypePreferencesView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	/// <summary>
	/// RDP session type preferences view controller.
	/// </summary>
	[Register("RDPSessionTypePreferencesViewController")]
	public class RDPSessionTypePreferencesViewController : BasePreferencesViewController
	{
		bool isCustomScreenSize;

		/// <summary>
		/// Initializes a new instance of the <see cref="RDPSessionTypePreferencesViewController"/> class.
		/// </summary>
		/// <remarks>
		/// Required for supporting Cocoa bindings.
		/// </remarks>
		/// <param name="coder">
		/// Coder.
		/// </param>
		[Export("initWithCoder:")]
		public RDPSessionTypePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RDPSessionTypePreferencesViewController"/> class.
		/// </summary>
		public RDPSessionTypePreferencesViewController() : base("RemoteDesktopManager.Free.macOS.Preferences.Legacy.RDPSessionTypePreferencesView")
		{
		}

		#region Outlets

		[Outlet]
		Client.Controls.ActionBar abActions { get; set; }

		[Outlet]
		AppKit.NSArrayController acMappedShortcuts { get; set; }

		[Outlet]
		AppKit.NSButton butChangeKeyboardLayout { get; set; }

		[Outlet]
		AppKit.NSScrollView svScrollView { get; set; }

		#endregion

		void ReleaseDesignerOutlets()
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

		[Export("isCustomScreenSize")]
		bool CustomScreenSize
		{
			get
			{
				return isCustomScreenSize;
			}

			set
			{
				WillChangeValue("isCustomScreenSize");
				isCustomScreenSize = value;
				DidChangeValue("isCustomScreenSize");
			}
		}

		/// <summary>
		/// Gets the icon.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(Client.AppkitConstants.NSImageNameNetwork);
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>
		/// The view.
		/// </value>
		public new RDPSessionTypePreferencesView View
		{
			get
			{
				return (RDPSessionTypePreferencesView)base.View;
			}
		}

		/// <summary>
		/// Awakes from the nib.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			svScrollView.ScrollToTop(true);

			abActions.AddActionButton((sender, e) => OnAddMappedShortcutButtonClicked(sender, e), NSImage.ImageNamed(NSImageName.AddTemplate), Properties.UIResources.butAdd);
			var butMinus = abActions.AddActionButton(OnMinusMappedShortcutButton, NSImage.ImageNamed(NSImageName.RemoveTemplate), Properties.UIResources.butRemove);
			butMinus.Bind(Client.AppkitConstants.NSEnabledBinding, acMappedShortcuts, "selection.@count", NSDictionary.FromObjectAndKey(new Client.HasSelectionTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));
			var butPlus = abActions.AddActionButton(OnPlusMappedShortcutButton, NSImage.ImageNamed(NSImageName.ActionTemplate), Properties.UIResources.butEdit);
			butPlus.Bind(Client.AppkitConstants.NSEnabledBinding, acMappedShortcuts, "selection.@count", NSDictionary.FromObjectAndKey(new Client.HasSelectionTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption));

			var maps = Model.MappedShortcutModels;
			if (maps != null)
			{
				foreach (var map in maps)
				{
					acMappedShortcuts.AddObject(map);
				}

				acMappedShortcuts.SelectionIndexes = new NSIndexSet();
			}

			butChangeKeyboardLayout.SizeToFit();

			UpdateCustomScreenSize();

			ObservingHandler.StartObserving(Model, "option.RDPDefaultScreenSizeSetting", NSKeyValueObservingOptions.Initial, UpdateCustomScreenSize);
            ObservingHandler.StartObserving(Model, "option.UseLegacyRDPEngine", NSKeyValueObservingOptions.New, HandleUseLegacyRDPEngine);
		}

		/// <summary>
		/// Raises the close event.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();

			Model.MappedShortcutModels = acMappedShortcuts.ArrangedObjects().Select(o => o as Client.MappedShortcutModel).ToArray();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
			Title = Properties.UIResources.butRDP;

			base.Initialize();
		}

		[Action("ChangeKeyboardLayout:")]
		void ChangeKeyboardLayoutButtonClicked(NSObject sender)
		{
			string value;
			if (DialogHelper.TrySelectKeyboardLayout(out value))
			{
				Model.RDPKeyboardLayout = value;
				butChangeKeyboardLayout.SizeToFit();
			}
		}

		void OnAddMappedShortcutButtonClicked(object sender, EventArgs e)
		{
			var map = new MappedShortcutOptionEditorViewController();

			if (DialogHelper.RunSheetForController(map, View.Window) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}

			acMappedShortcuts.AddObject(map.MappedShortcut);
		}

		void OnPlusMappedShortcutButton(object sender, EventArgs e)
		{
			if ((acMappedShortcuts.SelectedObjects == null) || (acMappedShortcuts.SelectedObjects.Length == 0))
			{
				return;
			}

			var current = acMappedShortcuts.SelectedObjects[0] as Client.MappedShortcutModel;
			if (current == null)
			{
				return;
			}

			var editor = new MappedShortcutOptionEditorViewController(current.MappedShortcut);

			if (DialogHelper.RunSheetForController(editor, View.Window) == System.Windows.Forms.DialogResult.Cancel)
			{
				return;
			}

			current.LocalKeyCode = editor.MappedShortcut.LocalKeyCode;
			current.LocalShiftDown = editor.MappedShortcut.LocalShiftDown;
			current.LocalCommandDown = editor.MappedShortcut.LocalCommandDown;
			current.LocalControlDown = editor.MappedShortcut.LocalControlDown;
			current.LocalAlternateDown = editor.MappedShortcut.LocalAlternateDown;

			current.RemoteKeyCode = editor.MappedShortcut.RemoteKeyCode;
			current.RemoteShiftDown = editor.MappedShortcut.RemoteShiftDown;
			current.RemoteCommandDown = editor.MappedShortcut.RemoteCommandDown;
			current.RemoteControlDown = editor.MappedShortcut.RemoteControlDown;
			current.RemoteAlternateDown = editor.MappedShortcut.RemoteAlternateDown;
		}

		void OnMinusMappedShortcutButton(object sender, EventArgs e)
		{
			if ((acMappedShortcuts.SelectedObjects == null) || (acMappedShortcuts.SelectedObjects.Length == 0))
			{
				return;
			}

			var current = acMappedShortcuts.SelectedObjects[0] as Client.MappedShortcutModel;
			if (current == null)
			{
				return;
			}

			acMappedShortcuts.RemoveObject(current);
		}

		void UpdateCustomScreenSize()
		{
			CustomScreenSize = (Model.Option.RDPDisplaySize == ScreenSize.CustomSize);
		}

        void HandleUseLegacyRDPEngine()
        {
            if (Model.Option.UseLegacyRDPEngine == DefaultBoolean.True)
            {
                if (Kernel.UIService.ShowYesNoQuestionMessage(Properties.MsgResources.TheLegacyIsDeprecatedDoYouStillWantToSwitchToTheLegacyEngine) == System.Windows.Forms.DialogResult.No)
                {
                    Task.Delay(50).ContinueWith(_ =>
                    {
                        Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(delegate ()
                        {
                            Model.SetUseLegacyRDPEngine(DefaultBoolean.False); // Cause the segmented control to flip back
                        }, false, false);
                    });
                }
            }
        }
    }
}
