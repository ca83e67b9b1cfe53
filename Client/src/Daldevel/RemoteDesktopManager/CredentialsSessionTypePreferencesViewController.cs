/*
 * Builds the Credentials preferences page. LoadView creates a grid, fills it with three boxes
 * (Secret Server, two-factor authentication and KeePass), then embeds the grid under a new
 * BaseView. Each setting row pairs a fixed-width label with a pop-up button. The pop-up's items,
 * selected index and selected item are bound by key-path strings to properties of this same
 * controller, so settings are read and written through Cocoa bindings rather than by code here.
 * The KeePass box has four such pop-up rows followed by a checkbox row.
 */
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class CredentialsSessionTypePreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// Width of the left label column; the KeePass checkbox row reuses it as a blank spacer so
        /// the checkbox starts where the pop-ups do.
        /// </summary>
        private const int LabelWidth = 240;
        /// <summary>
        /// Width given to every pop-up button, which keeps the right column the same size in all
        /// three boxes.
        /// </summary>
        private const int ControlWidth = 280;

        public override NSImage Icon
        {
            get
            {
                // The page uses the shared large root-preferences image rather than an image
                // specific to credentials.
                return Daldevel.RemoteDesktopManager.Managers.ImageResources.PreferencesRootLarge;
            }
        }

        public CredentialsSessionTypePreferencesViewController() { }

        public override void LoadView()
        {
            // The view must exist before the grid is embedded under it at the end of this method.
            this.View = new BaseView();

            var grid = new Daldevel.UIGrid.UIGrid(Strings.DialogView.PreferencesPanelCredentialsGridId);

            // Boxes are added to the grid in the order of these calls.
            this.CreateSecretServerBox(grid);
            this.CreateTwoFactorBox(grid);
            this.CreateKeePassBox(grid);

            // Puts the grid in a scroll view beneath View; this runs last, after every box and row
            // has been created.
            NSScrollView scrollView = grid.EmbedUnder(this.View, null);
        }

        protected override void Initialize()
        {
            // Title is assigned before base.Initialize runs, so it is already set during the base
            // class's own setup.
            this.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbCredentials;
            base.Initialize();
        }

        /// <summary>
        /// One row: a Version label and a pop-up. The three Bind calls name controller properties
        /// by string, which the compiler does not check; each string must match an exported
        /// property exactly or the binding fails at runtime.
        /// </summary>
        private void CreateSecretServerBox(Daldevel.UIGrid.UIGrid grid)
        {
            Daldevel.UIGrid.UIBox box = grid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.lblSecretServer);

            Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblVersion, LabelWidth);
            Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "SecretServerVersions", null);
            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedSecretServerVersion", null);
            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "SecretServerVersions", null);

            box.CreateStandardRow(new UIGrid.UICell[] { label, popUp });
        }

        /// <summary>
        /// Same label-plus-pop-up layout as the Secret Server box; the key-path strings are used
        /// exactly as spelled, so a renamed property must be renamed here too.
        /// </summary>
        private void CreateTwoFactorBox(Daldevel.UIGrid.UIGrid grid)
        {
            Daldevel.UIGrid.UIBox box = grid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.lblTwoFactorAuthenticationMode);

            Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblTwoFactorAuthenticationMode, LabelWidth);
            Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "TwoFactAuthentiticationModes", null);
            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedTwoFactAuthentiticationMode", null);
            popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "TwoFactAuthentiticationModes", null);

            box.CreateStandardRow(new UIGrid.UICell[] { label, popUp });
        }

        /// <summary>
        /// Each braced block builds one row with its own label and popUp locals, which lets the
        /// same variable names be reused; four pop-up rows come before one checkbox row.
        /// </summary>
        private void CreateKeePassBox(Daldevel.UIGrid.UIGrid grid)
        {
            Daldevel.UIGrid.UIBox box = grid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.lblKeePass);

            { 
                Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNameFilteringMode, LabelWidth);
                Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "KeePassNameFilteringModes", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedKeePassNameFilteringMode", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "KeePassNameFilteringModes", null);

                box.CreateStandardRow(new  Daldevel.UIGrid.UICell[] { label, popUp });
            }

            {
                Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNameFilteringCaseSensitive, LabelWidth);
                Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "KeePassNameFilteringCaseSensitiveModes", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedKeePassNameFilteringCaseSensitiveMode", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "KeePassNameFilteringCaseSensitiveModes", null);

                box.CreateStandardRow(new Daldevel.UIGrid.UICell[] {label, popUp });
            }

            {
                Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblListPromptBehavior, LabelWidth);
                Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "KeePassListPromptBehaviorModes", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedKeePassListPromptBehaviorMode", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "KeePassListPromptBehaviorModes", null);

                box.CreateStandardRow(new Daldevel.UIGrid.UICell[] {label, popUp });
            }

            {
                Daldevel.UIGrid.UILabelCell label = new Daldevel.UIGrid.UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblEnableFileChecking, LabelWidth);
                Daldevel.UIGrid.UIPopUpButtonCell popUp = new Daldevel.UIGrid.UIPopUpButtonCell(ControlWidth);

                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemIndexBinding, this, "KeePassFileCheckingModes", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.SelectedItemBinding, this, "SelectedKeePassFileCheckingMode", null);
                popUp.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ContentArrayBinding, this, "KeePassFileCheckingModes", null);

                box.CreateStandardRow(new Daldevel.UIGrid.UICell[] {label, popUp });
            }

            {
                // The checkbox binds only its value to a single property, whereas each pop-up
                // needs bindings for its items and its selection.
                Daldevel.UIGrid.UICheckBoxCell checkBox = new Daldevel.UIGrid.UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowCustomCredentialsInListPrompt);
                checkBox.NativeButton.Bind(Daldevel.UIGrid.Model.CellNSView.ValueBinding, this, "AllowCustomKeepassCredentialsInMainPrompt", null);

                // A spacer of LabelWidth fills the label column, so the checkbox lines up with the
                // pop-ups above rather than with the labels.
                box.CreateCheckboxRow(new Daldevel.UIGrid.UICell[] {new Daldevel.UIGrid.UISpaceCell(LabelWidth), checkBox });
            }
        }
    }
}
