using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The check-out states an entry held when it was read (ConnectionStateManager.GetCheckoutInfo).
    /// </summary>
    public class CheckoutInfo
    {
        public CheckoutInfo(Connection connection, ConnectionStateInformation[] checkOuts)
        {
            Connection = connection;
            CheckOuts = checkOuts ?? Array.Empty<ConnectionStateInformation>();
        }

        public Connection Connection { get; }

        public ConnectionStateInformation[] CheckOuts { get; }

        /// <summary>
        /// The entry's check-out mode (its security settings).
        /// </summary>
        public CheckOutMode CheckoutMode => Connection?.Security?.CheckOutMode ?? CheckOutMode.Default;

        public bool IsCheckedOut => CheckOuts.Length > 0;

        public bool IsCheckedOutByMe(Guid? userId) => CheckOuts.Any(c => c.UserID == userId);

        public bool IsCheckedOutByOtherUser(Guid? userId) => CheckOuts.Any(c => c.UserID != userId);

        /// <summary>
        /// Nobody else holds the entry checked out.
        /// </summary>
        public bool CanEdit(Guid? userId) => !IsCheckedOutByOtherUser(userId);
    }
}
