/*
 * Modal template picker that wraps a TemplatesView and passes most of its public properties
 * straight through to it. The constructor builds the view from the engine's data source, applies
 * the initial search text and visibility flags, and loads it. The setters for the group-only and
 * RDP-only flags reload the view immediately. OK responds only when a template is current, the
 * blank-template button responds Yes instead, and the state of the use-credentials checkbox is
 * saved when the dialog closes.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views;
using UIBuild = Gtk.Builder;

namespace Client.Windows.Select
{
	public class SelectTemplateWindow : BaseModalDialog
	{
		[UIBuild.Object] private readonly Box boxTemplate = null;
		[UIBuild.Object] private readonly Button butOk = null;
		[UIBuild.Object] private readonly Button butBlankTemplate = null;
		[UIBuild.Object] private readonly CheckButton chkUseTemplateCredentials = null;
		[UIBuild.Object] private readonly SearchEntry txtSearch = null;

		/// <summary>
		/// Kept alongside the view's own copy; it is still null during construction, so the
		/// constructor pushes null to the view.
		/// </summary>
		private Guid[] selectedTemplatesID;
		private TemplatesView templatesView;

		public bool AllowBlankTemplate { get { return butBlankTemplate.Visible; } set { butBlankTemplate.Visible = value; } }
		private bool HideCredentialTemplateSelection {get; set;}
		public Connection CurrentTemplate => templatesView.CurrentTemplate;
		public bool MultiSelect { get { return templatesView.MultiSelect; } set { templatesView.MultiSelect = value; } }
		private bool onlyShowGroupTemplates;
		private bool onlyShowRDPTemplates;
		/// <summary>
		/// Each filter flag setter writes the field and the view in one chained assignment, then
		/// reloads the view's templates.
		/// </summary>
		public bool OnlyShowGroupTemplates { get { return onlyShowGroupTemplates; } set { onlyShowGroupTemplates = templatesView.OnlyShowGroupTemplates = value; templatesView.RefreshTemplates(false); } }
		public bool OnlyShowRDPTemplates { get { return onlyShowRDPTemplates; } set { onlyShowRDPTemplates = templatesView.OnlyShowRDPTemplates = value; templatesView.RefreshTemplates(false); } }
		/// <summary>
		/// Read this only after a template is current, because CurrentTemplate is dereferenced
		/// without a check.
		/// </summary>
		public string TemplateID => templatesView.CurrentTemplate.ID.ToString();
		public Connection[] Templates { get { return templatesView.Templates; } set { templatesView.Templates = value; } }
        public bool UseCredentialsFromTemplate { get; set; }
		public bool UseInHostEntryOnly { get { return templatesView.UseInHostEntryOnly; } set { templatesView.UseInHostEntryOnly = value; } }
		public bool UseInSessionToolOnly { get { return templatesView.UseInSessionToolOnly; } set { templatesView.UseInSessionToolOnly = value; } }

		public Guid[] GetSelectedTemplates()
		{
			return templatesView.SelectedTemplatesID;
		}

		public void HideLocalTemplates()
		{
			templatesView.HideLocalTemplates();
		}

		public void HideSharedTemplates()
		{
			templatesView.HideSharedTemplates();
		}

		/// <summary>
		/// The IDs are stored and pushed to the view.
		/// </summary>
		public void SetSelectedTemplates(Guid[] templates)
		{
			selectedTemplatesID = templates;
			templatesView.SelectedTemplatesID = templates;
		}

		public SelectTemplateWindow(ConnectionEngine engine, bool hideCredentialTemplateSelection = false, bool isOpenWithParameters = false) : this(engine, hideCredentialTemplateSelection, isOpenWithParameters, BuilderHelper.CreateBuilder()) { }
		private SelectTemplateWindow(ConnectionEngine engine, bool hideCredentialTemplateSelection, bool isOpenWithParameters, Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject("SelectTemplateWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			templatesView = new TemplatesView(Engine.DataSource);
			boxTemplate.Add(templatesView);

			this.HideCredentialTemplateSelection = hideCredentialTemplateSelection;
			// The checkbox is shown only when the dialog was opened with parameters.
			chkUseTemplateCredentials.Visible = isOpenWithParameters;
			chkUseTemplateCredentials.Active = OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate;
			// Without parameters, UseCredentialsFromTemplate starts false whatever the saved
			// option says.
			UseCredentialsFromTemplate = isOpenWithParameters && chkUseTemplateCredentials.Active;
			templatesView.HideCredentialTemplates = HideCredentialTemplateSelection;
			templatesView.Filter = txtSearch.Text;
			// The view gets the defaults here; the setters push later changes to the view.
			templatesView.OnlyShowGroupTemplates = OnlyShowGroupTemplates;
			templatesView.OnlyShowRDPTemplates = OnlyShowRDPTemplates;
			templatesView.RefreshTemplates(false);
			templatesView.SelectedTemplatesID = selectedTemplatesID;
		}

		private void OnOk(object sender, EventArgs args)
		{
			// With no current template the click is ignored and the dialog stays open.
			if (CurrentTemplate == null) { return; }

			Respond(ResponseType.Ok);
		}

		private void OnBlankTemplate(object sender, EventArgs args)
		{
			// Responding Yes rather than Ok lets the caller tell a blank-template choice apart
			// from a picked template.
			Respond(ResponseType.Yes);
		}

		private void OnUseTemplateCredentials(object sender, EventArgs args)
		{
			// Visibility is checked as well, so a hidden checkbox can never turn the option on.
			UseCredentialsFromTemplate = chkUseTemplateCredentials.Visible && chkUseTemplateCredentials.Active;
		}

		private void OnDialogClose(object sender, ResponseArgs args)
		{
			// The checkbox state is saved on every response, including Cancel, and even when the
			// box was hidden.
			OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate = chkUseTemplateCredentials.Active;
		}

		private void OnSearch(object sender, EventArgs args)
		{
			templatesView.Filter = txtSearch.Text;
		}
	}
}
