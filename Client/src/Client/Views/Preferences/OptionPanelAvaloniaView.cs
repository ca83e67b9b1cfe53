/*
 * Shows an Avalonia options panel inside a GTK preferences page. The constructor wraps the given
 * view model in an AvaloniaWidget, loads it from the global OptionManager options, and takes the
 * page title from it. Save writes the view model back to the same options object. The expand and
 * fill settings make both the page and the embedded widget take all available space.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences;

public sealed class OptionPanelAvaloniaView<TViewModel> : BasePreferencesView, ISettingPage
    where TViewModel : BaseOptionPanelViewModel, new()
{
    [UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget = null;
    
    public OptionPanelAvaloniaView(ConnectionEngine engine, TViewModel viewModel) : base()
    {
        Hexpand = true;
        HexpandSet = true;
        Vexpand = true;
        VexpandSet = true;
        Expand = true;
        Valign = Align.Fill;
        
        // ViewModel reads through avaloniaWidget, so the widget must exist before LoadOptions and
        // GetTitle are called below.
        avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
        avaloniaWidget.Hexpand = true;
        avaloniaWidget.HexpandSet = true;
        avaloniaWidget.Vexpand = true;
        avaloniaWidget.VexpandSet = true;
        avaloniaWidget.Expand = true;

        ViewModel.LoadOptions(OptionManager.Options);
        Title = ViewModel.GetTitle();
        Add(avaloniaWidget);
        ShowAll();
    }

    public TViewModel ViewModel => avaloniaWidget.ViewModel;
    
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Only the embedded widget is disposed here; the base class handles the rest.
            avaloniaWidget?.Dispose();
        }
        
        base.Dispose(disposing);
    }

    public bool Save()
    {
        ViewModel.SaveOptions(OptionManager.Options);
        // Returns true unconditionally once the options are written.
        return true;
    }
}
