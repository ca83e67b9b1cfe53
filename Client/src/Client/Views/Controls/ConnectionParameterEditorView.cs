/*
 * Edits one connection parameter: its title, a tag label, a data type picked from a localized
 * combo, and a default value held in a password entry with a reveal button. The constructor
 * attaches the reveal button to the entry and preselects the Text type. SetControlStates then
 * works out from the selected type which widgets are enabled and visible. OnTypeChange re-runs
 * that logic whenever the type changes.
 */
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Gtk;
using Client.Utils;

namespace Client.Views.Controls;

public class ConnectionParameterEditorView: BaseView
{
    [UI] private readonly Entry txtCustomParamTitle= null;
    [UI] private readonly Label lblTag= null;
    [UI] private readonly ComboBox cbParamType = null;
    [UI] private readonly ListStore storeParamType = null;
    [UI] private PasswordEntry txtParamDefaultValue = null;
    [UI] private readonly Button butRevealParamValue = null;
    
    /// <summary>
    /// Decides whether the reveal button is offered for Sensitive parameters. It is fixed once in
    /// the constructor.
    /// </summary>
    private readonly bool canViewSensitiveInformation;
    private readonly bool readOnly;

    public ConnectionParameterEditorView(bool canViewSensitiveInformation) : base()
    {
        this.canViewSensitiveInformation = canViewSensitiveInformation;

        txtParamDefaultValue.VisibilityWidget = new PasswordVisibilityButton(butRevealParamValue.OwnedHandle);
        
        txtParamDefaultValue.PrimaryIconPixbuf = null;

        // Text is preselected, so the first SetControlStates call clears the default value and
        // disables the entry.
        WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType, CmdParamDataType.Text);
        
        SetControlStates();
    }
    
    public int IndexValue { get; set; }
    public string Label
    {
        get => txtCustomParamTitle.Text;
        set => txtCustomParamTitle.Text = value;
    }
    public string Tag
    {
        get => lblTag.Text;
        set => lblTag.Text = value;
    }
    public string DefaultValue
    {
        get => txtParamDefaultValue.Password;
        set => txtParamDefaultValue.Text = value;
    }
    public CmdParamDataType Type
    {
        get => cbParamType.GetSelectedValue<CmdParamDataType>();
        set => cbParamType.SelectValue(value);
    }

    /// <summary>
    /// Sensitivity is first set from readOnly and then narrowed per type, so the Text arm's disable
    /// wins. Switching from Text to another type re-enables the entry but does not restore the
    /// value the Text arm cleared.
    /// </summary>
    private void SetControlStates()
    {
        txtParamDefaultValue.Sensitive = !readOnly;
        butRevealParamValue.Sensitive = !readOnly;

        switch (Type)
        {
            case CmdParamDataType.Text:
                DefaultValue = string.Empty;
                txtParamDefaultValue.Sensitive = false;
                butRevealParamValue.Visible = false;
                break;
            case CmdParamDataType.Sensitive:
                // The value stays masked and can be unmasked through the button only when the
                // caller may view sensitive information.
                butRevealParamValue.Visible = canViewSensitiveInformation;
                txtParamDefaultValue.ForceReveal(false);
                break;
            case CmdParamDataType.Number:
            case CmdParamDataType.Boolean:
                butRevealParamValue.Visible = false;
                // Number and Boolean values are always shown in plain text, so no toggle is
                // needed.
                txtParamDefaultValue.ForceReveal(true);
                break;
        }
    }

    private void OnTypeChange(object sender, EventArgs args) => SetControlStates();
}
