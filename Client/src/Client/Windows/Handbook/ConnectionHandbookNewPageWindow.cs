/*
 * Collects the settings for a new handbook page: its name, a documentation type, a built-in
 * template type, an optional custom template, and two checkbox preferences. The constructor takes
 * its defaults from the root connection's handbook settings and from the target connection's
 * documentation type. The custom-template combo is only usable while the template type is Custom.
 * Changing the documentation type repopulates the template-type choices. The caller reads the
 * outcome through the public properties, and OnClose saves the checkbox states to the options.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using GtkSharp;
using Key = Gdk.Key;

namespace Client.Windows.Handbook
{
	public class ConnectionHandbookNewPageWindow : BaseModalDialog
	{
		[Builder.Object] readonly Button butOk;
		[Builder.Object] readonly Label lblDocumentationType;
		[Builder.Object] readonly CheckButton chkAddAsLastPage;
		[Builder.Object] readonly CheckButton chkSetAsNewDefault;
		[Builder.Object] readonly ComboBox cbDocumentationDefaultTemplate;
		[Builder.Object] readonly ComboBox cbDocumentationCustomTemplate;
		[Builder.Object] readonly ComboBox cbDocumentationType;
		[Builder.Object] readonly Entry txtName;
		[Builder.Object] readonly Gtk.Image imgTitle;
		[Builder.Object] readonly ListStore storeDocumentationDefaultTemplate;
		[Builder.Object] readonly ListStore storeDocumentationCustomTemplate;
		[Builder.Object] readonly ListStore storeDocumentationType;

		readonly Connection connection;
		readonly Connection rootConnection;
		bool isSupportedDocumentationType;

		public ConnectionHandbookNewPageWindow(Connection connection, string defaultName = "")
			: this(connection, defaultName, BuilderHelper.CreateBuilder())
		{

		}

		ConnectionHandbookNewPageWindow(Connection connection, string defaultName, Builder builder)
			: base(builder.GetRawOwnedObject("ConnectionHandbookNewPageWindow"))
		{
			builder.Autoconnect(this);

			this.Translate();

			this.connection = connection;
			// Template defaults and the list of custom templates come from the root connection,
			// not the connection being edited.
			rootConnection = RootConnectionManager.RootConnection;
			txtName.Text = defaultName;
			imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.NewPage, ImagePaletteType.Icon);
			// This flag decides both the starting documentation type and whether its combo and
			// label are shown.
			isSupportedDocumentationType = this.connection.EngineOrDefault().DataSource.Handbook.IsSupportedDocumentationType;

			// The checkboxes start from the values OnClose saved last time.
			chkAddAsLastPage.Active = OptionManager.OptionExtension.NewHandbookAddAsLastPage;
			chkSetAsNewDefault.Active = OptionManager.OptionExtension.NewHandbookSetAsNewDefault;
			cbDocumentationDefaultTemplate.PopulateLocalized<HandbookTemplateType>(value => value == rootConnection.Root.HandbookTemplateType);

			// Inherit is resolved to the connection's inherited type, because Inherit is excluded
			// from the combo's choices on the next line. When the data source does not support
			// documentation types, Password is used.
			var documentationType = isSupportedDocumentationType ? (this.connection.DocumentationType == DocumentationType.Inherit ? this.connection.GetInheritedDocumentationType() : this.connection.DocumentationType) : DocumentationType.Password;
			cbDocumentationType.PopulateLocalized(value => value == documentationType, new DocumentationType[] { DocumentationType.Inherit });

			// select default template
			TemplateType = rootConnection.Root.HandbookTemplateType;
			// On this first call the custom combo has no active row, so Template is null and
			// nothing is reselected. The default custom template is selected just below.
			RefreshTemplatesComboBox();
			if (rootConnection.Root.HandbookTemplateType == HandbookTemplateType.Custom && rootConnection.Root.HandbookTemplates != null && rootConnection.Root.HandbookTemplates.Length > 0)
			{
				// Picks the root's default custom template by ID. The store is then searched for
				// that same object.
				var templateToSelect = rootConnection.Root.HandbookTemplates.FirstOrDefault(x => x.ID == rootConnection.Root.HandbookDefaultCustomTemplateID);


				if (templateToSelect != null)
				{
					storeDocumentationCustomTemplate.Foreach((model, path, iter) =>
					{
						if ((model.GetValue(iter, CUSTOM_TEMPLATE_VALUE) as HandbookTemplate) == templateToSelect)
						{
							cbDocumentationCustomTemplate.SetActiveIter(iter);
							// Returning true stops the walk after the first matching row.
							return true;
						}
						return false;
					});
				}
			}

			// Enable the custom template selection if a custom template is also selected
			if (cbDocumentationDefaultTemplate.GetActiveIter(out var defaultTeplateIter))
			{
				// Same rule as OnCbDocumentationDefaultTemplateChanged: only the Custom type
				// enables the custom-template combo.
				cbDocumentationCustomTemplate.Sensitive = storeDocumentationDefaultTemplate.GetValue(defaultTeplateIter, DEFAULT_TEMPLATE_VALUE) is HandbookTemplateType type && type == HandbookTemplateType.Custom;

				// This visibility is only applied when a template-type row is active.
				lblDocumentationType.Visible = cbDocumentationType.Visible = isSupportedDocumentationType;
			}
		}

		public HandbookTemplate Template
		{
			// Null when no custom template row is active.
			get => cbDocumentationCustomTemplate.GetActiveIter(out var iter) ? storeDocumentationCustomTemplate.GetValue(iter, CUSTOM_TEMPLATE_VALUE) as HandbookTemplate : null;
		}

		public HandbookTemplateType TemplateType
		{
			// Falls back to WithNone when no row is active or the stored value is not a
			// HandbookTemplateType.
			get => cbDocumentationDefaultTemplate.GetActiveIter(out var iter) ? storeDocumentationDefaultTemplate.GetValue(iter, DEFAULT_TEMPLATE_VALUE) as HandbookTemplateType? ?? HandbookTemplateType.WithNone : HandbookTemplateType.WithNone;
			// Activates the first row holding the given value. If no row matches, the current
			// selection is left unchanged.
			set => storeDocumentationDefaultTemplate.Foreach((model, path, iter) =>
			{
				if (model.GetValue(iter, DEFAULT_TEMPLATE_VALUE) as HandbookTemplateType? != value)
				{
					return false;
				}
				cbDocumentationDefaultTemplate.SetActiveIter(iter);
				return true;
			});
		}

		public DocumentationType DocumentationType
		{
			// Falls back to Password when nothing is active; column 1 holds the enum value.
			get => cbDocumentationType.GetActiveIter(out var iter) ? storeDocumentationType.GetValue(iter, 1) as DocumentationType? ?? DocumentationType.Password : DocumentationType.Password;
		}

		public bool AddAsLastPage
		{
			get { return chkAddAsLastPage.Active; }
		}

		public string PageName
		{
			get { return txtName.Text; }
		}

		public bool SetAsNewDefault
		{
			get { return chkSetAsNewDefault.Active; }
		}

		void OnCbDocumentationDefaultTemplateChanged(object sender, EventArgs args)
		{
			// Enable the Documentation template selection if a custom template is also selected
			if (cbDocumentationDefaultTemplate.GetActiveIter(out var iter))
			{
				// A custom template picked earlier stays active while the combo is disabled, so
				// Template can still return it when TemplateType is not Custom.
				cbDocumentationCustomTemplate.Sensitive = storeDocumentationDefaultTemplate.GetValue(iter, DEFAULT_TEMPLATE_VALUE) is HandbookTemplateType type && type == HandbookTemplateType.Custom;
			}
		}

		void RefreshTemplatesComboBox()
		{
			// Remembers the active custom template so it can be reselected after the store is
			// refilled, but only if the root's list still contains it.
			var currentTypeID = Template;

			storeDocumentationCustomTemplate.Clear();

			if (rootConnection.Root.HandbookTemplates != null)
			{
				foreach (var type in rootConnection.Root.HandbookTemplates)
				{
					storeDocumentationCustomTemplate.AppendValues(type.Name, type);
				}
			}

			if (currentTypeID != null)
				if (rootConnection.Root.HandbookTemplates != null)
					if (rootConnection.Root.HandbookTemplates.Contains(currentTypeID))
					{
						storeDocumentationCustomTemplate.Foreach((model, path, iter) =>
						{
							if ((model.GetValue(iter, CUSTOM_TEMPLATE_VALUE) as HandbookTemplate) == currentTypeID)
							{
								cbDocumentationCustomTemplate.SetActiveIter(iter);
								return true;
							}
							return false;
						});
					}
		}

		void OnClose(object sender, EventArgs args)
		{
			OptionManager.OptionExtension.NewHandbookAddAsLastPage = chkAddAsLastPage.Active;
			OptionManager.OptionExtension.NewHandbookSetAsNewDefault = chkSetAsNewDefault.Active;
		}

		void OnTextChanged(object sender, EventArgs args)
		{
			// OK is only enabled for a non-empty name; whitespace-only text still counts as
			// non-empty.
			butOk.Sensitive = !string.IsNullOrEmpty(PageName);
		}
        private void OnDocumentationTypeChanged(object sender, EventArgs args)
        {
            if (DocumentationType == DocumentationType.Password)
            {
                // With Password, every template type is offered and WithNone is preselected.
                storeDocumentationDefaultTemplate.Clear();
                cbDocumentationDefaultTemplate.PopulateLocalized<HandbookTemplateType>(value => value == HandbookTemplateType.WithNone);
            }
            else
            {
                storeDocumentationDefaultTemplate.Clear();
                // For any other type, WithNone is left out of the choices and WithLastUsed is
                // preselected.
                cbDocumentationDefaultTemplate.PopulateLocalized(value => value == HandbookTemplateType.WithLastUsed, [HandbookTemplateType.WithNone]);
            }
        }

        /// <summary>
        /// Both template stores keep their object in column 1. In the custom store, column 0 holds
        /// the template's Name.
        /// </summary>
        const int CUSTOM_TEMPLATE_VALUE = 1;
		const int DEFAULT_TEMPLATE_VALUE = 1;
	}
}
