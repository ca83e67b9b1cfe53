/*
 * Shows repositories in a collection view so the user can pick one, filtered by typed name and by
 * offline mode. Each RepositoryEntity is wrapped in a RepositoryEntityModel once, at construction,
 * and FilterResultsManually fills the array controller with the matching models and chooses the
 * selection. Typing into Filter restarts a 500 ms timer, and the list is rebuilt only when it
 * elapses, so quick typing causes one rebuild. The OK button's Enabled state is bound to the
 * controller's selection, and a double-click closes the dialog with OK when something is selected.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreAnimation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Timers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SelectRepositoryViewController")]
    public class SelectRepositoryViewController : BaseViewController
    {
        private readonly RepositoryEntity _current;
        /// <summary>
        /// Debounce timer with a 500 ms interval; its Elapsed handler stops it, so it fires once
        /// per restart.
        /// </summary>
        private readonly Timer _timerFilter = new Timer(500);
        private RepositoryEntityModel[] _repositories = new RepositoryEntityModel[0];
        private string _filter = string.Empty;
        public SelectRepositoryViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public SelectRepositoryViewController(NSCoder coder): base(coder)
        {
        }

        /// <summary>
        /// repositories must not be null, since Select would throw; initialSelection is kept so the
        /// first filter pass can select it again.
        /// </summary>
        public SelectRepositoryViewController(RepositoryEntity[] repositories, RepositoryEntity initialSelection)
            :base("SelectRepositoryViewController", NSBundle.MainBundle)
        {
            _repositories = repositories.Select(x => new RepositoryEntityModel(x)).ToArray();
            _current = initialSelection;
        }

        public RepositoryEntity Current {
            // Null when nothing is selected.
            get { return SelectedModel?.Repository; }
        }

        [Foundation.Export("filter")]
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                this.WillChangeValue("filter");
                _filter = StringUtils.NullToEmpty(value);
                this.DidChangeValue("filter");
                // Stop then Start restarts the countdown, so the list is refiltered only 500 ms
                // after the last change.
                _timerFilter.Stop();
                _timerFilter.Start();
            }
        }

        public new SelectRepositoryView View
        {
            get
            {
                return (SelectRepositoryView)base.View;
            }
        }

        private RepositoryEntityModel SelectedModel
        {
            get
            {
                // Gives the first selected model, or null when the selection is null or empty.
                if (acRepositories.SelectedObjects == null || acRepositories.SelectedObjects.Length < 1)
                {
                    return null;
                }
                return acRepositories.SelectedObjects[0] as RepositoryEntityModel;
            }
        }

        [Outlet]
        private NSArrayController acRepositories { get; set; }

        [Outlet]
        private SimpleCollectionView cvRepositories { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // System.Timers raises Elapsed on a thread-pool thread, so the refilter is handed to
            // ThreadManager.Invoke; passing null makes the first matching item selected rather
            // than the earlier choice.
            _timerFilter.Elapsed += (sender, e) =>
            {
                _timerFilter.Stop();
                ThreadManager.Invoke(() => FilterResultsManually(null), false, false);
            };

            headerView.Title = Properties.UIResources.gbSelectRepository;
            headerView.Image = ImageResources.RibbonRepositoryLarge;

            // Items have a fixed height of 52 points, with widths from 0 up to 458.
            cvRepositories.MinItemSize = new CoreGraphics.CGSize(0, 52);
            cvRepositories.MaxItemSize = new CoreGraphics.CGSize(458, 52);

            cvRepositories.AutoBindItem = false;
            cvRepositories.OnDoubleClick += (sender, e) =>
            {
                // A double-click with no selection is ignored.
                if (Current == null)
                    return;
                
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            };

            if (DialogHost != null)
            {
                // Enabled follows selectionIndex through HasSelectionTransformer, so OK tracks
                // whether any item is selected.
                DialogHost.OKButton.Bind(new NSString("Enabled"), acRepositories, "selectionIndex", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // The first pass selects the initial repository again when it is among the shown
            // items.
            FilterResultsManually(_current);
        }

        /// <summary>
        /// Keeps repositories whose name contains Filter, both compared in lower case, and while
        /// offline only those with IsAllowedOffline; both tests must pass. Example: with filter
        /// "prod" and offline mode on, a repository named "Production" that is not allowed offline
        /// is dropped.
        /// </summary>
        private void FilterResultsManually(RepositoryEntity selection = null)
        {
            var matchFilter = new NSMutableArray();

            if (_repositories != null)
            {
                var lowFilter = Filter.ToLowerInvariant();
                foreach (var repo in _repositories)
                {
                    if (!String.IsNullOrEmpty(lowFilter))
                    {
                        if (!repo.Name.ToLowerInvariant().Contains(lowFilter))
                        {
                            continue;
                        }
                    }
                    if (OfflineManager.IsOffline)
                    {
                        if (!repo.IsAllowedOffline)
                        {
                            continue;
                        }
                    }
                    matchFilter.Add(repo);
                }
            }

            acRepositories.Content = matchFilter;

            // Reads back the controller's arranged objects so the selection is matched against
            // what is actually shown.
            var allRecords = acRepositories.ArrangedObjects().Where(x => x is RepositoryEntityModel).Cast<RepositoryEntityModel>().ToArray();

            if (selection != null)
            {
                if (acRepositories.SelectedObjects != null)
                {
                    // Matches by reference to the RepositoryEntity; when it is not among the shown
                    // items, the selection is left as it is.
                    var selected = allRecords.FirstOrDefault(x => x?.Repository == selection);
                    if (selected != null)
                    {
                        acRepositories.SelectedObjects = new NSObject[] { selected };
                    }
                }
            }
            else if (allRecords.Length > 0)
            {
                // With no requested selection, the first shown item is selected whenever the list
                // is not empty.
                acRepositories.SelectionIndex = 0;
            }
        }

        /// <summary>
        /// Disposes each outlet and clears its reference, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acRepositories != null)
            {
                acRepositories.Dispose();
                acRepositories = null;
            }

            if (cvRepositories != null)
            {
                cvRepositories.Dispose();
                cvRepositories = null;
            }
        }
    }
}
