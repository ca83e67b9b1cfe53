/*
 * Server side of the credential channel. The host subscribes to the static OnGetItems and
 * OnGetItemData events, and each instance method forwards its call to the attached handler,
 * returning null when none is attached. The static constructor sets the channel names, and
 * PipeName joins the server name and path.
 */
using System;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class PasswordVaultManagerCredentialListener : MarshalByRefObject, IPasswordVaultManagerCredentialProvider
    {
        public delegate string GetItemDataDelegate(string data);
        public static event GetItemDataDelegate OnGetItemData;

        public delegate string GetItemsDelegate();
        public static event GetItemsDelegate OnGetItems;

        public static string ChannelClientName { get; set; }
        public static string ChannelServerName { get; set; }
        public static string ChannelServerPath { get; set; }

        static PasswordVaultManagerCredentialListener()
        {
            ChannelClientName = "RdmPasswordVaultManager_client";

            // In the free edition, the server name is "RdmPasswordVaultManager_serverFE", so
            // PipeName becomes "RdmPasswordVaultManager_serverFE_RDMPVMSERVER".
            ChannelServerName = string.Format("RdmPasswordVaultManager_server{0}", Kernel.RegistrationService.IsFreeEdition?"FE":"");
            ChannelServerPath = "RDMPVMSERVER";
        }

        /// <summary>
        /// The local pipe the hosting application serves this listener on, named after the channel.
        /// </summary>
        public static string PipeName
        {
            get { return string.Format("{0}_{1}", ChannelServerName, ChannelServerPath); }
        }

        public string GetItemData(string data)
        {
            return _getItemData(data);
        }
        public string GetItems()
        {
            return _getItems();
        }

        static string _getItemData(string data)
        {
            // Copying the event into a local before the null check means that a handler removed
            // between the check and the call cannot cause a NullReferenceException.
            GetItemDataDelegate handler = OnGetItemData;
            if (handler != null)
                return handler(data);

            return null;
        }
        static string _getItems()
        {
            GetItemsDelegate handler = OnGetItems;
            if (handler != null)
                return handler();

            return null;
        }
    }
}
