/*
 * Drives a dialog that names and describes an advanced search and saves it, either as a new saved
 * search or as an edit of an existing one. The constructor captures the search parameters and, in
 * edit mode, seeds the name and description. The Name and Description properties are key-value
 * compliant, so bound controls read and write them. Every change to Name recolors the name and
 * toggles the host dialog's OK (Save) button. OnBeforeOKClick runs the duplicate-name check before
 * SaveFilters hands the result to the advanced search service.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Client;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSearchEditorViewController")]
    public class AdvancedSearchEditorViewController : BaseViewController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedSearchEditorViewController" /> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        public AdvancedSearchEditorViewController(IntPtr handle) : base(handle)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedSearchEditorViewController" /> class.
        /// </summary>
        /// <param name="coder">The coder.</param>
        [Export("initWithCoder:")]
        public AdvancedSearchEditorViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedSearchEditorViewController" /> class.
        /// </summary>
        /// <param name="searchItemParameters"></param>
        /// <param name="edit">if set to <c>true</c> [Edit the saved search].</param>
        public AdvancedSearchEditorViewController(SearchItemParameters searchItemParameters, bool edit) : base("AdvancedSearchEditorView", NSBundle.MainBundle)
        {
            // With null parameters the constructor stores nothing, so SavedSearchItemParameters
            // stays null, _edit stays false, and the name and description start empty.
            if (searchItemParameters == null)
            {
                return;
            }

            SavedSearchItemParameters = searchItemParameters;
			
            _edit = edit;
            // Only an edit starts with the existing name and description; a new search starts
            // blank, which keeps the Save button disabled until a name is typed.
            if (_edit)
            {
                _name = searchItemParameters.Name;
                _description = searchItemParameters.Description;
            }
        }

        [Outlet]
        HeaderView headerView { get; set; }

        void demo_ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #region Bindings

        /// <summary>
        /// True when saving should update an existing saved search rather than create one;
        /// OnBeforeOKClick switches it on when the user agrees to overwrite a search with the same
        /// name.
        /// </summary>
        private bool _edit;

        private string _description;
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Export("description")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // The Will/Did pair notifies key-value observers, so bound controls refresh when
                // the value is set from code.
                WillChangeValue("description");
                _description = value;
                DidChangeValue("description");
            }
        }

        private string _name;
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Export("name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                WillChangeValue("name");
                _name = value;
                DidChangeValue("name");

                // Revalidating on every set keeps the name color and the Save button in step with
                // what the user types.
                UpdateNameColorAndSaveButton();
            }
        }

        /// <summary>
        /// Read-only for bindings; UpdateNameColorAndSaveButton is the only place that changes it,
        /// and it raises the change notification itself.
        /// </summary>
        private NSColor _nameColor = NSColor.Black;
        /// <summary>
        /// Gets or sets the color of the name.
        /// </summary>
        /// <value>
        /// The color of the name.
        /// </value>
        [Export("nameColor")]
        public NSColor NameColor => _nameColor;

        /// <summary>
        /// Gets the saved search item parameters.
        /// </summary>
        public SearchItemParameters SavedSearchItemParameters { get; private set; }

        /// <summary>
        /// Returns a <see cref="AdvancedSearchEditorView"/>.
        /// </summary>
        public new AdvancedSearchEditorView View => (AdvancedSearchEditorView)base.View;

        /// <summary>
        /// Adds "name" as a dependency of the "savedSearchItemsContainer" key, so observers of that
        /// key are notified whenever Name changes; other keys keep their default dependencies.
        /// </summary>
        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
        {
            NSMutableSet keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
            if (key == "savedSearchItemsContainer")
            {
                NSObject[] values = {new NSString("name") };
                keyPaths.AddObjects(values);
            }

            return keyPaths;
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmAdvancedSearchEditor_WizardTitle;
            headerView.Image = ImageResources.RibbonAdvancedSearchLarge;

            // The shared OK button is relabeled Save and validated at once, so a blank name starts
            // with the button disabled.
            DialogHost.OKButton.Title = UIResources.butSave;

            UpdateNameColorAndSaveButton();
        }

        public override bool OnBeforeOKClick()
        {
            if (!_edit)
            {
                // Only new searches are checked for a name clash; when the user confirms the
                // overwrite, _edit is set so SaveFilters updates the existing entry instead of
                // creating a second one.
                if (Kernel.AdvancedSearchService.IsSearchParametersExists(_name))
                {
                    if (DialogHelper.ShowConfirmationMessage(MsgResources.ThisNameAlreadyExistsDoYouWantToOverwriteIt) ==
                        DialogResult.No)
                    {
                        // Returning false cancels the OK click and leaves the dialog open so a
                        // different name can be entered.
                        return false;
                    }

                    _edit = true;
                }
            }

            SaveFilters();
            return true;
        }

        private void SaveFilters()
        {
            if (_edit)
            {
                // The same parameters object is passed as both arguments, together with the new
                // name and description.
                var savedSearchItemParameters = Kernel.AdvancedSearchService.EditSavedSearch(SavedSearchItemParameters, SavedSearchItemParameters, _name, _description);
            }
            else
            {
                Kernel.AdvancedSearchService.CreateSearchParameters(SavedSearchItemParameters, _name, _description);
            }
        }
        #endregion

        #region Utils

        private void UpdateNameColorAndSaveButton()
        {
            if (_name != null)
            {
                WillChangeValue("nameColor");
                // A name holding characters that TrimIllegalChars removes is flagged; for example,
                // a 6-character name that comes back 5 characters long turns red.
                if (_name.Length != FileUtils.TrimIllegalChars(_name).Length)
                {
                    _nameColor = NSColor.Red;
                }
                else
                {
                    _nameColor = NSColor.ControlText;
                }
                DidChangeValue("nameColor");

                // Save is enabled only for a name that is not blank after trimming and has no
                // illegal characters, so "   " or a red name leaves it disabled.
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(_name.Trim()) &&
                                              _nameColor != NSColor.Red;
            }
            else
            {
                // A null name, meaning nothing has been entered yet, always disables Save.
                DialogHost.OKButton.Enabled = false;
            }
        }

        #endregion
    }
}
