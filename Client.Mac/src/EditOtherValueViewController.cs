/*
 * Dialog controller that edits a name and value model through a password field. The constructor
 * stores the model and flags. LoadView labels the dialog buttons. AwakeFromNib picks the bindings
 * by editability, and OnBeforeOKClick rejects an empty name or value.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditOtherValueViewController")]
	public class EditOtherValueViewController : BaseViewController
	{
		[Outlet]
		private RDMPasswordView pvValue { get; set; }

		[Export("otherValueModel")]
		public DataEntryOtherValueModel OtherValueModel { get; private set; }

		/// <summary>
		/// The field defaults to true until the constructor assigns the caller's value.
		/// </summary>
		private bool isEditable = true;

		[Export("isEditable")]
		bool IsEditable
		{
			get { return isEditable; }
			set
			{
				// The Will and Did change calls notify key-value observers, so anything bound to
				// isEditable sees each new value.
				WillChangeValue("isEditable");
				isEditable = value;
				DidChangeValue("isEditable");
			}
		}

		bool IsNew { get; set; }

		public EditOtherValueViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EditOtherValueViewController(NSCoder coder) : base(coder) { }

		public EditOtherValueViewController(DataEntryOtherValueModel otherValueModel, bool isNew, bool isEditable) : base(Constants.EditOtherValueView, NSBundle.MainBundle)
		{
			OtherValueModel = otherValueModel;
			IsNew = isNew;
			IsEditable = isEditable;
		}

		public new EditOtherValueView View
		{
			get { return (EditOtherValueView)base.View; }
		}

		public override void AwakeFromNib()
		{
			pvValue.ShowOptionButton = false;
			// The toggle button shows only when the field is read-only and the value is protected.
			pvValue.ShowToggleButton = IsEditable ? false : OtherValueModel.IsProtected;

			if (IsEditable)
			{
				var options = new NSMutableDictionary();
				options.Add(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1));
				// The negate transformer inverts IsProtected, so the field is enabled only while
				// the model is not protected, and it follows later changes to that flag.
				options.Add(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName);
				pvValue.TextField.Bind("Enabled".ToNSString(), OtherValueModel, "IsProtected", options);
				pvValue.TextField.Bind("ResourceId".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
			} 
			else
			{
				// The read-only path uses no Enabled binding; the text is hidden when the value is
				// protected and shown otherwise.
				pvValue.TextField.ShowsText = !OtherValueModel.IsProtected;
			}

			// The Value binding targets the model directly in both cases and updates it on every
			// keystroke.
			pvValue.TextField.Bind("Value".ToNSString(), OtherValueModel, "Value", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			base.AwakeFromNib();
		}

		public override void LoadView()
		{
			// An existing entry gets Close with Cancel hidden; a new entry gets Create with Cancel
			// visible.
			DialogHost.OKButton.Title = !IsNew ? UIResources.butClose : UIResources.butCreate;
			DialogHost.CancelButton.Hidden = !IsNew;

            base.LoadView();
		}

		public override bool OnBeforeOKClick()
		{
			// A null or empty name or value shows the validation message, and returning false
			// keeps the dialog open.
			if (string.IsNullOrEmpty(OtherValueModel.Name) || string.IsNullOrEmpty(OtherValueModel.Value))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
				return false;
			}

			return base.OnBeforeOKClick();
		}
	}
}
