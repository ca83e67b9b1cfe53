/*
 * A sheet controller that edits or shows one door code value. It binds the password field's text
 * two-way to the model's doorCode and updates on every keystroke. It enables the field from
 * isEditable and takes the text colour from the model. OK needs both a location and a code.
 * Release removes the three bindings that AwakeFromNib sets up.
 */
using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditDoorCodeValueViewController")]
	public class EditDoorCodeValueViewController : BaseViewController
	{
		#region Fields

		readonly Connection ConnectionModel;

		#endregion

		#region Outlets

		[Outlet]
		Client.Controls.RDMPasswordView pvDoorCode { get; set; }

		#endregion

		#region Constructors

		public EditDoorCodeValueViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EditDoorCodeValueViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// isNew sets the button labels in LoadView. isEditable enables the field and, when false,
		/// allows the reveal toggle.
		/// </summary>
		public EditDoorCodeValueViewController(DataEntryDoorCodeValueModel doorCodeValue, bool isNew, bool isEditable, Connection connection) : base("EditDoorCodeValueView_" + Desktop.CurrentOSName, NSBundle.MainBundle)
		{
			this.DoorCodeValueModel = doorCodeValue;
			this.IsNew = isNew;
			this.IsEditable = isEditable;
			this.ConnectionModel = connection;
		}

		#endregion

		#region Properties

		[Export("doorCodeValueModel")]
		public DataEntryDoorCodeValueModel DoorCodeValueModel { get; private set; }

		new public EditDoorCodeValueView View { get { return (EditDoorCodeValueView)base.View; } }

		/// <summary>
		/// Exported under this key so the field's enabled binding can observe it.
		/// </summary>
		[Export("isEditable")]
		bool IsEditable { get; set; }

		bool IsNew { get; set; }

		#endregion

		#region Base Class Overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.pvDoorCode.ShowOptionButton = false;
			// The toggle shows only in read-only mode and only when the model is protected. For
			// example, isEditable true gives false whatever IsProtected is.
			this.pvDoorCode.ShowToggleButton = !this.IsEditable ? this.DoorCodeValueModel.IsProtected : false;

			// Continuous updates write each keystroke straight into the shared model, not just
			// when editing ends.
			this.pvDoorCode.TextField.Bind("Value".ToNSString(), this, "doorCodeValueModel.doorCode", NSDictionary.FromObjectAndKey(NSObject.FromObject(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The field is enabled when isEditable is true.
			this.pvDoorCode.TextField.Bind("enabled".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);

			this.pvDoorCode.TextField.Bind("textColor".ToNSString(), this, "doorCodeValueModel.textColor", ObjectHelper.NSDictionaryEmpty);

			// Hands the connection to the password control before the user interacts with it.
			this.pvDoorCode.TouchConnection = ConnectionModel;
		}

		public override void LoadView()
		{
			base.LoadView();

            // A new value shows Create together with Cancel. An existing one shows Close and hides
            // Cancel, so dismissing keeps whatever the binding has already written.
            this.DialogHost.OKButton.Title = this.IsNew ? UIResources.butCreate : UIResources.butClose;

            this.DialogHost.CancelButton.Hidden = !this.IsNew;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Null and empty strings both fail. Either missing field shows the message and keeps
			// OK from succeeding.
			if (string.IsNullOrEmpty(this.DoorCodeValueModel.DoorLocation) || string.IsNullOrEmpty(this.DoorCodeValueModel.DoorCode))
			{
				Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.PleaseEnterTheNameAndValue);
				return false;
			}

			return true;
		}

		public override bool Release()
		{
			// If the base release fails, the bindings are left in place.
			if (!base.Release())
			{
				return false;
			}

			// Unbinds Value, enabled and textColor.
			this.pvDoorCode.TextField.Unbind("Value".ToNSString());
			this.pvDoorCode.TextField.Unbind("enabled".ToNSString());
			this.pvDoorCode.TextField.Unbind("textColor".ToNSString());

			return true;
		}
		#endregion
	}
}
