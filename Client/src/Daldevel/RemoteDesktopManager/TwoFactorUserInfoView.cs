/*
 * Shows one button naming the user's current two-factor method, or a configure label when the user
 * has none. Clicking it loads the user's two-factor info from the security manager and opens the
 * two-factor configuration sheet on it. On OK, that object becomes the pending value that Save
 * writes back for the user. UserEntity must be set before Initialize runs, because loading the
 * info reads the user's security ID.
 */
using System;

using AppKit;

using Client;
using Client.Scaffolds;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TwoFactorUserInfoView")]
    public class TwoFactorUserInfoView : NSView
    {
        /// <summary>
        /// Cached info shown by the button and written by Save; null means the user has nothing
        /// configured yet.
        /// </summary>
        private TwoFactorInfo twoFactorInfo;
        private UserEntityModel m_UserEntity;
        private ISecurityManager m_Manager;
        private readonly NSButton m_ResetVaultButton = new NSButton();

        /// <summary>
        /// Both constructors run InternalInit, so the button exists however the view is created.
        /// </summary>
        public TwoFactorUserInfoView(CoreGraphics.CGRect frameRect) : base(frameRect)
        {
            InternalInit();
        }

        public TwoFactorUserInfoView(IntPtr handle) : base(handle)
        {
            InternalInit();
        }

        private ISecurityManager Manager
        {
            get => m_Manager;
            set => m_Manager = value;
        }

        [Export("userEntity")]
        private UserEntityModel UserEntity
        {
            get => m_UserEntity;
            set
            {
                WillChangeValue(nameof(UserEntity));
                m_UserEntity = value;
                DidChangeValue(nameof(UserEntity));
            }
        }

        /// <summary>
        /// Passing null forces a fresh load from the manager for the current user.
        /// </summary>
        public void Initialize(ISecurityManager manager)
        {
            Manager = manager;
            UpdateUserTwoFAInfo(null);
        }

        /// <summary>
        /// Returns false without calling the manager when no info is cached; otherwise returns the
        /// manager's save result.
        /// </summary>
        public bool Save()
        {
            if (twoFactorInfo != null)
            {
                return Manager.SaveTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID, twoFactorInfo);
            }

            return false;
        }
        private void InternalInit()
        {
            m_ResetVaultButton.BezelStyle = NSBezelStyle.RegularSquare;
            m_ResetVaultButton.SetButtonType(NSButtonType.MomentaryPushIn);
            m_ResetVaultButton.Activated += M_ResetVaultButton_Activated;
            AddSubview(m_ResetVaultButton);
            // Flexible left and bottom margins keep the button's distance to the view's right and
            // top edges as the view resizes.
            m_ResetVaultButton.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin;
        }

        private void UpdateUserTwoFAInfo(TwoFactorInfo twoFactorInfo = null)
        {
            if (twoFactorInfo == null)
            {
                this.twoFactorInfo = Manager.GetTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID);
            }
            else
            {
                this.twoFactorInfo = twoFactorInfo;
            }

            // The title is the localized name of the configured method type, or the generic
            // configure label when no info exists.
            if (this.twoFactorInfo != null)
            {
                TwoFactorAuthenticationType type = this.twoFactorInfo.AuthenticationType;
                m_ResetVaultButton.Title = Kernel.LocalizationService.GetEnumText(type);
            }
            else
            {
                m_ResetVaultButton.Title = UIResources.butConfigure;
            }

            // Width comes from the title, while the height is stretched to the view's full height,
            // with the button placed at the view's origin.
            m_ResetVaultButton.SizeToFit();
            m_ResetVaultButton.Frame = new CGRect(0, 0, m_ResetVaultButton.Frame.Width, Frame.Height);
        }

        private void M_ResetVaultButton_Activated(object sender, EventArgs e)
        {
            var twoFactorInfo = Manager.GetTwoFactorInfo(UserEntity.UserEntity.UserSecurity.ID);

            // A user without two-factor info starts the sheet from an empty one.
            if (twoFactorInfo == null)
            {
                twoFactorInfo = new TwoFactorInfo();
            }

            var controller = new TwoFactorConfigurationViewController(Manager, Manager.DefaultTwoFactorAuthentication);
            // The last argument tells the sheet whether the user account has a non-empty email
            // address.
            controller.InitializeServerMode(UserEntity.UserEntity, twoFactorInfo, !string.IsNullOrEmpty(UserEntity.UserAccount.Email));
            controller.User = UserEntity.UserEntity;

            var result = DialogHelper.RunSheetForController(controller);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // On OK, the object handed to the sheet becomes the cached value that Save writes.
                // On cancel, the cache is reloaded from the manager instead.
                UpdateUserTwoFAInfo(twoFactorInfo);
            }
            else
            {
                UpdateUserTwoFAInfo();
            }
        }
    }
}
