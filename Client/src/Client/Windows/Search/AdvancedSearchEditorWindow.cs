/*
 * Edits the name and description of one saved advanced search, either as a new entry or as an
 * update of an existing one. The constructor fills the fields only in edit mode. Each name change
 * re-validates the name and toggles the Ok button. Ok checks the name again, asks before
 * overwriting an existing name when creating, saves through AdvancedSearchManager and closes with
 * an Ok response.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Windows.Search
{
    public class AdvancedSearchEditorWindow : BaseModalDialog
    {
        #region Widgets
        [Builder.Object] private readonly Label lblName;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearchName;
        [Builder.Object] private readonly TextView txtDescription;
        #endregion

        /// <summary>
        /// Chooses between updating and creating in SaveSearch; OnOk can switch it to true when the
        /// user agrees to overwrite an existing name.
        /// </summary>
        private bool edit;

        public AdvancedSearchEditorWindow(SearchItemParameters searchItemParameters, bool edit) : this(searchItemParameters, edit, BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedSearchEditorWindow(SearchItemParameters searchItemParameters, bool edit, Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedSearchEditorWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // With no parameters the constructor returns early: SavedSearchItemParameters stays
            // null, edit stays false and the fields keep their defaults.
            if (searchItemParameters == null)
            {
                return;
            }

            SavedSearchItemParameters = searchItemParameters;
            this.edit = edit;

            if (this.edit)
            {
                txtSearchName.Text = searchItemParameters.Name;
                txtDescription.Buffer.Text = searchItemParameters.Description;
            }
        }

        public SearchItemParameters SavedSearchItemParameters { get; private set; }

        private void SaveSearch()
        {
            if (edit)
            {
                AdvancedSearchManager.EditSavedSearch(SavedSearchItemParameters, SavedSearchItemParameters, txtSearchName.Text, txtDescription.Buffer.Text);
            }
            else
            {
                AdvancedSearchManager.CreateSearchParameters(SavedSearchItemParameters, txtSearchName.Text, txtDescription.Buffer.Text);
            }
        }

        private void SetControlStates()
        {
            // The name is valid only if TrimIllegalChars removes nothing: a 6-character name that
            // comes back with 5 characters held one illegal character and is rejected.
            bool isValidName = txtSearchName.Text.Length == FileUtils.TrimIllegalChars(txtSearchName.Text, "").Length;

            lblName.StyleContext.ClearClasses();

            if (!isValidName)
            {
                // ClearClasses above runs on every change, so this class is removed again as soon
                // as the name becomes valid.
                lblName.StyleContext.AddClass("connectionStatusDisconnected");
            }

            // Whitespace-only names count as empty, so Ok stays disabled for them as well as for
            // names with illegal characters.
            butOk.Sensitive = !string.IsNullOrEmpty(txtSearchName.Text.Trim()) && isValidName;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Repeats the checks of SetControlStates, so this handler never saves an empty or
            // illegal name.
            if (string.IsNullOrEmpty(txtSearchName.Text.Trim()) || txtSearchName.Text.Length != FileUtils.TrimIllegalChars(txtSearchName.Text, "").Length)
            {
                return;
            }

            // Only new searches are checked for a name clash. Declining the prompt keeps the
            // dialog open, and accepting turns the save into an edit of SavedSearchItemParameters.
            if (!edit && AdvancedSearchManager.IsSearchParametersExists(txtSearchName.Text))
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.ThisNameAlreadyExistsDoYouWantToOverwriteIt))
                {
                    return;
                }

                edit = true;
            }

            SaveSearch();

            // Respond ends the caller's Run with Ok before the dialog is hidden.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnNameChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
