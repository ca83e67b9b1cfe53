/*
 * Builds, in code, a dialog that asks for an export folder and whether to include images, and
 * exposes the choices as ExportPath and ExportImages. LoadView lays out a header and a grid whose
 * text field and checkbox are bound to the exportPath and exportImages keys, so edits flow into
 * the properties and property changes flow back to the controls. The folder button opens a
 * directory panel and writes the chosen path through the same observed property. The OK button's
 * enabled state is bound to that path being non-empty.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class SelectExportDocumentationOptionsViewController : BaseViewController
    {
        #region Fields

        private bool exportImages;

        private string exportPath;

        private UIButtonCell selectExportPathButton;

        #endregion

        #region Constructors

        public SelectExportDocumentationOptionsViewController(ConnectionEngine engine) : base(engine)
        {
           
        }

        #endregion

        #region properties

        /// <summary>
        /// Exported under exportImages so the checkbox binding reads and writes it; the setter
        /// raises the change notifications the binding relies on.
        /// </summary>
        [Export("exportImages")]
        public bool ExportImages
        {
            get => this.exportImages;
            private set
            {
                this.WillChangeValue("exportImages");
                this.exportImages = value;
                this.DidChangeValue("exportImages");
            }
        }

        /// <summary>
        /// Changes here update the text field and re-evaluate the OK button binding.
        /// </summary>
        [Export("exportPath")]
        public string ExportPath
        {
            get => this.exportPath;
            private set
            {
                this.WillChangeValue("exportPath");
                this.exportPath = value;
                this.DidChangeValue("exportPath");
            }
        }

        #endregion

        #region Override

        public override void LoadView()
        {
            base.LoadView();

            this.View.TranslatesAutoresizingMaskIntoConstraints = false;

            HeaderView header = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false };
            header.Title = UIResources.gbSelectExportDocumentationOptions;
            header.Image = ImageResources.DashboardExportLarge;
            header.EmbedUnder(this.View);

            var gridVertical = new UIGrid.UIGrid(this.Class.Name);
            var boxVertical = gridVertical.CreateBox();

            var widthExportPath = new UITextFieldCell(340) { RightPadding = 1 };
            // Continuous updates push each keystroke into exportPath, so OK enables as soon as the
            // field has text; typed paths skip the existence check done in SelectExportPath.
            widthExportPath.NativeTextField.Bind("value", this, "self.exportPath", new BindingOptions() { ContinuouslyUpdatesValue = true });

            this.selectExportPathButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            this.selectExportPathButton.NativeButton.Activated += this.SelectExportPath;

            boxVertical.CreateStandardRow(new UILabelCell(UIResources.lblExportPath, 140f, true), widthExportPath, this.selectExportPathButton);

            var exportImagesBox = new UICheckBoxCell(UIResources.lblExportImages);
            exportImagesBox.NativeButton.Bind("value", this, "self.exportImages", null);
            boxVertical.CreateCheckboxRow(new UISpaceCell(140f), exportImagesBox);

            // Skipped silently when there is no dialog host or OK button at this point.
            this.DialogHost?.OKButton?.Bind("enabled", this, "self.exportPath", new BindingOptions { ValueTransformer = new IsNotNullNorEmptyTransformer() });

            gridVertical.EmbedUnder(this.View, header, null);
            var size = gridVertical.GetMinimumSize();
            // Height gets 75 points beyond the grid's minimum; the width is the grid's own.
            this.View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height + 75);
        }
        
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.selectExportPathButton.NativeButton.Activated -= this.SelectExportPath;


            return true;
        }


        #endregion

        #region Private

        private void SelectExportPath(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenDirectoryPanel(false, true, (paths) => {

                // A cancelled or empty selection leaves the current path unchanged.
                if (paths == null || paths.Length < 1) 
                {
                    return;
                }

                var selectedPath = paths[0];

                // A path that is empty or does not name an existing directory is ignored.
                if (string.IsNullOrEmpty(selectedPath) || !System.IO.Directory.Exists(selectedPath))
                {
                    return;
                }

                // Assigning through the property, not the field, raises the notifications that
                // refresh the text field and the OK button.
                this.ExportPath = selectedPath;
            }, null, true, true);
        }
        #endregion
    }
}
