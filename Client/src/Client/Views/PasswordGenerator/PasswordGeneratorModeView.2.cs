/*
 * Base for the password generator's mode panels: each one loads its fields from a
 * PasswordConfiguration and writes them back along with its mode.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.PasswordGenerator
{
    public abstract class PasswordGeneratorModeView : Grid
    {
        protected PasswordGeneratorModeView (IntPtr handle) : base(handle) { }
        public abstract void SaveToPasswordConfiguration(PasswordConfiguration newConfiguration);
        public abstract void LoadPasswordConfigurationIntoView(PasswordConfiguration passwordConfiguration);
    }
}
