/*
 * Tree view preferences page. The constructor loads two combo boxes and six check boxes from
 * OptionManager.Options and records starting values: the sub-connection and header options per
 * instance, and the navigation style once per process in a static field. SetControlStates shows
 * lblNavigationChanges whenever the header or navigation check box differs from its recorded
 * value, and OnTreeNavigationChange reruns it as an event handler. Save writes the check boxes
 * back and raises NeedRefresh when the sub-connection option changed.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class TreeViewUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly ComboBox cbShortcutOverlay;
        [UI] private readonly ListStore storeShortcutOverlay;
        [UI] private readonly ComboBox cbJumpDisplayClue;
        [UI] private readonly ListStore storeJumpDisplayClue;
        [UI] private readonly CheckButton chkAutoFocusTabOnItemSelect;
        [UI] private readonly CheckButton chkAutoFocusItemOnTabSelect;
        [UI] private readonly CheckButton chkDisableDragAndDrop;
        [UI] private readonly CheckButton chkLoadSubConnectionInTreeView;
        [UI] private readonly CheckButton chkWindowsStyleTreeNavigation;
        [UI] private readonly CheckButton chkShowTreeViewHeader;
        [UI] private readonly Label lblNavigationChanges;

        /// <summary>
        /// Static, so it survives closing and reopening the page and holds the navigation style
        /// seen at the first load in this process. Example: first load false, user saves true and
        /// reopens the page; the label still shows because true differs from false.
        /// </summary>
        private static bool? initialNavigationStyle = null;

        /// <summary>
        /// Per-instance snapshots taken in the constructor, used to detect changes since this page
        /// was opened.
        /// </summary>
        private bool initialLoadSubConnectionInTreeView;
        private bool initiaShowTreeViewHeader;

        public TreeViewUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TreeViewUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TreeViewUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.Name = "treeView";
            this.Title = UIResources.lblTreeView;

            this.cbShortcutOverlay.PopulateLocalized(value => value == OptionManager.Options.ShortcutOverlayMode);
            this.cbJumpDisplayClue.PopulateLocalized(value => value == OptionManager.Options.JumpDisplayClue);

            this.chkAutoFocusTabOnItemSelect.Active = OptionManager.Options.AutoFocusTabOnItemSelect;
            this.chkAutoFocusItemOnTabSelect.Active = OptionManager.Options.AutoFocusItemOnTabSelect;
            this.chkDisableDragAndDrop.Active = OptionManager.Options.DisableDragAndDrop;
            // The chained assignment sets the check box and the snapshot from the same option
            // read, so they start out equal.
            this.chkLoadSubConnectionInTreeView.Active = this.initialLoadSubConnectionInTreeView = OptionManager.Options.LoadSubConnectionInTreeView;

            this.chkWindowsStyleTreeNavigation.Active = OptionManager.Options.WindowsStyleTreeNavigation;

            // Only store the original navigation style value if it's the first time loading this panel
            if (!initialNavigationStyle.HasValue)
            {
                initialNavigationStyle = this.chkWindowsStyleTreeNavigation.Active;
            }

            this.chkShowTreeViewHeader.Active = this.initiaShowTreeViewHeader = OptionManager.Options.ShowHeaderTreeView;

            // Runs once after all check boxes are loaded, so on a fresh open the label shows only
            // if the navigation style differs from the process-wide first value.
            this.SetControlStates();
        }

        public bool Save()
        {
            OptionManager.Options.AutoFocusTabOnItemSelect = this.chkAutoFocusTabOnItemSelect.Active;
            OptionManager.Options.AutoFocusItemOnTabSelect = this.chkAutoFocusItemOnTabSelect.Active;
            OptionManager.Options.DisableDragAndDrop = this.chkDisableDragAndDrop.Active;
            OptionManager.Options.LoadSubConnectionInTreeView = this.chkLoadSubConnectionInTreeView.Active;
            OptionManager.Options.WindowsStyleTreeNavigation = this.chkWindowsStyleTreeNavigation.Active;
            OptionManager.Options.ShowHeaderTreeView = this.chkShowTreeViewHeader.Active;

            // Only the sub-connection option triggers NeedRefresh, and this method never sets it
            // back to false.
            if (this.chkLoadSubConnectionInTreeView.Active != this.initialLoadSubConnectionInTreeView)
            {
                this.NeedRefresh = true;
            }

            return true;
        }

        private void SetControlStates()
        {
            this.lblNavigationChanges.Visible =
                this.chkShowTreeViewHeader.Active != this.initiaShowTreeViewHeader || 
                this.chkWindowsStyleTreeNavigation.Active != initialNavigationStyle;            
        }

        /// <summary>
        /// Not called within this class; Autoconnect can bind it to a signal named in the builder
        /// definition.
        /// </summary>
        private void OnTreeNavigationChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
