/*
 * Designer-backed native view with no outlets of its own, holding only the constructors the
 * runtime needs.
 */
using AppKit;
using CrossUI.iOS.Dialog.Elements;
using CrossUI.macOS.Dialog.Elements;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using System;

namespace Daldevel.RemoteDesktopManager
{
   [Register("PasswordListCredentialSettingsView")]
   public class PasswordListCredentialSettingsView : Client.BaseView
   {
      public PasswordListCredentialSettingsView(IntPtr handle) : base(handle) { }

      [Export("initWithCoder:")]
      public PasswordListCredentialSettingsView(NSCoder coder) : base(coder)
      {
      }

      /// <summary>
      /// Empty because this view declares no outlets to release.
      /// </summary>
      private void ReleaseDesignerOutlets()
      {
      }
   }
}
