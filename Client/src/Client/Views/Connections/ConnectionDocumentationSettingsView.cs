/*
 * Edits a connection's documentation settings: show-tab override, documentation type, external
 * type, Confluence URL and title. Widget fields are filled from the Gtk builder file through the
 * ObjectAttribute alias. On save, the three combo selections and two entry texts are written into
 * the target Connection. Outside batch edits, the template's mandatory properties are checked
 * first. Changing either of the first two combos refreshes the matching inherited-value label and
 * then the control states. The navigate button expands variables in the Confluence URL and opens
 * it in a browser.
 */
using System;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Runtime;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
	public partial class ConnectionDocumentationSettingsView : BaseConnectionSettingsView
	{
		const int COMBOBOX_COLUMN_VALUE = 1;

		#region Fields

		[UI] readonly ComboBox cbShowDocumentationTab = null;
		[UI] readonly ListStore storeShowDocumentationTab = null;
		[UI] readonly Label lblInheritedShowDocumentationTab = null;

		[UI] readonly ComboBox cbDocumentationType = null;
		[UI] readonly ListStore storeDocumentationType = null;
		[UI] readonly Label lblInheritedDocumentationType = null;

		[UI] readonly SizeGroup sgDocumentationType = null;

		[UI] readonly ComboBox cbDocumentationExternalType = null;
		[UI] readonly ListStore storeDocumentationExternalType = null;

		[UI] readonly Entry txtConfluenceDocumentation = null;
		[UI] readonly Button butNavigateConfluence = null;

		[UI] readonly Entry txtDocumentationTitle = null;
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns false when a mandatory check fails or a combo has no active item. Fields
		/// assigned before that point stay written to connectionToSave. Batch edits skip the
		/// mandatory check.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (ConnectionEditMode != ConnectionEditMode.Batch && !VerifyMandatoryProperties(Connection.Template.MandatoryProperties))
				return false;

			if (!cbShowDocumentationTab.GetActiveIter(out TreeIter iterShowDocumentationTab))
				return false;

			// Column 1 of each store holds the enum value, which is cast back here. All three
			// combos are read this way.
			connectionToSave.ShowDocumentationTab = (SecurityRoleOverride)storeShowDocumentationTab.GetValue(iterShowDocumentationTab, COMBOBOX_COLUMN_VALUE);

			if (!cbDocumentationType.GetActiveIter(out TreeIter iterDocumentationType))
				return false;

			connectionToSave.DocumentationType = (DocumentationType)storeDocumentationType.GetValue(iterDocumentationType, COMBOBOX_COLUMN_VALUE);

			if (!cbDocumentationExternalType.GetActiveIter(out TreeIter iterDocumentationExternalType))
				return false;

			connectionToSave.DocumentationExternalType = (DocumentationExternalType)storeDocumentationExternalType.GetValue(iterDocumentationExternalType, COMBOBOX_COLUMN_VALUE);
			connectionToSave.ConfluenceDocumentationUrl = txtConfluenceDocumentation.Text;

			// The Documentation title shouldnt be mandated in any context.

			connectionToSave.DocumentationTitle = txtDocumentationTitle.Text;

			return true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only HandbookExternalURL is checked, against the Confluence entry text; every other
		/// property passes. The first failing entry returns false, and an empty array returns true.
		/// </summary>
		private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
		{
			foreach (MandatoryPropertyEntity property in properties)
			{
				switch (property.Property)
				{
					case MandatoryProperty.HandbookExternalURL:
						string value = txtConfluenceDocumentation.Text;
						if (!TemplateManager.VerifyMandatoryProperty(property, value))
							return false;
						break;

				}
			}

			return true;
		}

		private void SetInheritedDocumentationType()
		{
			// HandbookManager resolves the value inherited from the engine and this connection;
			// the label shows its localized name.
			DocumentationType type = HandbookManager.GetInheritedDocumentationType(Engine, Connection);

			lblInheritedDocumentationType.Text = LocalizationManager.GetEnumText(type);
		}

		private void SetInheritedShowDocumentationTab()
		{
			SecurityRoleOverride type = HandbookManager.GetInheritedDocumentationTabVisibility(Engine, Connection);

			lblInheritedShowDocumentationTab.Text = LocalizationManager.GetEnumText(type);
		}

		#endregion

		#region Events

		void OnNavigateConfluence(object sender, EventArgs args)
		{
			// Variables are expanded only for navigation. SaveInConnection stores the raw entry
			// text.
			string confluenceUrl = VariableManager.ReplaceVariables(Engine, txtConfluenceDocumentation.Text, Connection, 0, true, false);
			WebBrowserService.OpenBrowser(confluenceUrl);
		}

		void OnDocumentationTypeChange(object sender, EventArgs args)
		{
			// The inherited label is refreshed before the control states are set.
			SetInheritedDocumentationType();
			SetControlStates();
		}

		void OnShowDocumentationTabChange(object sender, EventArgs args)
		{
			SetInheritedShowDocumentationTab();
			SetControlStates();
		}

		/// <summary>
		/// These predicates compare against the loaded Connection, not the connection passed to
		/// SaveInConnection.
		/// </summary>
		bool IsSelectedShowDocumentationTab(SecurityRoleOverride value)
		{
			return value == Connection.ShowDocumentationTab;
		}

		bool IsSelectedDocumentationType(DocumentationType value)
		{
			return value == Connection.DocumentationType;
		}

		bool IsSelectedDocumentationExternalType(DocumentationExternalType value)
		{
			return value == Connection.DocumentationExternalType;
		}

		private void SetSupportedDocumentationTypeVisibility(Widget w)
		{
			// Hides the widget unless the data source's handbook supports documentation types.
			w.Visible = Engine.DataSource.Handbook.IsSupportedDocumentationType;
		}

		#endregion
	}
}
