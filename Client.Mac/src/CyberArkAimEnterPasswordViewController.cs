/*
 * Controls the CyberArk AIM password prompt. When the nib loads it sets the header image and
 * title. It exposes a Password property through key-value coding, so interface bindings can read
 * and write it. The value stays in the controller, and no code here stores it anywhere else.
 */
using System.CodeDom.Compiler;
using System.Timers;
using System.Security.Cryptography;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using MediaPlayer;
using AudioUnit;
using CoreGraphics;
using CoreAnimation;
using CoreImage;
using CoreMedia;
using CoreFoundation;
using Security;
using AudioToolbox;
using AVFoundation;
using SceneKit;
using SpriteKit;
using SearchKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkAimEnterPasswordViewController")]
    public class CyberArkAimEnterPasswordViewController : BaseViewController
    {
        public CyberArkAimEnterPasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimEnterPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle.
        /// </summary>
        public CyberArkAimEnterPasswordViewController() : base("CyberArkAimEnterPasswordViewController", NSBundle.MainBundle)
        {
        }

        private string _password;

        [Export("password")]
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                // WillChangeValue and DidChangeValue wrap the write, so bound controls see the new
                // value. The key string must match the Export name, or observers are not notified.
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        new public CyberArkAimEnterPasswordView View
        {
            get
            {
                return (CyberArkAimEnterPasswordView)base.View;
            }
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.CredentialCyberArkAimLarge;
            hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_CyberArkAim;
        }

        /// <summary>
        /// Disposes the header outlet and clears the reference. The null check makes a second call
        /// harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }
}
