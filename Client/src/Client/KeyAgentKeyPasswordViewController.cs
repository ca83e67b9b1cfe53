/*
 * Asks for a key's password: a read-only row shows the key path and a password field collects the
 * password. Both are bound by key-value coding to the exported Path and Password properties, so
 * Password holds the latest typed text when the dialog ends. The view is a fixed 450 by 100 grid.
 */
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using System;

namespace Client
{
    public class KeyAgentKeyPasswordViewController : BaseViewController
    {
        string password;
        String path;

        /// <summary>
        /// Exported for binding; the password field writes here on every keystroke.
        /// </summary>
        [Export("password")]
        public String Password
        {
            get => password;
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        [Export("path")]
        public String Path
        {
            get => path;
            set
            {
                WillChangeValue("path");
                path = value;
                DidChangeValue("path");
            }
        }

        /// <summary>
        /// Sets the path through the property, so the bound text field shows it once the grid is
        /// built.
        /// </summary>
        public KeyAgentKeyPasswordViewController(String keypath) : base()
        {
            Path = keypath;
        }

        public KeyAgentKeyPasswordViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public KeyAgentKeyPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public override void LoadView()
        {
            // The frame and preferred size are kept equal, at 450 by 100.
            this.LoadView(new CoreGraphics.CGRect(0, 0, 450, 100));
            this.PreferredContentSize = new CoreGraphics.CGSize(450, 100);
            this.BuildUIGrid();
        }

        void BuildUIGrid()
        {
            BindingOptions bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true
            };
            UIGrid grid = new UIGrid(Class.Name);
            UIBox box = grid.CreateBox();

            UILabelCell cellKeyLabel = new UILabelCell(UIResources.lblKey, 120, true);
            UITextFieldCell cellKeyTextField = new UITextFieldCell(250);
            // One-way display: the path is bound without options and the field is disabled, so the
            // user cannot change it.
            cellKeyTextField.NativeTextField.Bind("value", this, "path", null);
            cellKeyTextField.Enabled = false;
            box.CreateStandardRow(cellKeyLabel, cellKeyTextField);

            UILabelCell cellPassLabel = new UILabelCell(UIResources.lblPassword, 120, true);
            UIPasswordViewCell cellPassText = new UIPasswordViewCell(Engine, 250);
            cellPassText.NativePasswordView.ShowToggleButton = true;
            cellPassText.NativePasswordView.ShowOptionButton = false;
            // Continuous updates keep Password current without the field losing focus.
            cellPassText.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
            box.CreateStandardRow(cellPassLabel, cellPassText);

            // No header view, so the grid is embedded at the top of the view.
            grid.EmbedUnder(View, null, null);
        }
    }
}
