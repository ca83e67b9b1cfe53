/*
 * Edits a connection entry that switches to another repository. The browse button finds the
 * repository whose ID matches the stored one and passes it to the repository selector as the
 * current choice. A non-null result writes the picked repository's ID string and name into
 * ConnectionModel. The view class only forwards its constructors.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RepositoryConnectionSettingsView")]
    public class RepositoryConnectionSettingsView : BaseView
    {
        public RepositoryConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RepositoryConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [EditorForTypeDescriptor(typeof(RepositoryConnectionTypeDescriptor))]
    [Register("RepositoryConnectionSettingsViewController")]
    public class RepositoryConnectionSettingsViewController : BaseSettingsViewController
    {
        public RepositoryConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RepositoryConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public 		RepositoryConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.RepositoryConnectionSettingsViewController, NSBundle.MainBundle)
        {
        }

        public RepositoryConnectionSettingsView View
        {
            get { return (RepositoryConnectionSettingsView)base.View; }
        }

        [Action("butBrowseClick:")]
        void ButBrowseClick (NSObject sender)
        {
            // The stored ID is lowercased before an exact string comparison with IDString, so a
            // match requires IDString to be lowercase. When nothing matches, FirstOrDefault yields
            // null as the preselection.
            var selectedRepo = Kernel.ActionService.SelectRepository(RepositoryManager.Repositories.FirstOrDefault(r => r.IDString == this.ConnectionModel.SwitchRepositoryID.ToLower()));
            // A null result leaves both the stored ID and the stored name unchanged.
            if (selectedRepo != null)
            {
                // The ID is stored exactly as IDString returns it, and the name is copied
                // alongside it.
                this.ConnectionModel.SwitchRepositoryID = selectedRepo.IDString;
                this.ConnectionModel.SwitchRepositoryName = selectedRepo.Name;
            }
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
