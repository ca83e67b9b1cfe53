/*
 * A Gtk switch that calls its Toggled callback with empty arguments whenever its state is set,
 * before the base handler runs.
 */
using System;

namespace Client.Views.Controls
{
    public class SwitchWithEvent : Gtk.Switch
    {
        public Action<object, EventArgs> Toggled { get; set; }

        protected override bool OnStateSet(bool state)
        {
            Toggled?.Invoke(this, EventArgs.Empty);
            return base.OnStateSet(state);
        }
    }
}
