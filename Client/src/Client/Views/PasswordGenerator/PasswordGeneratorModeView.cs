/*
 * Base Grid for each password generator mode view; it wraps an existing native widget and requires
 * methods that copy settings between widgets and a configuration.
 */
using System;
using Gtk;

namespace Client.Views.PasswordGenerator
{
    public abstract class PasswordGeneratorModeView : Grid
    {
        public abstract void SaveToPasswordConfiguration(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration newConfiguration);

        public abstract void LoadPasswordConfigurationIntoView(Daldevel.RemoteDesktopManager.Business.PasswordConfiguration passwordConfiguration);

        protected PasswordGeneratorModeView(IntPtr handle) : base(handle) { }
    }
}
