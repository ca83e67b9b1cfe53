/*
 * Declares a nib-registered view with no outlets and a settings controller that edits repository
 * connections. The controller's browse action looks up the repository the connection model
 * currently references and passes it to the repository picker. When the picker returns a
 * repository, its ID and name are written back to the model. The descriptor constructor hands the
 * descriptor and nib name to BaseSettingsViewController, which provides ConnectionModel.
 */
using System;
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
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RepositoryConnectionSettingsView")]
    public class RepositoryConnectionSettingsView : BaseView
    {
        #region Constructors

        public RepositoryConnectionSettingsView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public RepositoryConnectionSettingsView(NSCoder coder) : base(coder) { }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary>
    /// The EditorForTypeDescriptor attribute ties this controller to
    /// RepositoryConnectionTypeDescriptor.
    /// </summary>
    [Register("RepositoryConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.RepositoryConnectionTypeDescriptor))]
    public class RepositoryConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public RepositoryConnectionSettingsViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public RepositoryConnectionSettingsViewController(NSCoder coder) : base(coder) { }
        public RepositoryConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.RepositoryConnectionSettingsViewController, NSBundle.MainBundle) { }

        #endregion

        #region Properties

        public new RepositoryConnectionSettingsView View
        {
            get { return (RepositoryConnectionSettingsView)base.View; }
        }

        #endregion

        #region Actions

        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            // The stored ID is lower-cased before comparing, so a repository matches only if its
            // IDString is itself lower-case. With no match, repo is null and null is passed to the
            // picker.
            var repo = RepositoryManager.Repositories.FirstOrDefault(repository => (repository.IDString == ConnectionModel.SwitchRepositoryID.ToLower()));
            var selectedRepo = Kernel.ActionService.SelectRepository(repo);
            // A null result leaves both model fields unchanged.
            if (selectedRepo != null)
            {
                // The ID and name are updated together so the model's name keeps matching the
                // chosen ID.
                ConnectionModel.SwitchRepositoryID = selectedRepo.IDString;
                ConnectionModel.SwitchRepositoryName = selectedRepo.Name;
            }
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
