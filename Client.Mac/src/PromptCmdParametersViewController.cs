/*
 * Shows a prompt for up to five labelled command parameters, each made of a label and a
 * password-style entry field, filled from a CmdConnectionModel built in the constructor. When the
 * nib awakes, each slot whose data type is not Unused gets its field's value bound to the matching
 * parameterNValue key on this controller, gets masking chosen by whether its type is Password,
 * receives its default value and shows its label. Each unused slot is hidden instead. The view's
 * preferred height then shrinks by 32 for every hidden slot. Through the bindings, the
 * ParameterNValue properties hold what the user types.
 */
using System;
using System.Linq.Expressions;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PromptCmdParametersViewController")]
	public class PromptCmdParametersViewController : BaseViewController
	{
	    /// <summary>
	    /// Used when the controller is created from native code. This path leaves CmdModel null,
	    /// and AwakeFromNib reads it.
	    /// </summary>
	    public PromptCmdParametersViewController (nint handle) : base (handle)
	    {
	    }

	    /// <summary>
	    /// Used when the controller is unarchived. Like the handle constructor, it leaves CmdModel
	    /// unset.
	    /// </summary>
	    [Export ("initWithCoder:")]
	    public PromptCmdParametersViewController (NSCoder coder) : base (coder)
	    {
	    }

	    /// <summary>
	    /// Loads the nib named after PromptCmdParametersView from the main bundle. This is the only
	    /// constructor that sets CmdModel.
	    /// </summary>
	    public PromptCmdParametersViewController (Business.CmdConnection cmdModel, bool a) : base (nameof(PromptCmdParametersView), NSBundle.MainBundle)
	    {
	        // Wraps the business connection so AwakeFromNib can read each slot's data type, label
	        // and default value.
	        CmdModel = new CmdConnectionModel(cmdModel);
	    }

	    /// <summary>
	    /// Label outlets, one per slot, connected by the nib. Each shows its slot's label followed
	    /// by a colon, or is hidden when the slot is unused.
	    /// </summary>
	    [Outlet]
	    AppKit.NSTextField lblParameter1 { get; set; }

	    [Outlet]
	    AppKit.NSTextField lblParameter2 { get; set; }

	    [Outlet]
	    AppKit.NSTextField lblParameter3 { get; set; }

	    [Outlet]
	    AppKit.NSTextField lblParameter4 { get; set; }

	    [Outlet]
	    AppKit.NSTextField lblParameter5 { get; set; }

	    /// <summary>
	    /// Entry outlets, one per slot. The TextField of each used slot is bound to the matching
	    /// parameterNValue key.
	    /// </summary>
	    [Outlet]
	    Client.Controls.RDMPasswordView pvParameter1Value { get; set; }

	    [Outlet]
	    Client.Controls.RDMPasswordView pvParameter2Value { get; set; }

	    [Outlet]
	    Client.Controls.RDMPasswordView pvParameter3Value { get; set; }

	    [Outlet]
	    Client.Controls.RDMPasswordView pvParameter4Value { get; set; }

	    [Outlet]
	    Client.Controls.RDMPasswordView pvParameter5Value { get; set; }

	    /// <summary>
	    /// Disposes each outlet that is set and then clears it to null, so a second call finds
	    /// nothing left to dispose.
	    /// </summary>
	    void ReleaseDesignerOutlets ()
	    {
	        if (this.lblParameter1 != null) {
	            this.lblParameter1.Dispose ();
	            this.lblParameter1 = null;
	        }

	        if (this.lblParameter2 != null) {
	            this.lblParameter2.Dispose ();
	            this.lblParameter2 = null;
	        }

	        if (this.lblParameter3 != null) {
	            this.lblParameter3.Dispose ();
	            this.lblParameter3 = null;
	        }

	        if (this.lblParameter4 != null) {
	            this.lblParameter4.Dispose ();
	            this.lblParameter4 = null;
	        }

	        if (this.lblParameter5 != null) {
	            this.lblParameter5.Dispose ();
	            this.lblParameter5 = null;
	        }

	        if (this.pvParameter1Value != null) {
	            this.pvParameter1Value.Dispose ();
	            this.pvParameter1Value = null;
	        }

	        if (this.pvParameter2Value != null) {
	            this.pvParameter2Value.Dispose ();
	            this.pvParameter2Value = null;
	        }

	        if (this.pvParameter3Value != null) {
	            this.pvParameter3Value.Dispose ();
	            this.pvParameter3Value = null;
	        }

	        if (this.pvParameter4Value != null) {
	            this.pvParameter4Value.Dispose ();
	            this.pvParameter4Value = null;
	        }

	        if (this.pvParameter5Value != null) {
	            this.pvParameter5Value.Dispose ();
	            this.pvParameter5Value = null;
	        }
	    }

	    /// <summary>
	    /// Backing fields start empty, so an unused slot, which is never assigned, reads as an
	    /// empty string rather than null.
	    /// </summary>
	    private string _Parameter1Value = string.Empty;
	    private string _Parameter2Value = string.Empty;
	    private string _Parameter3Value = string.Empty;
	    private string _Parameter4Value = string.Empty;
	    private string _Parameter5Value = string.Empty;

	    /// <summary>
	    /// Exported under the key cmdModel so bindings can reach the model. The setter is private,
	    /// and only the CmdConnection constructor assigns it.
	    /// </summary>
	    [Export("cmdModel")]
	    public CmdConnectionModel CmdModel { get; private set; }

	    [Export("parameter1Value")]
	    public string Parameter1Value
	    {
	        get { return _Parameter1Value; }
	        set
	        {
	            // The will/did change notifications around the store make the bound text field
	            // redisplay when code assigns a value, such as the default set in AwakeFromNib.
	            // Parameters 2 to 5 follow the same pattern with their own keys.
	            WillChangeValue("parameter1Value");
	            _Parameter1Value = value;
	            DidChangeValue("parameter1Value");
	        }
	    }
	    [Export("parameter2Value")]
	    public string Parameter2Value
	    {
	        get { return _Parameter2Value; }
	        set
	        {
	            WillChangeValue("parameter2Value");
	            _Parameter2Value = value;
	            DidChangeValue("parameter2Value");
	        }
	    }
	    [Export("parameter3Value")]
	    public string Parameter3Value
	    {
	        get { return _Parameter3Value; }
	        set
	        {
	            WillChangeValue("parameter3Value");
	            _Parameter3Value = value;
	            DidChangeValue("parameter3Value");
	        }
	    }
	    [Export("parameter4Value")]
	    public string Parameter4Value
	    {
	        get { return _Parameter4Value; }
	        set
	        {
	            WillChangeValue("parameter4Value");
	            _Parameter4Value = value;
	            DidChangeValue("parameter4Value");
	        }
	    }
	    [Export("parameter5Value")]
	    public string Parameter5Value
	    {
	        get { return _Parameter5Value; }
	        set
	        {
	            WillChangeValue("parameter5Value");
	            _Parameter5Value = value;
	            DidChangeValue("parameter5Value");
	        }
	    }

	    /// <summary>
	    /// Narrows base.View to the concrete view type. The direct cast throws if the nib's view is
	    /// of another class.
	    /// </summary>
	    public new PromptCmdParametersView View
	    {
	        get { return (PromptCmdParametersView)base.View; }
	    }

	    public override void AwakeFromNib()
	    {
	        // Runs the base setup before the outlets are configured.
	        base.AwakeFromNib();

	        // Counts hidden slots. For example, two unused parameters give 2 here and shrink the
	        // preferred height by 64.
	        int tmp = 0;
	        // A slot counts as used for any data type other than Unused.
	        if (CmdModel.Parameter1DataType.Value != (int)CmdParamDataType.Unused)
	        {
	            // For Password, the text is masked and both the option and toggle buttons are
	            // hidden. Every other used type shows all three.
	            bool hidesText = CmdModel.Parameter1DataType.Value == (int)CmdParamDataType.Password;
	            // The binding is made before the default is assigned. The continuous-update option
	            // pushes each keystroke into parameter1Value, and the assignment below reaches the
	            // field through this binding.
	            pvParameter1Value.TextField.Bind(Extensions.ToNSString("value"), this, "parameter1Value",
	                NSDictionary.FromObjectAndKey((NSObject) NSNumber.FromBoolean(true),
	                    (NSObject) AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
	            pvParameter1Value.ShowOptionButton = !hidesText;
	            pvParameter1Value.ShowToggleButton = !hidesText;
	            pvParameter1Value.TextField.ShowsText = !hidesText;
	            // Goes through the property setter, so its change notification fills the bound
	            // field with the default.
	            Parameter1Value = CmdModel.Parameter1DefaultValue;

	            // A label such as Port is displayed as Port:.
	            lblParameter1.StringValue = CmdModel.Parameter1Label + ":";
	        }
	        else
	        {
	            // Hides both controls of the slot and counts the slot toward the height reduction.
	            lblParameter1.Hidden = true;
	            pvParameter1Value.Hidden = true;
	            tmp++;
	        }

	        // Slots 2 to 5 repeat slot 1's steps, each with its own key, outlets and model
	        // members.
	        if (CmdModel.Parameter2DataType.Value != (int)CmdParamDataType.Unused)
	        {
	            bool hidesText = CmdModel.Parameter2DataType.Value == (int)CmdParamDataType.Password;
	            pvParameter2Value.TextField.Bind(Extensions.ToNSString("value"), this, "parameter2Value",
	                NSDictionary.FromObjectAndKey((NSObject) NSNumber.FromBoolean(true),
	                    (NSObject) AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
	            pvParameter2Value.ShowOptionButton = !hidesText;
	            pvParameter2Value.ShowToggleButton = !hidesText;
	            pvParameter2Value.TextField.ShowsText = !hidesText;
	            Parameter2Value = CmdModel.Parameter2DefaultValue;

	            lblParameter2.StringValue = CmdModel.Parameter2Label + ":";
	        }
	        else
	        {
	            lblParameter2.Hidden = true;
	            pvParameter2Value.Hidden = true;
	            tmp++;
	        }

	        if (CmdModel.Parameter3DataType.Value != (int)CmdParamDataType.Unused)
	        {
	            bool hidesText = CmdModel.Parameter3DataType.Value == (int)CmdParamDataType.Password;
	            pvParameter3Value.TextField.Bind(Extensions.ToNSString("value"), this, "parameter3Value",
	                NSDictionary.FromObjectAndKey((NSObject) NSNumber.FromBoolean(true),
	                    (NSObject) AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
	            pvParameter3Value.ShowOptionButton = !hidesText;
	            pvParameter3Value.ShowToggleButton = !hidesText;
	            pvParameter3Value.TextField.ShowsText = !hidesText;
	            Parameter3Value = CmdModel.Parameter3DefaultValue;

	            lblParameter3.StringValue = CmdModel.Parameter3Label + ":";
	        }
	        else
	        {
	            lblParameter3.Hidden = true;
	            pvParameter3Value.Hidden = true;
	            tmp++;
	        }

	        if (CmdModel.Parameter4DataType.Value != (int)CmdParamDataType.Unused)
	        {
	            bool hidesText = CmdModel.Parameter4DataType.Value == (int)CmdParamDataType.Password;
	            pvParameter4Value.TextField.Bind(Extensions.ToNSString("value"), this, "parameter4Value",
	                NSDictionary.FromObjectAndKey((NSObject) NSNumber.FromBoolean(true),
	                    (NSObject) AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
	            pvParameter4Value.ShowOptionButton = !hidesText;
	            pvParameter4Value.ShowToggleButton = !hidesText;
	            pvParameter4Value.TextField.ShowsText = !hidesText;
	            Parameter4Value = CmdModel.Parameter4DefaultValue;

	            lblParameter4.StringValue = CmdModel.Parameter4Label + ":";
	        }
	        else
	        {
	            lblParameter4.Hidden = true;
	            pvParameter4Value.Hidden = true;
	            tmp++;
	        }

	        if (CmdModel.Parameter5DataType.Value != (int)CmdParamDataType.Unused)
	        {
	            bool hidesText = CmdModel.Parameter5DataType.Value == (int)CmdParamDataType.Password;
	            pvParameter5Value.TextField.Bind(Extensions.ToNSString("value"), this, "parameter5Value",
	                NSDictionary.FromObjectAndKey((NSObject) NSNumber.FromBoolean(true),
	                    (NSObject) AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
	            pvParameter5Value.ShowOptionButton = !hidesText;
	            pvParameter5Value.ShowToggleButton = !hidesText;
	            pvParameter5Value.TextField.ShowsText = !hidesText;
	            Parameter5Value = CmdModel.Parameter5DefaultValue;

	            lblParameter5.StringValue = CmdModel.Parameter5Label + ":";
	        }
	        else
	        {
	            lblParameter5.Hidden = true;
	            pvParameter5Value.Hidden = true;
	            tmp++;
	        }

	        // Keeps the frame width and lowers the height by 32 per hidden slot. With all five
	        // slots used, the size equals the nib frame; with none used, it is 160 smaller.
	        View.PreferredSize = new CGSize(View.Frame.Width, View.Frame.Height - (tmp * 32));
	    }
	}
}
