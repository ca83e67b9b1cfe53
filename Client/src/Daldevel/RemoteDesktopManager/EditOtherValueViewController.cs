/*
 * A dialog controller for viewing or editing one named "other" value through a password view bound
 * to the model. IsEditable raises key-value notices under "isEditable", and AwakeFromNib uses it
 * to pick which bindings to set up. LoadView labels the buttons by whether the value is new. The
 * OK click is blocked until both name and value are filled in.
 */
using System;
using System.Linq.Extensions;
using Foundation;
using AppKit;
using Daldevel;
using ObjCRuntime;
using Client.Core;
using Daldevel.Mac.Planning;
using Kernel = Daldevel.RemoteDesktopManager.Business.RemoteDesktopManager;
using Daldevel.GuiEvent;
using Daldevel.Enums;
using Daldevel.Mac;
using Daldevel.Mac.VisualObjectModel.Binding;
using Daldevel.Mac.VisualObjectModel.Cells;
using Daldevel.Mac.VisualObjectModel.Validation;
using Daldevel.Mac.VisualObjectModel.ViewData;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditOtherValueViewController")]
	public partial class EditOtherValueViewController : BaseViewController
	{
		/// <summary>
		/// Gets the other value model.
		/// </summary>
		/// <value>The other value model.</value>
		[Export("otherValueModel")]
        public DataEntryOtherValueModel OtherValueModel { get; private set; }

        new public EditOtherValueView View
        {
            get { return (EditOtherValueView)base.View; }
        }

        /// <summary>
        /// Defaults to true, so a controller built from a handle or coder starts editable.
        /// </summary>
        bool _isEditable = true;

        [Export("isEditable")]
        bool IsEditable
        {
            get => this._isEditable;
            set
            {
                // The notices use the exported key "isEditable".
                this.WillChangeValue("isEditable");

                this._isEditable = value;

                this.DidChangeValue("isEditable");
            }
        }

        bool IsNew { get; set; }

		public EditOtherValueViewController(IntPtr handle)
			: base(handle)
		{

		}

		[Export("initWithCoder:")]
		public EditOtherValueViewController(NSCoder coder)
			: base(coder)
		{

		}

        public EditOtherValueViewController(DataEntryOtherValueModel otherValueModel, bool isNew, bool isEditable)
            : base("EditOtherValueView", NSBundle.MainBundle)
        {
            this.OtherValueModel = otherValueModel;
            this.IsNew = isNew;
            // Uses the property setter, so change notices fire even during construction.
            this.IsEditable = isEditable;
        }

        public override void AwakeFromNib()
        {
            this.pvValue.ShowOptionButton = false;

            // The toggle shows only when the field is read-only and the value is protected.
            this.pvValue.ShowToggleButton = !this.IsEditable && this.OtherValueModel.IsProtected;

            // Bindings are made before base.AwakeFromNib runs, at the end of this method.
            if (this.IsEditable)
			{
				var dic = new NSMutableDictionary();
				dic.Add(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1));
				dic.Add(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName);

				// Enabled is bound to the model's IsEditable through the negate-boolean
				// transformer, so a model value of true disables the field. Updates are
				// continuous.
				this.pvValue.TextField.Bind("Enabled", this.OtherValueModel, "IsEditable", dic);
				// Editable tracks this controller's exported "isEditable" key.
				this.pvValue.TextField.Bind("Editable", this, "isEditable", ObjectHelper.NSDictionaryEmpty);
			}
			else
			{
				// In read-only mode the text is visible only when the value is not protected.
				this.pvValue.TextField.ShowsText = !this.OtherValueModel.IsProtected;
			}

			// Value is bound in both branches, with continuous updates pushing each keystroke to
			// the model.
			this.pvValue.TextField.Bind("Value", this.OtherValueModel, "Value", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			base.AwakeFromNib();
        }

        public override void LoadView()
		{
			// A new value shows Create and Cancel; an existing one shows Close with Cancel hidden.
			DialogHost.OKButton.Title = this.IsNew ? UIResources.butCreate : UIResources.butClose;

			DialogHost.CancelButton.Hidden = !this.IsNew;
			base.LoadView();
		}

		public override bool OnBeforeOKClick()
		{
			// An empty Name or Value shows the validation message and returns false, skipping the
			// base check.
			if (String.IsNullOrEmpty(this.OtherValueModel.Name) || String.IsNullOrEmpty(this.OtherValueModel.Value))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);

				return false;
			}

			return base.OnBeforeOKClick();
		}

	}
}
