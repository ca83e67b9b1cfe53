/*
 * Shows six yes/no options for a new database as check buttons and writes them back into the
 * caller's settings object only when the user confirms. The constructor copies each flag from
 * Settings into its check button. OnOk copies every check state back into that same Settings
 * instance before answering Apply. OnCancel answers Cancel and leaves Settings unchanged, so the
 * caller can read Settings after the dialog returns and see edits only on Apply.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public class CreateDatabaseWindow: BaseModalDialog
    {
        #pragma warning disable CS0649
        /// <summary>
        /// These fields stay null until Autoconnect in the constructor fills them from the builder,
        /// which is why the never-assigned warning is switched off around them.
        /// </summary>
        [Builder.Object] private readonly Gtk.CheckButton chkRestrictVault;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowTemplates;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowLocalPasswordTemplates;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowSubConnections;
        [Builder.Object] private readonly Gtk.CheckButton chkAllowVirtualFolders;
        [Builder.Object] private readonly Gtk.CheckButton chkEnablePwnedCheckByDefault;
        #pragma warning restore CS0649
        
        public CreateDatabaseSettings Settings { get; }

        public CreateDatabaseWindow(CreateDatabaseSettings settings): this(settings, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// One builder supplies both the root window object and, through Autoconnect, the check
        /// button fields, so both must come from the same instance.
        /// </summary>
        private CreateDatabaseWindow(CreateDatabaseSettings settings, Gtk.Builder builder):
            base(builder.GetRawOwnedObject("CreateDatabaseWindow"))
        {
            // Must run before the check buttons below are touched, since they are null until then.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            Settings = settings;
            chkRestrictVault.Active = Settings.IsLockedDownByDefault;
            chkAllowTemplates.Active = Settings.AllowLocalTemplates;
            chkAllowLocalPasswordTemplates.Active = Settings.AllowLocalPasswordTemplates;
            chkAllowSubConnections.Active = Settings.AllowSubConnection;
            chkAllowVirtualFolders.Active = Settings.AllowVirtualGroups;
            chkEnablePwnedCheckByDefault.Active = Settings.EnablePwnedCheckByDefault;
        }
        
        private void OnCancel(object sender, EventArgs args)
        {
            // Settings is not touched here, so the caller's object keeps the values it had when
            // the dialog opened.
            Respond(Gtk.ResponseType.Cancel);
            Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Writes into the instance the caller passed in, so the caller sees these changes
            // through its own reference.
            Settings.IsLockedDownByDefault = chkRestrictVault.Active;
            Settings.AllowLocalTemplates = chkAllowTemplates.Active;
            Settings.AllowLocalPasswordTemplates = chkAllowLocalPasswordTemplates.Active;
            Settings.AllowSubConnection = chkAllowSubConnections.Active;
            Settings.AllowVirtualGroups = chkAllowVirtualFolders.Active;
            Settings.EnablePwnedCheckByDefault = chkEnablePwnedCheckByDefault.Active;

            // The dialog answers Apply rather than Ok, so callers must test for Apply to detect
            // confirmation.
            Respond(Gtk.ResponseType.Apply);
            Hide();
        }
    }
}
