/*
 * Edits one mandatory property rule: which property it is and optional minimum and maximum
 * lengths. The constructor builds a MandatoryPropertyEntityModel, exposed to bindings as
 * "mandatoryProperty". That model is seeded from the edited entity when one is given and told
 * which properties other rules already use. The properties button runs the picker as a sheet with
 * the same inputs and copies the chosen property and its name back. On OK, lengths are checked
 * when limiting is on, or cleared when it is off.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Foundation;
using Newtonsoft.Json;
using ObjCRuntime;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

[Register("MandatoryPropertySettingsViewController")]
public class MandatoryPropertySettingsViewController : Client.BaseViewController
{
    private NSPopover popover = new NSPopover();
    private readonly MandatoryPropertyEntity property;
    private readonly ConnectionType connectionType;
    private readonly MandatoryPropertyEntity[] currentProperties;
    /// <summary>
    /// Bound checkbox state; AwakeFromNib derives it from whether either stored length is positive.
    /// </summary>
    private bool limitPropertyLength = false;
    /// <summary>
    /// Replaced with a new picker on every button click.
    /// </summary>
    private MandatoryPropertyPickerViewController propertyPickerController = null;

    private string propertyTitle;

    public MandatoryPropertySettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export ("initWithCoder:")]
    public MandatoryPropertySettingsViewController (NSCoder coder) : base (coder)
    {
    }

    public MandatoryPropertySettingsViewController(ConnectionEngine engine, MandatoryPropertyEntity[] currentProperties, ConnectionType connectionType, MandatoryPropertyEntity property = null) : base(engine, "MandatoryPropertySettingsView", NSBundle.MainBundle)
    {
        // Example: current rules [ProtocolPort, ProtocolDomain] while editing ProtocolPort gives
        // [ProtocolDomain]; null currentProperties gives an empty array.
        MandatoryProperty = new MandatoryPropertyEntityModel(engine, new MandatoryPropertyEntity())
        {
            ExcludedMandatoryProperties = currentProperties?.Select(a => a.Property).Where(prop => property == null || prop != property.Property).ToArray() ?? Array.Empty<MandatoryProperty>()
        };
        this.connectionType = connectionType;
        this.currentProperties = currentProperties;
        this.property = property;

        // A null property means a new rule, which keeps the blank entity's defaults and an empty
        // title.
        if (property != null)
        {
            MandatoryProperty.MandatoryPropertyEntity.Property = property.Property;
            MandatoryProperty.MandatoryPropertyEntity.MinimumLength = property.MinimumLength;
            MandatoryProperty.MandatoryPropertyEntity.MaximumLength = property.MaximumLength;
            PropertyTitle = property.PropertyName;
        }
        else
        {
            PropertyTitle = string.Empty;
        }
    }

    [Export("mandatoryProperty")]
    public MandatoryPropertyEntityModel MandatoryProperty { get; }

    public new MandatoryPropertySettingsView View => (MandatoryPropertySettingsView)base.View;

    /// <summary>
    /// Bound to the length-limit checkbox; the notifications keep bound controls in step.
    /// </summary>
    [Export("limitPropertyLength")]
    bool LimitPropertyLength
    {
        get => this.limitPropertyLength;
        set
        {
            WillChangeValue("limitPropertyLength");
            this.limitPropertyLength = value;
            DidChangeValue("limitPropertyLength");
        }
    }

    /// <summary>
    /// Bound display name of the chosen property, updated after each successful pick.
    /// </summary>
    [Export("propertyTitle")]
    string PropertyTitle
    {
        get => this.propertyTitle;
        set
        {
            WillChangeValue("propertyTitle");
            this.propertyTitle = value;
            DidChangeValue("propertyTitle");
        }
    }

    [Outlet]
    NSButton butProperties { get; set; }

    [Outlet]
    Client.HeaderView hvView { get; set; }

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        hvView.Title = UIResources.gbMandatoryPropertySettings;

        if (DialogHost != null)
        {
            // With no available properties reported by the model, OK is disabled because there is
            // nothing valid to save.
            DialogHost.OKButton.Enabled = MandatoryProperty.AvailableMandatoryProperties.Count > 0;
        }

        // Example: minimum 0 and maximum 20 turns limiting on, and both at 0 leaves it off.
        LimitPropertyLength = MandatoryProperty.MinimumLength > 0 || MandatoryProperty.MaximumLength > 0;
    }

    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
            return false;

        if (LimitPropertyLength)
        {
            // Only checked when both bounds are positive; minimum 10 with maximum 5 shows an error
            // and keeps the dialog open, while minimum 10 with maximum 0 passes.
            if (MandatoryProperty.MinimumLength > 0 && MandatoryProperty.MaximumLength > 0 && MandatoryProperty.MinimumLength > MandatoryProperty.MaximumLength)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheMinimumLengthMustBeLowerThanTheMaximumLength);
                return false;
            }
        }
        else
        {
            // Clears both bounds so leftover values are not saved when limiting is off.
            MandatoryProperty.MinimumLength = 0;
            MandatoryProperty.MaximumLength = 0;
        }

        return true;
    }

    [Action("butProperties_Click:")]
    void butProperties_Click(NSObject sender)
    {
        // The picker gets the same current rules, type and edited entity, so it hides the same
        // properties.
        propertyPickerController = new MandatoryPropertyPickerViewController(Engine, currentProperties, connectionType, property);

        // Any result other than OK leaves the current selection and title unchanged.
        if (DialogHelper.RunSheetForController(propertyPickerController, true) != DialogResult.OK)
            return;

        // Only the property value is copied; the lengths already entered stay as they are.
        this.MandatoryProperty.MandatoryPropertyEntity.Property = propertyPickerController.Property.Property;
        PropertyTitle = propertyPickerController.Property.PropertyName;
    }

    /// <summary>
    /// Disposes the nib outlets and nulls them so no later access reaches a disposed native object.
    /// </summary>
    void ReleaseDesignerOutlets()
    {
        if (butProperties != null)
        {
            butProperties.Dispose();
            butProperties = null;
        }

        if (hvView != null)
        {
            hvView.Dispose();
            hvView = null;
        }
    }
}
