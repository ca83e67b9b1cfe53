using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using Action = System.Action;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;
using ActionButton = Client.Views.Controls.ActionButton;



namespace Client.Menus.BatchEdit
{
    public class BatchEditConnectionMenu : Menu
    {
        public BatchEditConnectionMenu() : this(BuilderHelper.CreateBuilder())
        {
        }

        private BatchEditConnectionMenu(Builder builder) : base(builder.GetRawOwnedObject("BatchEditConnectionMenu"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            ActionButtons = new List<ActionButton>
            {
                new ActionButton(builder.GetObject("mnuChangeSavedHostName") as MenuItem)
                {
                    ActionState = ActionStateManager.ChangeSavedHostNameState
                },

                new ActionButton(builder.GetObject("mnuChangeSavedCredential") as MenuItem)
                {
                    ActionState = ActionStateManager.ChangeSavedCredentialState
                },

                new ActionButton(builder.GetObject("mnuResetAllSavedCredentials") as MenuItem)
                {
                    ActionState = ActionStateManager.ResetAllSavedCredentialsState
                },

                new ActionButton(builder.GetObject("mnuResetAllSavedPasswords") as MenuItem)
                {
                    ActionState = ActionStateManager.ResetAllSavedPasswordsState
                },

                new ActionButton(builder.GetObject("mnuEditEntriesGeneralSettings") as MenuItem)
                {
                    ActionState = ActionStateManager.EditEntriesGeneralSettingsState
                }, 

                new ActionButton(builder.GetObject("mnuEditEntriesSessionTypeSettings") as MenuItem)
                {
                    ActionState = ActionStateManager.EditEntriesSessionTypeSettingsState
                },

                new ActionButton(builder.GetObject("mnuEditEntriesAsset") as MenuItem)
                {
                    ActionState = ActionStateManager.EditEntriesAssetState
                },

                new ActionButton(builder.GetObject("mnuEditEntriesUserSpecificSettings") as MenuItem)
                {
                    ActionState = ActionStateManager.EditEntriesUserSpecificSettingsState
                }
            };
        }

        public List<ActionButton> ActionButtons { get; }
    }
}
