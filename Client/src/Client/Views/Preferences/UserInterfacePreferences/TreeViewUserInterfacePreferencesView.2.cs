/*
 * Edits the tree-view behaviour options and flags which changes need more than a plain save. The
 * constructor loads two enum combos and six checkboxes from OptionManager.Options. It also
 * remembers the starting values of sub-connection loading, the header and the navigation style.
 * SetControlStates runs at construction and from OnTreeNavigationChange, and shows
 * lblNavigationChanges whenever the header or navigation checkbox differs from its remembered
 * value. Save writes each checkbox back and sets NeedRefresh only when sub-connection loading
 * changed.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
	public class TreeViewUserInterfacePreferencesView : BasePreferencesView, ISettingPage
	{
        #region Variable Declarations

        [Builder.Object]
        private readonly ComboBox cbShortcutOverlay;

        [Builder.Object]
        private readonly ListStore storeShortcutOverlay;

        [Builder.Object]
        private readonly ComboBox cbJumpDisplayClue;

        [Builder.Object]
        private readonly ListStore storeJumpDisplayClue;

        [Builder.Object]
        private readonly CheckButton chkAutoFocusTabOnItemSelect;

        [Builder.Object]
        private readonly CheckButton chkAutoFocusItemOnTabSelect;

        [Builder.Object]
        private readonly CheckButton chkDisableDragAndDrop;

        [Builder.Object]
        private readonly CheckButton chkLoadSubConnectionInTreeView;

        [Builder.Object]
        private readonly CheckButton chkWindowsStyleTreeNavigation;

        [Builder.Object]
        private readonly CheckButton chkShowTreeViewHeader;

        [Builder.Object]
        private readonly Label lblNavigationChanges;

        /// <summary>
        /// Static, so it is shared by all instances and set once; later pages compare against the
        /// style seen when the first page was built. Example: the first page sees false and the
        /// user saves true; a new page then loads true, and the label shows because true != false.
        /// </summary>
        private static bool? initialNavigationStyle;
        /// <summary>
        /// Starting value that Save compares against to decide whether NeedRefresh is set.
        /// </summary>
        private bool initialLoadSubConnectionInTreeView;
        /// <summary>
        /// Per-instance starting header state, so unlike the navigation style it is recorded afresh
        /// each time the page is built.
        /// </summary>
        private bool initiaShowTreeViewHeader;

        #endregion Variable Declarations

        
        public TreeViewUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TreeViewUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TreeViewUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "treeView";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblTreeView;

            this.PopulateLocalized<ShortcutOverlayMode>(cbShortcutOverlay, value => value == OptionManager.Options.ShortcutOverlayMode);
            this.PopulateLocalized<JumpDisplayClue>(cbJumpDisplayClue, value => value == OptionManager.Options.JumpDisplayClue);

            chkAutoFocusTabOnItemSelect.Active = OptionManager.Options.AutoFocusTabOnItemSelect;
            chkAutoFocusItemOnTabSelect.Active = OptionManager.Options.AutoFocusItemOnTabSelect;
            chkDisableDragAndDrop.Active = OptionManager.Options.DisableDragAndDrop;
            // The chained assignment loads the checkbox and records the same value as the baseline
            // for Save.
            chkLoadSubConnectionInTreeView.Active = initialLoadSubConnectionInTreeView = OptionManager.Options.LoadSubConnectionInTreeView;

            // Every construction loads the checkbox from options. Only the first one records
            // the starting navigation style.
            chkWindowsStyleTreeNavigation.Active = OptionManager.Options.WindowsStyleTreeNavigation;
            if (initialNavigationStyle == null)
            {
                initialNavigationStyle = chkWindowsStyleTreeNavigation.Active;
            }

            chkShowTreeViewHeader.Active = initiaShowTreeViewHeader = OptionManager.Options.ShowHeaderTreeView;

            SetControlStates();
        }

        public bool Save()
        {
            OptionManager.Options.AutoFocusTabOnItemSelect = chkAutoFocusTabOnItemSelect.Active;
            OptionManager.Options.AutoFocusItemOnTabSelect = chkAutoFocusItemOnTabSelect.Active;
            OptionManager.Options.DisableDragAndDrop = chkDisableDragAndDrop.Active;
            OptionManager.Options.LoadSubConnectionInTreeView = chkLoadSubConnectionInTreeView.Active;
            OptionManager.Options.WindowsStyleTreeNavigation = chkWindowsStyleTreeNavigation.Active;
            OptionManager.Options.ShowHeaderTreeView = chkShowTreeViewHeader.Active;

            // Only a changed sub-connection setting requests a refresh; NeedRefresh is never
            // cleared here, so an earlier true stays set.
            if (chkLoadSubConnectionInTreeView.Active != initialLoadSubConnectionInTreeView)
            {
                NeedRefresh = true;
            }

            return true;
        }

        private void SetControlStates()
        {
            // The constructor assigns initialNavigationStyle before the first call, so the lifted
            // comparison never sees null here.
            lblNavigationChanges.Visible =
                chkShowTreeViewHeader.Active != initiaShowTreeViewHeader ||
                chkWindowsStyleTreeNavigation.Active != initialNavigationStyle;
        }

        /// <summary>
        /// Recomputes the label's visibility whenever this handler is raised.
        /// </summary>
        private void OnTreeNavigationChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
