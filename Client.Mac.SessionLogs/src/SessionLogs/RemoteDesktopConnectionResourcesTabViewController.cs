/*
 * Controls the resources tab of an RDP connection. Two buttons edit the keyboard layout and the
 * redirected drives through dialogs, then write the results back to the model's RdpSettings.
 * IsModernEngine is an observable flag that AwakeFromNib computes once. After that, engineObserver
 * calls OnEngineChanged on each change of the observed key path, and the flag is recomputed.
 * Validate checks RdpSettings before the base rules, and Dispose ends the observation before base
 * disposal.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionResourcesTabViewController")]
	public sealed class RemoteDesktopConnectionResourcesTabViewController : SettingsControllerBase
	{
		#region Constructors

		public RemoteDesktopConnectionResourcesTabViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionResourcesTabViewController (NSCoder coder) : base (coder)
		{
		}

		public RemoteDesktopConnectionResourcesTabViewController(ControllerContext main) : 
			base(main, LocalizedStrings.GetLocalizedString(1926), NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Outlet]
		private NSArrayController acRedirectedDrives { get; set; }

		[Outlet]
		private NSButton butKeyboardLayout { get; set; }

		/// <summary>
		/// Private yet exported, so only key-value access such as nib bindings reaches it; the
		/// setter wraps the change in will/did notifications.
		/// </summary>
		[Export("isModernEngine")]
		private bool IsModernEngine
		{
			get
			{
				return isModernEngine;
			}
			set
			{
				this.WillChangeValue(LocalizedStrings.GetLocalizedString(1818));
				isModernEngine = value;
				this.DidChangeValue(LocalizedStrings.GetLocalizedString(1818));
			}
		}

		/// <summary>
		/// Lives as long as the controller; observing starts in AwakeFromNib and ends in Dispose.
		/// </summary>
		private readonly KeyValueObserver engineObserver = new KeyValueObserver();

		public ResourcesTabView TypedView
		{
			get
			{
				return (ResourcesTabView)(object)base.TypedView;
			}
		}

		#endregion

		#region Actions

		[Action("butChangeKeyboardLayoutClick:")]
		private void ButChangeKeyboardLayoutClick(NSObject sender)
		{
			// The model changes only when the selector returns true; SizeToFit then refits the
			// button to its content.
			if (DialogPresenter.SelectKeyboardLayout(out var keyboardLayout))
			{
				base.Model.RdpSettings.KeyboardLayout = keyboardLayout;
				this.butKeyboardLayout.SizeToFit();
			}
		}

		[Action("butSetRedirectedDrivesClick:")]
		private void button_SetRedirectedDrivesClick(NSObject sender)
		{
			// The dialog starts from the current drives, and RedirectedDrives is assigned from the
			// form only when the result is DialogResult.OK.
			var form = new RdpDrivesViewController();
			form.Folders = base.Model.RdpSettings.RedirectedDrives;

			if (DialogPresenter.ShowDialog (form) == System.Windows.Forms.DialogResult.OK)
			{
				base.Model.RdpSettings.RedirectedDrives = form.Folders;
			}
		}

		#endregion

		#region Methods

		private void ReleaseDesignerOutlets()
		{
			if (acRedirectedDrives != null)
			{
				acRedirectedDrives.Dispose();
				acRedirectedDrives = null;
			}

			if (butKeyboardLayout != null)
			{
				butKeyboardLayout.Dispose();
				butKeyboardLayout = null;
			}
		}

		#endregion

		#region OnModernEngineChanged KVO Implementation

		private void OnEngineChanged(string changedEvent, NSObject changedObject, NSDictionary changedDict)
		{
			UpdateModernEngine();
		}

		private void UpdateModernEngine()
		{
			// True when the connection selects Modern, or selects Default while session
			// preferences select Modern. For example, Default with preference Modern gives true,
			// and Default with any other preference gives false.
			IsModernEngine = base.Model.Connection.RDP.EngineMac == Daldevel.RemoteDesktopManager.RDPEngineMac.Modern || (base.Model.Connection.RDP.EngineMac == Daldevel.RemoteDesktopManager.RDPEngineMac.Default && Preferences.SessionPreferences.EngineMac == Daldevel.RemoteDesktopManager.RDPEngineMac.Modern);
		}

		#endregion

		#region Override Methods

		private bool isModernEngine;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Computed before observing starts, so the flag is correct even if no change is ever
			// reported.
			UpdateModernEngine();

			// Only new values are requested, and OnEngineChanged ignores the change data anyway,
			// recomputing everything from the model.
			this.engineObserver.Observe(this,
		                                LocalizedStrings.GetLocalizedString(1847),
		                                NSKeyValueObservingOptions.New,
		                                new KeyValueObserver.ChangeHandler(this.OnEngineChanged));

			butKeyboardLayout.SizeToFit();
		}

        /// <summary>
        /// If RdpSettings.IsValid fails, the base validation is not run at all.
        /// </summary>
        public override bool Validate()
		{
			if (!base.Model.RdpSettings.IsValid())
			{
				return false;
			}

			return base.Validate();
		}

		protected override void Dispose(bool disposing)
		{
			// Ends the observation before the base class disposes the controller.
			engineObserver.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
