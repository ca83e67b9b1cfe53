/*
 * Routes application connections to a per-add-on converter. The subtype string is compared
 * case-insensitively against a fixed set of identifiers. The matching configuration class's
 * ToAddConnection receives the connection's AddOn, and its return value becomes the result.
 * Connections of any other type, or with an unlisted subtype, report no migration.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateAddOnPhaseOneAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Application)
            {
                return false;
            }

            // Every case is a discard pattern with a when guard, so the switch works as an if/else
            // chain read top to bottom, and the first matching identifier wins.
            switch (connection.ConnectionSubType)
            {
                case var _ when string.Equals(connection.ConnectionSubType, "B87D1714-486A-43B5-BB5A-D5A432E5DEB5", System.StringComparison.OrdinalIgnoreCase):
                    return global::RemoteDesktopManager.AddOn.AnyDeskConfiguration.ToAddConnection(connection.AddOn);
                case var _ when string.Equals(connection.ConnectionSubType, "9A3ACE0B-138D-4160-BFC7-DA688C068493", System.StringComparison.OrdinalIgnoreCase):
                    return global::RemoteDesktopManager.AddOn.MobaXtermConfiguration.ToAddConnection(connection.AddOn);
                case var _ when string.Equals(connection.ConnectionSubType, "83626315-5176-4614-9CB6-7500263772D6", System.StringComparison.OrdinalIgnoreCase):
                    return global::RemoteDesktopManager.AddOn.RustDeskConfiguration.ToAddConnection(connection.AddOn);
                case var _ when string.Equals(connection.ConnectionSubType, "526B6F03-B4BF-4F76-8E50-42A62714B902", System.StringComparison.OrdinalIgnoreCase):
                    return global::RemoteDesktopManager.AddOn.SplashtopConfiguration.ToAddConnection(connection.AddOn);
                case var _ when string.Equals(connection.ConnectionSubType, "A848EF08-3433-439e-BEE3-D63FE6D69456", System.StringComparison.OrdinalIgnoreCase):
                    // This case names TextConfiguration without the global:: path the other cases
                    // use, so the name is found through the enclosing namespaces and using
                    // directives.
                    return TextConfiguration.ToAddConnection(connection.AddOn);
                case var _ when string.Equals(connection.ConnectionSubType, "59C4DE6B-864C-4DBC-8183-489F40233004", System.StringComparison.OrdinalIgnoreCase):
                    return global::RemoteDesktopManager.AddOn.WinboxConfiguration.ToAddConnection(connection.AddOn);
            }

            // Reached when the subtype matches none of the six identifiers. A null subtype also
            // ends here, because string.Equals with a comparison argument returns false for null.
            return false;
        }
    }
}
