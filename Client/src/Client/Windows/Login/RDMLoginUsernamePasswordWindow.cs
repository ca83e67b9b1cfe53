using Client.Helpers;
using Gtk;

namespace Client.Windows.Login
{
    /// <summary>
    /// Signs in to the server data source: Ok (-5) uses the entered credentials, Go offline (-4)
    /// uses them and works from the offline cache, which is offered only when forceOffline is set.
    /// </summary>
    public class RDMLoginUsernamePasswordWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Button butGoOffline = null;
        [Builder.Object] private readonly CheckButton chkRememberPassword = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly Entry txtUserName = null;

        public RDMLoginUsernamePasswordWindow(string userName, string password, bool forceOffline) : this(userName, password, forceOffline, BuilderHelper.CreateBuilder())
        {
        }

        private RDMLoginUsernamePasswordWindow(string userName, string password, bool forceOffline, Builder builder) : base(builder.GetRawOwnedObject(nameof(RDMLoginUsernamePasswordWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUserName.Text = userName ?? string.Empty;
            this.txtPassword.Text = password ?? string.Empty;
            this.butGoOffline.Visible = forceOffline;
        }

        public string Password => this.txtPassword.Text;

        public bool RememberPassword => this.chkRememberPassword.Active;

        public string UserName => this.txtUserName.Text;
    }
}
