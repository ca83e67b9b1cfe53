/*
 * Lets the user turn individual SSH ciphers, host key, key exchange and MAC algorithms on or off
 * for a connection's terminal settings. On load, the four strings stored on the connection's
 * Terminal are applied in turn to a fresh default SshAlgorithms, and the result fills four array
 * controllers with SshAlgorithmModel rows. Reset refills the rows from defaults without touching
 * the connection. When OK is accepted, the rows are read back and each category is saved as a
 * string listing only the algorithms whose enabled flag differs from the default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AppKit;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Client
{
    /// <summary>
    /// Registers the controller with the Objective-C runtime under this name so the nib can create
    /// it.
    /// </summary>
    [Register("SelectTerminalAlgorithmSupportSettingsViewController")]
    public class SelectTerminalAlgorithmSupportSettingsViewController : BaseViewController
    {
        #region Private Members

        /// <summary>
        /// Connection whose Terminal holds the four stored algorithm strings; it is read in
        /// AwakeFromNib and written in OnBeforeOKClick, and only the Connection constructor sets
        /// it.
        /// </summary>
        private readonly Connection mConnection;
        /// <summary>
        /// Built in code rather than in the nib; it is configured in AwakeFromNib and handed out
        /// through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton mResetButton = new NSButton();
        private SshAlgorithms mDefaultSshAlgorithms;
        /// <summary>
        /// One array controller per category; addToList fills them by index: 0 cipher, 1 host key,
        /// 2 key exchange, 3 MAC.
        /// </summary>
        [Outlet] private NSArrayController cipherArrayController { get; set; }
        [Outlet] private HeaderView headerView { get; set; }
        [Outlet] private NSArrayController hostKeyArrayController { get; set; }
        [Outlet] private NSArrayController kexArrayController { get; set; }
        [Outlet] private NSArrayController macArrayController { get; set; }
        public new SelectTerminalAlgorithmSupportSettingsView View => (SelectTerminalAlgorithmSupportSettingsView)base.View;

        #endregion Private Members

        #region Constructors

        public SelectTerminalAlgorithmSupportSettingsViewController(nint handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectTerminalAlgorithmSupportSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the nib named after this class from the main bundle and keeps the connection to
        /// edit.
        /// </summary>
        public SelectTerminalAlgorithmSupportSettingsViewController(Connection connection) :
            base(nameof(SelectTerminalAlgorithmSupportSettingsViewController), NSBundle.MainBundle)
        {
            mConnection = connection;
        }

        public SelectTerminalAlgorithmSupportSettingsViewController() :
            base(nameof(SelectTerminalAlgorithmSupportSettingsViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Exposes the reset button as the only extra dialog control.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new[] { mResetButton };

        #endregion Constructors

        #region Override

        /// <summary>
        /// Builds the stored form of one category: each item whose SshName also appears in
        /// defaultItems and whose IsEnabled differs adds name=flag, and the pairs are joined with
        /// ';'. Items with no default counterpart are dropped. Example: a cipher enabled by default
        /// but now disabled yields its name followed by =False; if nothing differs the result is an
        /// empty string.
        /// </summary>
        public static string SshAlgorithmString(Daldevel.Protocols.SshAlgorithms.Item[] algorithmItems, Daldevel.Protocols.SshAlgorithms.Item[] defaultItems)
        {
            var algorithmString = new List<string>();
            foreach (var algorithmItem in algorithmItems)
            {
                var defaultItem = defaultItems.FirstOrDefault(item => item.SshName == algorithmItem.SshName);
                if (defaultItem == null)
                {
                    continue;
                }

                if (defaultItem.IsEnabled != algorithmItem.IsEnabled)
                {
                    // A bool interpolates as True or False, which bool.Parse in SshAlgorithmUpdate
                    // reads back.
                    algorithmString.Add($"{algorithmItem.SshName}={algorithmItem.IsEnabled}");
                }
            }

            return string.Join(";", algorithmString);
        }

        /// <summary>
        /// Applies a stored string to the given SshAlgorithms and returns that same object. Each
        /// name=flag pair is passed to all four setters, so a pair saved from one category is also
        /// offered to the other three. Empty or whitespace input returns the object untouched.
        /// </summary>
        public static SshAlgorithms SshAlgorithmUpdate(string algorithmString, SshAlgorithms sshAlgorithms)
        {
            if (string.IsNullOrWhiteSpace(algorithmString))
            {
                return sshAlgorithms;
            }

            foreach (var element in algorithmString.Split(';'))
            {
                // A malformed pair, such as one without '=' or with a flag bool.Parse rejects, is
                // skipped without stopping the remaining pairs; an exception from one setter also
                // skips the setters after it for that pair.
                try
                {
                    var tempList = element.Split('=');
                    sshAlgorithms.SetCipherEnable(tempList[0], bool.Parse(tempList[1]));
                    sshAlgorithms.SetHostKeyEnable(tempList[0], bool.Parse(tempList[1]));
                    sshAlgorithms.SetKexEnable(tempList[0], bool.Parse(tempList[1]));
                    sshAlgorithms.SetMacEnable(tempList[0], bool.Parse(tempList[1]));
                }
                catch
                {
                }
            }

            return sshAlgorithms;
        }

        /// <summary>
        /// Sets up the reset button, subscribes its handler and fills the lists from the
        /// connection; Release removes the handler again.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.lblSSH;
            headerView.Image = ImageResources.DashboardSshShellLarge;

            mResetButton.Title = UIResources.butResetDefault;
            mResetButton.BezelStyle = NSBezelStyle.Rounded;
            mResetButton.Bordered = true;
            mResetButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            mResetButton.SetButtonType(NSButtonType.MomentaryPushIn);
            mResetButton.Activated += Reset_Clicked;

            setUIControl(mConnection);
        }

        /// <summary>
        /// Writes the lists back to the connection only after the base check passes; returning
        /// false leaves the connection unchanged.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            setProperties(mConnection);
            return true;
        }

        /// <summary>
        /// Unsubscribes the reset handler only when the base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            mResetButton.Activated -= Reset_Clicked;
            return true;
        }

        #endregion Override

        #region Events

        /// <summary>
        /// Refills the lists from a fresh default SshAlgorithms; the connection keeps its stored
        /// strings until OK is accepted.
        /// </summary>
        private void Reset_Clicked(object sender, EventArgs e)
        {
            setUIControl(new Daldevel.Protocols.SshAlgorithms());
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Replaces the rows of one array controller with new SshAlgorithmModel objects copied from
        /// items; an index outside 0 to 3 does nothing.
        /// </summary>
        private void addToList(Daldevel.Protocols.SshAlgorithms.Item[] items, int index)
        {
            switch (index)
            {
                case 0:
                    cipherArrayController.Clear();
                    foreach (var item in items)
                    {
                        cipherArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }

                    break;

                case 1:
                    hostKeyArrayController.Clear();
                    foreach (var item in items)
                    {
                        hostKeyArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }

                    break;

                case 2:
                    kexArrayController.Clear();
                    foreach (var item in items)
                    {
                        kexArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }

                    break;

                case 3:
                    macArrayController.Clear();
                    foreach (var item in items)
                    {
                        macArrayController.AddObject(new SshAlgorithmModel(item.DisplayName, item.SshName, item.IsEnabled));
                    }

                    break;

                default: break;
            }
        }

        private void setUIControl(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // Starts from defaults and applies the cipher, host key, key exchange and MAC strings
            // in that order; because each pair reaches all four setters, a later string can
            // override a same-named flag set by an earlier one.
            var defaultSshAlgorithms = new SshAlgorithms();
            var algSshAlgorithms = SshAlgorithmUpdate(connection.Terminal.SshAlgorithmCipherList, defaultSshAlgorithms);
            algSshAlgorithms = SshAlgorithmUpdate(connection.Terminal.SshAlgorithmHostKeyList, algSshAlgorithms);
            algSshAlgorithms = SshAlgorithmUpdate(connection.Terminal.SshAlgorithmKexList, algSshAlgorithms);
            algSshAlgorithms = SshAlgorithmUpdate(connection.Terminal.SshAlgorithmMacList, algSshAlgorithms);

            setUIControl(algSshAlgorithms);
        }

        /// <summary>
        /// A null argument clears all four lists instead of filling them.
        /// </summary>
        private void setUIControl(SshAlgorithms sshAlgorithms)
        {
            mDefaultSshAlgorithms = sshAlgorithms;

            if (mDefaultSshAlgorithms != null)
            {
                addToList(mDefaultSshAlgorithms.GetCipherList(), 0);
                addToList(mDefaultSshAlgorithms.GetHostKeyList(), 1);
                addToList(mDefaultSshAlgorithms.GetKexList(), 2);
                addToList(mDefaultSshAlgorithms.GetMacList(), 3);
            }
            else
            {
                cipherArrayController.Clear();
                hostKeyArrayController.Clear();
                kexArrayController.Clear();
                macArrayController.Clear();
            }
        }

        private void setProperties(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // This local shadows the field: a fresh default set is the baseline, so each saved
            // string records only deviations from the built-in defaults.
            var mDefaultSshAlgorithms = new SshAlgorithms();
            var algSshAlgorithms = GetUIControlSshAlgorithm();

            connection.Terminal.SshAlgorithmCipherList = SshAlgorithmString(algSshAlgorithms.GetCipherList(), mDefaultSshAlgorithms.GetCipherList());
            connection.Terminal.SshAlgorithmHostKeyList = SshAlgorithmString(algSshAlgorithms.GetHostKeyList(), mDefaultSshAlgorithms.GetHostKeyList());
            connection.Terminal.SshAlgorithmKexList = SshAlgorithmString(algSshAlgorithms.GetKexList(), mDefaultSshAlgorithms.GetKexList());
            connection.Terminal.SshAlgorithmMacList = SshAlgorithmString(algSshAlgorithms.GetMacList(), mDefaultSshAlgorithms.GetMacList());
        }

        /// <summary>
        /// Starts from defaults and applies each row's flag in the order the controllers arrange
        /// them, so an algorithm without a row keeps its default flag.
        /// </summary>
        private SshAlgorithms GetUIControlSshAlgorithm()
        {
            var sshAlgorithms = new SshAlgorithms();
            foreach (SshAlgorithmModel cipher in cipherArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetCipherEnable(cipher?.SshName, cipher.IsEnabled);
            }

            foreach (SshAlgorithmModel hostKey in hostKeyArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetHostKeyEnable(hostKey?.SshName, hostKey.IsEnabled);
            }

            foreach (SshAlgorithmModel kex in kexArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetKexEnable(kex?.SshName, kex.IsEnabled);
            }

            foreach (SshAlgorithmModel mac in macArrayController.ArrangedObjects())
            {
                sshAlgorithms.SetMacEnable(mac?.SshName, mac.IsEnabled);
            }

            return sshAlgorithms;
        }

        /// <summary>
        /// Disposes each outlet that is set and clears its property so a later call does not
        /// dispose it twice.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (cipherArrayController != null)
            {
                cipherArrayController.Dispose();
                cipherArrayController = null;
            }

            if (hostKeyArrayController != null)
            {
                hostKeyArrayController.Dispose();
                hostKeyArrayController = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (kexArrayController != null)
            {
                kexArrayController.Dispose();
                kexArrayController = null;
            }

            if (macArrayController != null)
            {
                macArrayController.Dispose();
                macArrayController = null;
            }
        }

        #endregion Methods
    }
}
