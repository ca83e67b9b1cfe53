/*
 * Hosts the preferences as seven categories in a stack, each a PagedPreferencesView holding its
 * own page views, and switches between them through the toggle handlers or OpenPage. Every
 * category switch is followed by OnCategoryChange so that the window title tracks the visible
 * category. Closing asks each category, in stack order, to save; it then writes the options once
 * and refreshes the main view if any category needs it. Cancelling asks each category to cancel.
 * In both cases the window disposes itself rather than returning a result.
 */
using System;
using Client.Helpers;
using Client.Views.Preferences;
using Client.Views.Preferences.AdvancedPreferences;
using Client.Views.Preferences.BrowserExtensionsPreferences;
using Client.Views.Preferences.DaldevelAccountPreferences;
using Client.Views.Preferences.GeneralPreferences;
using Client.Views.Preferences.SecurityPreferences;
using Client.Views.Preferences.SessionTypePreferences;
using Client.Views.Preferences.UserInterfacePreferences;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class PreferencesWindow : BaseWindow
    {
        /// <summary>
        /// Stack of categories. Its children are keyed by view names that the toggle handlers
        /// repeat as string literals.
        /// </summary>
        [Builder.ObjectAttribute] readonly Stack stkSettingsCategory;
        
        public PreferencesWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PreferencesWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(PreferencesWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // The stack child is named after the view's Name, while the toggle handlers switch by
            // literals such as "general", so the name given here and the handler literal must
            // agree or the switch will not find the child.
            PagedPreferencesView pagedPreferencesViewGeneral = new PagedPreferencesView(UIResources.lblGeneral, "general", new ApplicationGeneralPreferencesView(), new ApplicationStartGeneralPreferencesView(), new ApplicationCloseGeneralPreferencesView(), new ClipboardGeneralPreferencesView(), new ProxyGeneralSettingsPreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewGeneral, pagedPreferencesViewGeneral.Name);

            PagedPreferencesView pagedPreferencesViewUi = new PagedPreferencesView(UIResources.lblUserInterface, "userInterface", new UserInterfaceUserInterfacePreferencesView(), new DashboardUserInterfacePreferencesView(), new FavoritesUserInterfacePreferencesView(), new KeyboardUserInterfacePreferencesView(), new NavigationPaneUserInterfacePreferencesView(), new TaskbarUserInterfacePreferencesView(), new TabBarUserInterfacePreferencesView(), new TreeViewUserInterfacePreferencesView(), new VaultsUserInterfacePreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewUi, pagedPreferencesViewUi.Name);

            PagedPreferencesView pagedPreferencesViewSession = new PagedPreferencesView(UIResources.lblSessionType, "sessionType",  new SessionTypeSessionTypePreferencesView(), new CredentialsSessionTypePreferencesView(), new RDPSessionTypePreferencesView(), new SshShellSessionTypePreferencesView(), new WebsiteSessionTypePreferencesView(), new OthersSessionTypePreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewSession, pagedPreferencesViewSession.Name);

            PagedPreferencesView pagedPreferencesViewBrowserExtension = new PagedPreferencesView(UIResources.lblBrowserExtensions, "browserExtensionsPreferences", new BrowserExtensionsPreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewBrowserExtension, pagedPreferencesViewBrowserExtension.Name);

            PagedPreferencesView pagedPreferencesViewSecurity = new PagedPreferencesView(UIResources.lblSecurity, "securityPreferences", new SecurityPreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewSecurity, pagedPreferencesViewSecurity.Name);

            PagedPreferencesView pagedPreferencesViewCloud = new PagedPreferencesView(UIResources.lblDaldevelAccount, "cloudPreferences", new DaldevelAccountPreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewCloud, pagedPreferencesViewCloud.Name);

            PagedPreferencesView pagedPreferencesViewAdvanced = new PagedPreferencesView(UIResources.lblAdvanced, "advancedPreferences", new AdvancedPreferencesView());
            
            stkSettingsCategory.AddNamed(pagedPreferencesViewAdvanced, pagedPreferencesViewAdvanced.Name);
            
            // Sets the initial title from whichever category the stack shows first.
            OnCategoryChange();
        }

        /// <summary>
        /// Finds the first page whose exact runtime type equals the given type (subclasses do not
        /// match), then shows its category and that page. If no page matches, nothing changes.
        /// </summary>
        public void OpenPage(Type type)
        {
            foreach (var child in stkSettingsCategory.Children)
            {
                if (child is PagedPreferencesView pagedPreferencesView)
                {
                    foreach (var pageChild in pagedPreferencesView.PageStack.Children)
                    {
                        if (pageChild is BasePreferencesView basePreferencesView && basePreferencesView.GetType() == type)
                        {
                            // The category is switched before OnCategoryChange so the title is
                            // taken from the newly visible category.
                            stkSettingsCategory.SetVisibleChildFull(pagedPreferencesView.Name, StackTransitionType.None);
                            OnCategoryChange();
                            // Pages are addressed by their Name inside the category's own
                            // PageStack, separate from the outer stack's names.
                            pagedPreferencesView.PageStack.SetVisibleChildFull(pageChild.Name, StackTransitionType.None);
                            return;
                        }
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Each toggle handler shows one category by its constructor name and then refreshes the
        /// title.
        /// </summary>
        void OnGeneralToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("general", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnUserInterfaceToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("userInterface", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnSessionTypeToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("sessionType", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnBrowserExtensionToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("browserExtensionsPreferences", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnSecurityToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("securityPreferences", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnToolsToggle(object sender, EventArgs args)
        {
        }

        void OnCloudToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("cloudPreferences", StackTransitionType.None);
            OnCategoryChange();
        }

        void OnAdvancedToggle(object sender, EventArgs args)
        {
            stkSettingsCategory.SetVisibleChildFull("advancedPreferences", StackTransitionType.None);
            OnCategoryChange();
        }

        /// <summary>
        /// Saves every category, and only when all of them succeed does it write the options,
        /// refresh if needed and dispose the window.
        /// </summary>
        void OnClose(object sender, EventArgs args)
        {
            bool needRefresh = false;
            foreach (Widget child in stkSettingsCategory.Children)
            {
                if (child is PagedPreferencesView pagedPreferencesView)
                {
                    // A failed save aborts the close. Options are not written and the window stays
                    // open, although categories earlier in the stack have already run their Save.
                    if (!pagedPreferencesView.Save())
                    {
                        return;
                    }

                    // One category needing a refresh is enough; the view is refreshed only once,
                    // after every save.
                    if (pagedPreferencesView.NeedRefresh)
                    {
                        needRefresh = true;
                    }
                }
            }
            
            // Options are written once, after every category's Save has succeeded.
            OptionManager.SaveOptions();

            if (needRefresh)
            {
                UIManager.RefreshView();
            }
            
            Dispose();
        }
        
        /// <summary>
        /// Discards edits by calling Cancel on each category, then disposes the window without
        /// writing options.
        /// </summary>
        void OnCancel(object sender, EventArgs args)
        {
            foreach (Widget child in stkSettingsCategory.Children)
            {
                if (child is PagedPreferencesView pagedPreferencesView)
                {
                    pagedPreferencesView.Cancel();
                }
            }

            Dispose();
        }

        void OnCategoryChange()
        {
            // If the visible child is not a BasePreferencesView, the cast yields null and the
            // title is set to null.
            Title = (stkSettingsCategory.VisibleChild as BasePreferencesView)?.Title;
        }
    }
}
