using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Plugin.Wayk;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using WaykSharee;
using WaykView;
using WaykAuthType = Daldevel.Hub.Interoperability.Common.WaykAuthType;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Embedded Wayk session: the sharee's view (ShareeViewController) fills the tab and renders the
    /// remote screen the sharee decodes into it.
    /// </summary>
    public class EmbeddedWaykViewController : BaseEmbeddedViewController
    {
        public EmbeddedWaykViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, null)
        {
        }

        public EmbeddedWaykView View { get { return base.View as EmbeddedWaykView; } set { base.View = value; } }

        public ShareeViewController ShareeViewController { get; private set; }

        public WaykSharee.WaykSharee Sharee { get; private set; }

        /// <summary>
        /// The remote executions sent in this session, as the remote execution screen adds them.
        /// </summary>
        public List<RemoteCommand> Commands { get; } = new List<RemoteCommand>();

        public override void LoadView()
        {
            View = new EmbeddedWaykView();
            View.Text = "Connecting Wayk".ToNSString();
            View.PreventDrawingWithSubViews = false;
        }

        /// <summary>
        /// Creates the sharee for the entry's host and hands it the sharee view as its renderer.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (!base.Setup(connection, openConnectionMode))
                return false;

            var wayk = connection.Wayk;
            var settings = new WaykShareeSettings
            {
                Hostname = wayk.Host,
                Username = wayk.Username,
                Password = wayk.Password,
                UseWaykDen = wayk.UseWaykDen,
                FriendlyName = wayk.FriendlyName,
                UniqueID = wayk.UniqueID,
                QualityMode = (int)wayk.QualityMode,
                DisableWallpaper = wayk.DisableWallpaper,
                DisableFullWindowDrag = wayk.DisableFullWindowDrag,
                DisableMenuAnimation = wayk.DisableMenuAnimation,
            };

            // Port and timeout keep the sharee's defaults when the entry leaves them at zero.
            if (wayk.Port > 0)
                settings.Port = wayk.Port;
            if (wayk.AuthTimeout > 0)
                settings.AuthTimeout = wayk.AuthTimeout;
            if (wayk.UseWaykDen && Uri.TryCreate(wayk.DenAddress, UriKind.Absolute, out Uri denUri))
                settings.DenUri = denUri;

            // SRD (the system's user name and password) when the entry asks for it, else prompt for
            // permission or the password (SRP).
            if (wayk.UseSrdAuthentication)
                settings.AuthType = Daldevel.Wayk.Native.NativeNow.NOW_AUTH_TYPE_TASKIN;
            else if (wayk.PreferredAuthType == WaykAuthType.PromptForPermission)
                settings.AuthType = Daldevel.Wayk.Native.NativeNow.NOW_AUTH_TYPE_PFP;

            ShareeViewController = new ShareeViewController();
            Sharee = new WaykSharee.WaykSharee(settings);
            Sharee.Renderer = ShareeViewController;
            ShareeViewController.Sharee = Sharee;

            ShareeViewController.View.Frame = View.Bounds;
            ShareeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            View.AddSubview(ShareeViewController.View);

            return true;
        }

        /// <summary>
        /// Opens the sharee off the main thread; a stage that fails is shown in the view.
        /// </summary>
        public override bool Connect()
        {
            Task.Run(() =>
            {
                Result result = Sharee.Open();

                InvokeOnMainThread(() =>
                {
                    View.ShowProgressIndicator = false;
                    if (EmbeddedContainer != null)
                    {
                        EmbeddedContainer.IsProcessing = false;
                    }

                    View.Text = result.Succeeded ? NSString.Empty : new NSString(MsgResources.ConnectionFailed + " : " + result.Error.Message);
                });
            });

            return true;
        }

        /// <summary>
        /// One remote execution: its kind, the text typed for it and whether the sharee sent it.
        /// </summary>
        public class RemoteCommand
        {
            public WaykExecType Type { get; set; }

            public string Command { get; set; }

            public bool Session { get; set; }
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            if (Sharee != null && Sharee.State == ShareeState.Started)
            {
                Sharee.Close();
            }
        }
    }
}
