namespace Daldevel.RemoteDesktopManager.Business
{
	using System.Web;
	using System.Xml;
	using PasswordManagers.Common;

    /// <summary>Business object ConnectionLoaderManager</summary>
    public static partial class ConnectionLoaderManager
    {
        private static void LoadConnectionPasswordsFromSource(CredentialsConnection connection, XmlReader reader)
        {
            // The name must be read before the content, because ReadElementContentAsString moves
            // the reader past the end tag, and Name would then belong to the next node.
            string name = reader.Name;
            // The content is always read, even when no name matches, so an unrecognized element is
            // consumed and skipped rather than stalling the caller's read loop.
            string text2 = reader.ReadElementContentAsString();
            // Element names are compared with ==, which is ordinal and case-sensitive, so a name
            // differing only in case is ignored.
            if (name == StringDecoder.Decode(123454))
            {
                connection.AuthAnvilPasswordServerOrganizationID = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(115917))
            {
                connection.OTPTimeStep = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123529))
            {
                connection.PassPortalPasswordClientID = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123582))
            {
                connection.PassPortalPasswordID = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123623))
            {
                connection.PasswordstatePasswordID = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123670))
            {
                connection.PasswordstatePasswordListID = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123725))
            {
                connection.PasswordstatePort = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123760))
            {
                connection.PMProPort = ParseInteger(text2);
            }
            else if (name == StringDecoder.Decode(123779))
            {
                connection.WebFillerPort = ParseInteger(text2);
            }
        }

        private static void LoadStickyPasswordFromSource(CredentialsConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            // As above, the whole element is read whether or not it matches.
            string text2 = reader.ReadElementContentAsString();
            if (name == StringDecoder.Decode(123806))
            {
                connection.StickyPasswordAccountId = ParseAccountId(text2);
            }
        }

        private static void LoadHubCredentialFromSource(CredentialsConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            // As above, the whole element is read whether or not it matches.
            string text2 = reader.ReadElementContentAsString();
            if (name == StringDecoder.Decode(123853))
            {
                connection.DaldevelHubCredentialID = ParseGuid(text2);
            }
        }
    }
}
