/*
 * Edits the parameter settings of a command-line connection: five default values, each in its own
 * password view. Each view's text field is bound to its own default value, and the view's mode
 * follows that parameter's data type. AwakeFromNib binds the views, registers key-value observers
 * for the five data-type keys and applies the current types. ObserveValue reapplies a type when it
 * changes, and Release removes the observers. The view-command button shows the command line with
 * the five defaults substituted.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services.Mac;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CmdPrametersTabViewController")]
    public partial class CmdPrametersTabViewController : BaseSettingsViewController
    {
        public CmdPrametersTabViewController (IntPtr handle) : base (handle)
        {
        }


		[Export ("initWithCoder:")]
		public CmdPrametersTabViewController (NSCoder coder) : base (coder)
		{
		}

        public CmdPrametersTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "CmdPrametersTabViewController", NSBundle.MainBundle)
        {
        }

        public new CmdPrametersTabView View
        {
            get
            {
                return (CmdPrametersTabView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Continuous updates push every keystroke into the matching default value, so
            // butViewCommandClick sees the current text even while a field is still being edited.
            this.pvParameter1Value.TextField.Bind("value", this.ConnectionModel.Cmd, "parameter1DefaultValue", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvParameter2Value.TextField.Bind("value", this.ConnectionModel.Cmd, "parameter2DefaultValue", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvParameter3Value.TextField.Bind("value", this.ConnectionModel.Cmd, "parameter3DefaultValue", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvParameter4Value.TextField.Bind("value", this.ConnectionModel.Cmd, "parameter4DefaultValue", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvParameter5Value.TextField.Bind("value", this.ConnectionModel.Cmd, "parameter5DefaultValue", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // All five parameter views share the command line's password as their data binding;
            // only their text fields are bound to separate parameter values.
            this.pvParameter1Value.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);
            this.pvParameter2Value.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);
            this.pvParameter3Value.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);
            this.pvParameter4Value.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);
            this.pvParameter5Value.Bind("data", this.ConnectionModel.Cmd, "password", ObjectHelper.NSDictionaryEmpty);


            // Only new values are requested, so these observers fire on later changes but not on
            // registration; the explicit SetPasswordStatus calls below set the initial state. Each
            // registration is matched by a RemoveObserver in Release.
            this.ConnectionModel.Cmd.AddObserver(this, (NSString)"Parameter1DataType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, (NSString)"Parameter2DataType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, (NSString)"Parameter3DataType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, (NSString)"Parameter4DataType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, (NSString)"Parameter5DataType", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Each stored data type is cast from its enum model value to CmdParamDataType to
            // choose the view's mode.
            SetPasswordStatus(this.pvParameter1Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter1DataType.Value);
            SetPasswordStatus(this.pvParameter2Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter2DataType.Value);
            SetPasswordStatus(this.pvParameter3Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter3DataType.Value);
            SetPasswordStatus(this.pvParameter4Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter4DataType.Value);
            SetPasswordStatus(this.pvParameter5Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter5DataType.Value);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Notifications from other objects, and Cmd keys not matched below, fall through to
            // the base implementation.
            if (ofObject == this.ConnectionModel.Cmd)
            {
                // The new value arrives as an EnumValueModel under the change dictionary's new
                // key, as requested with NSKeyValueObservingOptions.New. It is read before the key
                // is matched, so any Cmd key observed by this controller must carry such a value.
                var newValue = (CmdParamDataType)((Client.Scaffolds.EnumValueModel)(change[AppkitConstants.NSKeyValueChangeNewKey])).Value;

                // These key strings must match the ones passed to AddObserver exactly, including
                // capitalization.
                if ((string)keyPath == "Parameter1DataType")
                {
                    SetPasswordStatus(this.pvParameter1Value, newValue);
                    return;
                }
                else if ((string)keyPath == "Parameter2DataType")
                {
                    SetPasswordStatus(this.pvParameter2Value, newValue);
                    return;
                }
                else if ((string)keyPath == "Parameter3DataType")
                {
                    SetPasswordStatus(this.pvParameter3Value, newValue);
                    return;
                }
                else if ((string)keyPath == "Parameter4DataType")
                {
                    SetPasswordStatus(this.pvParameter4Value, newValue);
                    return;
                }
                else if ((string)keyPath == "Parameter5DataType")
                {
                    SetPasswordStatus(this.pvParameter5Value, newValue);
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // If the base refuses the release, the observers stay registered and false is
            // returned.
            if (!base.Release())
            {
                return false;
            }
            // Removes the five observers added in AwakeFromNib, using the same key strings.
            this.ConnectionModel.Cmd.RemoveObserver(this, "Parameter1DataType", IntPtr.Zero);
            this.ConnectionModel.Cmd.RemoveObserver(this, "Parameter2DataType", IntPtr.Zero);
            this.ConnectionModel.Cmd.RemoveObserver(this, "Parameter3DataType", IntPtr.Zero);
            this.ConnectionModel.Cmd.RemoveObserver(this, "Parameter4DataType", IntPtr.Zero);
            this.ConnectionModel.Cmd.RemoveObserver(this, "Parameter5DataType", IntPtr.Zero);

            return true;
        }

        [Action("butViewCommandClick:")]
        void butViewCommandClick(NSObject sender)
        {
            // CommandLineConnector substitutes the five current default values into the command
            // line; the result is shown only when it is non-empty.
            string command = CommandLineConnector.GetNewCommandLineWithCustomParameters(this.ConnectionModel.CommandLine,
                this.ConnectionModel.Cmd.Parameter1DefaultValue,
                this.ConnectionModel.Cmd.Parameter2DefaultValue,
                this.ConnectionModel.Cmd.Parameter3DefaultValue,
                this.ConnectionModel.Cmd.Parameter4DefaultValue,
                this.ConnectionModel.Cmd.Parameter5DefaultValue);
            if (string.IsNullOrEmpty(command) == false)
            {
                Kernel.UIService.ShowMessage(command);
            }
        }


        /// <summary>
        /// Maps a parameter's data type to a view mode. Password enables entry with the text hidden
        /// and both buttons shown. PlainText enables visible entry without the buttons. Any other
        /// type disables the field and hides both buttons.
        /// </summary>
        void SetPasswordStatus(RDMPasswordView passwordView,  CmdParamDataType dataType)
        {
            if (dataType == CmdParamDataType.Password)
            {
                passwordView.TextField.Enabled = true;
                passwordView.ShowToggleButton = true;
                passwordView.ShowOptionButton = true;
                passwordView.TextField.ShowsText = false;
            }
            else if (dataType == CmdParamDataType.PlainText)
            {
                passwordView.TextField.Enabled = true;
                passwordView.TextField.ShowsText = true;
                passwordView.ShowToggleButton = false;
                passwordView.ShowOptionButton = false;
            }
            else
            {
                // The text stays visible but cannot be edited.
                passwordView.TextField.Enabled = false;
                passwordView.ShowToggleButton = false;
                passwordView.ShowOptionButton = false;
                passwordView.TextField.ShowsText = true;
            }
        }
    }
}
