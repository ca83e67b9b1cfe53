/*
 * Edits a business unit's name, description and type in a Gtk grid loaded from a builder resource.
 * The constructor copies the entity's values into the widgets, and SaveBusinessUnit copies the
 * widget values back into the same entity object; it only changes the entity in memory.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Management.BusinessUnits
{
    public class BusinessUnitsGeneralSettingsView : Grid
    {
        [Builder.Object("txtName")] private readonly Entry txtName;
        [Builder.Object("cbType")] private readonly ComboBox cbType;
        [Builder.Object("txtBuffDescription")] private readonly TextBuffer txtBuffDescription;

        private readonly BusinessUnitEntity businessUnit;

        public BusinessUnitsGeneralSettingsView(BusinessUnitEntity entity) : this(entity,
            BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Management/BusinessUnits/BusinessUnitsGeneralSettingsView.cs"))
        {
        }

        private BusinessUnitsGeneralSettingsView(BusinessUnitEntity entity, Builder builder) : base(
            builder.GetRawOwnedObject(
                "BusinessUnitsGeneralSettingsView"))
        {
            // Binds the Builder.Object fields, which are null until this runs, so it must come
            // before the widgets are used below.
            builder.Autoconnect(this);

            this.Translate();

            businessUnit = entity;
            txtName.Text = businessUnit.Name;
            txtBuffDescription.Text = businessUnit.Description;

            // Fills the type combo with localized values and preselects the entity's current type.
            WidgetUtils.PopulateLocalized(cbType, businessUnit.Type);
        }

        public void SaveBusinessUnit()
        {
            businessUnit.Name = txtName.Text;
            businessUnit.Description = txtBuffDescription.Text;
            businessUnit.Type = this.cbType.GetSelectedValue<BusinessUnitType>();
        }
    }
}
