/*
 * A sheet view and controller for creating, editing or viewing one door-code value. The
 * constructor stores the model, the flags and the connection. LoadView sets the dialog buttons
 * from IsNew, and AwakeFromNib binds the password field to the model through the names exported to
 * Cocoa. OnBeforeOKClick requires both a location and a code. Release removes the three bindings.
 */
using System;

using Foundation;
using AppKit;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager {

	[Register ("EditDoorCodeValueView")]
	public class EditDoorCodeValueView : BaseView {

		public EditDoorCodeValueView (IntPtr handle) : base (handle) {}
		
		[Export ("initWithCoder:")]
		public EditDoorCodeValueView (NSCoder coder) : base (coder) {}
	}
	
	[Register ("EditDoorCodeValueViewController")]
	public class EditDoorCodeValueViewController : BaseViewController {

		/// <summary>
		/// Kept only to be handed to the password view as its TouchConnection.
		/// </summary>
		private readonly Connection connection;
		/// <summary>
		/// The Export names make these properties reachable by Cocoa bindings; the key paths in
		/// AwakeFromNib depend on them.
		/// </summary>
		[Export ("doorCodeValueModel")]
		public DataEntryDoorCodeValueModel DoorCodeValueModel { get; private set; }
		[Export ("isEditable")]
		private bool IsEditable { get; set; }
		/// <summary>
		/// Read only in LoadView to choose the button layout.
		/// </summary>
		private bool IsNew { get; set; }

		[Outlet]
		private RDMPasswordView pvDoorCode { get; set; }

		#region Constructors

		// Called when created from unmanaged code
		public EditDoorCodeValueViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public EditDoorCodeValueViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public EditDoorCodeValueViewController (DataEntryDoorCodeValueModel doorCodeValue, bool isNew, bool isEditable, Connection connection) : base ("EditDoorCodeValueView", NSBundle.MainBundle)
		{
			this.DoorCodeValueModel = doorCodeValue;
			this.IsNew = isNew;
			this.IsEditable = isEditable;
			this.connection = connection;
		}
		
		#endregion

		//strongly typed view accessor
		public new EditDoorCodeValueView View {
			get {
				return (EditDoorCodeValueView)base.View;
			}
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			
			pvDoorCode.ShowOptionButton = false;
			// The toggle appears only for a protected value opened read-only; in edit mode it is
			// hidden even when the value is protected.
			pvDoorCode.ShowToggleButton = !IsEditable && DoorCodeValueModel.IsProtected;
			// Continuous updates write each keystroke into the model, so OnBeforeOKClick checks
			// the current text.
			pvDoorCode.TextField.Bind("value", this, "doorCodeValueModel.doorCode", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
			// Editability is the negation of isProtected, so a protected code cannot be typed
			// over.
			pvDoorCode.TextField.Bind("editable", this, "doorCodeValueModel.isProtected", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
			// Tied to isEditable, which is false when the sheet is opened for viewing.
			pvDoorCode.TextField.Bind("enabled", this, "isEditable", ObjectHelper.NSDictionaryEmpty);
			pvDoorCode.TouchConnection = connection;
		}

		public override void LoadView ()
		{
			base.LoadView ();

			// With Cancel hidden for existing values, the sheet closes only through OK, which
			// still runs the validation below.
			DialogHost.OKButton.Title = IsNew ? UIResources.butCreate : UIResources.butClose;
			DialogHost.CancelButton.Hidden = !IsNew;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) {
				return false;
			}

			// Null and empty strings are both rejected; the message is shown and false keeps the
			// sheet open.
			if (string.IsNullOrEmpty (DoorCodeValueModel.DoorLocation) || string.IsNullOrEmpty (DoorCodeValueModel.DoorCode)) {
				Kernel.UIService.ShowValidationMessage (MsgResources.PleaseEnterTheNameAndValue);
				return false;
			}

			return true;
		}

		public override bool Release ()
		{
			// If the base release refuses, the bindings are left in place.
			if (!base.Release ()) {
				return false;
			}

			pvDoorCode.TextField.Unbind ("value");
			pvDoorCode.TextField.Unbind ("editable");
			pvDoorCode.TextField.Unbind ("enabled");
			return true;
		}

		void ReleaseDesignerOutlets ()
		{
			if (pvDoorCode != null) {
				pvDoorCode.Dispose ();
				pvDoorCode = null;
			}
		}
	}
}
