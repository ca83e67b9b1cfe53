/*
 * Manages a list of PMPro accounts, where each row of the list store holds an icon, the username,
 * the workstation and the token object itself. LoadSettings fills the store from the user
 * settings, sorted by username. The Add, Edit and Remove handlers change rows through an editor
 * dialog or a confirmation. SaveSettings rebuilds the token array from the store in row order, and
 * the selected row drives the Edit and Remove buttons through SetControlStates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using Button = Gtk.Button;
using TreeView = Gtk.TreeView;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class PMProMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object]
        private readonly Button butAdd, butEdit, butRemove;
        [Builder.Object]
        private readonly TreeView tvAccounts;
        [Builder.Object]
        private readonly ListStore storePMProAccounts;
        
        /// <summary>
        /// Column indexes into storePMProAccounts. Column 3 holds the PMProToken that SaveSettings
        /// reads back; the others are display copies of its fields.
        /// </summary>
        const int COLUMN_MODEL_IMAGE = 0, COLUMN_MODEL_USERNAME = 1, COLUMN_MODEL_WORKSTATION = 2, COLUMN_MODEL_VALUE = 3;

        public PMProMyAccountSettingsView() : this (BuilderHelper.CreateBuilder())
        {
        }

        private PMProMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(PMProMyAccountSettingsView)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            SetControlStates();
        }

        public override bool SupportClear => false;

        /// <summary>
        /// Returns the token in the selected row, or null when no row is selected.
        /// </summary>
        PMProToken PMProToken
        {
            get
            {
                if (!tvAccounts.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                    return null;

                return model.GetValue(iter, COLUMN_MODEL_VALUE) as PMProToken;
            }
        }

        PMProToken[] PMProTokenArray
        {
            get
            {
                List<PMProToken> tokenList = new();
                // The callback returns false so Foreach keeps walking every row; rows whose value
                // column is not a token are skipped.
                tvAccounts.Model.Foreach((model, _, iter) =>
                {
                    if (model.GetValue(iter, COLUMN_MODEL_VALUE) is PMProToken token)
                        tokenList.Add(token);
                    return false;
                });
                return tokenList.ToArray();
            }
        }
        public override void SetControlStates()
        {
            base.SetControlStates();
            butEdit.Sensitive = butRemove.Sensitive = PMProToken != null;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PMProTokenArray = Array.Empty<PMProToken>();
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            var tokenArray = userSettings.PMProTokenArray;
            // Sorts the settings array in place by ordinal comparison, so uppercase sorts before
            // lowercase: "Bob" comes before "alice" because 'B' is 66 and 'a' is 97.
            Array.Sort(tokenArray, (x1, y1) => string.CompareOrdinal(x1.UserName, y1.UserName));

            foreach (var pmproToken in tokenArray)
            {
                storePMProAccounts.AppendValues(ImageResources.CredentialPMProSmall.ToPixbuf(),
                    pmproToken.UserName, pmproToken.Workstation, pmproToken);
            }
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.PMProTokenArray = PMProTokenArray;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.PMProSaveLocation = saveLocation;
        }

        PMProToken EditPMProToken(PMProToken pmproToken, bool isNew)
        {
            // The editor receives every token currently in the list along with the one being
            // edited. A null result means nothing to change, and the callers then leave the store
            // as it is.
            return UIService.ShowPMProAccountEditor(PMProTokenArray, pmproToken, isNew, false);
        }

        void OnAdd(object sender, EventArgs args)
        {
            var token = EditPMProToken(new PMProToken(), true);
            if (token is null)
                return;

            storePMProAccounts.AppendValues(ImageResources.CredentialPMProSmall.ToPixbuf(),
                token.UserName, token.Workstation, token);
        }

        void OnEdit(object sender, EventArgs args)
        {
            var token = EditPMProToken(PMProToken, false);
            if (token is null)
                return;

            // Only the text columns and the token are replaced; the icon in column 0 stays as it
            // was.
            if (!tvAccounts.Selection.GetSelected(out var iter))
                return;
            storePMProAccounts.SetValue(iter, COLUMN_MODEL_USERNAME, token.UserName);
            storePMProAccounts.SetValue(iter, COLUMN_MODEL_WORKSTATION, token.Workstation);
            storePMProAccounts.SetValue(iter, COLUMN_MODEL_VALUE, token);
        }

        void OnRemove(object sender, EventArgs args)
        {
            if (!tvAccounts.Selection.GetSelected(out var iter))
                return;

            if (UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteThisXTokenEntry, PMProToken.UserName)))
                storePMProAccounts.Remove(ref iter);
        }
        
        void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activating a row goes through the Edit button's handler, so it follows the same path
            // as pressing Edit.
            butEdit.Click();
        }

        void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
