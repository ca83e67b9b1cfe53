/*
 * Dialog that names and describes a set of search parameters and stores it through
 * AdvancedSearchManager, either as a new saved search or as an edit of an existing one. The
 * constructor connects the builder widgets, then copies the given name and description into the
 * fields only in edit mode. Each name change re-runs validation and enables or disables OK. OnOk
 * repeats that check, may ask whether to overwrite a search with the same name, then saves,
 * responds Ok and hides.
 */
namespace Client.Windows.AdvancedSearch
{
    using System;
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using Gtk;

    using UI = Gtk.Builder.ObjectAttribute;
    using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class AdvancedSearchEditorWindow : BaseModalDialog
    {
        [UI] private readonly Label lblName = null;
        [UI] private readonly Button butOk = null;
        [UI] private readonly Entry txtSearchName = null;
        [UI] private readonly TextView txtDescription = null;

        /// <summary>
        /// Chooses between EditSavedSearch and CreateSearchParameters in SaveSearch; OnOk can
        /// switch it to true when the user agrees to overwrite.
        /// </summary>
        private bool edit;

        public AdvancedSearchEditorWindow(SearchItemParameters searchItemParameters, bool edit) : this(searchItemParameters, edit, BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedSearchEditorWindow(SearchItemParameters searchItemParameters, bool edit, Gtk.Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // With null parameters the fields stay blank, SavedSearchItemParameters stays null and
            // edit keeps its default of false.
            if (searchItemParameters == null) return;

            this.SavedSearchItemParameters = searchItemParameters;
            this.edit = edit;
            if (this.edit)
            {
                this.txtSearchName.Text = searchItemParameters.Name;
                this.txtDescription.Buffer.Text = searchItemParameters.Description;
            }
        }

        public SearchItemParameters SavedSearchItemParameters { get; private set; }

        private void SaveSearch()
        {
            if (edit)
            {
                AdvancedSearchManager.EditSavedSearch(SavedSearchItemParameters,
                    SavedSearchItemParameters,
                    this.txtSearchName.Text,
                    this.txtDescription.Buffer.Text
                );
            }
            else
            {
                AdvancedSearchManager.CreateSearchParameters(
                    SavedSearchItemParameters,
                    this.txtSearchName.Text,
                    this.txtDescription.Buffer.Text
                );
            }
        }

        private void SetControlStates()
        {
            // The name counts as valid only when TrimIllegalChars removes nothing, so the trimmed
            // and untrimmed lengths still match.
            var validString = txtSearchName.Text.Length == FileUtils.TrimIllegalChars(this.txtSearchName.Text).Length;
            // All style classes are cleared first, so the warning class is present only while the
            // current text is invalid.
            this.lblName.StyleContext.ClearClasses();
            if (!validString)
            {
                this.lblName.StyleContext.AddClass("connectionStatusDisconnected");
            }

            // OK needs a name that is not blank after trimming and that also passes the character
            // check.
            this.butOk.Sensitive = (!string.IsNullOrEmpty(this.txtSearchName.Text.Trim())) & validString;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtSearchName.Text.Trim()) || txtSearchName.Text.Length != FileUtils.TrimIllegalChars(this.txtSearchName.Text).Length) return;

            // A duplicate name is only checked for new searches; accepting the overwrite turns
            // this save into an edit.
            if (!edit && AdvancedSearchManager.IsSearchParametersExists(this.txtSearchName.Text))
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.ThisNameAlreadyExistsDoYouWantToOverwriteIt))
                {
                    return;
                }

                this.edit = true;
            }

            SaveSearch();
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnNameChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
