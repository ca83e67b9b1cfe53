using System.Globalization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Accessor of the strings this code reads by number. Their table is not part of this source, so
    /// each number gives itself as its string (each stays distinct); nothing is decoded.
    /// </summary>
    internal static class Strings
    {
        public static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        public static string Value(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The front end reads some strings by a hashed key: the key itself is the string.
        /// </summary>
        public static string Value(string id)
        {
            return id;
        }

        // History kinds, named labels of the UI resources.
        public static string lblUpdate => Properties.UIResources.lblUpdate;

        public static string lblInsert => Properties.UIResources.lblInsert;

        public static string lblDelete => Properties.UIResources.lblDelete;

        public static string lblResurrect => Properties.UIResources.lblResurrect;

        // The embedded views' status text while they connect, read by its own name.
        public static string EmbeddedView_ConnectingTo => nameof(EmbeddedView_ConnectingTo);

        // Nib names of the front end's settings pages, each its own name.
        public static string RDMFileConfigurationDialogTitle => nameof(RDMFileConfigurationDialogTitle);

        public static string WebDavConfigurationDialogTitle => nameof(WebDavConfigurationDialogTitle);

        public static string ZoholVaultConnection => nameof(ZoholVaultConnection);

        // The default name offered for a connections file, a resource read by its own name.
        public static string rdConnectionsFilenameField => nameof(rdConnectionsFilenameField);

        // The S3 explorer's name of its folder deletion, read by its own name.
        public static string DeleteFolder() => nameof(DeleteFolder);
    }
}
