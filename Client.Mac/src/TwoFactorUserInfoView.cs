/*
 * A view holding one push button that shows a user's current two-factor method, or a "configure"
 * caption when none exists, and opens the configuration sheet when clicked. Initialize stores the
 * security manager and loads the info. UserEntity must already be set through key-value coding,
 * because every lookup goes through its security ID. The sheet result decides whether the button
 * shows the edited info or refetches it. Save writes the loaded info back through the manager.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Business;
    using Client;
    using Client.Scaffolds;
    using CoreGraphics;
    using Foundation;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Managers;
    using Properties;
    using System;
    
    [Register("TwoFactorUserInfoView")]
    public class TwoFactorUserInfoView : NSView
    {
        /// <summary>
        /// Both constructors run the same setup, so the button exists whether the view is made in
        /// code or from a native handle.
        /// </summary>
        public TwoFactorUserInfoView(CGRect frameRect) : base(frameRect)
        {
			CommonInitialisation();
        }

        public TwoFactorUserInfoView(IntPtr handle) : base(handle)
	    {
			CommonInitialisation();
        }

		readonly NSButton _buttonActivation = new NSButton();

        [Export("userEntity")]
        private UserEntityModel UserEntity
        {
            get
            {
                return _userEntity;
            }
            set
            {
                WillChangeValue("userEntity");
                _userEntity = value;
                DidChangeValue("userEntity");
            }
        }

        ISecurityManager Manager
        {
            get { return _securityManager; }
            set
            {
                _securityManager = value;
            }
        }

        /// <summary>
        /// The manager must be stored before LoadInformation, which calls it at once.
        /// </summary>
        public void Initialize(ISecurityManager manager)
        {
            Manager = manager;
            LoadInformation();
        }

        /// <summary>
        /// With no info loaded it returns false without calling the manager; otherwise it returns
        /// the manager's result.
        /// </summary>
        public bool Save()
        {
            if (_twoFactorInfo != null)
            {
                return Manager.SaveTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID, _twoFactorInfo);
            }

            return false;
        }

        private void CommonInitialisation()
        {
            _buttonActivation.BezelStyle = NSBezelStyle.RegularSquare;
            _buttonActivation.SetButtonType(NSButtonType.MomentaryPushIn);
            _buttonActivation.Activated += OnShowConfigureDialog;
            AddSubview(_buttonActivation);
            // Flexible left and bottom margins keep the button's offset from the right and top
            // edges as the view resizes.
            _buttonActivation.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin;
        }

        /// <summary>
        /// A null argument means fetch from the manager; a non-null one is shown as is, without a
        /// fetch.
        /// </summary>
        private void LoadInformation(TwoFactorInfo information = null)
        {
            if (information == null)
            {
                _twoFactorInfo = Manager.GetTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID);
            }
            else
            {
                _twoFactorInfo = information;
            }

            if (_twoFactorInfo != null)
            {
                var type = _twoFactorInfo.AuthenticationType;
                _buttonActivation.Title = LocalizationService.GetEnumText(type);

            }
            else
            {
                _buttonActivation.Title = UIResources.butConfigure;

            }

            _buttonActivation.SizeToFit();
            // After SizeToFit picks the width for the new title, the button sits at the origin and
            // spans the view's full height.
            _buttonActivation.Frame = new CGRect(0, 0, _buttonActivation.Frame.Width, Frame.Height);
        }

        /// <summary>
        /// On OK the same oldInfo object is reloaded, so any changes the sheet made to it are shown
        /// and later saved by Save. On cancel the info is fetched again from the manager.
        /// </summary>
        private void OnShowConfigureDialog(object sender, EventArgs e)
        {
            var oldInfo = Manager.GetTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID);

            // A user without two-factor info starts the sheet from an empty one.
            if (oldInfo == null)
            {
                oldInfo = new TwoFactorInfo();
            }

            var controller = new TwoFactorConfigurationViewController(Manager, Manager.DefaultTwoFactorAuthentication);
            // The last argument is true only when the user account has a non-empty email.
            controller.InitializeServerMode(UserEntity.UserEntity, oldInfo, !string.IsNullOrEmpty(UserEntity.UserAccount.Email));
            controller.User = UserEntity.UserEntity;

            if (System.Windows.Forms.DialogResult.OK == DialogHelper.RunSheetForController(controller))
            {
                LoadInformation(oldInfo);
            }
            else
            {
                LoadInformation();
            }
        }

        private ISecurityManager _securityManager;
        private TwoFactorInfo _twoFactorInfo;
        private UserEntityModel _userEntity;
    }
}
