/*
 * Embeds an Avalonia view of a data-source settings view model in the GTK system settings panel.
 * The constructor builds the panel from the builder, adds the Avalonia widget and loads the
 * engine's current data-source settings into the view model. Save and SetReadOnly then forward to
 * that same view model, and Dispose releases the widget.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.SystemSettings
{
    public sealed class DataSourceSettingsPanelAvaloniaView<TViewModel> : BaseSystemSettingsView where TViewModel : BgalvoTecSourceSettingsPanelViewModel
    {
        private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

        public DataSourceSettingsPanelAvaloniaView(ConnectionEngine engine, TViewModel viewModel) : this(BuilderHelper.CreateBuilder(), engine, viewModel)
        {
        }

        private DataSourceSettingsPanelAvaloniaView(Gtk.Builder builder, ConnectionEngine engine, TViewModel viewModel) : base(engine, builder.GetRawOwnedObject("DataSourceSettingsPanelAvaloniaView"))
        {
            // Expansion and fill are set on both the panel and the widget, so the embedded view
            // takes all the space the settings area gives it.
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Gtk.Align.Fill;

            this.avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel)
            {
                Hexpand = true,
                HexpandSet = true,
                Vexpand = true,
                VexpandSet = true,
                Expand = true,
                Valign = Gtk.Align.Fill,
            };

            Add(this.avaloniaWidget);

            ShowAll();

            // This runs after the widget is created because ViewModel reads through the widget;
            // when there is no data source, null edit settings are passed on.
            ViewModel.LoadDataSourceSettings(engine, engine.DataSource?.GetEditDataSourceSettings());
        }

        public TViewModel ViewModel => this.avaloniaWidget.ViewModel;

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // When the view model refuses to save, this returns false without writing anything
            // into the settings.
            if (!this.ViewModel.CanSave())
            {
                return false;
            }

            this.ViewModel.SaveDataSourceSettings(dataSourceSettings);
            return true;
        }

        public override void SetReadOnly(bool readOnly)
        {
            this.ViewModel.IsReadOnly = readOnly;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.avaloniaWidget?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
