/*
 * Adds a timer held in one static field, so every instance of the view controller shares it, and a
 * test that matches an enum value model against the controller's current authentication mode.
 */
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.DotNet.Business;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using CoreGraphics;
using Daldevel.Cadeau.Auth;
using Daldevel.Cadeau.Auth.Centrify;
using Daldevel.Centrify.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System.Timers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
    {
        private static readonly Timer textOobTimer = new Timer();
        /// <summary>
        /// The match compares integer values, so the model's Value must hold the enum's underlying
        /// number.
        /// </summary>
        bool IsCurrentAuthenticationMode(EnumValueModel v) => v.Value == (int)centrifyAuthenticationMode;
    }
}
