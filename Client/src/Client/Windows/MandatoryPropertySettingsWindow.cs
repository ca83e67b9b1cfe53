/*
 * Edits one mandatory property rule for a connection type: which property must be filled and,
 * optionally, its minimum and maximum length. The constructor builds the choice list from every
 * MandatoryProperty value, minus those already used by the other rules and those hidden for the
 * given connection type, then loads the rule being edited, if any. SetControlStates keeps the Ok
 * button and the length controls consistent with the selection and the check box, and runs
 * whenever either one changes. On Ok, CanSave normalizes and checks the lengths before the dialog
 * hides and responds, and the caller then reads the result from MandatoryPropertyEntity.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using UI = Client.Utils.UI;

namespace Client.Windows
{
    public class MandatoryPropertySettingsWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [UI] private readonly ComboBox cbProperty;
        [UI] private readonly CheckButton chkLimitPropertyLength;
        [UI] private readonly SpinButton sbMinimumLength;
        [UI] private readonly SpinButton sbMaximumLength;
        [UI] private readonly Button butOk;
        [UI] private readonly Grid gridSettings;
        /// <summary>
        /// Receives one entity per listed property; these are separate instances from the ones
        /// stored in the combo box.
        /// </summary>
        private readonly List<MandatoryPropertyEntity> loadedProperties = new List<MandatoryPropertyEntity>();
#pragma warning restore CS0649

        #region Constructors

        public MandatoryPropertySettingsWindow(MandatoryPropertyEntity[] currentProperties, ConnectionType connectionType, MandatoryPropertyEntity property = null)
                                               : base()
        {
            WidgetUtils.EnableAutoRowSensitivity(this.gridSettings);
            // The handlers are attached before LoadPropertyInControls runs, so selecting the
            // edited property and setting the check box there also refresh the control states.
            this.chkLimitPropertyLength.Toggled += this.SetControlStates;
            this.cbProperty.Changed += this.SetControlStates;

            var filteredProperties = new List<MandatoryProperty>();
            // Collects the properties to hide, starting with those already used by the current
            // rules except the one being edited. For example, with Host and Username rules where
            // Username is being edited, Host is hidden and Username stays listed unless the switch
            // below hides it.
            foreach (var mandatoryPropertyEntity in currentProperties)
            {
                if (property != null && mandatoryPropertyEntity.Property == property.Property)
                    continue;

                filteredProperties.Add(mandatoryPropertyEntity.Property);
            }

            // Adds the properties hidden for the connection type; types not listed here hide
            // nothing extra, and a property added twice does no harm because the list is only used
            // with Contains.
            switch (connectionType)
            {
                case ConnectionType.Navigator:
                case ConnectionType.DirectSound:
                case ConnectionType.MicrosoftRemoteDesktop:
                case ConnectionType.SshShell:
                case ConnectionType.Script:
                    filteredProperties.Add(MandatoryProperty.FilePassword);
                    filteredProperties.Add(MandatoryProperty.RdgUser);
                    break;

                case ConnectionType.ActiveScript:
                case ConnectionType.SerialSsh:
                case ConnectionType.AwsSession:
                    filteredProperties.Add(MandatoryProperty.FilePassword);
                    filteredProperties.Add(MandatoryProperty.Host);
                    filteredProperties.Add(MandatoryProperty.ExecuteScriptFileName);
                    filteredProperties.Add(MandatoryProperty.ExecuteScriptFilePath);
                    filteredProperties.Add(MandatoryProperty.ExecuteScriptText);
                    filteredProperties.Add(MandatoryProperty.Timeout);
                    filteredProperties.Add(MandatoryProperty.Username);
                    filteredProperties.Add(MandatoryProperty.Password);
                    filteredProperties.Add(MandatoryProperty.KeyPassword);
                    filteredProperties.Add(MandatoryProperty.UseGateway);
                    filteredProperties.Add(MandatoryProperty.GatewayHost);
                    filteredProperties.Add(MandatoryProperty.GatewayUserName);
                    filteredProperties.Add(MandatoryProperty.GatewayPassword);
                    filteredProperties.Add(MandatoryProperty.GatewayServerAuthenticationMethod);
                    filteredProperties.Add(MandatoryProperty.GatewayUseNetworkCredential);
                    filteredProperties.Add(MandatoryProperty.GatewayPolicyName);
                    filteredProperties.Add(MandatoryProperty.GatewayDomain);
                    filteredProperties.Add(MandatoryProperty.PrivateKeyType);
                    filteredProperties.Add(MandatoryProperty.PrivateKeyPath);
                    filteredProperties.Add(MandatoryProperty.RdgUser);
                    break;
            }

            WidgetUtils.ClearStore(this.cbProperty);

            // Enum order sets the combo order; each entry shown carries a fresh entity holding
            // only the property, which SetControlStates and the result getter read back.
            foreach (MandatoryProperty mandatoryProperty in Enum.GetValues(typeof(MandatoryProperty)))
            {
                if (filteredProperties.Contains(mandatoryProperty))
                    continue;

                this.loadedProperties.Add(new MandatoryPropertyEntity(mandatoryProperty));

                WidgetUtils.AppendValues(this.cbProperty,
                    LocalizationManager.GetEnumText(mandatoryProperty),
                    new MandatoryPropertyEntity(mandatoryProperty));
            }

            // LoadPropertyInControls already ends with SetControlStates when editing a rule; this
            // call covers a new rule, where that method returns early.
            this.LoadPropertyInControls(property);
            this.SetControlStates();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Builds a new entity from the selected property and the spin values, which CanSave has
        /// set to 0 when limiting is off; read it after an Ok response.
        /// </summary>
        public MandatoryPropertyEntity MandatoryPropertyEntity => new MandatoryPropertyEntity(WidgetUtils.GetSelectedValue<MandatoryPropertyEntity>(this.cbProperty).Property, (int)this.sbMinimumLength.Value, (int)this.sbMaximumLength.Value);

        #endregion Properties

        #region Events
        private void SetControlStates(object sender = null, EventArgs args = null)
        {
            // The spin buttons first follow the check box; the switch below can then override that
            // for the selected property.
            this.sbMaximumLength.Sensitive = this.sbMinimumLength.Sensitive = this.chkLimitPropertyLength.Active;

            if (WidgetUtils.GetSelectedValue<object>(this.cbProperty) is not MandatoryPropertyEntity selectedProperty)
            {
                // With nothing selected, Ok stays disabled, so Ok cannot be pressed until a
                // property is chosen.
                this.butOk.Sensitive = false;
                return;
            }

            this.butOk.Sensitive = true;

            switch (selectedProperty.Property)
            {
                // These properties take no length limit, so all three length controls are disabled
                // whatever the check box says.
                case MandatoryProperty.Password:
                case MandatoryProperty.UseGateway:
                case MandatoryProperty.GatewayHost:
                case MandatoryProperty.GatewayPolicyName:
                case MandatoryProperty.PrivateKeyPath:
                    this.chkLimitPropertyLength.Sensitive = false;
                    this.sbMinimumLength.Sensitive = false;
                    this.sbMaximumLength.Sensitive = false;
                    break;

                default:
                    this.chkLimitPropertyLength.Sensitive = true;
                    this.sbMinimumLength.Sensitive = this.chkLimitPropertyLength.Active;
                    this.sbMaximumLength.Sensitive = this.chkLimitPropertyLength.Active;
                    break;
            }
        }

        private void LoadPropertyInControls(MandatoryPropertyEntity property)
        {
            if (property == null)
            {
                this.chkLimitPropertyLength.Active = false;
                this.sbMinimumLength.Value = 0;
                this.sbMaximumLength.Value = 0;
                return;
            }

            // The match is by Property because the combo holds different entity instances from the
            // one passed in.
            WidgetUtils.SelectValue<MandatoryPropertyEntity>(this.cbProperty,
                entity => entity.Property == property.Property);

            // Limiting counts as on when either bound is above 0; for example, minimum 0 and
            // maximum 20 turn the check box on.
            this.chkLimitPropertyLength.Active = property.MinimumLength > 0 || property.MaximumLength > 0;
            this.sbMinimumLength.Value = property.MinimumLength;
            this.sbMaximumLength.Value = property.MaximumLength;

            this.SetControlStates();
        }
        
        private bool CanSave()
        {
            // When limiting is off or disabled, both bounds are reset to 0 in the controls
            // themselves, and the result getter then reads those zeros.
            if (!this.chkLimitPropertyLength.Active || !this.chkLimitPropertyLength.Sensitive)
            {
                this.sbMinimumLength.Value = 0;
                this.sbMaximumLength.Value = 0;
            }

            // A bound of 0 or less skips the order check, so the order is compared only when both
            // are positive: 3 and 10 pass, 5 and 0 pass, 10 and 3 fail.
            if (this.sbMinimumLength.Value <= 0 || this.sbMaximumLength.Value <= 0 ||
                this.sbMinimumLength.Value <= this.sbMaximumLength.Value)
            {
                return true;
            }

            UIManager.ShowErrorMessage(MsgResources.TheMinimumLengthMustBeLowerThanTheMaximumLength);

            return false;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!this.CanSave())
            {
                return;
            }

            // The dialog hides before responding, and the caller reads the result through
            // MandatoryPropertyEntity.
            this.Hide();
            this.Respond(ResponseType.Ok);
        }
        #endregion Events
    }
}
