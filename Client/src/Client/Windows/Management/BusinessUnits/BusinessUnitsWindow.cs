/*
 * Shows a modal dialog for editing one business unit, with a general settings page and a user
 * assignment page stacked in that order; both pages are built around the entity passed in. OK
 * saves only through the general page, then answers Ok and hides the dialog. The assignment page's
 * changes are written only when SaveBusinessUnitRepositories is called. Dispose releases both page
 * views before the base dialog.
 */
using System;
using Client.Helpers;
using Client.Views.Management.BusinessUnits;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Management.BusinessUnits
{
	public class BusinessUnitsWindow : BaseModalDialog
	{
		private const string GENERAL = "general";
		private const string ASSIGNED_TO = "assignedTo";

		[Builder.Object] private readonly Stack stack;
		private BusinessUnitEntity businessUnit;
		private readonly BaseConnectionDataSource dataSource;
		private readonly BusinessUnitsGeneralSettingsView businessUnitsGeneralSettingsView;
        private readonly BusinessUnitUserAssignmentView businessUnitUserAssignmentView;

		public BusinessUnitsWindow(BaseConnectionDataSource dataSource, BusinessUnitEntity businessUnitEntity) : this(dataSource, businessUnitEntity, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Autoconnect binds the [Builder.Object] fields such as stack, and handlers such as OnOk,
		/// from the builder, so it has to run before stack is used below.
		/// </summary>
		private BusinessUnitsWindow(BaseConnectionDataSource dataSource, BusinessUnitEntity businessUnitEntity, Builder builder) : base(builder.GetRawOwnedObject("BusinessUnitsWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			this.businessUnit = businessUnitEntity;
			this.dataSource = dataSource;
			this.businessUnitsGeneralSettingsView = new BusinessUnitsGeneralSettingsView(businessUnit);
			this.businessUnitUserAssignmentView = new BusinessUnitUserAssignmentView(businessUnit, this.dataSource);

			// Pages appear in the order they are added; the GENERAL and ASSIGNED_TO strings are
			// the child names within the stack.
			stack.AddTitled(businessUnitsGeneralSettingsView, GENERAL, UIResources.lblGeneral);
			stack.AddTitled(businessUnitUserAssignmentView, ASSIGNED_TO, UIResources.lblAssignments);
		}

		/// <summary>
		/// Setting this only replaces the field; both page views keep the entity they were built
		/// with.
		/// </summary>
		public BusinessUnitEntity BusinessUnit { get => businessUnit; set => businessUnit = value; }

		public void SaveBusinessUnitRepositories()
		{
            this.businessUnitUserAssignmentView.SaveAssignments();
		}

        protected override void Dispose(bool disposing)
        {
            this.businessUnitUserAssignmentView.Dispose();
            this.businessUnitsGeneralSettingsView.Dispose();

            base.Dispose(disposing);
        }

		private void OnOk(object sender, EventArgs args)
		{
            this.businessUnitsGeneralSettingsView.SaveBusinessUnit();
			this.Respond(ResponseType.Ok);
			this.Hide();
		}
	}
}
