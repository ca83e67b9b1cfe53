/*
 * Settings editor for passport data entries, chosen through its EditorForTypeDescriptor attribute.
 * After the nib loads, AwakeFromNib binds a single password view to the connection model, so the
 * passport number is read and written through Cocoa bindings rather than handler code. The field's
 * value goes to the data entry's PassportNumberField, its tooltip comes from ToolTipViewModel, and
 * its activeMode follows the connection model.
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
	[Register ("PassportSettingsViewController")]
	[EditorForTypeDescriptor(typeof(DataEntryPassportConnectionTypeDescriptor))]
	public class PassportSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Called when created from unmanaged code
		/// </summary>
		public PassportSettingsViewController (IntPtr handle) : base (handle)
		{ }

		/// <summary>
		/// Called when created directly from a XIB file
		/// </summary>
		[Export ("initWithCoder:")]
		public PassportSettingsViewController (NSCoder coder) : base (coder)
		{ }

		/// <summary>
		/// Call to load from the XIB/NIB file
		/// </summary>
		public PassportSettingsViewController(IConnectionTypeDescriptor descriptor):
			base (descriptor, "PassportSettingsViewController", NSBundle.MainBundle)
		{
		}

		#region Outlets

		[Outlet]
		private RDMPasswordView pvPassportNumber {get;set;}

		#endregion

		/// <summary>
		/// Disposes the password view if set and clears the reference so later calls do nothing.
		/// </summary>
		private  void DisposeOutlets()
		{
			if (null != this.pvPassportNumber)
			{
				this.pvPassportNumber.Dispose ();
				this.pvPassportNumber = null;
			}
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <value>The view.</value>
		public new PassportSettingsView View
		{
			get
			{
				return (PassportSettingsView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The number can be shown or masked with the toggle button; the option button is
			// hidden.
			this.pvPassportNumber.ShowToggleButton = true;
			this.pvPassportNumber.ShowOptionButton = false;
			// Two-way binding: edits in the text field update PassportNumberField on the data
			// entry, and changes to the model refresh the field.
			this.pvPassportNumber.TextField.Bind("stringValue", this.ConnectionModel.DataEntry, "PassportNumberField", ObjectHelper.NSDictionaryEmpty);
			this.pvPassportNumber.TextField.Bind("toolTip", this, "ToolTipViewModel", ObjectHelper.NSDictionaryEmpty);
			this.pvPassportNumber.Bind("activeMode", this.ConnectionModel, "activeMode", ObjectHelper.NSDictionaryEmpty);
		}
	}
}
