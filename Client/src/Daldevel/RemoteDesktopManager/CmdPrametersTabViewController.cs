/*
 * Controls the parameters tab of a command-line connection, which has five parameter value fields.
 * AwakeFromNib binds each field's text to Cmd.ParameterNValue and the view to
 * ConnectionModel.ParameterNValue. It then registers key-value observers on each
 * ParameterNDataType and sets each field's initial look. ObserveValue reapplies the look whenever
 * a data type changes, and Release removes those observers. The observers are added in
 * AwakeFromNib and must be removed by Release before the controller goes away. A separate button
 * previews the command line built from the parameters' default values.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Foundation;
    using AppKit;
    using Client;
    using Client.Controls;
    using System;

    [Register("CmdPrametersTabViewController")]
    public class CmdPrametersTabViewController : BaseSettingsViewController
    {
        public CmdPrametersTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CmdPrametersTabViewController(NSCoder coder) : base(coder)
        {
        }

        public CmdPrametersTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(CmdPrametersTabViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Outlet N pairs with the ParameterN properties, and that numbering must stay the same
        /// across the bindings, the observer registrations and the ObserveValue switch, or a field
        /// reacts to the wrong parameter.
        /// </summary>
        [Outlet]
        private RDMPasswordView pvParameter1Value { get; set; }

        [Outlet]
        private RDMPasswordView pvParameter2Value { get; set; }

        [Outlet]
        private RDMPasswordView pvParameter3Value { get; set; }

        [Outlet]
        private RDMPasswordView pvParameter4Value { get; set; }

        [Outlet]
        private RDMPasswordView pvParameter5Value { get; set; }

        public new CmdPrametersTabView View
        {
            get { return (CmdPrametersTabView)base.View; }
        }

        [Action("butViewCommandClick:")]
        private void butViewCommandClick(NSObject sender)
        {
            // The preview is built from the command line and the five ParameterNDefaultValue
            // properties, not from the ParameterNValue fields that the text fields edit.
            string s = CommandLineConnector.GetNewCommandLineWithCustomParameters(this.ConnectionModel.CommandLine,
                                                                                  this.ConnectionModel.Cmd.Parameter1DefaultValue,
                                                                                  this.ConnectionModel.Cmd.Parameter2DefaultValue,
                                                                                  this.ConnectionModel.Cmd.Parameter3DefaultValue,
                                                                                  this.ConnectionModel.Cmd.Parameter4DefaultValue,
                                                                                  this.ConnectionModel.Cmd.Parameter5DefaultValue);
            // A null or empty result shows no message at all.
            if (!string.IsNullOrEmpty(s))
            {
                Kernel.UIService.ShowMessage(s);
            }
        }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and nulled on its own, so a missing outlet does not stop the
            // others from being released.
            if (this.pvParameter1Value != null)
            {
                this.pvParameter1Value.Dispose();
                this.pvParameter1Value = null;
            }

            if (this.pvParameter2Value != null)
            {
                this.pvParameter2Value.Dispose();
                this.pvParameter2Value = null;
            }

            if (this.pvParameter3Value != null)
            {
                this.pvParameter3Value.Dispose();
                this.pvParameter3Value = null;
            }

            if (this.pvParameter4Value != null)
            {
                this.pvParameter4Value.Dispose();
                this.pvParameter4Value = null;
            }

            if (this.pvParameter5Value != null)
            {
                this.pvParameter5Value.Dispose();
                this.pvParameter5Value = null;
            }
        }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Continuous updates push every keystroke into the matching Cmd.ParameterNValue
            // instead of waiting for editing to end.
            this.pvParameter1Value
                .TextField
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel.Cmd, nameof(this.ConnectionModel.Cmd.Parameter1Value), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvParameter2Value
                .TextField
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel.Cmd, nameof(this.ConnectionModel.Cmd.Parameter2Value), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvParameter3Value
                .TextField
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel.Cmd, nameof(this.ConnectionModel.Cmd.Parameter3Value), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvParameter4Value
                .TextField
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel.Cmd, nameof(this.ConnectionModel.Cmd.Parameter4Value), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvParameter5Value
                .TextField
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel.Cmd, nameof(this.ConnectionModel.Cmd.Parameter5Value), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            
            
            // A second binding on the view itself links it to the matching
            // ConnectionModel.ParameterNValue, with no binding options.
            this.pvParameter1Value
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel, nameof(this.ConnectionModel.Parameter1Value), ObjectHelper.NSDictionaryEmpty);
            
            this.pvParameter2Value
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel, nameof(this.ConnectionModel.Parameter2Value), ObjectHelper.NSDictionaryEmpty);
            
            this.pvParameter3Value
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel, nameof(this.ConnectionModel.Parameter3Value), ObjectHelper.NSDictionaryEmpty);
           
            this.pvParameter4Value
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel, nameof(this.ConnectionModel.Parameter4Value), ObjectHelper.NSDictionaryEmpty);
            
            this.pvParameter5Value
                .Bind(AppkitConstants.ValueKey, this.ConnectionModel, nameof(this.ConnectionModel.Parameter5Value), ObjectHelper.NSDictionaryEmpty);


            // The New option makes each notification carry the new value under
            // NSKeyValueChangeNewKey, which ObserveValue reads. Release removes these observers
            // with the same key paths and a zero context.
            this.ConnectionModel.Cmd.AddObserver(this, nameof(this.ConnectionModel.Cmd.Parameter1DataType), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, nameof(this.ConnectionModel.Cmd.Parameter2DataType), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, nameof(this.ConnectionModel.Cmd.Parameter3DataType), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, nameof(this.ConnectionModel.Cmd.Parameter4DataType), NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Cmd.AddObserver(this, nameof(this.ConnectionModel.Cmd.Parameter5DataType), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Observers fire only on later changes, so the current data types are applied here
            // once. Each EnumValueModel.Value is cast to CmdParamDataType.
            this.UpdateParamTextField(this.pvParameter1Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter1DataType.Value);
            this.UpdateParamTextField(this.pvParameter2Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter2DataType.Value);
            this.UpdateParamTextField(this.pvParameter3Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter3DataType.Value);
            this.UpdateParamTextField(this.pvParameter4Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter4DataType.Value);
            this.UpdateParamTextField(this.pvParameter5Value, (CmdParamDataType)this.ConnectionModel.Cmd.Parameter5DataType.Value);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change,
                                          nint context)
        {
            // Only notifications from Cmd are handled here; notifications from any other object go
            // to the base implementation.
            if (ofObject == this.ConnectionModel.Cmd)
            {
                // This relies on the new value being an EnumValueModel whose Value converts to
                // CmdParamDataType, matching the type read in AwakeFromNib.
                var type = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
                var enumVal = (CmdParamDataType)(type.Value);
                // The key path is matched against the property names registered in AwakeFromNib. A
                // match updates the paired field and returns without calling base, while an
                // unmatched key path on Cmd falls through to base.
                switch ((string)keyPath)
                {
                    case nameof(this.ConnectionModel.Cmd.Parameter1DataType)
                        :
                        this.UpdateParamTextField(this.pvParameter1Value, enumVal);
                        return;
                    case nameof(this.ConnectionModel.Cmd.Parameter2DataType)
                        :
                        this.UpdateParamTextField(this.pvParameter2Value, enumVal);
                        return;
                    case nameof(this.ConnectionModel.Cmd.Parameter3DataType)
                        :
                        this.UpdateParamTextField(this.pvParameter3Value, enumVal);
                        return;
                    case nameof(this.ConnectionModel.Cmd.Parameter4DataType)
                        :
                        this.UpdateParamTextField(this.pvParameter4Value, enumVal);
                        return;
                    case nameof(this.ConnectionModel.Cmd.Parameter5DataType)
                        :
                        this.UpdateParamTextField(this.pvParameter5Value, enumVal);
                        return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // Observers are removed only when the base release succeeds; otherwise nothing is
            // unregistered and false is returned.
            if (base.Release())
            {
                
                this.ConnectionModel.Cmd.RemoveObserver(this, nameof(this.ConnectionModel.Cmd.Parameter1DataType), IntPtr.Zero);
                this.ConnectionModel.Cmd.RemoveObserver(this, nameof(this.ConnectionModel.Cmd.Parameter2DataType), IntPtr.Zero);
                this.ConnectionModel.Cmd.RemoveObserver(this, nameof(this.ConnectionModel.Cmd.Parameter3DataType), IntPtr.Zero);
                this.ConnectionModel.Cmd.RemoveObserver(this, nameof(this.ConnectionModel.Cmd.Parameter4DataType), IntPtr.Zero);
                this.ConnectionModel.Cmd.RemoveObserver(this, nameof(this.ConnectionModel.Cmd.Parameter5DataType), IntPtr.Zero);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a data type to one of three looks. TextPassword gives an enabled, masked field with
        /// the toggle and option buttons shown. Text gives an enabled, plain field with both
        /// buttons hidden. Any other value gives a disabled, plain field without buttons. For
        /// example, switching parameter 2 from Text to TextPassword hides its text and shows the
        /// toggle button.
        /// </summary>
        private void UpdateParamTextField(RDMPasswordView pPasswordView, CmdParamDataType pType)
        {
            if (pType == CmdParamDataType.TextPassword)
            {
                pPasswordView.TextField.Enabled = true;
                pPasswordView.ShowToggleButton = true;
                pPasswordView.ShowOptionButton = true;
                pPasswordView.TextField.ShowsText = false;
            }
            else if (pType == CmdParamDataType.Text)
            {
                pPasswordView.TextField.Enabled = true;
                pPasswordView.TextField.ShowsText = true;
                pPasswordView.ShowToggleButton = false;
                pPasswordView.ShowOptionButton = false;
            }
            else
            {
                // This branch covers every type other than the two text kinds, so the value cannot
                // be edited here.
                pPasswordView.TextField.Enabled = false;
                pPasswordView.ShowToggleButton = false;
                pPasswordView.ShowOptionButton = false;
                pPasswordView.TextField.ShowsText = true;
            }
        }
    }
}
