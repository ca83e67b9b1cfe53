/*
 * Asks the user what to do with one image that already exists in the system vault: use the vault's
 * image, create a copy in the destination folder, or ignore it. Each choice button responds with
 * its EImageDuplicateAction value and hides the dialog. ApplyToAllDuplicates exposes whether the
 * apply-to-all box was ticked.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows
{
    public class MigrateCustomImageDuplicateWindow : BaseModalDialog
    {
        #region Variables

        private const int GROUP_MODEL_NAME = 0;
        private const int GROUP_MODEL_VALUE = 1;
        private const int SELECTDATASOURCES_FILE = 2;

        [UI] private readonly Button butCreateCopy = null;
        [UI] private readonly Button butIgnore = null;
        [UI] private readonly Button butUseImage = null;
        [UI] private readonly CheckButton chkApplyToAllDuplicates = null;
        [UI] private readonly Gtk.Image imgImage = null;
        [UI] private readonly Gtk.Image imgTitle = null;
        [UI] private readonly Label lblTitle = null;

        private bool loadImages;

        #endregion

        #region Constructor

        public MigrateCustomImageDuplicateWindow(Daldevel.Drawing.Image image, string destinationFolder) : this(
            image, destinationFolder, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The builder loads the dialog definition by the class name. Autoconnect must run first,
        /// because it fills the [UI] fields and hooks up the On* handlers that the lines below use.
        /// </summary>
        private MigrateCustomImageDuplicateWindow(Daldevel.Drawing.Image image, string destinationFolder, Builder builder) : base(builder.GetRawOwnedObject(nameof(MigrateCustomImageDuplicateWindow)))
        {
            builder.Autoconnect(this);
            imgTitle.Pixbuf = (Pixbuf)ImageResources.GetSectionImage(SvgNames.MigrateCustomImages);
            lblTitle.Text = MsgResources.TheFollowingImageAlreadyExistsInTheSystemVault;
            imgImage.Pixbuf = (Pixbuf) image;

            butUseImage.Label = MsgResources.UseImageAlreadyInTheSystemVault;
            // The destination folder is formatted into the copy button's label, so the user sees
            // where the copy would go.
            butCreateCopy.Label = string.Format(MsgResources.CreateCopyIn, destinationFolder);
            butIgnore.Label = MsgResources.IgnoreThisImage;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reads the live check box, so it still holds the user's choice after Run returns, because
        /// the buttons only hide the dialog.
        /// </summary>
        public bool ApplyToAllDuplicates => chkApplyToAllDuplicates.Active;

        #endregion

        #region Event

        /// <summary>
        /// Each choice responds with its ImageMigrationHelper.EImageDuplicateAction value cast to int,
        /// so the caller compares the Run result against those values; Cancel responds Cancel.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnCreateCopy(object sender, EventArgs e)
        {
            Respond((int)ImageMigrationHelper.EImageDuplicateAction.CreateCopy);
            Hide();
        }

        private void OnIgnore(object sender, EventArgs e)
        {
            Respond((int)ImageMigrationHelper.EImageDuplicateAction.Ignore);
            Hide();
        }

        private void OnUseImage(object sender, EventArgs e)
        {
            Respond((int)ImageMigrationHelper.EImageDuplicateAction.UseImageAlreadyInTheSystemVault);
            Hide();
        }

        
        #endregion
    }
}
