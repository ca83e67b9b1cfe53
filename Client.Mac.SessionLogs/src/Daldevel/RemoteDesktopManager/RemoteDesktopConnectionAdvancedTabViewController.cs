/*
 * Controls the RDP Advanced tab and guards the choice of the legacy RDP engine. After the nib
 * loads, it observes settingsChangedScalar, and on each notification it checks whether legacy is
 * in effect. If it is, the user is asked to confirm, and on No the engine setting is reset later
 * on the UI thread.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Client.Helpers;
using Client.Controls;
using static Client.ObservingHandler;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionAdvancedTabViewController")]
    public class RemoteDesktopConnectionAdvancedTabViewController : BaseSettingsViewController
    {
        public RemoteDesktopConnectionAdvancedTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        public RemoteDesktopConnectionAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "RemoteDesktopConnectionAdvancedTabViewController", NSBundle.MainBundle)
        {
        }


        new public RemoteDesktopConnectionAdvancedTabView View
        {
            get { return (RemoteDesktopConnectionAdvancedTabView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.ObservingHandler.StartObserving(this, "settingsChangedScalar", NSKeyValueObservingOptions.New, ConnectionSettingsChangedEvent);
        }

        private void ConnectionSettingsChangedEvent()
        {
            // Legacy is in effect when the connection says True, or says None while the global
            // option is True; a connection set to False never prompts.
            if(this.ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.True || (this.ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac == DefaultBoolean.None && Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.UseLegacyRDPEngine == DefaultBoolean.True))
            {
                DialogResult answer = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.TheLegacyIsDeprecatedDoYouStillWantToSwitchToTheLegacyEngine);

                if (answer == DialogResult.No)
                {
                    // The reset runs about 50 ms later through ThreadManager.Invoke, so the
                    // setting is not changed from inside the observer callback that is still
                    // reporting a change.
                    Task.Delay(50).ContinueWith(t =>
                        ThreadManager.Invoke(() =>
                        {
                          // If the global option is True, the connection is pinned to False;
                          // otherwise it returns to None, which follows a global that is not True.
                          // Either way the test above becomes false, so the question is not asked
                          // again.
                          this.ConnectionModel.RDPConnection.SetUseLegacyRDPEngine(Managers.OptionManager.Options.UseLegacyRDPEngine == DefaultBoolean.True ? DefaultBoolean.False : DefaultBoolean.None);
                        }, false, false
                    ));
                }
            }
        }
    }
}
