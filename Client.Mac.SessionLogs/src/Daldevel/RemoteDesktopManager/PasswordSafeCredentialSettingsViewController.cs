/*
 * Provides the macOS settings editor for credentials resolved from a Password Safe database: a
 * view class and a controller that the EditorForTypeDescriptor attribute ties to its descriptor
 * type. The database browse action shows an open panel, and its callback writes the chosen path
 * into ConnectionModel.Credentials. The entry browse action reads that stored path, so a database
 * must be set before an entry can be picked. The chosen entry's UUID, group and title are then
 * written back to the same credentials object.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using Daldevel.Utils;
using Daldevel.UIGrid;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name exposes the class to the Objective-C runtime, so an Interface Builder file
    /// can refer to it by that name.
    /// </summary>
    [Register("PasswordSafeCredentialSettingsView")]
    public class PasswordSafeCredentialSettingsView : BaseView
    {
        #region Constructors

        /// <summary>
        /// The handle and coder constructors are the ones the native runtime calls when it creates
        /// or unarchives the view.
        /// </summary>
        public PasswordSafeCredentialSettingsView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public PasswordSafeCredentialSettingsView(NSCoder coder) : base(coder) { }

        #endregion
    }

    [Register("PasswordSafeCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.PasswordSafeCredentialResolverConnectionTypeDescriptor))]
    public class PasswordSafeCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public PasswordSafeCredentialSettingsViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public PasswordSafeCredentialSettingsViewController(NSCoder coder) : base(coder) { }
        /// <summary>
        /// This constructor is the one code uses; it loads the interface named by Constants from
        /// the main bundle for the given descriptor.
        /// </summary>
        public PasswordSafeCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.PasswordSafeCredentialSettingsViewController, NSBundle.MainBundle) { }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with a cast, so it throws if the loaded view is of any other
        /// class.
        /// </summary>
        public new PasswordSafeCredentialSettingsView View
        {
            get { return (PasswordSafeCredentialSettingsView)base.View; }
        }

        #endregion

        #region Actions

        [Action("butBrowseDatabaseClick:")]
        void butBrowseDatabaseClick(NSObject sender)
        {
            string initPath = ConnectionModel.Credentials.PasswordSafeDatabase;
            // Opens at the currently stored database path, which may be empty or stale.
            DialogHelper.ShowOpenPanel(new string[] { Daldevel.RemoteDesktopManager.Properties.MsgResources.PasswordSafeFileFilter }, false, false, false, true, initPath, OnPwsOpenSheetDidEnd);
        }

        [Action("butBrowseGroupClick:")]
        void butBrowseGroupClick(NSObject sender)
        {
            // The entry picker needs a readable file; if the path does not exist the click does
            // nothing, with no message.
            if (System.IO.File.Exists(ConnectionModel.Credentials.PasswordSafeDatabase))
            {
                SelectPasswordSafeEntryViewController template = new SelectPasswordSafeEntryViewController(ConnectionModel.Credentials.PasswordSafeDatabase);
                // Only an OK result changes anything; cancelling keeps the previous UUID, group
                // and title.
                if (DialogHelper.RunSheetForController(template) == System.Windows.Forms.DialogResult.OK)
                {
                    // The UUID is stored first, then used to look up the group and title through
                    // the same reader the dialog used.
                    string entryID = ConnectionModel.Credentials.PasswordSafeUuid = template.PasswordSafeUuid;

                    ConnectionModel.Credentials.PasswordSafeGroup = template.PasswordSafeReader.GetGroup(entryID);
                    ConnectionModel.Credentials.PasswordSafeTitle = template.PasswordSafeReader.GetTitle(entryID);
                }
            }
        }

        [Action("butHelpClick:")]
        void butHelpClick(NSObject sender)
        {
            Kernel.TrackingService.OpenUrl("https://onlinehelp.example/rdm/kb/features/HTML5/html5_end_point_configuration");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the first chosen file is kept; an empty selection leaves the previous path in
        /// place.
        /// </summary>
        void OnPwsOpenSheetDidEnd(string[] files)
        {
            if (files.Any())
            {
                ConnectionModel.Credentials.PasswordSafeDatabase = files[0];
            }
        }

        /// <summary>
        /// Empty because the controller declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }

        #endregion
    }
}
