// Moved unchanged from UIService.cs: the e-mail and SMS two-factor configuration sheets, which nothing calls; their
// pages (EmailAuthenticatorConfigurationViewController, SmsAuthenticatorConfigurationViewController) are another
// version's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using AppKit;
using Client;
using Core;
using Foundation;
using RemoteDesktopManager.AddOn;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Decorators.TreeListDecorator;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Privilege;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Utils;
using MessageBox = Client.MessageBox;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService
	{
		public bool ConfigureEmailAuthenticator(TwoFactorInfo info, ISecurityManager manager, bool canConfigureLater)
		{
			var controller = new EmailAuthenticatorConfigurationViewController(canConfigureLater);
			//We preserve the previous key in order to have the same user-id
            controller.Secret = info.Key;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				// Key and account name are read before Reset clears them, then restored only when
				// configuring now; with "configure later" both stay cleared.
				var key = info.Key;
				var accountId = info.AccountName;
				info.Reset();
				if (controller.CanConfigureLater)
				{
					info.IsPreConfigured = true;
					info.IsConfigured = false;
				}
				else
				{
					info.Key = key;
					info.AccountName = accountId;
					info.IsConfigured = true;
					info.IsPreConfigured = false;
				}

				info.AuthenticationType = TwoFactorAuthenticationType.Email;
				return true;
			}

			return false;
		}

		public bool ConfigureEmailAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName, ISecurityManager manager, Guid userId)
		{
			var controller = new EmailAuthenticatorConfigurationViewController(accountName, manager, userId, false)
			{
				//We preserve the previous key in order to have the same user-id
               Secret = userTwoFactorInfo.Key
			};

			var result = DialogHelper.RunSheetForController(controller);

			if (result != DialogResult.OK)
				return false;
			return true;
		}

		public bool ConfigureSms(TwoFactorInfo userTwoFactorInfo, ISecurityManager manager, bool canConfigureLater, Guid userID)
		{
			var controller = new SmsAuthenticatorConfigurationViewController(userTwoFactorInfo.AccountName, userID, canConfigureLater, userTwoFactorInfo.IsTwilio, manager);
			//We preserve the previous key in order to have the same phone-number-id
            controller.Secret = userTwoFactorInfo.Key;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				// Same order as the email case: keep key and account, reset, then restore them
				// only when configuring now.
				var key = userTwoFactorInfo.Key;
				var accountId = userTwoFactorInfo.AccountName;
				userTwoFactorInfo.Reset();
				if (controller.CanConfigureLater)
				{
					userTwoFactorInfo.IsPreConfigured = true;
					userTwoFactorInfo.IsConfigured = false;
				}
				else
				{
					userTwoFactorInfo.Key = key;
					userTwoFactorInfo.AccountName = accountId;
					userTwoFactorInfo.IsConfigured = true;
					userTwoFactorInfo.IsPreConfigured = false;
				}

				userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Sms;
				return true;
			}

			return false;
		}

		public bool ConfigureSmsPreconfigured(TwoFactorInfo userTwoFactorInfo, bool isTwilioActivated)
		{
			var controller = new SmsAuthenticatorConfigurationViewController(userTwoFactorInfo.AccountName, Guid.Empty, false, isTwilioActivated)
			{
				//We preserve the previous key in order to have the same phone-number-id
                Secret = userTwoFactorInfo.Key
			};
			var result = DialogHelper.RunSheetForController(controller);
			if (result != DialogResult.OK) return false;
			return true;
		}
	}
}
