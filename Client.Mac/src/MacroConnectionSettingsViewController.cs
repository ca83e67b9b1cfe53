/*
 * A settings editor for the macro connection type. It is loaded from the nib named
 * MacroConnectionSettingsViewController, and its only behaviour of its own is a help button that
 * opens typing-macro help through the action manager.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.ViewsSetup;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The attribute names MacroSessionToolConnectionTypeDescriptor as the descriptor type this
	/// editor serves.
	/// </summary>
	[EditorForTypeDescriptor(typeof(MacroSessionToolConnectionTypeDescriptor))]
	[Register("MacroConnectionSettingsViewController")]
	public class MacroConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public MacroConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MacroConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}
		#endregion

		public MacroConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "MacroConnectionSettingsViewController", NSBundle.MainBundle)
		{

		}

		/// <summary>
		/// Casts the base view, so it throws InvalidCastException if the nib's root view is not a
		/// MacroConnectionSettingsView.
		/// </summary>
		public new MacroConnectionSettingsView View
		{
			get
			{
				return (MacroConnectionSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
        {
			base.AwakeFromNib();
        }

		/// <summary>
		/// The selector string must match the action connected in the nib.
		/// </summary>
		[Action("butHelpTypingMacro_Click:")]
		void ButHelpTypingMacro_Click(NSObject sender)
		{
			Managers.ActionManager.BrowseHelpTypingMacro();
		}

	}
}
