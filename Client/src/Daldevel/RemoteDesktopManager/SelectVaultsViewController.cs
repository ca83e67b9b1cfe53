/*
 * A nib-backed view controller that lets the user check vaults from a supplied array. AwakeFromNib
 * wraps each vault in a selectable RepositoryEntityModel inside the array controller, sorted by
 * name, and sets the header. The select-all and unselect-all actions toggle those models.
 * SelectedVaults reads the checked ones back.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectVaultsViewController")]
    public class SelectVaultsViewController : BaseViewController
    {

        [Export("initWithCoder:")]
        public SelectVaultsViewController(NSCoder coder) : base(coder) { }

        public SelectVaultsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Loads the "SelectVaultsView" nib from the main bundle. The array is kept so that
        /// LoadVaults can read it once the nib awakens.
        /// </summary>
        public SelectVaultsViewController(ConnectionEngine? engine, RepositoryEntity[] repositoryEntities) : base(engine, "SelectVaultsView", NSBundle.MainBundle)
        {
            this.repositoryEntities = repositoryEntities;
        }

        /// <summary>
        /// Returns the checked arranged items; the result follows the
        /// controller's current sort and filter.
        /// </summary>
        public RepositoryEntity[] SelectedVaults => acVaults.ArrangedObjects().Cast<RepositoryEntityModel>().Where(x => x.Selected).Select(x => x.Repository).ToArray();

        /// <summary>
        /// Hides the base View with a cast to the nib's concrete view type.
        /// </summary>
        public new SelectVaultsView View => (SelectVaultsView)base.View;

        private readonly RepositoryEntity[] repositoryEntities;

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acVaults { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            LoadVaults();

            hvHeader.Title = UIResources.butSelectVaults;
            hvHeader.Image = ImageResources.ApplicationVaultLarge;
        }

        private void LoadVaults()
        {
            var entities = new NSMutableArray();
            // Sorted by Name before wrapping, so the initial order does not depend on the caller's
            // order.
            foreach (var repositoryEntity in repositoryEntities.OrderBy(v => v.Name))
            {
                entities.Add(new RepositoryEntityModel(Engine, repositoryEntity));
            }

            // Replaces the controller's whole content. Any previous selections are lost.
            acVaults.Content = entities;
        }

        [Action("SelectAll:")]
        void SelectAll(NSObject sender)
        {
            // Works on the arranged objects only, so items hidden by a filter keep their state.
            // Entries that are not RepositoryEntityModel are skipped.
            var results = acVaults.ArrangedObjects();
            foreach (var res in results)
            {
                if (res is not RepositoryEntityModel model)
                {
                    continue;
                }
                model.Selected = true;
            }
        }

        [Action("UnselectAll:")]
        void UnselectAll(NSObject sender)
        {
            // The mirror of SelectAll, clearing Selected on each visible model.
            var results = acVaults.ArrangedObjects();
            foreach (var res in results)
            {
                if (res is not RepositoryEntityModel model)
                {
                    continue;
                }
                model.Selected = false;
            }
        }

        /// <summary>
        /// Disposes each outlet that is set and then nulls it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }

            if (acVaults != null)
            {
                acVaults.Dispose();
                acVaults = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
