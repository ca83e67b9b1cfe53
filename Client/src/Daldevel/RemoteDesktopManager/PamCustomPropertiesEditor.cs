/*
 * Builds one labelled row in a UIBox for each PAM provider template property, then later reads the
 * edited values back as custom properties. LoadInControls stores the incoming custom properties
 * and their password, then uses each template's type to pick a Create*Control helper. Each helper
 * fills its control from the stored value whose key equals the template Id. It then registers the
 * template together with a closure that reads the control's value. GetUpdatedProperties calls
 * those closures in registration order, so LoadInControls must run first. A second load clears the
 * registered readers but does not remove rows from any box.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Config;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Images;
using Daldevel.Server.Models.Shared.Pam.Dto;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Server.Models.Shared.Pam.Enums;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using Point = Daldevel.UIGrid.Point;
using Size = Daldevel.UIGrid.Size;

namespace Daldevel.RemoteDesktopManager;

// This class handles the editor generation and reading of values for PAM Custom Properties.
public class PamCustomPropertiesEditor
{
	/// <summary>
	/// Each closure reads its control when it is called, not when it is registered.
	/// </summary>
	private readonly List<(PamProviderTemplateProperty, Func<string>, NSControl?)> pamProviderTemplateProperties = [];
	/// <summary>
	/// Fallback value for a password field that is locked or has been left empty.
	/// </summary>
	private string originalPassword = string.Empty;

	/*
		Should be called to synchronize the Values of the property editor created in LoadInControls.
		This method returns a new list of PamCustomProperty where each property Value is synchronized with its coresponding editor Value.
	*/
	public ICollection<PamCustomProperty> GetUpdatedProperties()
	{
		// Only templates that received a control appear here. Array-typed templates and any loaded
		// custom property whose key matches no template are dropped from the result.
		List<PamCustomProperty> properties = [];

		foreach ((PamProviderTemplateProperty pamProviderTemplateProperty, Func<string> getValue, _) in pamProviderTemplateProperties)
		{
			string propertyValue = getValue();
			
			properties.Add(new PamCustomProperty
			{
				Key = pamProviderTemplateProperty.Id,
				Value = propertyValue,
			});
		}
		
		return properties;
	}
	
	
	private List<PamCustomProperty> pamCustomProperties = [];
	
	// Should be called to generate the editor with the appropriate values for a specific PAM Provider and Connection.
	public void LoadInControls(UIBox box, ICollection<PamCustomProperty>? customProperties, ICollection<PamProviderTemplateProperty>? providerTemplateProperties, ConnectionEngine engine, bool isEditable, bool isNew)
	{
		// A null input becomes an empty list, and ToList gives the editor its own list to search.
		pamCustomProperties = customProperties.OrEmpty().ToList();
		pamProviderTemplateProperties.Clear();
		// Read before any control is built, so every password reader created by this load captures
		// it.
		originalPassword = pamCustomProperties.GetPassword();
		
		// With no templates, no rows are added, the reader list stays empty, and
		// GetUpdatedProperties returns an empty list.
		if (!providerTemplateProperties.OrEmpty().Any())
		{
			return;
		}

		foreach (PamProviderTemplateProperty pamProviderTemplateProperty in providerTemplateProperties.OrEmpty())
		{
			// The template Name is used as the translation key, and the label is 200 points wide.
			string template = LocalizationManager.Translate(null, pamProviderTemplateProperty.Name); 
			UILabelCell labelCell = new(template, 200, true);

			switch (pamProviderTemplateProperty.Type)
			{
				case ProviderTemplatePropertyType.Text:
				case ProviderTemplatePropertyType.Null:
				case ProviderTemplatePropertyType.Date:
					CreateTextControl(box, labelCell, pamProviderTemplateProperty, 300, isEditable);
					break;
					
				case ProviderTemplatePropertyType.Password:
					// For an existing connection the field is locked: it stays blank and disabled,
					// so its reader returns the original password.
					CreatePasswordControl(box, labelCell, pamProviderTemplateProperty, engine, 300, isEditable, lockPassword: !isNew, false);
					break;
						
				case ProviderTemplatePropertyType.Bool:
					CreateBoolControl(box, labelCell, pamProviderTemplateProperty, isEditable);
					break;
						
				case ProviderTemplatePropertyType.Int:
					CreateIntControl(box, labelCell, pamProviderTemplateProperty, 300, isEditable);
					break;
						
				case ProviderTemplatePropertyType.SensitiveData:
					// Sensitive data is never locked and hides the option button, and its reader
					// returns the text exactly as typed, even when empty.
					CreatePasswordControl(box, labelCell, pamProviderTemplateProperty, engine, 300, isEditable, lockPassword: false, isSensitive: true);
					break;

				// Array properties get no row and no reader.
				case ProviderTemplatePropertyType.Array:
					break;
			}
		}
	}

	private void CreateBoolControl(UIBox box, UILabelCell label, PamProviderTemplateProperty propertyTemplate, bool isEditable)
	{
		UICheckBoxCell checkbox = new(string.Empty);
		checkbox.NativeButton.Enabled = isEditable;
		string? value = GetCustomPropertyValue(propertyTemplate.Id);
		
		// A missing or unparseable value leaves the checkbox in its default state.
		if (bool.TryParse(value, out bool boolValue))
		{
			checkbox.NativeButton.State = boolValue ? NSCellStateValue.On : NSCellStateValue.Off;
		}
		
		box.CreateStandardRow(label, checkbox);
		// The reader yields bool.ToString output, "True" or "False", which bool.TryParse accepts
		// on the next load.
		pamProviderTemplateProperties.Add((propertyTemplate, () => (checkbox.NativeButton.State == NSCellStateValue.On).ToString(), checkbox.NativeButton));
	}
	
	private void CreateIntControl(UIBox box, UILabelCell label, PamProviderTemplateProperty propertyTemplate, float controlWidth, bool isEditable)
	{
		UITextFieldCell intField = new(controlWidth);
		intField.NativeTextField.Enabled = isEditable;
		string? value = GetCustomPropertyValue(propertyTemplate.Id);
		
		// A missing or non-numeric value leaves the field at its default. For text "42" the reader
		// returns "42", formatted with the invariant culture.
		if (int.TryParse(value, out int intValue))
		{
			intField.NativeTextField.IntValue = intValue;
		}
		
		box.CreateStandardRow(label, intField);
		pamProviderTemplateProperties.Add((propertyTemplate, () => intField.NativeTextField.IntValue.ToString(CultureInfo.InvariantCulture), intField.NativeTextField));
	}
	
	private void CreatePasswordControl(UIBox box, UILabelCell label, PamProviderTemplateProperty propertyTemplate, ConnectionEngine engine, float controlWidth, bool isEditable, bool lockPassword, bool isSensitive = false)
	{
		// The password cell is 50 points wider than the requested width, so 300 becomes 350.
		UIPasswordViewCell passwordView = new(engine, controlWidth + 50);
		passwordView.NativePasswordView.ShowToggleButton = true;
		passwordView.NativePasswordView.ShowOptionButton = !isSensitive;
		passwordView.NativePasswordView.TextField.Enabled = isEditable && !lockPassword;
		
		if (!lockPassword)
		{
			passwordView.NativePasswordView.TextField.StringValue = GetCustomPropertyValue(propertyTemplate.Id) ?? string.Empty;
		}
		
		box.CreateStandardRow(label, passwordView);

		// Copied into a local so that this closure keeps the password from this load even after a
		// later LoadInControls call replaces the field.
		string originalPwd = originalPassword;
		
		pamProviderTemplateProperties.Add((propertyTemplate, Value: () =>
		{
			if (isSensitive)
			{
				return passwordView.NativePasswordView.TextField.StringValue;
			}
			
			bool isTextFieldEnabled = passwordView.NativePasswordView.TextField.Enabled;
			string textFieldValue = passwordView.NativePasswordView.TextField.StringValue;
			// Trace: for a new, editable field, typing "abc" returns "abc", while clearing the
			// field returns originalPwd. A locked field is disabled, so it always returns
			// originalPwd.
			return (isTextFieldEnabled && !string.IsNullOrEmpty(textFieldValue)) ? textFieldValue : originalPwd;
		}, passwordView.NativePasswordView.TextField));
	}
	
	private void CreateTextControl(UIBox box, UILabelCell label, PamProviderTemplateProperty propertyTemplate, float controlWidth, bool isEditable)
	{
		UITextFieldCell textField = new(controlWidth);
		textField.NativeTextField.StringValue = GetCustomPropertyValue(propertyTemplate.Id) ?? string.Empty;
		textField.NativeTextField.Enabled = isEditable;
		box.CreateStandardRow(label, textField);
		pamProviderTemplateProperties.Add((propertyTemplate, Value: () => textField.NativeTextField.StringValue, textField.NativeTextField));
	}
	
	private PamCustomProperty? GetCustomProperty(Guid id)
	{
		// When keys are duplicated the first match wins. With no match the result is null, which
		// callers treat as empty text or as an unparsed value.
		return pamCustomProperties.FirstOrDefault(x => x.Key == id);
	}
	
	private string? GetCustomPropertyValue(Guid id)
	{
		return GetCustomProperty(id)?.Value;
	}
}
