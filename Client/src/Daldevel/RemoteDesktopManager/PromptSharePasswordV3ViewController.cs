/*
 * Shows a security provider header above a single passphrase field and publishes what the user
 * types through the Passphrase property. The field's text is bound by key-value coding to the
 * "passphrase" key, so typing goes through the setter. The setter raises change notifications, so
 * a value set in code also appears in the field. LoadView embeds the header first, then places the
 * grid beneath it and sizes the view from the grid's minimum size.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class PromptSharePasswordV3ViewController : Client.BaseViewController
    {
        /// <summary>
        /// Starts empty, so Passphrase reads "" rather than null if the user types nothing.
        /// </summary>
        private string passphrase = string.Empty;

        public PromptSharePasswordV3ViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// The exported key must match the "passphrase" key path bound in BuildUIGrid; renaming one
        /// without the other breaks the binding.
        /// </summary>
        [Export("passphrase")]
        public string Passphrase
        {
            get => passphrase;

            set
            {
                // The Will/Did pair notifies key-value observers, including the bound text field,
                // so they refresh after a change made in code.
                WillChangeValue("passphrase");
                passphrase = value;
                DidChangeValue("passphrase");
            }
        }

        public bool SaveForAllUsersAllowed { get; private set; }

        public override void LoadView()
        {
            base.LoadView();
            View.TranslatesAutoresizingMaskIntoConstraints = false;

            var header = new Client.HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.gbSecurityProvider;
            header.Image = ImageResources.RibbonSecurityProviderLarge;
            header.EmbedUnder(View);

            var uiGrid = BuildUIGrid();

            uiGrid.EmbedUnder(View, header, null);

            var min = uiGrid.GetMinimumSize();
            // The height gets 75 points on top of the grid's minimum: a 400×120 minimum gives a
            // preferred size of 400×195.
            View.PreferredSize = new CGSize(min.Width, min.Height + 75);
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var grid = new UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox();

            var lblPassword = new UILabelCell(UIResources.lblPassphrase, 120, true);
            var txtPassword = new UIPasswordViewCell(Engine, 320);
            txtPassword.NativePasswordView.ShowOptionButton = false;
            txtPassword.NativePasswordView.ShowToggleButton = true;

            txtPassword.NativePasswordView.TextField.Bind("value".ToNSString(), this, "passphrase", ObjectHelper.NSDictionaryEmpty);

            box.CreateStandardRow(lblPassword, txtPassword);

            return grid;
        }
    }
}
