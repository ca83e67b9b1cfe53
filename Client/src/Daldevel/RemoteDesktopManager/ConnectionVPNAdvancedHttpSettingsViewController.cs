/*
 * Edits three advanced HTTP settings for a VPN check, namely a custom host, a timeout and a custom
 * status code, through key-value bound controls in a grid under a header. The status code is kept
 * as text while editing, started from the integer passed in, and is only turned back into an
 * integer when OK is clicked. If the text is not a valid integer, an error message is shown and
 * the OK click is rejected. After a successful OK, CustomStatusValue holds the parsed code next to
 * CustomHost and Timeout.
 */
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionVPNAdvancedHttpSettingsViewController : BaseViewController
    {
        /// <summary>
        /// Stays 0 until OnBeforeOKClick parses CustomStatus; the constructor's status argument
        /// does not set it.
        /// </summary>
        public int CustomStatusValue { get; private set; }

        private string customHost;
        private string customStatus;
        private int timeout;

        public ConnectionVPNAdvancedHttpSettingsViewController(ConnectionEngine engine, string customHost, int timeout, int customStatus) : base(engine)
        {
            this.customHost = customHost;
            this.timeout = timeout;
            // Kept as text so a plain text field can bind to it, e.g. 404 becomes "404".
            this.customStatus = customStatus.ToString();
        }

        [Export("customHost")]
        public string CustomHost
        {
            get => this.customHost;
            set
            {
                this.WillChangeValue("customHost");
                this.customHost = value;
                this.DidChangeValue("customHost");
            }
        }

        [Export("customStatus")]
        public string CustomStatus
        {
            get => this.customStatus;
            set
            {
                this.WillChangeValue("customStatus");
                this.customStatus = value;
                this.DidChangeValue("customStatus");
            }
        }

        [Export("timeout")]
        public int Timeout
        {
            get => this.timeout;
            set
            {
                this.WillChangeValue("timeout");
                this.timeout = value;
                this.DidChangeValue("timeout");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var grid = new UIGrid.UIGrid(this.Class.Name);
            var box = grid.CreateBox();

            var header = new HeaderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Image = ImageResources.DashboardVPNLarge,
                Title = UIResources.gbConnectionVPNAdvancedSettings,
            };
            header.EmbedUnder(View);
            
            var editCustomHost = new UITextFieldCell(200);
            editCustomHost.NativeTextField.Bind("value", this, "self.customHost", new BindingOptions() { ContinuouslyUpdatesValue = true });

            box.CreateStandardRow(new UILabelCell(UIResources.lblCustomHost, 150, true), editCustomHost);

            // The numeric field accepts only values from 0 to 99999, the same range as the
            // stepper.
            var editTimout = new UINumFieldCell(50, minValue: 0, maxValue: 99999);
            editTimout.NativeTextField.Bind("value", this, "self.timeout", new BindingOptions() { ContinuouslyUpdatesValue = true });
            editTimout.RightPadding = 1;

            var updateTimeout = new UIStepperCell(0, 99999);
            // The stepper and the field both bind to self.timeout, so a change in either shows up
            // in the other through the Timeout change notifications.
            updateTimeout.NativeStepper.Bind("value", this, "self.timeout", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblTimeout, 150, true), editTimout, updateTimeout);

            var editCustomStatus = new UITextFieldCell(200);
            editCustomStatus.NativeTextField.Bind("value", this, "self.customStatus", new BindingOptions() { ContinuouslyUpdatesValue = true });
            box.CreateStandardRow(new UILabelCell(UIResources.lblCustomStatus, 150, true), editCustomStatus);

            grid.EmbedUnder(View, header);

            // The size is measured after the grid is embedded under the header.
            var size = grid.GetMinimumSize();
            View.PreferredSize = new CGSize(size.Width, size.Height + 75);
        }

        public override bool OnBeforeOKClick()
        {
            // The base check runs first; if it refuses, the status code is not parsed.
            if (!base.OnBeforeOKClick())
                return false;

            // Any integer text passes, so "302" gives 302, while "30x" or an empty field shows the
            // error and returns false.
            if (!int.TryParse(CustomStatus, out var number))
            {
                UIManager.ShowErrorMessage(MsgResources.MustEnterValidHttpCode, null);
                return false;
            }

            // Set only on success, so a rejected click leaves the earlier value in place.
            CustomStatusValue = number;

            return true;
        }

    }
}
