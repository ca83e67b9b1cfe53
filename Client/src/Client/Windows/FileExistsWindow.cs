/*
 * Asks what to do when a file already exists at the destination. It offers radio buttons for
 * overwrite, skip and rename variants, plus Retry and Cancel. Options named in the exclude list
 * are hidden. SetControlStates recomputes visibility and OK's enabled state each time a radio
 * button toggles. The button handlers only set result, which stays Cancel until one of them picks
 * something else, and callers read it through Result.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class FileExistsWindow : BaseModalDialog
    {
        [Object] private readonly Label lblMessage = null;
        [Object] private readonly RadioButton rbOverwrite = null;
        [Object] private readonly RadioButton rbOverwriteAll = null;
        [Object] private readonly RadioButton rbOverwriteAllOlder = null;
        [Object] private readonly RadioButton rbOverwriteIfSizeDiffers = null;
        [Object] private readonly RadioButton rbSkip = null;
        [Object] private readonly RadioButton rbSkipAll = null;
        [Object] private readonly RadioButton rbRename = null;
        [Object] private readonly Button butRetry = null;
        [Object] private readonly Button butOk = null;

        /// <summary>
        /// Options hidden from the user; never null after the constructor.
        /// </summary>
        private readonly FileExistsResult[] excludedOptions;
        private FileExistsResult result;

        /// <summary>
        /// exclude is a params array, so callers may list any number of options to hide, or none.
        /// </summary>
        public FileExistsWindow(string filename, params FileExistsResult[] exclude) : this(filename, BuilderHelper.CreateBuilder(), exclude)
        {
        }
        private FileExistsWindow(string filename, Builder builder, params FileExistsResult[] exclude) : base(builder.GetRawOwnedObject("FileExistsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            lblMessage.Text = string.Format(MsgResources.TheFileXAlreadyExistsInTheDestinationFolderWhatWillYouDoWithIt, filename);
            // Cancel is kept whenever none of the button handlers runs.
            result = FileExistsResult.Cancel;
            // A null array passed explicitly is treated as no exclusions.
            excludedOptions = exclude ?? new FileExistsResult[0];
            SetControlStates();
        }

        public FileExistsResult Result
        {
            get => result;
        }

        private void OnCancel(object sender, EventArgs args)
        {
            result = FileExistsResult.Cancel;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Checks the buttons in a fixed order and takes the first active one. If none is
            // active, result keeps its previous value, but SetControlStates disables OK in that
            // case.
            if (rbOverwrite.Active)
            {
                result = FileExistsResult.Overwrite;
            }
            else if (rbOverwriteAll.Active)
            {
                result = FileExistsResult.OverwriteAll;
            }
            else if (rbOverwriteAllOlder.Active)
            {
                result = FileExistsResult.OverwriteAllOlder;
            }
            else if (rbOverwriteIfSizeDiffers.Active)
            {
                result = FileExistsResult.OverwriteIfSizeDiffers;
            }
            else if (rbSkip.Active)
            {
                result = FileExistsResult.Skip;
            }
            else if (rbSkipAll.Active)
            {
                result = FileExistsResult.SkipAll;
            }
            else if (rbRename.Active)
            {
                result = FileExistsResult.Rename;
            }
        }

        private void OnRetry(object sender, EventArgs args)
        {
            result = FileExistsResult.Retry;
        }

        private void OnRadioButtonToggled(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            rbOverwrite.Visible = !excludedOptions.Contains(FileExistsResult.Overwrite);
            rbOverwriteAll.Visible = !excludedOptions.Contains(FileExistsResult.OverwriteAll);
            rbOverwriteAllOlder.Visible = !excludedOptions.Contains(FileExistsResult.OverwriteAllOlder);
            rbOverwriteIfSizeDiffers.Visible = !excludedOptions.Contains(FileExistsResult.OverwriteIfSizeDiffers);
            rbSkip.Visible = !excludedOptions.Contains(FileExistsResult.Skip);
            rbSkipAll.Visible = !excludedOptions.Contains(FileExistsResult.SkipAll);
            rbRename.Visible = !excludedOptions.Contains(FileExistsResult.Rename);

            // OK is enabled only while one of the seven choices is active, so OnOk always has an
            // option to map.
            butOk.Sensitive = (
                rbOverwrite.Active ||
                rbOverwriteAll.Active ||
                rbOverwriteAllOlder.Active ||
                rbOverwriteIfSizeDiffers.Active ||
                rbRename.Active ||
                rbSkip.Active ||
                rbSkipAll.Active
            );

            // Retry is shown unless it is excluded. It is the only button besides OK that this
            // method controls.
            butRetry.Visible = !excludedOptions.Contains(FileExistsResult.Retry);
        }
    }
}
