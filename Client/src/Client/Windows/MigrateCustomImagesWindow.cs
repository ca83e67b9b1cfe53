/*
 * Confirms a migration of custom images into a chosen destination group, in one of two modes.
 * Given a non-empty list of image byte arrays, it shows them without duplicates in a selectable
 * flow box and enables Migrate only once something is selected. With a null or empty list it hides
 * that area and asks to migrate all images. The destination combo lists "All" followed by each
 * distinct non-empty group from CustomImageManager.Images, and SelectedGroup translates between
 * that combo and a group name. The dialog responds Ok only after a yes/no confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Microsoft.IdentityModel.Tokens;
using Daldevel.Utils;


namespace Client.Windows
{
    public class MigrateCustomImagesWindow : BaseModalDialog
    {
        #region Variables

        private const int GROUP_MODEL_NAME = 0;
        private const int GROUP_MODEL_VALUE = 1;

        [Builder.Object] private readonly Button butBrowse = null;
        [Builder.Object] private readonly Button butCancel = null;
        [Builder.Object] private readonly Button butMigrate = null;
        [Builder.Object] private readonly Button butSelectAll = null;
        [Builder.Object] private readonly ComboBox cbFolder = null;
        [Builder.Object] private readonly FlowBox fbCustom = null;
        [Builder.Object] private readonly ListStore storeDestinationGroup = null;
        [Builder.Object] private readonly ScrolledWindow svCustom = null;
        [Builder.Object] private readonly TreeView tvSelectDataSources = null;

        /// <summary>
        /// Fixed for the dialog's lifetime; it decides which mode SetControlStates and OnMigrate
        /// follow.
        /// </summary>
        private readonly bool loadImages;

        #endregion

        #region Constructor
        public MigrateCustomImagesWindow(IReadOnlyCollection<byte[]> imageList = null) : this(imageList, BuilderHelper.CreateBuilder())
        {
        }

        private MigrateCustomImagesWindow(IReadOnlyCollection<byte[]> imageList, Builder builder) : base(builder.GetRawOwnedObject(nameof(MigrateCustomImagesWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Assigned before LoadCustomImages because that method ends in SetControlStates, which
            // reads this flag.
            loadImages = !imageList.IsNullOrEmpty<byte[]>();
            if (!imageList.IsNullOrEmpty<byte[]>())
            {
                LoadCustomImages(imageList);
            }

            // The "All" row carries a null connection, and it is the row the SelectedGroup getter
            // turns into an empty string.
            storeDestinationGroup.AppendValues(UIResources.lblAll, null);

            List<Connection> alreadyAdded = new List<Connection>();

            // The Where is evaluated lazily while the loop adds to alreadyAdded, so each group is
            // taken only the first time it appears: groups A, B, A yield rows A and B. Empty
            // groups are skipped before they are recorded.
            foreach (var loadedConnection in CustomImageManager.Images.Where(loadedConnection => !alreadyAdded.Any(b => b.Group.Equals(loadedConnection.Group))))
            {
                if (string.IsNullOrEmpty(loadedConnection.Group))
                {
                    continue;
                }

                alreadyAdded.Add(loadedConnection);
                storeDestinationGroup.AppendValues(loadedConnection.Group, loadedConnection);
            }

            if (!storeDestinationGroup.GetIterFirst(out TreeIter iter))
            {
                return;
            }

            // Starts the combo on the first row, which is "All".
            cbFolder.SetActiveIter(iter);

            SetControlStates();
        }

        #endregion

        #region Properties
        public string SelectedGroup
        {
            // The "All" label maps to an empty string; any other row returns its own name.
            get => cbFolder.GetSelectedValue<string>(GROUP_MODEL_NAME).Equals(UIResources.lblAll) ? string.Empty : cbFolder.GetSelectedValue<string>(GROUP_MODEL_NAME);
            set
            {
                if (string.IsNullOrEmpty(value) || value.Equals(UIResources.lblAll))
                {
                    if (!storeDestinationGroup.GetIterFirst(out TreeIter firstIter))
                    {
                        return;
                    }

                    cbFolder.SetActiveIter(firstIter);
                    return;
                }

                // Foreach stops at the first row whose name equals the value, because returning
                // true ends the walk; if no row matches, the current selection stays as it is.
                storeDestinationGroup.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, GROUP_MODEL_NAME) is string groupName) || !value.Equals(groupName))
                    {
                        return false;
                    }

                    cbFolder.SetActiveIter(iter);

                    return true;
                });
            }
        }

        /// <summary>
        /// Null rather than an empty list when nothing is selected, so readers use ?. or check the
        /// mode first.
        /// </summary>
        public List<CustomImageInfo> CurrentImages => fbCustom.SelectedChildren.Length > 0 ? fbCustom.SelectedChildren.Select(c => (c as CustomImageFlowBoxChild)?.ImageInfo).ToList() : null;
        #endregion

        #region Methods

        private void LoadCustomImages(IEnumerable<byte[]> images)
        {
            // Clearing first keeps a reload from stacking onto earlier children.
            fbCustom.ClearWidgets(null);

            List<byte[]> loadedImages = new List<byte[]>();

            // The same lazy de-duplication, by byte content: passing images X, Y and a
            // byte-identical copy of X adds two children.
            foreach (var image in images.Where(image => !loadedImages.Any(b => b.SequenceEqual(image))))
            {
                loadedImages.Add(image);
                Daldevel.Drawing.Image customImageLoaded = ImageManager.GetImage(image);
                fbCustom.Add(new CustomImageFlowBoxChild(new CustomImageInfo
                {
                    MD5 = UnsafeEncryptionManager.CalculateMD5(image), 
                    Image = customImageLoaded, 
                    ImageName = string.Empty, 
                    Text = "[Custom]",
                    OriginalByteArray = image
                }));
            }
            SetControlStates();
        }

        #endregion

        #region Event

        private void OnBrowseFolder(object sender, EventArgs args)
        {
            SelectedGroup = UIManager.ShowBrowseImageFolderWindow();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnMigrate(object sender, EventArgs args)
        {
            // In selection mode Migrate is sensitive only with at least one image selected, so the
            // count shown is the size of that selection.
            if (!UIManager.ShowYesNoQuestionMessage(loadImages ? string.Format(MsgResources.AreYouSureYouWantToMigrateXImagesThisOperationMayTakeAFewMinutes, CurrentImages.Count) : MsgResources.AreYouSureYouWantToMigrateAllImagesThisOperationMayTakeAFewMinutes))
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }


        private void OnSelectAll(object sender, EventArgs args)
        {
            fbCustom.SelectAll();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            svCustom.Visible = loadImages;
            butSelectAll.Visible = loadImages;
            // With no selection, CurrentImages is null and null > 0 is false, so Migrate stays
            // disabled; outside selection mode it is enabled.
            butMigrate.Sensitive = !loadImages || CurrentImages?.Count > 0;
        }

        #endregion
    }
}
