/*
 * Drives a dialog that names and describes a set of search filters and saves it through the
 * advanced search service. The custom constructor stores the parameters and, in edit mode, fills
 * the name and description from them. Name and description are exposed to bindings through
 * key-value observing, and each name change re-runs CheckNameCharacters, which recolors the name
 * and enables or disables the dialog's OK button. On OK, a new name that matches an existing saved
 * search asks for confirmation and, if accepted, turns the save into an edit; SaveSearchParameters
 * then either edits or creates the saved search.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views.Wizard;
using Daldevel.Utils;
using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSearchEditorView")]
    public class AdvancedSearchEditorView : Client.BaseView
    {
        public AdvancedSearchEditorView(IntPtr handle) : base(handle)
        {}

        [Export("initWithCoder:")]
        public AdvancedSearchEditorView(NSCoder coder) : base(coder)
        {}

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("AdvancedSearchEditorViewController")]
    public class AdvancedSearchEditorViewController : Client.BaseViewController
    {

        private string _description;
        private bool _edit;
        private string _name;
        private NSColor _nameColor = NSColor.Black;
        private SearchItemParameters _searchItemParameters;
        

        public AdvancedSearchEditorViewController(IntPtr handle) : base(handle){}

        [Export("initWithCoder:")]
        public AdvancedSearchEditorViewController(NSCoder coder) : base(coder){}

        // custom constructor
        public AdvancedSearchEditorViewController(SearchItemParameters searchItemParameters, bool edit ) : base(nameof(AdvancedSearchEditorViewController), NSBundle.MainBundle)
        {
            // SearchItemParameters can be null when creating a new search with no filters selected
            if (searchItemParameters == null)
                return;

            SavedSearchItemParameters = searchItemParameters;

            // _edit is only assigned when parameters are given, so with null parameters it stays
            // false and OK always goes through the duplicate-name check and the create path.
            _edit = edit;
            if (_edit)
            {
                // The backing fields are written directly, so no change notification or name check
                // runs here; AwakeFromNib performs the first check.
                _name = searchItemParameters.Name;
                _description = searchItemParameters.Description;
            }
        }

        #region Vars
        
        public SearchItemParameters SavedSearchItemParameters
        {
            get => _searchItemParameters;
            private set => _searchItemParameters = value;
        }
        
        [Export("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                // Wrapping the assignment in Will/DidChangeValue lets controls bound to
                // "description" refresh.
                WillChangeValue("description");
                _description = value;
                DidChangeValue("description");  
            }
        }

        [Export("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                WillChangeValue("name");
                _name = value;
                DidChangeValue("name");
                // Each edit revalidates the name, updating _nameColor and the OK button's enabled
                // state.
                CheckNameCharacters();
            }
        }

        /// <summary>
        /// Read-only; observers learn of changes only through the dependency on "name" declared in
        /// KeyPathsForValuesAffectingValueForKey.
        /// </summary>
        [Export("nameColor")]
        public NSColor NameColor => _nameColor;

        #endregion

        
        #region Private / Protected members

        public new AdvancedSearchEditorView View => (AdvancedSearchEditorView) base.View;

        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
        {
            // this is to set the nameColor value to change the text based on what the user inputs as the name (XSD validation) 
            NSMutableSet keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

            // Cocoa asks this for every key; only "nameColor" gets "name" added, so a name change
            // notification also marks nameColor as changed, while other keys keep the default set.
            if (key == "nameColor")
            {
                var keyPath = new NSString("name");
                NSObject[] keyPathsArray = { keyPath };
                keyPaths.AddObjects(keyPathsArray);
            }

            return keyPaths;
        }
        /// <summary>
        ///     Executes parent method, sets up UI controls
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmAdvancedSearchEditor_WizardTitle;
            headerView.Image = ImageResources.RibbonAdvancedSearchLarge;
            DialogHost.OKButton.Title = UIResources.butSave;
            // Runs once the OK button exists, so a dialog opened without a name starts with OK
            // disabled.
            CheckNameCharacters();

        }

        /// <summary>
        ///     OK button click override, checks for name duplicates and ask for confirmation to overwrite them
        /// </summary>
        /// <returns></returns>
        public override bool OnBeforeOKClick()
        {
            // Only new searches are checked for duplicates. Answering No returns false and keeps
            // the dialog open; any other answer sets _edit so the save overwrites the existing
            // entry.
            if (!_edit)
                if (Kernel.AdvancedSearchService.IsSearchParametersExists(_name))
                    if (DialogHelper.ShowConfirmationMessage(MsgResources.ThisNameAlreadyExistsDoYouWantToOverwriteIt) == System.Windows.Forms.DialogResult.No)
                        return false;
                    else
                        _edit = true;

            SaveSearchParameters();
            return true;
        }

        /// <summary>
        ///     Creates a new search parameter or uses AdvancedSearchService to edit the saved search item
        /// </summary>
        private void SaveSearchParameters()
        {
            if (_edit)
            {
                // Editing passes the stored parameters as both the first and second argument,
                // along with the current name and description.
                var result = Kernel.AdvancedSearchService.EditSavedSearch(SavedSearchItemParameters, SavedSearchItemParameters, _name, _description);
            }
            else
            {
                Kernel.AdvancedSearchService.CreateSearchParameters(SavedSearchItemParameters, _name, _description);
            }
        }
        /// <summary>
        ///     Check and validate the name text
        ///     If name text contains any invalid chars, disable ok button and color the name text to red
        /// </summary>
        private void CheckNameCharacters()
        {
            if (_name != null)
            {
                // If stripping illegal characters shortens the name, for example a 5-character
                // name that comes back with 4, the name holds at least one illegal character and
                // turns red.
                if (_name.Length != FileUtils.TrimIllegalChars(_name, string.Empty).Length)
                    _nameColor = NSColor.Red;
                else
                    _nameColor = NSColor.ControlText;

                // OK is enabled only for a name with non-whitespace content and no illegal
                // characters; "   " trims to empty and so disables it.
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(_name.Trim()) && !_nameColor.Equals(NSColor.Red);
            }
            else
                DialogHost.OKButton.Enabled = false;
        }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
        #endregion
        
        #region Private IBOutlets

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        #endregion
    }
}
