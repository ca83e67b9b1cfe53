/*
 * Builds a dialog for choosing a destination group for migrating custom images, and asks for
 * confirmation before OK goes ahead. LoadView embeds a header, then builds a one-row grid whose
 * combo box is bound through key-value observing to Groups (its list) and SelectedGroup (its
 * value), sizes the view from the grid, and fills Groups. The folder button opens a selection
 * sheet whose result is written to SelectedGroup, and the binding carries it into the combo box.
 * OnBeforeOKClick adds a yes/no prompt, and answering no closes the dialog as cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class MigrateVaultCustomImagesViewController : BaseViewController
    {
        private string[] groups;
        private HeaderView headerView;
        private string selectedGroup;

        #region Properties
        /// <summary>
        /// The exported key must match the "selectedGroup" key bound in BuildUIGrid; the
        /// Will/DidChangeValue pair lets the combo box show values set from code, such as the
        /// browse result.
        /// </summary>
        [Export("selectedGroup")]
        public string SelectedGroup
        {
            get => this.selectedGroup;
            set
            {
                this.WillChangeValue("selectedGroup");

                this.selectedGroup = value;

                this.DidChangeValue("selectedGroup");
            }
        }

        /// <summary>
        /// Private, but exported so the "groups" content binding can read it; assigning through
        /// this setter, as LoadFolders does, notifies the combo box.
        /// </summary>
        [Export("groups")]
        private string[] Groups
        {
            get => this.groups;
            set
            {
                this.WillChangeValue("groups");

                this.groups = value;

                this.DidChangeValue("groups");
            }
        }


        #endregion

        #region Constructors

        public MigrateVaultCustomImagesViewController()
            : base()
        {
        }

        #endregion

        public override void LoadView()
        {
            base.LoadView();

            this.headerView = new HeaderView();
            this.headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            this.headerView.Title = UIResources.gbMigrateCustomImages;
            this.headerView.Image = ImageResources.DashboardMigrateCustomImagesLarge;
            this.headerView.EmbedUnder(this.View);

            var uiGrid = this.BuildUIGrid();
            var minimumSize = uiGrid.GetMinimumSize();
            // The preferred height adds 75 points to the grid's minimum size; the grid has to be
            // built and embedded first so its minimum size can be measured.
            this.View.PreferredSize = new CGSize(minimumSize.Width, minimumSize.Height + 75);

            // Runs after the grid exists, so the bound combo box receives the list through the
            // change notification.
            this.LoadFolders();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            var message = MsgResources.AreYouSureYouWantToMigrateAllImagesThisOperationMayTakeAFewMinutes;

            // On No the dialog is closed as Cancel right here and false stops the OK path; on Yes,
            // true lets OK continue.
            if (UIManager.ShowYesNoQuestionMessage(message) == System.Windows.Forms.DialogResult.No)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);

                return false;
            }

            return true;
        }

        void BrowseFolders(Object sender, EventArgs e)
        {
            SelectGlobalImageFolderViewController controller = new SelectGlobalImageFolderViewController(this.Engine);

            try
            {
                if (DialogHelper.RunSheetForController(controller, true) == System.Windows.Forms.DialogResult.OK)
                {
                    // Choosing the root maps to an empty string rather than a folder name, so the
                    // combo box shows no group.
                    if (controller.RootSelected)
                    {
                        this.SelectedGroup = string.Empty;
                    }
                    else
                    {
                        this.SelectedGroup = controller.Folder;
                    }
                }
            }
            finally
            {
                // In finally so the sheet controller is released even if running the sheet throws.
                controller.Release();
            }
        }

        #region Private Methods

        private UIGrid.UIGrid BuildUIGrid()
        {
            var uiGrid = new UIGrid.UIGrid(this.Class.Name);

            UIBox box = uiGrid.CreateBox(false);

            // Destination Group
            {
                var cellDestinationGroup = new UIGrid.UIComboBoxCell(300);
                cellDestinationGroup.NativeComboBox.Bind("content", this, "groups");
                cellDestinationGroup.NativeComboBox.Bind("value", this, "selectedGroup");
                cellDestinationGroup.RightPadding = 1; // space between the right side of the cell and the next one

                var butBrowse = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder));
                EventSubscriptionHandler.RegisterEventHandler(BrowseFolders, eventHandler => butBrowse.Activated += eventHandler, eventHandler => butBrowse.Activated -= eventHandler);

                box.CreateStandardRow(
                    new UICell[] {
                        new UILabelCell(UIResources.lblDestinationGroup, 200, true),
                        cellDestinationGroup,
                        butBrowse
                    }  );
            }

            // Placing the grid below headerView needs the header to be embedded already, which
            // LoadView does first.
            uiGrid.EmbedUnder(this.View, this.headerView);

            return uiGrid;
        }

        private void LoadFolders()
        {
            var groups = new List<string>();

            // Keeps first-seen order and skips empty groups and repeats; for example, groups "A",
            // "", "B", "A" give ["A", "B"].
            foreach (Connection connection in CustomImageManager.Images)
            {
                if (string.IsNullOrEmpty(connection.Group))
                    continue;

                if (groups.Contains(connection.Group))
                    continue;

                groups.Add(connection.Group);
            }

            this.Groups = groups.ToArray();
        }

        #endregion
    }
}
