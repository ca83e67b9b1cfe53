/*
 * Asks for one portion of a HashiCorp Vault unseal key. It shows a header saying the vault is
 * sealed, a text field whose text reaches Key through a Cocoa binding, and a line reporting how
 * many key portions were provided out of the required threshold. The progress text is built once
 * from the SealStatus given to the engine constructor; the other two constructors leave it unset.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using VaultSharp.V1.SystemBackend;

namespace Daldevel.RemoteDesktopManager
{
    public class HashiCorpVaultUnsealViewController : BaseViewController
    {
        /// <summary>
        /// Backing field for Key. It holds whatever the user has typed and starts as null.
        /// </summary>
        string key;
        readonly string providedText;
        public HashiCorpVaultUnsealViewController(ConnectionEngine engine, SealStatus sealStatus) : base(engine)
        {
            providedText = string.Format(UIResources.lblXYKeysProvided, sealStatus.Progress, sealStatus.SecretThreshold);
        }

        public HashiCorpVaultUnsealViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HashiCorpVaultUnsealViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Exported for key-value coding so the text field binding can read and write it. The
        /// WillChangeValue and DidChangeValue calls notify observers of each change.
        /// </summary>
        [Export("key")]
        public string Key
        {
            get => key;
            set
            {
                WillChangeValue("key");
                key = value;
                DidChangeValue("key");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            HeaderView headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.lblVaultIsSealed;
            headerView.Image = ImageResources.ApplicationRDMLarge;
            headerView.EmbedUnder(View);

            var uiGrid = BuildUIGrid();
            uiGrid.EmbedUnder(View, headerView);

            var minSize = uiGrid.GetMinimumSize();
            View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);
        }

        UIGrid.UIGrid BuildUIGrid()
        {
            UIGrid.UIGrid uiGrid = new UIGrid.UIGrid(Class.Name);
            var box = uiGrid.CreateBox(false);

            var labelCell = new UILabelCell(UIResources.lblVaultIsSealed, true);

            box.CreateStandardRow(labelCell);

            var inputCell = new UITextFieldCell(250);
            // ContinuouslyUpdatesValue pushes every keystroke into Key, so Key is current even if
            // the dialog closes before the field ends editing.
            inputCell.NativeTextField.Bind("value", this, "key",
                                           new BindingOptions { ContinuouslyUpdatesValue = true });

            box.CreateStandardRow(new UILabelCell(UIResources.lblUnsealKeyPortion, 200, true), inputCell);

            var cell = new UILabelCell(providedText, true);

            // The blank 200-point cell lines the progress text up under the input field, whose
            // label cell is also 200 points wide.
            box.CreateStandardRow(new UISpaceCell(200), cell);

            return uiGrid;
        }
    }
}
