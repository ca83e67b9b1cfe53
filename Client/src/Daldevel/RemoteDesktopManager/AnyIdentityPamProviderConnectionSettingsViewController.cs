/*
 * Builds the settings editor for a PAM provider whose fields come from the descriptor's
 * PamProviderTemplate. AddProviderSpecificSections copies the connection's named properties into
 * custom properties and loads them, with the template's property list, into a
 * PamCustomPropertiesEditor. OnBeforeOKClick validates that editor and moves its values back into
 * named properties. When there is no template, only an error label is shown and no editor is
 * created, so the OK check skips those steps.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(AnyIdentityPamProviderTypeDescriptor))]
public class AnyIdentityPamProviderConnectionSettingsViewController : BasePamProviderConnectionSettingsViewController
{
    /// <summary>
    /// Both fields are set in AddProviderSpecificSections and stay null when the template is
    /// missing.
    /// </summary>
    AnyIdentityPamProviderTypeDescriptor anyIdentityDescriptor;
    PamCustomPropertiesEditor customPropertiesEditor;

    public AnyIdentityPamProviderConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public AnyIdentityPamProviderConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public AnyIdentityPamProviderConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor)
        : base(engine, descriptor)
    {
    }

    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        if ((ConnectionModel?.Connection?.PAMProvider) is null)
        {
            return true;
        }

        // Validate custom properties
        if (customPropertiesEditor != null && !customPropertiesEditor.DoValidation())
        {
            return false;
        }

        // Update custom properties from editor
        if (customPropertiesEditor != null)
        {
            var updatedProperties = customPropertiesEditor.GetUpdatedProperties();
            // The connection type is set to AnyIdentity before the edited values are moved back
            // into named properties.
            ConnectionModel.Connection.ConnectionType = ConnectionType.AnyIdentity;
            ConnectionModel.Connection.MoveAnyIdentityCustomPropertiesToNamedProperties(updatedProperties);
        }

        return true;
    }

    protected override void AddProviderSpecificSections(UIBox box)
    {
        // Get the descriptor and template
        anyIdentityDescriptor = ConnectionTypeDescriptor as AnyIdentityPamProviderTypeDescriptor;

        // A descriptor of another type casts to null and takes the same error path as a missing
        // template.
        if (anyIdentityDescriptor?.PamProviderTemplate is null)
        {
            // Show error if template couldn't be loaded
            var errorCell = new UILabelCell(UIResources.lblTemplatesCouldNotBeLoaded, 400, true);
            box.CreateStandardRow(
                new UISpaceCell(0),
                errorCell
            );
            return;
        }

        // Copy named properties to custom properties for editing
        ConnectionModel?.Connection?.CopyNamedPropertiesToAnyIdentityCustomProperties();

        // Create the custom properties editor
        customPropertiesEditor = new PamCustomPropertiesEditor();

        // Get existing custom properties from the connection
        var existingProperties = ConnectionModel?.Connection?.PAMProvider?.CustomProperties;

        // Load the custom properties editor
        customPropertiesEditor.LoadInControls(
            box,
            existingProperties,
            anyIdentityDescriptor.PamProviderTemplate.ProviderProperties,
            Engine,
            isEditing: true,
            IsNew
        );
    }
}
