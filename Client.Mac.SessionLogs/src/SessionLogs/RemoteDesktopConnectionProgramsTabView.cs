/*
 * Defines a nib-backed view and the controller for the programs tab of a remote desktop connection
 * editor. The controller exposes two observable flags, which AwakeFromNib sets from whether the
 * after-login application name and the alternate shell already hold text. Validate clears the
 * after-login application name when its flag is off, but only after base validation succeeds.
 */
using System;
using System.Linq;
using Foundation;

using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
    [Register("RemoteDesktopConnectionProgramsTabView")]    
    public sealed class RemoteDesktopConnectionProgramsTabView : GatewayViewBase
	{
		#region Constructors

		// Called when created from unmanaged code
        public RemoteDesktopConnectionProgramsTabView(IntPtr handle) : base(handle)
		{
		}
		
		// Called when unarchived from a nib file
        [Export("initWithCoder:")]
        public RemoteDesktopConnectionProgramsTabView(NSCoder coder) : base(coder)
		{
		}
        
        #endregion

    }

    [Register("RemoteDesktopConnectionProgramsTabViewController")]
    public sealed class RemoteDesktopConnectionProgramsTabViewController : ConnectionEditorController
    {
        #region Constructors

        // Called when created from unmanaged code
        public RemoteDesktopConnectionProgramsTabViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when unarchived from a nib file
        [Export("initWithCoder:")]
        public RemoteDesktopConnectionProgramsTabViewController(NSCoder coder) : base(coder)
        {
        }

        public RemoteDesktopConnectionProgramsTabViewController(EditorContext context) : base(context, "RemoteDesktopConnectionProgramsTabView", NSBundle.MainBundle)
        {
        }

        #endregion

		#region Properties
        
		/// <summary>
		/// The setter raises will/did change notifications so bound controls update, and it writes
		/// nothing to the data context.
		/// </summary>
		[Export("afterLoginProgramEnabled")]
		public bool AfterLoginProgramEnabled
		{
			get { return _afterLoginProgramEnabled; }
			set
			{
                WillChangeValue("afterLoginProgramEnabled");
                _afterLoginProgramEnabled = value;
				DidChangeValue("afterLoginProgramEnabled");
			}
		}

		[Export("alternateShellEnabled")]
		public bool AlternateShellEnabled
		{
			get { return _alternateShellEnabled; }
			set
			{
                WillChangeValue("alternateShellEnabled");
                _alternateShellEnabled = value;
				DidChangeValue("alternateShellEnabled");
			}
		}
        public RemoteDesktopConnectionProgramsTabView TabView => (RemoteDesktopConnectionProgramsTabView) base.View;

        #endregion

		public override void AwakeFromNib()
		{
		    // Gives the view a preferred size of 450 by 296 before the base setup runs.
		    TabView.PreferredContentSize = new CoreGraphics.CGSize(450, 296);
            base.AwakeFromNib();

		    // The checks differ: a whitespace-only application name counts as present and turns
		    // the flag on, while a whitespace-only alternate shell leaves AlternateShellEnabled
		    // false.
		    AfterLoginProgramEnabled = !string.IsNullOrEmpty(DataContext.Options.AfterLoginApplicationName);
		    AlternateShellEnabled = !string.IsNullOrWhiteSpace(DataContext.AlternateShell);
        }

        public override bool Validate()
        {
            // A failed base validation returns false before anything is cleared, so the edited
            // data stays untouched.
            if (!base.Validate()) return false;

            if (!AfterLoginProgramEnabled)
                DataContext.Options.AfterLoginApplicationName = string.Empty;

            return true;
        }
	
        #region Fields
        /// <summary>
        /// Both flags stay false until AwakeFromNib sets them from the data context.
        /// </summary>
        private bool _afterLoginProgramEnabled;
        private bool _alternateShellEnabled;
        #endregion
    }
}
