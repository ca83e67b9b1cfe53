/*
 * Shows the change-password-age dialog: it keeps the date it is given and a KVO-observable
 * PasswordAgeAgo value, and builds its view in code as a header with a grid below it.
 */
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ChangePasswordAgeViewController : BaseViewController
    {
        string date;
        string passwordAgeAgo;

        /// <summary>
        /// Stores the date before calling SetControlStates.
        /// </summary>
        public ChangePasswordAgeViewController (ConnectionEngine engine, string date) : base (engine)
        {
            this.date = date;
            this.SetControlStates ();
        }

        public ChangePasswordAgeViewController (ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ChangePasswordAgeViewController (NSCoder coder) : base(coder)
        {
        }

        [Export ("passwordAgeAgo")]
        public string PasswordAgeAgo
        {
            get
            {
                return this.passwordAgeAgo;
            }
            // The will/did pair lets bound controls pick up new values.
            set
            {
                this.WillChangeValue ("passwordAgeAgo");
                this.passwordAgeAgo = value;
                this.DidChangeValue ("passwordAgeAgo");
            }
        }

        public override void LoadView ()
        {
            base.LoadView ();
            this.View.TranslatesAutoresizingMaskIntoConstraints = false;

            var headerView = new Client.HeaderView ();

            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbChangePasswordAge;
            headerView.Image = ImageResources.DashboardPasswordAgeLarge;
            headerView.EmbedUnder (this.View);

            // The grid is embedded below the header. The view's preferred height is the grid's
            // minimum height plus 75; for example, a 200-high grid gives 275.
            var uiGrid = this.BuildUIGrid ();
            uiGrid.EmbedUnder (this.View, headerView, null);

            var contentSize = uiGrid.GetMinimumSize (false, false);
            this.View.PreferredSize = new CGSize (contentSize.Width, contentSize.Height + 75);
        }
    }
}
