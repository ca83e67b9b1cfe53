/*
 * Manages a list of stored token entries in the user's account settings, shown in a tree view
 * backed by a list store. LoadSettings sorts the saved tokens by user name and appends one row per
 * token. Each row keeps the token object itself in its last column, and SaveSettings rebuilds the
 * array by walking those rows. Add, Edit and Remove change only the store, so the saved settings
 * change only when SaveSettings runs. SetControlStates enables Edit and Remove only while a row is
 * selected.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class PMProMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Constants

        /// <summary>
        /// Column positions in storePMProAccounts. AppendValues passes icon, user name, workstation
        /// and token in this order, so the two must stay in step.
        /// </summary>
        const int COLUMN_MODEL_IMAGE = 0;
        const int COLUMN_MODEL_USERNAME = 1;
        const int COLUMN_MODEL_WORKSTATION = 2;
        const int COLUMN_MODEL_VALUE = 3;

        #endregion

        #region Controls

        [Object] private readonly Button butAdd;

        [Object] private readonly Button butEdit;

        [Object] private readonly Button butRemove;

        [Object] private readonly TreeView tvAccounts;

        [Object] private readonly ListStore storePMProAccounts;

        #endregion

        #region Constructors

        public PMProMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private PMProMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(PMProMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.SetControlStates();
        }

        #endregion

        #region Properties

        public override bool SupportClear => false;

        private PMProToken PMProToken
        {
            get
            {
                ITreeModel model;
                TreeIter iter;

                // Null when no row is selected or when the value column holds no PMProToken.
                return !this.tvAccounts.Selection.GetSelected(out model, out iter) ? null : model.GetValue(iter, COLUMN_MODEL_VALUE) as PMProToken;
            }
        }

        private PMProToken[] PMProTokenArray
        {
            get
            {
                List<PMProToken> tokenList = new List<PMProToken>();

                // Returning false from the callback keeps Foreach going, so every row is visited
                // in store order. Rows whose value is not a PMProToken are skipped.
                tvAccounts.Model.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, COLUMN_MODEL_VALUE) is PMProToken token)
                    {
                        tokenList.Add(token);
                    }

                    return false;
                });

                return tokenList.ToArray();
            }
        }

        #endregion

        #region Methods

        public override void SetControlStates()
        {
            base.SetControlStates();

            // Both buttons act on the selected row, so they are enabled only while PMProToken
            // finds one.
            this.butEdit.Sensitive = butRemove.Sensitive = (this.PMProToken != null);
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PMProTokenArray = Array.Empty<PMProToken>();
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            PMProToken[] tokenArray = userSettings.PMProTokenArray;

            // Ordinal comparison orders by character code, so "Zed" sorts before "alice" because
            // 'Z' is 90 and 'a' is 97.
            Array.Sort(tokenArray, (x1, y1) => string.CompareOrdinal(x1.UserName, y1.UserName));

            foreach (var token in tokenArray)
            {
                storePMProAccounts.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.PMPro).ToPixbuf(), token.UserName, token.Workstation, token);
            }
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PMProTokenArray = this.PMProTokenArray;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.PMProSaveLocation = saveLocation;
        }

        private PMProToken EditPMProToken(PMProToken pmproToken, bool isNew)
        {
            // The editor receives every token now in the list along with the one being edited; a
            // null result means nothing should change.
            return Kernel.UIService.ShowPMProAccountEditor(Engine, this.PMProTokenArray, pmproToken, isNew);
        }

        #endregion

        #region Events Handlers

        private void OnAdd(object sender, EventArgs args)
        {
            // A fresh token is edited in new mode; cancelling returns null and adds no row.
            PMProToken token = this.EditPMProToken(new PMProToken(), true);

            if (token == null)
            {
                return;
            }

            storePMProAccounts.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.PMPro).ToPixbuf(), token.UserName, token.Workstation, token);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            PMProToken token = this.EditPMProToken(this.PMProToken, false);

            // The edited token replaces the three visible columns of the selected row in place. If
            // the selection is gone by then, the result is dropped.
            if (token == null || !tvAccounts.Selection.GetSelected(out var iter))
            {
                return;
            }

            storePMProAccounts.SetValue(iter, COLUMN_MODEL_USERNAME, token.UserName);
            storePMProAccounts.SetValue(iter, COLUMN_MODEL_WORKSTATION, token.Workstation);
            storePMProAccounts.SetValue(iter, COLUMN_MODEL_VALUE, token);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (!this.tvAccounts.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The row is removed only after the user confirms a message naming the selected entry.
            if (Kernel.UIService.ShowConfirmationMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.DeleteThisXTokenEntry, this.PMProToken.UserName)))
            {
                this.storePMProAccounts.Remove(ref iter);
            }
        }
        #endregion

        #region Signal Handlers

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activating a row takes the same path as pressing Edit.
            this.butEdit.Click();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
}
