/*
 * Contract for a selectable entry in a type descriptor list, holding its frame widget, image,
 * text, sub-mode, selection flag and descriptor.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections;

public interface ITypeDescriptorSelection
{
    Gtk.Widget FrameUserControl { get; set; }
    Daldevel.Drawing.Image Image { get; set; }
    bool Selected { get; set; }
    int SubMode { get; set; }
    string Text { get; set; }
    ITypeDescriptor TypeDescriptor { get; set; }

    void SetControlStates();
    void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor);
}

/// <summary>
/// The generic form adds a typed Frame, limited to Gtk.Widget subclasses.
/// </summary>
public interface ITypeDescriptorSelection<T> : ITypeDescriptorSelection where T : Gtk.Widget
{
    T Frame { get; set; }
}
