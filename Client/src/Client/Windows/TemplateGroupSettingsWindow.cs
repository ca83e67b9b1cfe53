namespace Client.Windows
{
    using System;
    using System.Collections.Generic;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Properties;

    using Gtk;

    /// <summary>
    /// The template group's settings window (written from its callers, the templates view and the
    /// template group actions): the group's name, which OK stores as the group's TemplateName; OK
    /// stays disabled while the name is empty. The entries handed in come back as CurrentConnections.
    /// </summary>
    public class TemplateGroupSettingsWindow : Dialog
    {
        private readonly Connection template;
        private readonly Entry txtName = new Entry { Visible = true, ActivatesDefault = true };
        private readonly Widget butOk;

        public TemplateGroupSettingsWindow(Connection template, Connection[] connections = null)
            : base(UIResources.FrmTemplateGroupSettings_WizardTitle, null, DialogFlags.Modal | DialogFlags.DestroyWithParent)
        {
            this.template = template;
            this.CurrentConnections = new List<Connection>(connections ?? Array.Empty<Connection>());

            var box = new Box(Orientation.Horizontal, 6) { Visible = true, BorderWidth = 6 };
            box.PackStart(new Label(UIResources.lblName) { Visible = true }, false, false, 0);
            box.PackStart(this.txtName, true, true, 0);
            this.ContentArea.PackStart(box, true, true, 0);

            this.AddButton(UIResources.butCancel, ResponseType.Cancel);
            this.butOk = this.AddButton(UIResources.butOk, ResponseType.Ok);
            this.DefaultResponse = ResponseType.Ok;

            this.txtName.Changed += (_, _) => this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtName.Text);
            this.TemplateGroupName = template.TemplateName;
            this.Response += this.OnResponse;
        }

        public List<Connection> CurrentConnections { get; }

        public string TemplateGroupName
        {
            get => this.txtName.Text;
            set
            {
                this.txtName.Text = value ?? string.Empty;
                this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtName.Text);
            }
        }

        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId == ResponseType.Ok)
            {
                this.template.TemplateName = this.TemplateGroupName;
            }

            this.Hide();
        }
    }
}
