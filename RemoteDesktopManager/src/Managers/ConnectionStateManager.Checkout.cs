using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionStateManagerCheckout
    {
        extension(ConnectionStateManager)
        {
            /// <summary>
            /// The entry's current check-outs (a child legacy entry reads its parent's); expired ones are dropped first.
            /// </summary>
            public static CheckoutInfo GetCheckoutInfo(ConnectionEngine engine, Connection connection)
            {
                var entry = connection?.IsChildLegacy == true ? connection.ParentLegacy : connection;
                if (!ConnectionStateManager.IsCheckedOut(entry, engine: engine))
                    return new CheckoutInfo(connection, null);

                var checkOuts = ConnectionStateManager.ConnectionStateInformations
                    .Where(c => c.ConnectionID == entry.ID && c.State == ConnectionStateType.CheckOut).ToArray();
                return new CheckoutInfo(connection, checkOuts);
            }

            /// <summary>
            /// The check-out rule over the entries the infos were read for.
            /// </summary>
            public static bool IsActionAllowedByCheckOut(ConnectionEngine engine, CheckoutInfo[] checkoutInfos, CheckoutInfo checkoutInfo, bool isGroupSelected, bool isRootSelected)
            {
                var connections = (checkoutInfos ?? new CheckoutInfo[0]).Select(c => c.Connection).ToArray();
                return ConnectionStateManager.IsActionAllowedByCheckOut(connections, checkoutInfo?.Connection, isGroupSelected, isRootSelected, engine);
            }

            public static bool IsRequiredCheckOutFulfilled(ConnectionEngine engine, CheckoutInfo[] checkoutInfos, CheckoutInfo checkoutInfo, bool isGroupSelected)
            {
                var connections = (checkoutInfos ?? new CheckoutInfo[0]).Select(c => c.Connection).ToArray();
                return ConnectionStateManager.IsRequiredCheckOutFulfilled(connections, checkoutInfo?.Connection, isGroupSelected, engine);
            }
        }
    }
}
