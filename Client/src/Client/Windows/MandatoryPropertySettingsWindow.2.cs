/*
 * Lets the user pick one mandatory property for a connection, with an optional minimum and maximum
 * length, and returns the choice as a new MandatoryPropertyEntity after an Ok response. The
 * constructor gathers properties to leave out of the combo box: those already set in the current
 * entries, except the one being edited, plus a fixed set for certain connection types; every other
 * enum value is offered. When an existing entry is passed in, LoadPropertyInControls selects it
 * and restores its lengths. SetControlStates runs on every checkbox or combo change to keep the
 * length controls and Ok in step, and CanSave normalizes and checks the lengths before Ok closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using Client.Utils;
using Gtk;

namespace Client.Windows
{
    public class MandatoryPropertySettingsWindow : BaseModalDialog
    {
        #region Members
        
        [UI] private readonly ComboBox cbProperty;
        [UI] private readonly CheckButton chkLimitPropertyLength;
        [UI] private readonly SpinButton sbMinimumLength;
        [UI] private readonly SpinButton sbMaximumLength;
        [UI] private readonly Button butOk;
        [UI] private readonly Grid gridSettings;
        
        private readonly List<MandatoryPropertyEntity> loadedProperties = new List<MandatoryPropertyEntity>();

        #endregion Members

        #region Constructor

        public MandatoryPropertySettingsWindow(MandatoryPropertyEntity[] currentProperties, ConnectionType connectionType, MandatoryPropertyEntity property = null) : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/MandatoryPropertySettingsWindow.cs")
        {
            WidgetUtils.EnableAutoRowSensitivity(this.gridSettings);
            this.chkLimitPropertyLength.Toggled += this.SetControlStates;
            this.cbProperty.Changed += this.SetControlStates;

            List<MandatoryProperty> properties = new List<MandatoryProperty>();
            foreach (var mandProp in currentProperties)
            {
                // The entry being edited is not excluded, so its property stays in the list and
                // can be reselected; for example, with Host and Password in use and Password being
                // edited, only Host is left out.
                if (property == null || mandProp.Property != property.Property)
                {
                    properties.Add(mandProp.Property);
                }
            }

            switch (connectionType)
            {
                // Connection types not named in either case exclude nothing beyond the properties
                // already in use.
                case ConnectionType.TelnetProtocol or ConnectionType.RLoginProtocol or ConnectionType.SshShell or ConnectionType.LocalShell or ConnectionType.Scripting:
                    properties.Add(MandatoryProperty.Host);
                    properties.Add(MandatoryProperty.Credentials);
                    break;
                case ConnectionType.Terminal or ConnectionType.SshTunnel or ConnectionType.Expect:
                    properties.Add(MandatoryProperty.Host);
                    properties.Add(MandatoryProperty.FilePath);
                    properties.Add(MandatoryProperty.UserName);
                    properties.Add(MandatoryProperty.Password);
                    properties.Add(MandatoryProperty.Device);
                    properties.Add(MandatoryProperty.BaudRate);
                    properties.Add(MandatoryProperty.DataBits);
                    properties.Add(MandatoryProperty.LocalEcho);
                    properties.Add(MandatoryProperty.StopBit);
                    properties.Add(MandatoryProperty.Parity);
                    properties.Add(MandatoryProperty.FlowControl);
                    properties.Add(MandatoryProperty.NewLineMode);
                    properties.Add(MandatoryProperty.NewLineOutChar);
                    properties.Add(MandatoryProperty.NewLineInChar);
                    properties.Add(MandatoryProperty.PauseOnOutput);
                    properties.Add(MandatoryProperty.DelayCharacters);
                    properties.Add(MandatoryProperty.AddDelayBetweenLines);
                    properties.Add(MandatoryProperty.AddDelayAfterLineFeed);
                    properties.Add(MandatoryProperty.Encoding);
                    properties.Add(MandatoryProperty.Credentials);
                    break;
            }

            WidgetUtils.ClearStore(this.cbProperty);
            // Enum values are offered in declaration order, each as its translated name paired
            // with a new entity whose lengths are both 0.
            foreach (MandatoryProperty prop in (MandatoryProperty[])Enum.GetValues(typeof(MandatoryProperty)))
            {
                if (!properties.Contains(prop))
                {
                    loadedProperties.Add(new MandatoryPropertyEntity(prop, 0, 0));
                    WidgetUtils.AppendValues(this.cbProperty,
                        LocalizationManager.GetEnumText(prop),
                        new MandatoryPropertyEntity(prop, 0, 0));
                }
            }

            this.LoadPropertyInControls(property);
            this.SetControlStates();
        }
        #endregion constructor

        #region Properties

        /// <summary>
        /// Each read builds a new entity from the current combo selection and the two spin values,
        /// truncated to int; OnOk normalizes the spin values first, so read this after an Ok
        /// response.
        /// </summary>
        public MandatoryPropertyEntity MandatoryPropertyEntity { get => new MandatoryPropertyEntity(WidgetUtils.GetSelectedValue<MandatoryPropertyEntity>(this.cbProperty, -1).Property,
                                                                                                    (int)this.sbMinimumLength.Value, (int)this.sbMaximumLength.Value); }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The optional parameters let this method serve as the Toggled and Changed handler and
        /// also be called directly.
        /// </summary>
        private void SetControlStates(object sender = null, EventArgs args = null)
        {
            this.sbMaximumLength.Sensitive = this.sbMinimumLength.Sensitive = this.chkLimitPropertyLength.Active;

            MandatoryPropertyEntity selectedEntity = WidgetUtils.GetSelectedValue<object>(this.cbProperty, -1) as MandatoryPropertyEntity;
            // With no property selected, Ok is disabled and the method stops here, so the spin
            // buttons follow only the checkbox.
            if (selectedEntity == null)
            {
                this.butOk.Sensitive = false;
                return;
            }

            this.butOk.Sensitive = true;

            switch (selectedEntity.Property)
            {
                // These properties take no length limit, so the checkbox and both spin buttons are
                // disabled whatever state the checkbox is in.
                case MandatoryProperty.LocalEcho:
                case MandatoryProperty.Parity:
                case MandatoryProperty.FlowControl:
                case MandatoryProperty.DelayCharacters:
                case MandatoryProperty.Encoding:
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
            // A null entry means a new property: no limit, both lengths 0, and nothing
            // preselected.
            if (property == null)
            {
                this.chkLimitPropertyLength.Active = false;
                this.sbMinimumLength.Value = 0;
                this.sbMaximumLength.Value = 0;
                return;
            }

            WidgetUtils.SetValue<MandatoryPropertyEntity>(cbProperty, entity => entity.Property == property.Property, -1);

            // The limit box starts checked if either length is positive; for example, lengths of 0
            // and 20 check it.
            this.chkLimitPropertyLength.Active = property.MinimumLength > 0 || property.MaximumLength > 0;
            this.sbMinimumLength.Value = property.MinimumLength;
            this.sbMaximumLength.Value = property.MaximumLength;
            this.SetControlStates();
        }

        private bool CanSave()
        {
            // When no limit applies, because the box is unchecked or disabled for the selected
            // property, both lengths are forced to 0 so the resulting entity carries no limit.
            if (!this.chkLimitPropertyLength.Active || !this.chkLimitPropertyLength.Sensitive)
            {
                this.sbMinimumLength.Value = 0;
                this.sbMaximumLength.Value = 0;
            }

            // A 0 on either side counts as no bound, so only two positive values are compared: 8
            // and 4 fail, 8 and 0 pass.
            if (this.sbMinimumLength.Value > 0 && this.sbMaximumLength.Value > 0 && this.sbMinimumLength.Value > this.sbMaximumLength.Value)
            {
                UIManager.ShowErrorMessage(MsgResources.TheMinimumLengthMustBeLowerThanTheMaximumLength);
                return false;
            }

            return true;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!this.CanSave())
                return;

            this.Hide();
            this.Respond(ResponseType.Ok);
        }

        #endregion
    }
}
