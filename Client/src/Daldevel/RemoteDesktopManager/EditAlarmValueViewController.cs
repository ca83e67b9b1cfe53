/*
 * A dialog controller for viewing or editing one alarm value, with its code shown in a password
 * view. The constructor stores the model, the new and editable flags and a connection. LoadView
 * labels the dialog buttons before the nib loads, and AwakeFromNib binds the password field to the
 * model and to IsEditable. The OK click is refused until both employee and alarm code are filled
 * in. Release drops the three bindings, but only after the base release succeeds.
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
	[Register("EditAlarmValueViewController")]
	public partial class EditAlarmValueViewController : BaseViewController
	{
		/// <summary>
		/// Gets the alarm value model.
		/// </summary>
		/// <value>The alarm value model.</value>
		[Export("alarmValueModel")]
	    public DataEntryAlarmValueModel AlarmValueModel { get; private set; }

	    /// <summary>
	    /// Narrows the base view to the nib's EditAlarmValueView type.
	    /// </summary>
	    new public EditAlarmValueView View
	    {
	        get { return (EditAlarmValueView)base.View; }
	    }

		[Export("isEditable")]
		bool IsEditable { get; set; }

		bool IsNew { get; set; }

		/// <summary>
		/// Passed to the password view in AwakeFromNib as its TouchConnection.
		/// </summary>
		private readonly Connection _connection;

		public EditAlarmValueViewController(IntPtr handle)
			: base(handle)
		{

		}

		[Export("initWithCoder:")]
		public EditAlarmValueViewController(NSCoder coder)
			: base(coder)
		{

		}

        public EditAlarmValueViewController(DataEntryAlarmValueModel alarmValue, bool isNew, bool isEditable, Connection connection)
            : base("EditAlarmValueView", NSBundle.MainBundle)
        {
            this.AlarmValueModel = alarmValue;
            this.IsNew = isNew;
            this.IsEditable = isEditable;
            this._connection = connection;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The toggle appears only for a read-only, protected value: IsEditable false and
            // IsProtected true show it, while any editable value hides it.
            this.pvAlarmCode.ShowOptionButton = false;

            this.pvAlarmCode.ShowToggleButton = !this.IsEditable && this.AlarmValueModel.IsProtected;

            // The Value binding targets the model's alarm code, with
            // continuous updates so each keystroke is pushed at once.
            this.pvAlarmCode.TextField.Bind("Value", this, "alarmValueModel.AlarmCode", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The field is enabled when IsEditable is true.
            this.pvAlarmCode.TextField.Bind("Enabled", this, "IsEditable", ObjectHelper.NSDictionaryEmpty);

            // Binds Editable to the same flag as Enabled, so the two states stay in step.
            this.pvAlarmCode.TextField.Bind("Editable", this, "IsEditable", ObjectHelper.NSDictionaryEmpty);

            this.pvAlarmCode.TouchConnection = this._connection;
        }

        public override void LoadView()
		{
			// A new value gets Create with Cancel visible; an existing one gets only a Close
			// button. This runs before base.LoadView so the labels are set when the view loads.
			DialogHost.OKButton.Title = this.IsNew ? UIResources.butCreate : UIResources.butClose;

			DialogHost.CancelButton.Hidden = !this.IsNew;
			base.LoadView();
		}

		public override bool OnBeforeOKClick()
		{
			// Both Employee and AlarmCode must be non-empty; otherwise the message is shown and
			// false is returned without calling the base check.
			if (String.IsNullOrEmpty(this.AlarmValueModel.Employee) || String.IsNullOrEmpty(this.AlarmValueModel.AlarmCode))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
				return false;
			}

			return base.OnBeforeOKClick();
		}

	    public override bool Release()
	    {
	        // If the base release fails, the bindings are left in place and false is passed on.
	        if (!base.Release())
	        {
	            return false;
	        }

	        // Unbinds Value, Enabled and Editable.
	        this.pvAlarmCode.TextField.Unbind("Value");
	        this.pvAlarmCode.TextField.Unbind("Enabled");
	        this.pvAlarmCode.TextField.Unbind("Editable");
            return true;
	    }
	}
}
