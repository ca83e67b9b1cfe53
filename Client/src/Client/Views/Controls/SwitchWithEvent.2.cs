using System;

namespace Client.Views.Controls
{
    public class SwitchWithEvent: Gtk.Switch
    {
        /// <summary>
        /// Toggled fires on the state-set signal, before the base handler applies the new state.
        /// </summary>
        public SwitchWithEvent()
        {
            AddSignalHandler("state-set", new EventHandler((o, args) => Toggled?.Invoke(this, EventArgs.Empty)));
        }

        public Action<object, EventArgs> Toggled { get; set; }
    }
}
