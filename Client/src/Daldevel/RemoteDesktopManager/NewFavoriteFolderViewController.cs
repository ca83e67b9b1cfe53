/*
 * Asks for the name of a new favorite folder under a given parent path. The Folder property
 * normalizes null to empty and turns its text color red when the name contains characters that
 * TrimIllegalChars removes. The OK button is bound twice to Folder, through two transformers, so
 * it is enabled only when the name is non-blank and free of invalid characters. Before accepting,
 * OnBeforeOKClick rejects a name whose full path already exists as a favorite folder.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("NewFavoriteFolderViewController")]
    public class NewFavoriteFolderViewController : BaseViewController
    {
        /// <summary>
        /// Parent path supplied by the caller; OnBeforeOKClick joins it with Folder to build the
        /// full path.
        /// </summary>
        private readonly string favoriteName;
        private NSColor color = NSColor.ControlText;
        private string folder = string.Empty;

        public NewFavoriteFolderViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NewFavoriteFolderViewController(NSCoder coder) : base(coder)
        {
        }

        public NewFavoriteFolderViewController(string parentName) : base(
            nameof(NewFavoriteFolderViewController), NSBundle.MainBundle)
        {
            favoriteName = parentName;
        }

        [Outlet]
        private HeaderView hvHeaderFile { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderFile != null)
            {
                hvHeaderFile.Dispose();
                hvHeaderFile = null;
            }
        }

        [Export("color")]
        public NSColor Color
        {
            get { return color; }
            set
            {
                WillChangeValue(nameof(Color));
                color = value;
                DidChangeValue(nameof(Color));
            }
        }

        [Export("folder")]
        public string Folder
        {
            get { return folder; }
            set
            {
                WillChangeValue(nameof(Folder));
                // Null is stored as empty so the length comparison below never sees null.
                folder = StringUtils.NullToEmpty(value);
                // If trimming shortens the text, the name held at least one character
                // TrimIllegalChars removes: a five-letter name that trims to four turns red, one
                // that stays five stays ControlText.
                Color = folder.Length != FileUtils.TrimIllegalChars(folder, string.Empty, new[] {'\\'}).Length
                    ? NSColor.Red
                    : NSColor.ControlText;
                DidChangeValue(nameof(Folder));
            }
        }

        public NewFavoriteFolderView View => (NewFavoriteFolderView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderFile.Title = UIResources.FrmNewFavoriteFolder_WizardTitle;
            // Without a dialog host there is no OK button to bind, so both bindings are skipped.
            if (DialogHost != null)
            {
                // Two bindings target "enabled" and "enabled2"; AppKit combines them with AND,
                // so the button follows both the blank-name and the invalid-character checks.
                DialogHost.OKButton.Bind(new NSString("enabled"), this, nameof(Folder), NSDictionary.FromObjectAndKey(
                    new IsNotNullNorEmptyNorWhitespacesTransformer(), AppkitConstants.NSValueTransformerBindingOption));
                DialogHost.OKButton.Bind(new NSString("enabled2"), this, nameof(Folder), NSDictionary.FromObjectAndKey(
                    new HasNoInvalidCharactersTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }


        public override bool OnBeforeOKClick()
        {
            // The base check runs first; its rejection stops validation before the folder lookup.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The parent gets a trailing separator before the new name is appended, so the lookup
            // uses the full nested path.
            if (FavoriteManager.FolderExists(favoriteName.EnsureTraillingSlash() + Folder))
            {
                UIManager.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
                // Returning false keeps the dialog open so the user can pick another name.
                return false;
            }

            return true;
        }
    }
}
