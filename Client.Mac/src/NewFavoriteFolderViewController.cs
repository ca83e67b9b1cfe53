/*
 * Runs a dialog page that asks for the name of a new favorite folder under a given parent. Folder
 * and Color raise key-value change notifications, so the OK button's enabled state, bound in
 * AwakeFromNib, follows every edit, and the name turns red when FileUtils.TrimIllegalChars would
 * change its length. Before the dialog closes, OnBeforeOKClick rejects a name whose full path
 * already exists among the favorites.
 */
using System;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.Utils;

using Client;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NewFavoriteFolderView")]
	public class NewFavoriteFolderView : BaseView
	{
		public NewFavoriteFolderView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NewFavoriteFolderView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("NewFavoriteFolderViewController")]
	public class NewFavoriteFolderViewController : BaseViewController
	{
		string _folder = string.Empty;
		NSColor _color = NSColor.ControlText;
		readonly string _parentName;

		public NewFavoriteFolderViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NewFavoriteFolderViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// _parentName is set only here, so controllers built by the handle or coder constructors
		/// keep a null parent.
		/// </summary>
		public NewFavoriteFolderViewController (string parentName) : base ("NewFavoriteFolderView", NSBundle.MainBundle)
		{
			_parentName = parentName;
		}

		[Outlet]
		HeaderView hvHeaderFile { get; set; }

		[Export ("color")]
		public NSColor Color
		{
			get { return _color; }
			set
			{
				WillChangeValue ("color");
				_color = value;
				DidChangeValue ("color");
			}
		}

		[Export ("folder")]
		public string Folder
		{
			get { return _folder; }
			set
			{
				WillChangeValue("folder");
				// Null is stored as an empty string, so the length comparison below never sees
				// null.
				_folder = StringUtils.NullToEmpty(value);

				// The colour is chosen by length alone: any difference after trimming means red.
				// It is set before DidChangeValue, so observers get both changes in the same edit.
				Color = _folder.Length != FileUtils.TrimIllegalChars(_folder, string.Empty, new char[] { '\\' }).Length ? NSColor.Red : NSColor.ControlText;

				DidChangeValue ("folder");
			}
		}

		public new NewFavoriteFolderView View {
			get {
				return (NewFavoriteFolderView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			hvHeaderFile.Title = UIResources.FrmNewFavoriteFolder_WizardTitle;

			if (DialogHost != null)
			{
				// Both bindings feed the button's enabled state from folder, and Cocoa combines
				// enabled and enabled2 with AND, so OK needs a name that is neither blank nor
				// holding invalid characters.
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "folder", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyNorWhitespacesTransformer(), AppkitConstants.NSValueTransformerBindingOption));
				DialogHost.OKButton.Bind(new NSString("enabled2"), this, "folder", NSDictionary.FromObjectAndKey(new HasNoInvalidCharactersTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		public override bool OnBeforeOKClick()
		{
			// The base check runs first, and the favorites store is queried only if it passes.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// The path checked is the parent name with a trailing slash ensured, followed by the
			// typed name. A match shows a validation message and keeps the dialog open.
			if (Managers.FavoriteManager.FolderExists(StringUtils.EnsureTraillingSlash(_parentName) + Folder))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
				return false;
			}
			return true;
		}
	}
}
