/*
 * Abstract Gtk event box that holds a view assigned only during initialization and lets subclasses
 * notify subscribers through the SizeToContentResizeRequested event.
 */
using System;
using Daldevel.CynoNor;
using Gtk;

namespace Client.Views.Controls;

public abstract class AvaloniaWidget : EventBox
{
    protected AvaloniaWidget() : base()
    {
    }

    public BaseAvaloniaView View { get; protected init; }

    public event EventHandler<ContentMeasuredEventArgs> SizeToContentResizeRequested;

    protected void RaiseSizeToContentResizeRequested(ContentMeasuredEventArgs e)
    {
        SizeToContentResizeRequested?.Invoke(this, e);
    }
}
