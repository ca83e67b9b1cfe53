/*
 * Settings editor for safe deposit box data entries, chosen through its EditorForTypeDescriptor
 * attribute. AwakeFromNib binds two password views, box number and passcode, to the data entry's
 * BoxNumber and PassCode properties. Both take their tooltip from ToolTipViewModel and their
 * activeMode from the connection model. The passcode field's enabled state is bound to the box
 * number field, which ties the two controls together.
 */
using System;
using System.Linq;
//
using Foundation;
using AppKit;
//
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
namespace Daldevel.RemoteDesktopManager
{
	[Register ("SafetyDepositSettingsViewController")]
	[EditorForTypeDescriptor(typeof(DataEntrySafeDepositConnectionTypeDescriptor))]
	public class SafetyDepositSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Called when created from unmanaged code
		/// </summary>
		public SafetyDepositSettingsViewController (IntPtr handle) : base (handle)
		{ }

		/// <summary>
		/// Called when created directly from a XIB file
		/// </summary>
		[Export ("initWithCoder:")]
		public SafetyDepositSettingsViewController (NSCoder coder) : base (coder)
		{ }

		/// <summary>
		/// Call to load from the XIB/NIB file
		/// </summary>
		public SafetyDepositSettingsViewController(IConnectionTypeDescriptor descriptor):
			base (descriptor, "SafetyDepositSettingsViewController", NSBundle.MainBundle)
		{
		}

		#region Outlets

		[Outlet]
		private RDMPasswordView pvBoxNumber {get;set;}

		[Outlet]
		private RDMPasswordView pvPasscode {get;set;}

		#endregion

		/// <summary>
		/// Disposes each password view that is set and clears its reference.
		/// </summary>
		private  void DisposeOutlets()
		{
			if (null != this.pvBoxNumber)
			{
				this.pvBoxNumber.Dispose ();
				this.pvBoxNumber = null;
			}

			if (null != this.pvPasscode)
			{
				this.pvPasscode.Dispose ();
				this.pvPasscode = null;
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>The view.</value>
		public new SafetyDepositSettingsView View
		{
			get
			{
				return (SafetyDepositSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.pvBoxNumber.ShowToggleButton = true;
			this.pvBoxNumber.ShowOptionButton = false;
			// Box number is bound two-way to BoxNumber and can be revealed with the toggle button.
			this.pvBoxNumber.TextField.Bind("stringValue", this.ConnectionModel.DataEntry, "BoxNumber", ObjectHelper.NSDictionaryEmpty);
			this.pvBoxNumber.TextField.Bind("toolTip", this, "ToolTipViewModel", ObjectHelper.NSDictionaryEmpty);
			this.pvBoxNumber.Bind("activeMode", this.ConnectionModel, "activeMode", ObjectHelper.NSDictionaryEmpty);

			// The passcode shows neither the toggle nor the option button, so it offers no control
			// to reveal its text.
			this.pvPasscode.ShowOptionButton = false;
			this.pvPasscode.ShowToggleButton = false;
			this.pvPasscode.TextField.Bind("stringValue", this.ConnectionModel.DataEntry, "PassCode", ObjectHelper.NSDictionaryEmpty);
			this.pvPasscode.TextField.Bind("toolTip", this, "ToolTipViewModel", ObjectHelper.NSDictionaryEmpty);
			// Enabled follows the box number field's hasValue key, so the passcode field's enabled
			// state changes as the box number is filled or cleared.
			this.pvPasscode.TextField.Bind("enabled", this.pvBoxNumber.TextField, "hasValue", ObjectHelper.NSDictionaryEmpty);
			this.pvPasscode.Bind("activeMode", this.ConnectionModel, "activeMode", ObjectHelper.NSDictionaryEmpty);
		}
	}
}
