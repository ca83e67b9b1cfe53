/*
 * Base modal dialog for editing a connection's user-specific or machine-specific override. Derived
 * windows build their pages and register each one with AddPage, which adds the page to a Gtk Stack
 * under its title and adds an icon-and-title row to the side list. Selecting a row shows the stack
 * child whose name equals that row's title, and SelectFirstPage opens the dialog on the first row.
 * Pressing Save passes ConnectionOverride to the virtual Save, where derived windows write their
 * pages into it before the base responds Ok and hides. While the window is open it is registered
 * with OptionChangeManager, so an option changed on one page is forwarded to the other pages.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Wrappers.Rdw;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows.Overrides
{
    public abstract class BaseConnectionOverrideSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// Index of the title column in settingsStore. AddPage appends the image first and then the
        /// title, so the title is at index 1.
        /// </summary>
        private const int COLUMN_SETTING_CATEGORY_NAME = 1;

        [Builder.Object] protected readonly Image imgTitle;
        [Builder.Object] protected readonly Label lblTitle;
        [Builder.Object] protected readonly ListStore settingsStore;
        [Builder.Object] protected readonly SearchEntry txtSearch;
        [Builder.Object] protected readonly Stack settingsStack;
        [Builder.Object] protected readonly TreeView tvSettings;

        protected readonly ConnectionType connectionType;
        protected readonly string connectionSubType;
        protected readonly ConnectionOverrideMode overrideMode;
        protected readonly bool supportPamCredentials;

        protected BaseConnectionOverride connectionOverride;

        #region Properties

        public bool IsReady { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// connectionOverride may be null. In that case the ConnectionOverride getter creates a
        /// fresh override for the connection's type and subtype the first time it is read.
        /// </summary>
        protected BaseConnectionOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false)
            : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Overrides/BaseConnectionOverrideSettingsWindow.cs")
        {
            /* Add option change dispatcher */
            OptionChangeManager.RegisterDispatcher(this, false);

            // Only the getter reads connectionType and connectionSubType, and nothing in this
            // constructor reads the getter, so assigning those fields after this line is enough.
            ConnectionOverride = connectionOverride;
            this.connectionType = connection.ConnectionType;
            this.connectionSubType = connection.ConnectionSubType;
            this.overrideMode = overrideMode;
            this.supportPamCredentials = supportPamCredentials;

            // Pairs the registration above with an unregister call when the window is destroyed.
            Destroyed += (_, _) =>
                         {
                             OptionChangeManager.UnregisterDispatcher(this);
                         };

            // Only the two modes below set a title and an icon. Any other mode keeps what the
            // builder file holds.
            switch (this.overrideMode)
            {
                case ConnectionOverrideMode.CurrentUser:
                    lblTitle.Text = UIResources.gbUserSpecificSettings + " - " + EmbeddedViewManager.GetConnectionTabTitle(Engine, connection);
                    imgTitle.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.UserSpecific, ImagePaletteType.Standard);
                    break;
                case ConnectionOverrideMode.CurrentMachine:
                    lblTitle.Text = UIResources.gbLocalMachineSpecificSettings + " - " + EmbeddedViewManager.GetConnectionTabTitle(Engine, connection);
                    imgTitle.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.LocalSpecific, ImagePaletteType.Standard);
                    break;
            }
        }
        #endregion

        #region Public Properties

        public BaseConnectionOverride ConnectionOverride
        {
            // Lazy creation: when no override was passed in, the first read creates one and stores
            // it in the field. Every later read, and every page built from it, then shares that
            // one instance.
            get => connectionOverride ??= ConnectionTypeManager.CreateConnectionOverride(Engine, connectionType, connectionSubType);
            private init => connectionOverride = value;
        }

        /// <summary>
        /// Forwards an option change to every stack page that implements IOptionChangeAware, except
        /// the page that raised it, so a page is not told about its own change.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Widget child in settingsStack.Children)
            {
                if (!ReferenceEquals(child, sender) && child is IOptionChangeAware optionChangeAware)
                {
                    optionChangeAware.OptionChanged(optionName, option);
                }
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Derived windows first write their pages into newConnectionOverride and then call this
        /// method, which answers Ok and hides the dialog.
        /// </summary>
        protected virtual void Save(BaseConnectionOverride newConnectionOverride)
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// The title also serves as the stack child name, so each page needs a distinct title for
        /// the side list to find it.
        /// </summary>
        protected void AddPage(Widget view, string title, Pixbuf image)
        {
            settingsStack.AddNamed(view, title);
            settingsStore.AppendValues(image, title);
        }

        /// <summary>
        /// Returns the selected row's title, which is also the stack child name, or an empty string
        /// when no row is selected.
        /// </summary>
        protected string GetSettingPage()
        {
            if (tvSettings.Selection.GetSelected(out var model, out var iter))
            {
                return (string)model.GetValue(iter, COLUMN_SETTING_CATEGORY_NAME);
            }

            return string.Empty;
        }

        /// <summary>
        /// Selecting the row fires the selection change, which shows the matching page. If there
        /// are no pages, nothing is selected.
        /// </summary>
        protected void SelectFirstPage()
        {
            if (settingsStore.GetIterFirst(out var iter))
            {
                tvSettings.Selection.SelectIter(iter);
            }
        }

        #endregion

        #region Private Events

        void OnSave(object sender, EventArgs args)
        {
            // Hands the window's own override instance to Save, so the pages write into that
            // object in place.
            Save(ConnectionOverride);
        }

        void OnSelectionChanged(object sender, EventArgs args)
        {
            settingsStack.SetVisibleChildFull(GetSettingPage(), StackTransitionType.None);
        }

        void OnCancel(object sender, EventArgs args)
        {
            // Hides the dialog without calling Save, so no page is written and no Ok response is
            // sent.
            Hide();
        }

        #endregion
    }
}
