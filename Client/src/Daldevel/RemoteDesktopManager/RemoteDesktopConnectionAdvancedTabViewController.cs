/*
 * Warns when a connection is switched to the legacy RDP engine and reverts the choice if the user
 * declines. AwakeFromNib registers a key-value observer on the connection's UseLegacyRDPEngineMac.
 * Each change runs useLegacyRDPEngainChange, which resolves the effective engine against the
 * global option. On a No answer, it schedules the revert on a delayed task.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.Views;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Business.EventArg;
using Daldevel.RemoteDesktopManager.Business.Settings.Types;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.DBRepository.Global;
using Daldevel.RemoteDesktopManager.DBRepository.Local;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.DBRepository.UserData;
using Remotedesktopmanager;
using ObjectType = Remotedesktopmanager.ObjectType;
using Core;
using PassMan.Client;
using Daldevel.RemoteDesktopManager.Managers.Demo;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionAdvancedTabViewController")]
    public partial class RemoteDesktopConnectionAdvancedTabViewController : BaseSettingsViewController
    {
        public RemoteDesktopConnectionAdvancedTabViewController(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionAdvancedTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RemoteDesktopConnectionAdvancedTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "RemoteDesktopConnectionAdvancedTabViewController", NSBundle.MainBundle)
        {

        }

        public new RemoteDesktopConnectionAdvancedTabView View
        {
            get { return (RemoteDesktopConnectionAdvancedTabView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac", NSKeyValueObservingOptions.New, useLegacyRDPEngainChange);
        }

        void useLegacyRDPEngainChange()
        {
            // The effective engine is legacy when the per-connection value is True, or when it is
            // Default and the global option is True. With Default and a global value other than
            // True, no question is asked.
            if (ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.True ||
                (ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.Default && OptionManager.Options.UseLegacyRDPEngine == DefaultBoolean.True))
            {
                // On No, the revert runs 50 ms later through ThreadManager.Invoke rather than
                // inside this callback. If the global option is True, it sets False, an explicit
                // override to the modern engine. Otherwise it sets Default, which inherits the
                // non-legacy global value. Either result fails the test above, so the change
                // notification it triggers does not ask again.
                if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.TheLegacyIsDeprecatedDoYouStillWantToSwitchToTheLegacyEngine) == System.Windows.Forms.DialogResult.No)
                    System.Threading.Tasks.Task.Delay(50).ContinueWith(t => ThreadManager.Invoke(new Action(() => ConnectionModel.RDPConnection.SetUseLegacyRDPEngine(OptionManager.Options.UseLegacyRDPEngine == DefaultBoolean.True ? DefaultBoolean.False : DefaultBoolean.Default)), false, false));
            }
        }
    }
}
