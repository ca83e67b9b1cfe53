/*
 * Shows a business unit's name, description and type in a grid loaded from a builder, and writes
 * edits back into the same entity object. The constructor fills the widgets from the entity once.
 * SaveBusinessUnit copies the current widget values onto the entity and does nothing else, so
 * callers must call it before they persist the entity.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;

namespace Client.Views.Management.BusinessUnits;

public class BusinessUnitsGeneralSettingsView : Grid
{
    #region Public Controls

    [Builder.Object]
    private readonly Entry txtName;

    [Builder.Object]
    private readonly ComboBox cbType;

    [Builder.Object]
    private readonly TextBuffer txtBuffDescription;

    #endregion

    #region Private Data Members

    private readonly BusinessUnitEntity businessUnit;

    #endregion

    #region Constructors

    public BusinessUnitsGeneralSettingsView(BusinessUnitEntity entity) : this(entity, BuilderHelper.CreateBuilder())
    {
    }

    private BusinessUnitsGeneralSettingsView(BusinessUnitEntity entity, Builder builder) : base(
        builder.GetRawOwnedObject("BusinessUnitsGeneralSettingsView"))
    {
        // Autoconnect binds the Builder.Object fields, so it has to run before the entity values
        // are written into txtName, txtBuffDescription and cbType.
        builder.Autoconnect(this);

        this.Translate();

        businessUnit = entity;

        txtName.Text = businessUnit.Name;
        txtBuffDescription.Text = businessUnit.Description;

        cbType.PopulateLocalized(businessUnit.Type);
    }

    #endregion

    #region Methods

    public void SaveBusinessUnit()
    {
        businessUnit.Name = txtName.Text;
        businessUnit.Description = txtBuffDescription.Text;
        businessUnit.Type = cbType.GetSelectedValue<BusinessUnitType>();
    }

    #endregion
}
