/*
 * Declares a source that raises FocusRequested and names the Gtk widget to focus.
 */
using System;
using Gtk;

namespace Client.Views.Controls
{
    internal interface IGtkNativeControlFocusSource
    {
        event EventHandler FocusRequested;
        Widget FocusTarget { get; }
    }
}
