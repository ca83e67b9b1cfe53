/*
 * Dialog controller that edits an alarm value model through a password field, with both the model
 * and the editable flag exposed to key-value bindings. The constructor stores the model, the flags
 * and the connection. LoadView sets the dialog buttons before the view loads. AwakeFromNib binds
 * the field's Value, Enabled and ResourceId to this controller's exported key paths.
 * OnBeforeOKClick keeps the dialog open while the employee or the code is empty, and Release
 * removes the three bindings after the base release succeeds.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditAlarmValueViewController")]
	public class EditAlarmValueViewController : BaseViewController
	{
		[Outlet]
		private RDMPasswordView pvAlarmCode { get; set; }

		private readonly Connection connectionGateway;

		[Export("alarmValueModel")]
		public DataEntryAlarmValueModel AlarmValueModel { get; private set; }

		[Export("isEditable")]
		bool IsEditable { get; set; }

		bool IsNew { get; set; }

		public EditAlarmValueViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EditAlarmValueViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// The connection is kept only so AwakeFromNib can hand it to the password view.
		/// </summary>
		public EditAlarmValueViewController(DataEntryAlarmValueModel alarmValue, bool isNew, bool isEditable, Business.Connection connection) : base(Constants.EditAlarmValueView, NSBundle.MainBundle)
		{
			AlarmValueModel = alarmValue;
			IsNew = isNew;
			IsEditable = isEditable;
			connectionGateway = connection;
		}

		public new EditAlarmValueView View
		{
			get { return (EditAlarmValueView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvAlarmCode.ShowOptionButton = false;
			// The toggle button shows only when the field is read-only and the value is protected,
			// so an editable field never gets one.
			pvAlarmCode.ShowToggleButton = !IsEditable && AlarmValueModel.IsProtected;
			// The continuous-update option writes each keystroke into alarmValueModel.AlarmCode
			// instead of waiting for editing to end.
			pvAlarmCode.TextField.Bind("Value".ToNSString(), this, "alarmValueModel.AlarmCode", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The field is enabled when isEditable is true.
			pvAlarmCode.TextField.Bind("Enabled".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
			pvAlarmCode.TextField.Bind("ResourceId".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
			pvAlarmCode.TouchConnection = connectionGateway;
		}

		public override void LoadView()
		{
			// For an existing entry, OK reads Close and Cancel is hidden; for a new one, OK reads
			// Create and Cancel is shown.
			DialogHost.OKButton.Title = !IsNew ? UIResources.butClose : UIResources.butCreate;
			DialogHost.CancelButton.Hidden = !IsNew;

			base.LoadView();
		}

		public override bool OnBeforeOKClick()
		{
			// A null or empty employee or alarm code shows the validation message, and returning
			// false keeps the dialog open.
			if (string.IsNullOrEmpty(AlarmValueModel.Employee) || string.IsNullOrEmpty(AlarmValueModel.AlarmCode))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
				return false;
			}
			return base.OnBeforeOKClick();
		}

		public override bool Release()
		{
			// If the base release returns false, the bindings stay in place and false is passed
			// back to the caller.
			if (!base.Release())
				return false;

			// Unbinds Value, Enabled and ResourceId.
			pvAlarmCode.TextField.Unbind("Value".ToNSString());
			pvAlarmCode.TextField.Unbind("Enabled".ToNSString());
			pvAlarmCode.TextField.Unbind("ResourceId".ToNSString());

			return true;
		}
	}
}
