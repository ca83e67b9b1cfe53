/*
 * Edits which SSH algorithms a terminal connection allows, through a TerminalAlgorithmSupportView
 * placed in the dialog's box. Loading starts from a new SshAlgorithms, applies the cipher, host
 * key, key exchange and MAC strings to it one after another, and shows the result in the view.
 * Saving reads the view's choices back and turns each of the four lists into a string, passing the
 * matching list of an untouched SshAlgorithms alongside it. Both directions come in two forms: one
 * reads or writes a Connection's terminal settings, the other uses plain strings.
 */
using System;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers.OpenScripting;
using Gtk;
using Client.Views.Controls;
using Client.Helpers;

namespace Client.Windows.Select
{
    public class TerminalAlgorithmSupportSettingsWindow : BaseModalDialog
    {
        [BuilderObject]
        private readonly Button butOk;
        [BuilderObject]
        private readonly Box boxTerminalAlgorithmSupportPanel;

        /// <summary>
        /// Will contain all the algorithms supported by the application
        /// </summary>
        private TerminalAlgorithmSupportView terminalAlgorithmSupportPanel;

        public TerminalAlgorithmSupportSettingsWindow() : this(BuilderHelper.CreateBuilder())
        { }

        private TerminalAlgorithmSupportSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(TerminalAlgorithmSupportSettingsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The view is created in code and added to the builder's box, so it exists before any
            // load or save call.
            this.terminalAlgorithmSupportPanel = new TerminalAlgorithmSupportView();
            this.boxTerminalAlgorithmSupportPanel.Add(this.terminalAlgorithmSupportPanel);           
        }

        public void LoadConnectionInControls(Connection connectionToLoad)
        {
            // All four updates write into this one instance, so each category is layered onto the
            // same object before it is shown.
            var sshAlgorithms = new SshAlgorithms();
            DaldevelTerminalManager.SshAlgorithmUpdate( connectionToLoad.Terminal.SshAlgorithmCipherList,
                    sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( connectionToLoad.Terminal.SshAlgorithmHostKeyList,
                    sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( connectionToLoad.Terminal.SshAlgorithmKexList,
                    sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( connectionToLoad.Terminal.SshAlgorithmMacList ,
                    sshAlgorithms);

            terminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithms);
        }

        /// <summary>
        /// Same as the Connection overload, for callers that hold the four strings without a
        /// Connection.
        /// </summary>
        public void LoadConnectionInControls(string cipher, string hostKey, string kex, string mac)
        {
            SshAlgorithms sshAlgorithms = new SshAlgorithms();
            DaldevelTerminalManager.SshAlgorithmUpdate(cipher,sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( hostKey,sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( kex,sshAlgorithms);
            DaldevelTerminalManager.SshAlgorithmUpdate( mac,sshAlgorithms);
            terminalAlgorithmSupportPanel.LoadSshAlgorithms(sshAlgorithms);
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            // A fresh instance whose per-category lists are paired with the user's choices when
            // building each string.
            SshAlgorithms defaultSshAlgorithms = new SshAlgorithms();

            // Reads the current state of the view, including any reset done by OnResetDefault.
            SshAlgorithms userSshAlgorithms = terminalAlgorithmSupportPanel.SaveSshAlgorithms();

            // Each of the four Terminal lists on the passed connection is overwritten.
            connection.Terminal.SshAlgorithmCipherList = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetCipherList(), defaultSshAlgorithms.GetCipherList());
            connection.Terminal.SshAlgorithmHostKeyList = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetHostKeyList(), defaultSshAlgorithms.GetHostKeyList());
            connection.Terminal.SshAlgorithmKexList = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetKexList(), defaultSshAlgorithms.GetKexList());
            connection.Terminal.SshAlgorithmMacList = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetMacList(), defaultSshAlgorithms.GetMacList());

        }

        /// <summary>
        /// Builds the same four strings as the Connection overload but returns them instead of
        /// storing them.
        /// </summary>
        public (string cipher, string hostKey, string kex, string mac) SaveConnectionFromControls()
        {
            SshAlgorithms defaultSshAlgorithms = new SshAlgorithms();

            SshAlgorithms userSshAlgorithms = terminalAlgorithmSupportPanel.SaveSshAlgorithms();

            var cipher = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetCipherList(), defaultSshAlgorithms.GetCipherList());
            var hostKey = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetHostKeyList(), defaultSshAlgorithms.GetHostKeyList());
            var kex = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetKexList(), defaultSshAlgorithms.GetKexList());
            var mac = DaldevelTerminalManager.SshAlgorithmString(userSshAlgorithms.GetMacList(), defaultSshAlgorithms.GetMacList());

            return (cipher, hostKey, kex, mac);
        }

        private void OnResetDefault(object sender, EventArgs e)
        {
            // Only the view changes; nothing reaches a connection until a save method is called.
            terminalAlgorithmSupportPanel.LoadSshAlgorithms(new SshAlgorithms());
        }
    }
}
